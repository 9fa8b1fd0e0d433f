/*
 * Holds one parameter row as plain settable properties: its index and subindex text, name and
 * unit, value limits and step, menu placement, item number and auth code.
 */
namespace CalveRix
{
    /// <summary>
    /// One parameter of a node (a row of the parameter table).
    /// </summary>
    public class DeviceElement
    {
        public string IndexValue { get; set; }
        public string SubIndexValue { get; set; }
        public string ParameterName { get; set; }
        public string Units { get; set; }
        /// <summary>
        /// Value, limits and step are floats; DGVComboOptions gives enum options float values so
        /// they compare with this value.
        /// </summary>
        public float ParameterValue { get; set; }
        public float MinValue { get; set; }
        public float MaxValue { get; set; }
        public float StepSize { get; set; }
        public int? ParameterFormat { get; set; }
        public int IdMenu { get; set; }
        public int IdSubMenu { get; set; }
        public int ItemNumber { get; set; }
        public int AuthCode { get; set; }
        public bool Modified { get; set; }
    }
}
