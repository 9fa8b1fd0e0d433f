using System.Collections.Generic;

namespace CalveRix
{
    /// <summary>
    /// One PDO: communication parameters and the mapped variables.
    /// </summary>
    public class PdoElement
    {
        public string indexValue;
        public bool enabled;
        public int frameType;
        public uint id;
        public int transmissionType;
        public int timer;
        public List<MappingParam> pdoMappingParams = new List<MappingParam>();
        public bool modified;
        public bool generate;
    }
}
