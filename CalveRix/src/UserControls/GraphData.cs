namespace CalveRix.UserControls
{
    /// <summary>
    /// One trace sample shown in the graph.
    /// </summary>
    public class GraphData
    {
        public string canNode;
        public string index;
        public string hexValue;
        public double timeSpan;
        public string cobId;
        public string parameterName;
        public double numValue;
    }
}
