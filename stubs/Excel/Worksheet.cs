// Stand-in for Microsoft.Office.Interop.Excel (Worksheet, Range, Font, Style): the cells of a
// sheet live in memory. Worksheet.Cells[row, column] returns dynamic, as the real interop does,
// so the callers' member accesses on it are bound at run time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;

        private Dictionary<Tuple<int, int>, object> values = new Dictionary<Tuple<int, int>, object>();

        internal Worksheet()
        {
            Cells = new Range(this, 1, 1, MaxRows, MaxColumns);
            Range = new RangeAccessor(this);
            Sort = new Sort(this);
        }

        public string Name { get; set; }

        public Range Cells { get; }

        public RangeAccessor Range { get; }

        public Sort Sort { get; }

        internal object GetValue(int row, int column)
        {
            object value;
            return values.TryGetValue(Tuple.Create(row, column), out value) ? value : null;
        }

        // As in Excel, writing null or "" leaves the cell empty.
        internal void SetValue(int row, int column, object value)
        {
            if (value == null || (value is string && (string)value == ""))
                values.Remove(Tuple.Create(row, column));
            else
                values[Tuple.Create(row, column)] = value;
        }

        internal int LastRow()
        {
            return values.Count == 0 ? 0 : values.Keys.Max(k => k.Item1);
        }

        internal int LastColumn(int row)
        {
            return values.Keys.Where(k => k.Item1 == row).Select(k => k.Item2).DefaultIfEmpty(0).Max();
        }

        // Removes the columns first..last; the cells to their right move left.
        internal void DeleteColumns(int first, int last)
        {
            int count = last - first + 1;
            Dictionary<Tuple<int, int>, object> shifted = new Dictionary<Tuple<int, int>, object>();
            foreach (KeyValuePair<Tuple<int, int>, object> cell in values)
            {
                int column = cell.Key.Item2;
                if (column < first)
                    shifted[cell.Key] = cell.Value;
                else if (column > last)
                    shifted[Tuple.Create(cell.Key.Item1, column - count)] = cell.Value;
            }
            values = shifted;
        }

        // Ctrl+arrow: from a used cell whose neighbour is used, the last used cell of the run;
        // otherwise the next used cell in that direction, or the edge of the sheet.
        internal Range End(int row, int column, int rowStep, int columnStep)
        {
            Func<int, int, bool> inside = (r, c) => r >= 1 && r <= MaxRows && c >= 1 && c <= MaxColumns;
            if (GetValue(row, column) != null && inside(row + rowStep, column + columnStep)
                && GetValue(row + rowStep, column + columnStep) != null)
            {
                while (inside(row + rowStep, column + columnStep) && GetValue(row + rowStep, column + columnStep) != null)
                {
                    row += rowStep;
                    column += columnStep;
                }
            }
            else
            {
                while (inside(row + rowStep, column + columnStep))
                {
                    row += rowStep;
                    column += columnStep;
                    if (GetValue(row, column) != null)
                        break;
                }
            }
            return new Range(this, row, column, row, column);
        }
    }

    // Stands for the parameterized property Worksheet.Range[cell1, cell2] / Range["A1"].
    public class RangeAccessor
    {
        private readonly Worksheet sheet;

        internal RangeAccessor(Worksheet sheet)
        {
            this.sheet = sheet;
        }

        public Range this[object cell1, object cell2]
        {
            get
            {
                Range first = ToRange(cell1);
                Range second = ToRange(cell2);
                return new Range(sheet, Math.Min(first.Row, second.Row), Math.Min(first.Column, second.Column),
                    Math.Max(first.LastRow, second.LastRow), Math.Max(first.LastColumn, second.LastColumn));
            }
        }

        public Range this[object address]
        {
            get { return ToRange(address); }
        }

        // A Range, or a single-cell address such as "A1".
        private Range ToRange(object cell)
        {
            Range range = cell as Range;
            if (range != null)
                return range;
            string address = ((string)cell).ToUpperInvariant();
            int i = 0;
            int column = 0;
            while (i < address.Length && char.IsLetter(address[i]))
            {
                column = column * 26 + (address[i] - 'A' + 1);
                i++;
            }
            int row = int.Parse(address.Substring(i));
            return new Range(sheet, row, column, row, column);
        }
    }

    public class Range
    {
        private readonly Worksheet sheet;

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn)
        {
            this.sheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        internal Worksheet Sheet
        {
            get { return sheet; }
        }

        internal int LastRow { get; }

        internal int LastColumn { get; }

        public int Row { get; }

        public int Column { get; }

        // Cell [row, column], counted from the range's top-left cell; setting it sets the value.
        public dynamic this[object row, object column]
        {
            get
            {
                int r = Row + Convert.ToInt32(row) - 1;
                int c = Column + Convert.ToInt32(column) - 1;
                return new Range(sheet, r, c, r, c);
            }
            set
            {
                sheet.SetValue(Row + Convert.ToInt32(row) - 1, Column + Convert.ToInt32(column) - 1, (object)value);
            }
        }

        // The value of the top-left cell (null when empty); the callers use single cells.
        public object Value2
        {
            get { return sheet.GetValue(Row, Column); }
            set { sheet.SetValue(Row, Column, value); }
        }

        public Range Cells
        {
            get { return this; }
        }

        public Range Columns
        {
            get { return this; }
        }

        public Range EntireRow
        {
            get { return new Range(sheet, Row, 1, LastRow, Worksheet.MaxColumns); }
        }

        public Range EntireColumn
        {
            get { return new Range(sheet, 1, Column, Worksheet.MaxRows, LastColumn); }
        }

        public Font Font { get; } = new Font();

        public Style Style { get; } = new Style();

        public Range End(XlDirection direction)
        {
            if (direction == XlDirection.xlDown)
                return sheet.End(Row, Column, 1, 0);
            return sheet.End(Row, Column, 0, -1);
        }

        // Deletes the range's columns and shifts the cells on their right to the left (the
        // callers only delete EntireColumn ranges).
        public object Delete()
        {
            sheet.DeleteColumns(Column, LastColumn);
            return true;
        }

        // Formatting is not kept: merging keeps every cell's value, sizing and selecting do nothing.
        public void Merge()
        {
        }

        public object AutoFit()
        {
            return true;
        }

        public object Select()
        {
            return true;
        }
    }

    public class Font
    {
        public object Bold { get; set; }

        public object Color { get; set; }
    }

    public class Style
    {
        public object VerticalAlignment { get; set; }
    }
}
