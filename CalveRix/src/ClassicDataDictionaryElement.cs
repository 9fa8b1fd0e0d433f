namespace CalveRix
{
    /// <summary>
    /// Name and unit of a classic item.
    /// </summary>
    public class ClassicDataDictionaryElement
    {
        public string indexValue;
        public string description;
        public string unit;
    }
}
