using System.Collections.Generic;
using CalveRix.UserControls;
using IniParser.Model;

namespace CalveRix
{
    /// <summary>
    /// Process-wide shared state.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Section ids.
        /// </summary>
        public enum SECTION
        {
            LOGVIEWER = 5
        }

        /// <summary>
        /// Section buttons of the main form.
        /// </summary>
        public enum buttons
        {
            btnFlash = 8
        }

        /// <summary>
        /// Section ids.
        /// </summary>
        public enum sectionIndex
        {
            SECTION_TRACE = 7
        }

        /// <summary>
        /// Node icon sets passed to DevicesUsrControl.SetNodeIcons.
        /// </summary>
        public enum deviceNodeAction
        {
            ACTION_RECORD = 4
        }

        /// <summary>
        /// Values of readingStatus.
        /// </summary>
        public static class status
        {
            public const int IDLE = 0;
            public const int READING = 4;
        }

        /// <summary>
        /// Values of recInProgress.
        /// </summary>
        public static class recStatus
        {
            public const int NO_REC = 0;
            public const int TRACE_REC = 5;
            public const int PAUSING = 6;
        }

        /// <summary>
        /// All open nodes, file and online.
        /// </summary>
        public static List<DeviceNode> globalDeviceList = new List<DeviceNode>();
        /// <summary>
        /// Selected dongle port; never null.
        /// </summary>
        public static ComPort comPort = new ComPort();
        /// <summary>
        /// Visible section: 1 params, 2 PDO, 3 live data, 4 adv. live data, 5 log viewer, 6 graph, 7 net trace, 8 flash.
        /// </summary>
        public static int activeSection = 1;
        /// <summary>
        /// Auth level reported by the dongle (0 guest, 1 user, 2 installer, 254 support, 255 OEM).
        /// </summary>
        public static int authLevel;
        /// <summary>
        /// Per CAN node number, how many online nodes use it.
        /// </summary>
        public static int[] canNumbers = new int[256];
        /// <summary>
        /// Busy state: 0 free, 1 scanning, 2 reading a node, 3 writing, 4 recording, 8 playing.
        /// </summary>
        public static int readingStatus = 0;
        /// <summary>
        /// Record state: 0 none, 1/2 live rec/paused, 3/4 adv rec/paused, 5/6 trace rec/paused.
        /// </summary>
        public static int recInProgress = 0;
        /// <summary>
        /// Playback state: 0 idle, 1 playing.
        /// </summary>
        public static int playInProgress = 0;
        /// <summary>
        /// Scan protocol: 0 auto, 1 DCOM, 2 classic.
        /// </summary>
        public static int scanProtocol = 0;
        public static string dllVersion;

        public static List<ObjectDictionaryElement> objectDictionary = new List<ObjectDictionaryElement>();
        public static IniData objectDictionaryHeaders = new IniData();
        public static List<MenuDictionaryElement> menuDictionary = new List<MenuDictionaryElement>();
        public static List<EnumDictionaryElement> enumDictionary = new List<EnumDictionaryElement>();
        public static List<ParamDictionaryElement> descDictionary = new List<ParamDictionaryElement>();
        public static List<ClassicMenuDictionaryElement> classicMenuDictionary = new List<ClassicMenuDictionaryElement>();
        public static List<ClassicDataDictionaryElement> classicDataDictionary = new List<ClassicDataDictionaryElement>();
        /// <summary>
        /// [FlashList] of the miscellaneous dictionary.
        /// </summary>
        public static List<string> flashList = new List<string>();
        /// <summary>
        /// [MapFilter] of the miscellaneous dictionary, indexed by its int keys.
        /// </summary>
        public static string[] deviceMapFilterList = new string[256];
        /// <summary>
        /// Samples of the trace loaded in the graph section.
        /// </summary>
        public static List<GraphData> graphDataList = new List<GraphData>();
    }
}
