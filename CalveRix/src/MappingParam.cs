namespace CalveRix
{
    /// <summary>
    /// A variable mapped into a PDO (also the drag-and-drop payload of the variables list).
    /// </summary>
    public class MappingParam
    {
        public string IndexValue { get; set; }
        public string ParameterName { get; set; }
        public string DataType { get; set; }
        public int ByteSize { get; set; }
        public string AccessType { get; set; }
        public string Units { get; set; }
        public float? Scaling { get; set; }
        public float? Offset { get; set; }
        public string CobId { get; set; }
        public int IdNode { get; set; }
        public int BytePos { get; set; }
        public bool Generate { get; set; }
        public long? MinRaw { get; set; }
        public long? MaxRaw { get; set; }
    }
}
