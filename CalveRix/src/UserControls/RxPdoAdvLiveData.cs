namespace CalveRix.UserControls
{
    /// <summary>
    /// An RX PDO frame sent periodically while playing.
    /// </summary>
    public class RxPdoAdvLiveData
    {
        public AdvLiveData advLiveData;
        /// <summary>
        /// Send period in ms.
        /// </summary>
        public int timer;
        /// <summary>
        /// Last send time (unix ms).
        /// </summary>
        public long timeSpan;
        /// <summary>
        /// Byte position of a rolling counter incremented on each send, -1 none.
        /// </summary>
        public int rolloverBytePos = -1;
    }
}
