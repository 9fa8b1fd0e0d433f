using System.Collections.Generic;

namespace CalveRix
{
    /// <summary>
    /// Enum option texts of an index.
    /// </summary>
    public class EnumDictionaryElement
    {
        public string indexValue;
        public string subIndexValue;
        public string enumName;
        public List<string> options;
    }
}
