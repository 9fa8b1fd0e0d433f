using System;

namespace CalveRix
{
    /// <summary>
    /// One PDO frame, recorded or to be sent.
    /// </summary>
    public class AdvLiveData
    {
        public string cobId;
        /// <summary>
        /// The 8 data bytes as 2-digit hex text; pre-sized so callers can copy into it.
        /// </summary>
        public string[] values = new string[8];
        public int nOfBytes;
        public TimeSpan timeSpan;
    }
}
