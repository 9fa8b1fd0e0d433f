namespace CalveRix
{
    /// <summary>
    /// Description text of a parameter.
    /// </summary>
    public class ParamDictionaryElement
    {
        public string indexValue;
        public string subIndexValue;
        public string description;
    }
}
