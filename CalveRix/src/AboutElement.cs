namespace CalveRix
{
    /// <summary>
    /// One about/general-data row (label and value).
    /// </summary>
    public class AboutElement
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
