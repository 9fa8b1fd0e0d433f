namespace CalveRix.UserControls
{
    /// <summary>
    /// Values of Globals.readingStatus.
    /// </summary>
    public static class ReadingStatus
    {
        public const int Idle = 0;
    }
}
