/*
 * Holds one played live-data variable as public fields, all filled in one step by the constructor.
 */
namespace CalveRix.UserControls
{
    /// <summary>
    /// A generated (played) advanced live-data variable.
    /// </summary>
    public class CobIdDataPlay
    {
        public int idNode;
        public string cobId;
        public int byteSize;
        public int bytePos;
        public float scaling;
        public string dataType;
        public float offset;
        public string value;
        public string indexValue;

        /// <summary>
        /// Copies each argument into the field of the same name and checks none of them, so null
        /// strings and any byteSize, bytePos, scaling or offset are kept as given.
        /// </summary>
        public CobIdDataPlay(int idNode, string cobId, int byteSize, int bytePos, float scaling, string dataType, float offset, string value, string indexValue)
        {
            this.idNode = idNode;
            this.cobId = cobId;
            this.byteSize = byteSize;
            this.bytePos = bytePos;
            this.scaling = scaling;
            this.dataType = dataType;
            this.offset = offset;
            this.value = value;
            this.indexValue = indexValue;
        }
    }
}
