namespace CalveRix.UserControls
{
    /// <summary>
    /// One "Var=" entry of a .sym file.
    /// </summary>
    public class SymGraphData
    {
        public string canNode;
        public string cobId;
        public string parameterName;
        public string enumName;
        public int position;
        public string dataType;
        public int dataSize;
        public string units;
        public float? offset;
        public float? scaling;
    }
}
