namespace CalveRix
{
    /// <summary>
    /// Status-bar message, sent as the sender of EventHandlers.onShowMessage.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Error level codes: 0 ok (green), 1 error (red); 2 (warning, yellow) is passed as a literal.
        /// </summary>
        public static class ErrorLevel
        {
            public const int OK = 0;
            public const int ERROR = 1;
        }

        public string text;
        public int errorLevel;
    }
}
