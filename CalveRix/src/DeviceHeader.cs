namespace CalveRix
{
    /// <summary>
    /// One node found by a bus scan.
    /// </summary>
    public class DeviceHeader
    {
        public string canNode;
        public string deviceName;

        public DeviceHeader(string canNode, string deviceName)
        {
            this.canNode = canNode;
            this.deviceName = deviceName;
        }
    }
}
