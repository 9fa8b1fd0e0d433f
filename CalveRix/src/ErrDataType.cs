namespace CalveRix
{
    /// <summary>
    /// One per-entry write error returned by the dongle.
    /// </summary>
    public class ErrDataType
    {
        public string index;
        public string subindex;
        public int nodeId;

        public ErrDataType(string index, string subindex, int nodeId)
        {
            this.index = index;
            this.subindex = subindex;
            this.nodeId = nodeId;
        }
    }
}
