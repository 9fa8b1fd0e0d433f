/*
 * Exports a device's parameters, About data and PDO settings to an Excel workbook by driving a
 * hidden Excel instance through COM interop. The instance and workbook live in two static fields,
 * so CreateXls must run first, then FillXls or FillXlsClassic adds sheets to that workbook, and
 * CloseXls discards it and quits Excel. FillXls builds separate Parameters, About and Pdo
 * Configuration sheets, giving each main menu its own column block, then sorting and merging it.
 * FillXlsClassic puts numbered parameter blocks and the About table side by side on one sheet.
 * Both place each parameter from its menu ids, the supplied tree nodes and the global menu
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using CalveRix;
using CalveRix.CustomComponents;
using System.Linq;

namespace CalveRix.providers
{
    static class ExcelProvider
    {

        /// <summary>
        /// Set by CreateXls and set back to null by CloseXls; the fill methods and CloseXls
        /// dereference it, so they need CreateXls to have run first.
        /// </summary>
        private static Excel.Workbook workBook;
        private static Excel.Application excelApp;

        public static Excel.Workbook WorkBook { get => workBook; }

        //CREATE A NEW EXCEL_FILE
        public static void CreateXls()
        {
            object misValue = System.Reflection.Missing.Value;

            // DisplayAlerts false suppresses Excel prompts, such as the warning raised when
            // merging cells that hold several values, which the merges in FillXls would otherwise
            // trigger.
            excelApp = new Excel.Application
            {
                Visible = false,
                DisplayAlerts = false
            };
            // Missing.Value leaves the optional template argument unspecified, so the workbook
            // starts from Excel's default blank template.
            workBook = excelApp.Workbooks.Add(misValue);
        }

        //CLOSE EXCEL_FILE
        public static void CloseXls()
        {
            // Passing 0 (false) for SaveChanges discards the workbook, so it has to be saved
            // before this call.
            workBook.Close(0);
            workBook = null;
            excelApp.Quit();
        }

        //FILL EXCEL_FILE
        public static void FillXls(DeviceNode deviceNode, List<MyTreeNode> treeParamsTable)
        {
            // Sheets.Add with no arguments inserts before the active sheet and activates the new
            // one, so the three sheets end up ordered Pdo Configuration, About, Parameters.
            Excel.Worksheet workSheet = workBook.Sheets.Add() as Excel.Worksheet;
            workSheet.Name = "Parameters";

            // Codes are padded to five characters and their last two are tested, e.g. "100"
            // becomes "  100" and counts, while "105" gives "05" and does not.
            int menuCount = Globals.menuDictionary.FindAll(x => x.menuCode.PadLeft(5).Substring(3, 2) == "00").Count;//number of main menus

            int[] row = new int[menuCount + 1];

            foreach (DeviceElement element in deviceNode.deviceElements)
            {
                // Each menu gets 8 columns, seven headings and one empty spacer: IdMenu 1 starts
                // at column 1 and IdMenu 3 at column 17.
                int column = 8 * (element.IdMenu - 1) + 1;
                // An empty heading cell marks the first element of this menu, so headings are
                // written once and its data starts at row 2.
                if (workSheet.Cells[1, column].Value2 == null)
                {
                    workSheet.Cells[1, column] = "Menu";
                    workSheet.Cells[1, column + 1] = "Submenu";
                    workSheet.Cells[1, column + 2] = "Index";
                    workSheet.Cells[1, column + 3] = "SubIndex";
                    workSheet.Cells[1, column + 4] = "Parameter Name";
                    workSheet.Cells[1, column + 5] = "Value";
                    workSheet.Cells[1, column + 6] = "Unit";
                    workSheet.Cells[1, column].EntireRow.Font.Bold = true;
                    // The row array is indexed by IdMenu directly, while the column math uses
                    // IdMenu - 1.
                    row[element.IdMenu] = 2;
                }
                // IdSubMenu -1 marks a parameter that sits directly under a main menu rather than
                // under a submenu.
                var treeNode = treeParamsTable.Find(x => (x.IdMenu == element.IdMenu) && (x.IdSubMenu == element.IdSubMenu));
                if (treeNode.IdSubMenu == -1)
                    workSheet.Cells[row[element.IdMenu], column] = treeNode.Text;
                else
                {
                    // The main menu name is found by the first character of the node's menu code
                    // plus "00", e.g. "203" looks up "200".
                    workSheet.Cells[row[element.IdMenu], column] = Globals.menuDictionary.Find(x => (x.menuCode == treeNode.MenuCode.Substring(0, 1) + "00")).description;//main menu code
                    workSheet.Cells[row[element.IdMenu], column + 1] = treeNode.Text;
                }

                workSheet.Cells[row[element.IdMenu], column + 2] = element.IndexValue;
                workSheet.Cells[row[element.IdMenu], column + 3] = element.SubIndexValue;
                workSheet.Cells[row[element.IdMenu], column + 4] = element.ParameterName;
                // Decimal rounding to two places uses round-half-to-even, so 12.345 is written as
                // 12.34.
                workSheet.Cells[row[element.IdMenu], column + 5] = Math.Round(Convert.ToDecimal(element.ParameterValue), 2);
                workSheet.Cells[row[element.IdMenu], column + 6] = element.Units;
                // Each menu keeps its own row counter, so elements of different menus can arrive
                // interleaved and still fill their blocks top to bottom.
                row[element.IdMenu]++;
            }

            //remove the columns of empty menus
            for (int i = menuCount; i > 0; i--)
            {
                // Walking from the last block down means a deletion only shifts blocks already
                // checked; an empty row 2 means the menu received no element, e.g. i = 2 tests
                // column 9.
                if (workSheet.Cells[2, i * 8 - 7].Value2 == null)
                {
                    // All 8 columns are deleted, spacer included, so later blocks keep the s * 8 + 1
                    // positions used below.
                    workSheet.Range[workSheet.Cells[1, i * 8 - 7], workSheet.Cells[1, i * 8]].Cells.EntireColumn.Delete();
                }
            }
            for (int s = 0; s < menuCount; s++)
            {
                int secondRow;
                // After the deletions the surviving blocks sit packed from column 1, so s visits
                // them in order and the empty positions past them are skipped.
                if (workSheet.Cells[2, s * 8 + 1].Value2 != null)
                {
                    // End(xlDown) stops at the last contiguous non-empty cell. A gap in the menu
                    // column cuts the sort range short. From a lone cell it would run on to the
                    // sheet's last row, so a block of one row ends at row 2.
                    secondRow = workSheet.Cells[3, s * 8 + 1].Value2 == null ? 2 : workSheet.Cells[2, (s * 8 + 1)].End(Excel.XlDirection.xlDown).Row;

                    // The worksheet holds one Sort object for all blocks, so keys from the
                    // previous block must be cleared first.
                    workSheet.Sort.SortFields.Clear();
                    workSheet.Sort.SortFields.Add(
                        workSheet.Range[workSheet.Cells[2, s * 8 + 1], workSheet.Cells[secondRow, s * 8 + 1]],
                        Excel.XlSortOn.xlSortOnValues,
                        Excel.XlSortOrder.xlAscending);//1
                    workSheet.Sort.SortFields.Add(
                        workSheet.Range[workSheet.Cells[2, s * 8 + 2], workSheet.Cells[secondRow, s * 8 + 2]],
                        Excel.XlSortOn.xlSortOnValues,
                        Excel.XlSortOrder.xlAscending);//2
                    workSheet.Sort.SortFields.Add(
                        workSheet.Range[workSheet.Cells[2, s * 8 + 3], workSheet.Cells[secondRow, s * 8 + 3]],
                        Excel.XlSortOn.xlSortOnValues,
                        Excel.XlSortOrder.xlAscending);//3
                    // The range covers all 8 columns of the block from row 2, so whole rows move
                    // together ordered by menu, then submenu, then index, while the headings in
                    // row 1 stay in place.
                    workSheet.Sort.SetRange(workSheet.Range[workSheet.Cells[2, s * 8 + 1], workSheet.Cells[secondRow, (s + 1) * 8]]);
                    workSheet.Sort.Apply();

                    // Excel keeps only the top cell's value in a merged range, so the menu name
                    // shows once for the block.
                    workSheet.Range[workSheet.Cells[2, s * 8 + 1], workSheet.Cells[secondRow, s * 8 + 1]].Cells.Merge();
                    // The alignment is set on the cell's named style, so it applies to every cell
                    // that uses that style.
                    workSheet.Cells[2, s * 8 + 1].Style.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                    if (workSheet.Cells[2, s * 8 + 2].Value2 != null)
                    {
                        workSheet.Range[workSheet.Cells[2, s * 8 + 1], workSheet.Cells[secondRow, s * 8 + 1]].Cells.Merge();
                    }
                }

                //merge the equal submenu cells
                int firstRow = 2;
                secondRow = 2;
                // Excel sorts blank cells last, so rows with a submenu come first and the scan
                // stops at the first row without one. With "A","A","B" in rows 2–4, rows 2–3
                // merge, row 4 merges alone, and row 5 ends the loop.
                while (workSheet.Cells[firstRow, s * 8 + 2].Value2 != null)
                {
                    while (workSheet.Cells[secondRow, s * 8 + 2].Value2 == workSheet.Cells[firstRow, s * 8 + 2].Value2)
                    {
                        secondRow++;
                    }
                    workSheet.Range[workSheet.Cells[firstRow, s * 8 + 2], workSheet.Cells[secondRow - 1, s * 8 + 2]].Cells.Merge();
                    firstRow = secondRow;
                }
            }
            // Widths are fitted once after all merges so they match the final layout.
            workSheet.Cells.Columns.AutoFit();

            //ABOUT TAB
            workSheet = workBook.Sheets.Add() as Excel.Worksheet;
            workSheet.Name = "About";
            // Bolding the whole of row 1 applies to the title written into it next.
            workSheet.Cells[1, 1].EntireRow.Font.Bold = true;
            workSheet.Cells[1, 2] = "About";
            workSheet.Cells[2, 1] = "index";
            workSheet.Cells[2, 2] = "Description";
            workSheet.Cells[2, 3] = "Value";

            int aboutIndex = 1;
            foreach (AboutElement elem in deviceNode.aboutElement)
            {
                // Entries are numbered from 1 and start at row 3, below the title and heading
                // rows.
                workSheet.Cells[aboutIndex + 2, 1] = aboutIndex;
                workSheet.Cells[aboutIndex + 2, 2] = elem.Key;
                workSheet.Cells[aboutIndex + 2, 3] = elem.Value;
                aboutIndex++;
            }

            workSheet.Cells.Columns.AutoFit();

            //fill PDO sheet
            workSheet = workBook.Sheets.Add() as Excel.Worksheet;
            workSheet.Name = "Pdo Configuration";
            // pdoElement needs at least 16 entries: 0–7 are receive PDOs and 8–15 transmit PDOs.
            // PDO i takes a 4-column block starting at column 4i + 1, three used and one spacer.
            for (int i = 0; i < 8; i++)
            {
                workSheet.Cells[1, i * 4 + 1] = "Rx PDO " + i;
                workSheet.Cells[2, i * 4 + 1] = "Enabled";
                workSheet.Cells[2, i * 4 + 2] = deviceNode.pdoElement[i].enabled;
                workSheet.Cells[3, i * 4 + 1] = "Event Timer";
                workSheet.Cells[3, i * 4 + 2] = deviceNode.pdoElement[i].timer;
                workSheet.Cells[4, i * 4 + 1] = "Transmission Type";
                // Only 0 selects the first label; any other transmission type is written as
                // "Asynchronous", and likewise any frame type other than 0 is written as 29-bit.
                workSheet.Cells[4, i * 4 + 2] = deviceNode.pdoElement[i].transmissionType == 0 ? "On Sinch" : "Asynchronous";
                workSheet.Cells[5, i * 4 + 1] = "Frame Type";
                workSheet.Cells[5, i * 4 + 2] = deviceNode.pdoElement[i].frameType == 0 ? "11 bit CAN-ID" : "29 bit CAN-ID";
                workSheet.Cells[6, i * 4 + 1] = "COB-ID";
                // X2 pads to at least two hex digits, so 5 becomes "0x05" and 0x181 becomes
                // "0x181".
                workSheet.Cells[6, i * 4 + 2] = "0x" + deviceNode.pdoElement[i].id.ToString("X2");
                workSheet.Cells[8, i * 4 + 1] = "Index";
                workSheet.Cells[8, i * 4 + 2] = "Parameter Name";
                workSheet.Cells[8, i * 4 + 3] = "Type";

                // Receive mappings start at row 9; the transmit section begins at row 19, leaving
                // rows 9–18 for ten mappings.
                for (int j = 0; j < deviceNode.pdoElement[i].pdoMappingParams.Count; j++)
                {
                    workSheet.Cells[9 + j, i * 4 + 1] = deviceNode.pdoElement[i].pdoMappingParams[j].IndexValue;
                    workSheet.Cells[9 + j, i * 4 + 2] = deviceNode.pdoElement[i].pdoMappingParams[j].ParameterName;
                    workSheet.Cells[9 + j, i * 4 + 3] = deviceNode.pdoElement[i].pdoMappingParams[j].DataType;

                }
            }

            // Transmit PDOs reuse the receive layout shifted down 18 rows: title 19, settings
            // 20–24, headings 26, mappings from 27.
            for (int i = 0; i < 8; i++)
            {
                workSheet.Cells[19, i * 4 + 1] = "Tx PDO " + i;
                workSheet.Cells[20, i * 4 + 1] = "Enabled";
                workSheet.Cells[20, i * 4 + 2] = deviceNode.pdoElement[i + 8].enabled;
                workSheet.Cells[21, i * 4 + 1] = "Event Timer";
                workSheet.Cells[21, i * 4 + 2] = deviceNode.pdoElement[i + 8].timer;
                workSheet.Cells[22, i * 4 + 1] = "Transmission Type";
                workSheet.Cells[22, i * 4 + 2] = deviceNode.pdoElement[i + 8].transmissionType == 0 ? "On Sinch" : "Asynchronous";
                workSheet.Cells[23, i * 4 + 1] = "Frame Type";
                workSheet.Cells[23, i * 4 + 2] = deviceNode.pdoElement[i + 8].frameType == 0 ? "11 bit CAN-ID" : "29 bit CAN-ID";
                workSheet.Cells[24, i * 4 + 1] = "COB-ID";
                workSheet.Cells[24, i * 4 + 2] = "0x" + deviceNode.pdoElement[i + 8].id.ToString("X2");
                workSheet.Cells[26, i * 4 + 1] = "Index";
                workSheet.Cells[26, i * 4 + 2] = "Parameter Name";
                workSheet.Cells[26, i * 4 + 3] = "Type";

                for (int j = 0; j < deviceNode.pdoElement[i + 8].pdoMappingParams.Count; j++)
                {
                    workSheet.Cells[27 + j, i * 4 + 1] = deviceNode.pdoElement[i + 8].pdoMappingParams[j].IndexValue;
                    workSheet.Cells[27 + j, i * 4 + 2] = deviceNode.pdoElement[i + 8].pdoMappingParams[j].ParameterName;
                    workSheet.Cells[27 + j, i * 4 + 3] = deviceNode.pdoElement[i + 8].pdoMappingParams[j].DataType;
                }
            }
            //title row style
            workSheet.Cells[1, 1].EntireRow.Font.Bold = true;
            workSheet.Cells[8, 1].EntireRow.Font.Bold = true;
            workSheet.Cells[19, 1].EntireRow.Font.Bold = true;
            workSheet.Cells[26, 1].EntireRow.Font.Bold = true;

            workSheet.Cells.Columns.AutoFit();

            // The active sheet is the last one added, Pdo Configuration, so it opens with A1
            // selected.
            ExcelProvider.workBook.ActiveSheet.Range["A1"].Select();
        }


        public static void FillXlsClassic(DeviceNode deviceNode, List<MyTreeNode> treeParamsTable)
        {
            Excel.Worksheet workSheet = workBook.Sheets.Add() as Excel.Worksheet;
            workSheet.Name = "Parameters";
            // Indexed directly by IdMenu, so IdMenu values run from 1 to the classic dictionary's
            // count.
            int[] row = new int[Globals.classicMenuDictionary.Count + 1];
            foreach (DeviceElement element in deviceNode.deviceElements)
            {
                // Each menu gets 5 columns: N° at column - 1, then name, value and unit, plus a
                // spacer. IdMenu 1 puts the name in column 2 and N° in column 1; IdMenu 2 uses
                // columns 6–10.
                int column = 2 + 5 * (element.IdMenu - 1);
                if (workSheet.Cells[1, column].Value2 == null)
                {
                    // Row 1 holds the menu title from the first tree node with this IdMenu, row 2
                    // the headings, and data starts at row 3.
                    workSheet.Cells[1, column] = treeParamsTable.Find(x => (x.IdMenu == element.IdMenu)).Text;
                    workSheet.Cells[1, column].EntireRow.Font.Color = Excel.XlRgbColor.rgbBlue;
                    workSheet.Cells[1, column].EntireRow.Font.Bold = true;
                    workSheet.Cells[2, column - 1] = "N°";
                    workSheet.Cells[2, column] = "Parameter Name";
                    workSheet.Cells[2, column + 1] = "Value";
                    workSheet.Cells[2, column + 2] = "Unit";
                    workSheet.Cells[2, column].EntireRow.Font.Bold = true;
                    row[element.IdMenu] = 3;
                }
                // The running number is row minus 2, so each block counts 1, 2, 3 downward.
                workSheet.Cells[row[element.IdMenu], column - 1] = row[element.IdMenu] - 2;
                workSheet.Cells[row[element.IdMenu], column] = element.ParameterName;
                workSheet.Cells[row[element.IdMenu], column + 1] = Math.Round(Convert.ToDecimal(element.ParameterValue), 2);
                workSheet.Cells[row[element.IdMenu], column + 2] = element.Units;
                row[element.IdMenu]++;
            }

            // The loop stops at i = 2, so the first block is never removed even when empty; i = 2
            // tests the N° cell in column 6 and deletes columns 6–10.
            for (int i = Globals.classicMenuDictionary.Count; i > 1; i--)
            {
                if (workSheet.Cells[3, i * 5 - 4].Value2 == null)
                {
                    workSheet.Range[workSheet.Cells[1, i * 5 - 4], workSheet.Cells[1, i * 5]].Cells.EntireColumn.Delete();
                }
            }
            // Starting far right on the heading row, End(xlToLeft) finds the last filled heading
            // and + 2 leaves one blank column, e.g. a last "Unit" in column 9 puts the About table
            // at column 11.
            int index = workSheet.Cells[2, (Globals.classicMenuDictionary.Count) * 20].End(Excel.XlDirection.xlToLeft).Column + 2;
            workSheet.Cells[1, index + 1] = "About";
            workSheet.Cells[2, index] = "index";
            workSheet.Cells[2, index + 1] = "Description";
            workSheet.Cells[2, index + 2] = "Value";
            //about
            int aboutIndex = 1;
            foreach (AboutElement elem in deviceNode.aboutElement)
            {
                workSheet.Cells[aboutIndex + 2, index] = aboutIndex;
                workSheet.Cells[aboutIndex + 2, index + 1] = elem.Key;
                workSheet.Cells[aboutIndex + 2, index + 2] = elem.Value;
                aboutIndex++;
            }
            // Widths are fitted after the About table is written so both the parameter blocks and
            // the About columns are sized.
            workSheet.Cells.Columns.AutoFit();
        }

    }
}
