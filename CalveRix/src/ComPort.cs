namespace CalveRix
{
    /// <summary>
    /// A serial port of the USB dongle.
    /// </summary>
    public class ComPort
    {
        public string description;
        public string device;
        public string hwid;
        public bool connected;
    }
}
