namespace CalveRix.UserControls
{
    /// <summary>
    /// A recorded advanced live-data variable (an entry of the COB-ID filter).
    /// </summary>
    public class CobIdDataRec
    {
        public int idNode;
        public string cobId;
        public string indexValue;

        public CobIdDataRec()
        {
        }

        public CobIdDataRec(int idNode, string cobId, string indexValue)
        {
            this.idNode = idNode;
            this.cobId = cobId;
            this.indexValue = indexValue;
        }
    }
}
