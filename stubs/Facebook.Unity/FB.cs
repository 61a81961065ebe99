// Stand-in for the Facebook SDK (Facebook.Unity): initialises at once, no sign-in, no network.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    /// <summary>The SDK entry point.</summary>
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Marks the SDK initialised and calls back.</summary>
        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>Would log an app activation; nothing to do here.</summary>
        public static void ActivateApp()
        {
        }
    }
}
