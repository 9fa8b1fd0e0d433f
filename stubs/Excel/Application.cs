// Stand-in for Microsoft.Office.Interop.Excel (Application, Workbooks, Workbook, Sheets): an
// in-memory workbook with only the members ExcelProvider.cs and IOProvider.cs call.
//
// Workbook.SaveAs(filename) writes the file `filename` as UTF-8 text holding every sheet in
// workbook order. Each sheet starts with a line "[<sheet name>]", followed by its rows from
// row 1 to the last used row, one line a row, cells separated by tabs, trailing empty cells
// left out (an empty row is an empty line). Values are written with the invariant culture.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        private readonly Workbooks workbooks = new Workbooks();

        public bool Visible { get; set; }

        public bool DisplayAlerts { get; set; }

        public Workbooks Workbooks
        {
            get { return workbooks; }
        }

        public void Quit()
        {
            workbooks.CloseAll();
        }
    }

    public class Workbooks
    {
        private readonly List<Workbook> open = new List<Workbook>();

        // A new workbook holds one empty sheet "Sheet1"; the template argument is ignored.
        public Workbook Add(object template)
        {
            Workbook workbook = new Workbook(this);
            open.Add(workbook);
            return workbook;
        }

        internal void Remove(Workbook workbook)
        {
            open.Remove(workbook);
        }

        internal void CloseAll()
        {
            foreach (Workbook workbook in open.ToArray())
                workbook.Close(false);
        }
    }

    public class Workbook
    {
        private readonly Workbooks owner;
        private readonly Sheets sheets;

        internal Workbook(Workbooks owner)
        {
            this.owner = owner;
            sheets = new Sheets(this);
            Worksheet first = new Worksheet { Name = "Sheet1" };
            SheetList.Add(first);
            ActiveSheet = first;
        }

        internal List<Worksheet> SheetList { get; } = new List<Worksheet>();

        public Sheets Sheets
        {
            get { return sheets; }
        }

        public Worksheet ActiveSheet { get; internal set; }

        // Nothing is ever saved on close (the caller saves with SaveAs first).
        public void Close(object saveChanges)
        {
            SheetList.Clear();
            ActiveSheet = null;
            owner.Remove(this);
        }

        public void SaveAs(object filename)
        {
            List<string> lines = new List<string>();
            foreach (Worksheet sheet in SheetList)
            {
                lines.Add("[" + sheet.Name + "]");
                int lastRow = sheet.LastRow();
                for (int row = 1; row <= lastRow; row++)
                {
                    int lastColumn = sheet.LastColumn(row);
                    string[] cells = new string[lastColumn];
                    for (int column = 1; column <= lastColumn; column++)
                        cells[column - 1] = System.Convert.ToString(sheet.GetValue(row, column), CultureInfo.InvariantCulture);
                    lines.Add(string.Join("\t", cells));
                }
            }
            File.WriteAllLines((string)filename, lines);
        }
    }

    public class Sheets
    {
        private readonly Workbook workbook;

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        // As Excel does: the new sheet goes before the active sheet and becomes the active one.
        public object Add()
        {
            Worksheet sheet = new Worksheet { Name = "Sheet" + (workbook.SheetList.Count + 1) };
            int index = workbook.SheetList.IndexOf(workbook.ActiveSheet);
            workbook.SheetList.Insert(index < 0 ? 0 : index, sheet);
            workbook.ActiveSheet = sheet;
            return sheet;
        }
    }
}
