/*
 * Plain data holder for one object dictionary entry; the nullable fields (PDO mapping, scaling,
 * offset) can stay unset, while the decimal limits always hold a value, zero unless assigned.
 */
namespace CalveRix
{
    /// <summary>
    /// One object of the object dictionary (.eds).
    /// </summary>
    public class ObjectDictionaryElement
    {
        public string indexValue;
        public string subIndexValue;
        public string parameterName;
        public string accessType;
        public string objectType;
        public string dataType;
        public int? pdoMapping;
        public string defaultValue;
        public string units;
        public float? scaling;
        public decimal lowLimit;
        public decimal highLimit;
        public float? offset;
        public string mapFilter;
    }
}
