/*
 * Record of four strings (menuNo, itemNo, value and itemID), laid out sequentially with 1-byte
 * packing.
 */
using System.Runtime.InteropServices;

namespace CalveRix
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RenvarelComDataElement
    {
        public string menuNo;
        public string itemNo;
        public string value;
        public string itemID;
    }
}
