// Stand-in for the Zaltanix core-server error codes: the codes the game server stand-in answers with.
namespace zaltanix
{
    /// <summary>
    /// Error codes handed to a call's error callback.
    /// </summary>
    public static class ErrorCodes
    {
        public const int UnknownCommand = 1;
        public const int InvalidSession = 2;
        public const int BadRequest = 3;
        public const int NotFound = 4;
        public const int NotEnoughResources = 5;
        public const int NothingToClaim = 7;
        /// <summary>
        /// The requested save does not exist on the server.
        /// </summary>
        public const int ErrorDownloadingGameData = 101;
    }
}
