// Stand-in for UnityEngine (platform): Debug, Application, Screen, PlayerPrefs (a JSON file), scenes, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>Log goes to stdout; warnings and errors to stderr with a "[warning]" / "[error]" prefix.</summary>
    public static class Debug
    {
        /// <summary>
        /// Log, LogWarning and LogError take only the message, and nothing here records the log
        /// entries.
        /// </summary>
        public static void Log(object message) => Console.Out.WriteLine(message);

        public static void LogWarning(object message) => Console.Error.WriteLine("[warning] " + message);

        public static void LogError(object message) => Console.Error.WriteLine("[error] " + message);

        public static void LogException(Exception exception) => Console.Error.WriteLine("[error] " + exception);
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The IDLEMARKET_DATA folder, or "IdleMarket" under the temp folder; created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("IDLEMARKET_DATA");
                string path = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "IdleMarket") : env;
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>A portrait phone screen.</summary>
    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920, whereas Unity reports the real window or device
        /// resolution.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    /// <summary>Key/value preferences kept in playerprefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
        }

        private static Store _store;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Store Data => _store ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store()
            : new Store();

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            // Every SetInt writes the whole JSON file at once, whereas Unity keeps changes in
            // memory until Save or quitting.
            Data.ints[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));

        internal static void Forget() => _store = null;
    }

    /// <summary>Scene lighting; the stand-in only keeps the values.</summary>
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
    }

    /// <summary>Static batching only speeds up rendering; nothing to do here.</summary>
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The tooltip text is dropped, whereas Unity's attribute keeps it in a readonly tooltip
        /// field; Header and Range also drop their arguments here.
        /// </summary>
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>AddComponent adds the required component first when it is missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    /// <summary>A scene, by name; valid while loaded.</summary>
    public readonly struct Scene
    {
        public Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public bool IsValid() => SceneManager.IsLoaded(name);
    }

    /// <summary>
    /// Scenes as names. Loading is immediate; the host fills a loaded scene from the sceneLoaded event
    /// (objects created there belong to it). Unloading destroys the scene's root objects.
    /// </summary>
    public static class SceneManager
    {
        private const string FirstScene = "Untitled";
        private static readonly List<string> _loaded = new List<string> { FirstScene };
        private static string _active = FirstScene;
        private static string _loading;

        /// <summary>Raised after a scene is loaded.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static string CreationScene => _loading ?? _active;

        internal static bool IsLoaded(string name) => name != null && _loaded.Contains(name);

        public static Scene GetSceneByName(string name) => new Scene(IsLoaded(name) ? name : null);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid())
            {
                throw new ArgumentException("SceneManager.SetActiveScene failed; invalid scene");
            }
            _active = scene.name;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (string s in _loaded.ToArray())
                {
                    Unload(s);
                }
            }
            if (!_loaded.Contains(sceneName))
            {
                _loaded.Add(sceneName);
            }
            if (mode == LoadSceneMode.Single)
            {
                _active = sceneName;
            }
            _loading = sceneName;
            var waking = Engine.LoadingScene = new List<Behaviour>();
            try
            {
                sceneLoaded?.Invoke(new Scene(sceneName), mode);
            }
            finally
            {
                _loading = null;
                Engine.LoadingScene = null;
            }
            foreach (Behaviour b in waking)
            {
                Engine.Activate(b);
            }
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Unload(sceneName);
            return new AsyncOperation();
        }

        private static void Unload(string sceneName)
        {
            foreach (GameObject go in Engine.LiveObjects().Where(o => o.transform.parent == null && o.sceneName == sceneName))
            {
                Object.DestroyImmediate(go);
            }
            _loaded.Remove(sceneName);
            if (_active == sceneName)
            {
                _active = _loaded.FirstOrDefault();
            }
        }

        internal static void Clear()
        {
            _loaded.Clear();
            _loaded.Add(FirstScene);
            _active = FirstScene;
        }
    }
}
