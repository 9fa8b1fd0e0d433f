namespace CalveRix
{
    /// <summary>
    /// Flash-related constant sets.
    /// </summary>
    public static class SEnums
    {
        /// <summary>
        /// Return codes.
        /// </summary>
        public static class eRc
        {
            public const int ok = 0;
            public const int aborted = 1;
        }
    }
}
