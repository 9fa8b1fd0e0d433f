using System.Collections.Generic;
using ClassicSwProvider;
using IniParser.Model;

namespace CalveRix
{
    /// <summary>
    /// One device: an opened .dcf/.renvarel file (offline node) or an online CAN node found by a scan.
    /// </summary>
    public class DeviceNode
    {
        /// <summary>
        /// Node type codes, compared with the int node types.
        /// </summary>
        public static class ENodeType
        {
            public const int ntOffline = 0;
        }

        public int idNode = -1;
        public string canNode;
        public int nodeType;
        public string fileName;
        public string description;
        public string fileDate;
        public string fileTime;
        public List<AboutElement> aboutElement;
        public List<DeviceElement> deviceElements;
        public List<PdoElement> pdoElement;
        public IniData dcfData;
        public RENVARELData renvarelData;
        public bool corrupted;
        public bool modifiedParam;
        public bool modifiedPdo;
        public int version;
        public int downloadStatus;
        public List<ErrDataType> dcfErrDatalist;
        public List<ErrDataType> pdoErrDatalist;
    }
}
