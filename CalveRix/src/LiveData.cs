using System;

namespace CalveRix
{
    /// <summary>
    /// One SDO live-data reading.
    /// </summary>
    public class LiveData
    {
        public int idNode;
        public string canNode;
        public string index;
        public string hexValue;
        public TimeSpan timeSpan;
        public long value;
    }
}
