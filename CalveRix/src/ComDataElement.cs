/*
 * Plain record of three strings (index, sub-index and value), laid out sequentially with 1-byte
 * packing.
 */
using System.Runtime.InteropServices;

namespace CalveRix
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ComDataElement
    {
        public string index;
        public string subIndex;
        public string value;
    }
}
