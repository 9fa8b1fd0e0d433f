// Stand-in for Microsoft.Office.Interop.Excel enumerations: only the values the callers use,
// with the interop's numbers.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlDirection
    {
        xlDown = -4121,
        xlToLeft = -4159
    }

    public enum XlSortOn
    {
        xlSortOnValues = 0
    }

    public enum XlSortOrder
    {
        xlAscending = 1
    }

    public enum XlVAlign
    {
        xlVAlignCenter = -4108
    }

    public enum XlRgbColor
    {
        rgbBlue = 16711680
    }
}
