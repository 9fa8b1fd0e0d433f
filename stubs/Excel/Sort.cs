// Stand-in for Microsoft.Office.Interop.Excel (Sort, SortFields): sorts the rows of a range by
// its key columns, ascending and stable. Numbers (and text that reads as a number, which Excel
// stores as a number) come first in numeric order, then text in case-insensitive order, then
// empty cells.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Sorts a range by copying its rows out, ordering them with a stable OrderBy/ThenBy chain over
    /// the key columns in the order they were added, and writing them back cell by cell; the key
    /// columns stay until Clear.
    /// </summary>
    public class Sort
    {
        private readonly Worksheet sheet;
        private Range range;

        internal Sort(Worksheet sheet)
        {
            this.sheet = sheet;
            SortFields = new SortFields();
        }

        public SortFields SortFields { get; }

        public void SetRange(Range range)
        {
            this.range = range;
        }

        public void Apply()
        {
            int width = range.LastColumn - range.Column + 1;
            List<object[]> rows = new List<object[]>();
            for (int row = range.Row; row <= range.LastRow; row++)
            {
                object[] cells = new object[width];
                for (int i = 0; i < width; i++)
                    cells[i] = sheet.GetValue(row, range.Column + i);
                rows.Add(cells);
            }

            CellComparer comparer = new CellComparer();
            IOrderedEnumerable<object[]> ordered = null;
            foreach (int keyColumn in SortFields.KeyColumns)
            {
                int key = keyColumn - range.Column;
                ordered = ordered == null ? rows.OrderBy(x => x[key], comparer) : ordered.ThenBy(x => x[key], comparer);
            }
            if (ordered == null)
                return;

            List<object[]> sorted = ordered.ToList();
            for (int r = 0; r < sorted.Count; r++)
                for (int i = 0; i < width; i++)
                    sheet.SetValue(range.Row + r, range.Column + i, sorted[r][i]);
        }

        private class CellComparer : IComparer<object>
        {
            public int Compare(object x, object y)
            {
                double numberX, numberY;
                int rankX = Rank(x, out numberX);
                int rankY = Rank(y, out numberY);
                if (rankX != rankY)
                    return rankX.CompareTo(rankY);
                if (rankX == 0)
                    return numberX.CompareTo(numberY);
                if (rankX == 1)
                    return string.Compare(System.Convert.ToString(x, CultureInfo.InvariantCulture),
                        System.Convert.ToString(y, CultureInfo.InvariantCulture), System.StringComparison.OrdinalIgnoreCase);
                return 0;
            }

            // 0 number, 1 text, 2 empty
            private static int Rank(object value, out double number)
            {
                number = 0;
                if (value == null)
                    return 2;
                if (value is string)
                    return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? 0 : 1;
                if (value is bool)
                    return 1;
                try
                {
                    number = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    return 0;
                }
                catch (System.InvalidCastException)
                {
                    return 1;
                }
            }
        }
    }

    public class SortFields
    {
        internal List<int> KeyColumns { get; } = new List<int>();

        public void Clear()
        {
            KeyColumns.Clear();
        }

        // Keys on the key range's column; only ascending sorts on values are used.
        public object Add(Range key, XlSortOn sortOn, XlSortOrder order)
        {
            // The sort-on and order arguments are ignored, so every key sorts ascending in this
            // stub, unlike Excel, which honours descending order.
            KeyColumns.Add(key.Column);
            return key;
        }
    }
}
