/*
 * Drives the shared main form the way its tool bar and node rows do, and checks the jobs on
 * parameter files: open, save, clone, export, compare, tile and close. Each test saves a DCF or
 * .renvarel from a simulated device on COM3, opens it as a node, raises the EventHandlers
 * delegates or clicks controls, then asserts on Globals.globalDeviceList, the section tables, the
 * message label or the written files. Controls are only touched inside Ui.Run or Ui.Get. Calls
 * that raise a modal dialog are posted with Ui.Post so the test can then answer the dialog. The
 * form and device list are shared, so each test closes every node it opened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalveRix.UserControls;
using ClassicSwProvider;
using IniParser.Model;
using Xunit;

namespace CalveRix.Tests
{
    /// <summary>The jobs on files and parameter tables, raised as the tool bar and the node rows raise them.</summary>
    public class FileJobsTests
    {
        /// <summary>
        /// One form serves every test, so tables, nodes and panel layout left by one test are seen
        /// by the next.
        /// </summary>
        static MainForm App => TestEnv.App;

        /// <summary>
        /// Tests that look at ParamUsrControl tables call this first so the parameter section is
        /// the one shown.
        /// </summary>
        static void Parameters()
        {
            Ui.Run(() =>
            {
                ((Button)App.Controls.Find("btnParameters", true)[0]).PerformClick();
                App.Controls.Find("btnParameters", true)[0].Focus();
            });
        }

        static Control MessageLabel()
        {
            // Find searches nested controls; indexing [0] throws if the label is missing, which
            // fails the test there.
            return App.Controls.Find("lblMessage", true)[0];
        }

        static ParamTableUsrControl Table(DeviceNode node)
        {
            // Single also asserts that each node has exactly one parameter table; none or two
            // throws.
            return App.ParamUsrControl.Panel2.Controls.OfType<ParamTableUsrControl>().Single(x => x.IdNode == node.idNode);
        }

        static DataGridView Grid(DeviceNode node)
        {
            return (DataGridView)Table(node).Controls.Find("dgvParams", true)[0];
        }

        static TreeView Tree(DeviceNode node)
        {
            return (TreeView)Table(node).Controls.Find("treeParams", true)[0];
        }

        static DataGridViewRow Row(DeviceNode node, string index)
        {
            // First throws when no row carries that index, so a wrong index fails at the lookup
            // rather than at a later assert.
            return Grid(node).Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["IndexValue"].Value == index);
        }

        /// <summary>
        /// Types into the value cell through the grid's own editor and commits with EndEdit, so the
        /// grid's edit path runs. The stored value need not equal the typed text: 2555 typed in the
        /// save test is read back as 2550.
        /// </summary>
        static void Edit(DeviceNode node, string index, string text)
        {
            Ui.Run(() =>
            {
                DataGridView grid = Grid(node);
                grid.CurrentCell = Row(node, index).Cells["ParameterValue"];
                grid.BeginEdit(false);
                grid.EditingControl.Text = text;
                grid.EndEdit();
            });
        }

        /// <summary>
        /// Only for nodes without unsaved changes; a modified node raises a question, which
        /// CloseModified answers.
        /// </summary>
        static void Close(params DeviceNode[] nodes)
        {
            foreach (DeviceNode node in nodes)
                Ui.Run(() => EventHandlers.onNodeCloseClick?.Invoke(node.idNode, EventArgs.Empty));
        }

        /// <summary>Closes a node with unsaved changes, answering the question with OK.</summary>
        static void CloseModified(DeviceNode node)
        {
            // Posted rather than run, so this thread can go on to answer the question the handler
            // raises.
            Ui.Post(() => EventHandlers.onNodeCloseClick?.Invoke(node.idNode, EventArgs.Empty));
            Ui.Answer(DialogResult.OK);
            // The result of the wait is not asserted here; callers that care check the list
            // themselves.
            Ui.WaitFor(() => !Globals.globalDeviceList.Contains(node));
        }

        /// <summary>Types the path into the open file dialog's file name box and accepts it.</summary>
        static void AnswerFileDialog(string path)
        {
            // Only the dialog's direct children are searched: the editable drop-down is taken as
            // the file name box, and the first button labelled Save or Open accepts it.
            Form dialog = Ui.Dialog();
            Ui.Run(() =>
            {
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
        }

        /// <summary>A .renvarel saved from the simulated classic node.</summary>
        static string SavedRenvarel(string name)
        {
            RENVARELData data = new RENVARELData();
            string error = "";
            // A non-zero return is a failure, with the reason left in error.
            if (providers.ComProvider.FetchDeviceClassic("COM3", "7", ref data, ref error) != 0)
                throw new Exception(error);
            string file = TestEnv.TempFile(name);
            // The node carries only the fetched classic data and an empty element list; the file
            // is written from that data.
            IOProvider.SaveFileToDisk(new DeviceNode { renvarelData = data, deviceElements = new List<DeviceElement>() }, file);
            return file;
        }

        /// <summary>Lets Mono's X11 driver take the window moves just made before the next one (it
        /// applies late size notifications over newer bounds).</summary>
        static void Settle()
        {
            // The empty Run after the sleep makes this wait until the UI thread has taken the
            // lambda, so bounds are read after the queued moves.
            System.Threading.Thread.Sleep(300);
            Ui.Run(() => { });
        }

        static bool HasTable(ContainerUsrControl section, DeviceNode node)
        {
            // CommonUsrControl is matched, so the same check works for the parameter, PDO and log
            // sections.
            return Ui.Get(() => section.Panel2.Controls.OfType<CommonUsrControl>().Any(x => x.IdNode == node.idNode));
        }

        [Fact]
        public void OpenMakesFileNodesWithTheirTablesAndWarnsOnASecondOpen()
        {
            Parameters();
            string dcf = TestEnv.SavedDcf("5", "files-open.dcf");
            DeviceNode node = TestEnv.Open(dcf);
            // File nodes have nodeType 0 here; the scanned online nodes in the tests below have
            // nodeType 1.
            Assert.Equal(0, node.nodeType);
            Assert.Equal("5", node.canNode);
            Assert.True(HasTable(App.ParamUsrControl, node));
            Assert.True(HasTable(App.PdoUsrControl, node));
            Assert.True(HasTable(App.LogViewerUsrControl, node));
            // The row description shows only the file name, not the full path.
            Assert.Equal("files-open.dcf", Ui.Get(() => App.DevicesUsrControl.GetNodeList().Single(x => x.IdNode == node.idNode).LblDescription.Text));

            // A second open of the same path adds no node; the message label shows the path
            // followed by str00007 on a LemonChiffon background.
            Ui.Run(() => EventHandlers.onBtnOpenClick?.Invoke(dcf, EventArgs.Empty));
            Assert.Single(Globals.globalDeviceList, x => x.fileName == dcf);
            Assert.Equal(dcf + " " + Properties.Resources.str00007, Ui.Get(() => MessageLabel().Text));
            Assert.Equal(Color.LemonChiffon, Ui.Get(() => MessageLabel().BackColor));

            // A classic file opens as version 1 with a parameter table but no PDO table.
            DeviceNode classic = TestEnv.Open(SavedRenvarel("files-open.renvarel"));
            Assert.Equal(1, classic.version);
            Assert.Contains(classic.deviceElements, x => x.IndexValue == "1050" && x.ParameterName == "Maximum speed");
            Assert.True(HasTable(App.ParamUsrControl, classic));
            Assert.False(HasTable(App.PdoUsrControl, classic));
            Close(node, classic);
        }

        [Fact]
        public void DcfWithABadHashOpensReadOnlyAndAForeignFileShowsTheError()
        {
            Parameters();
            string file = TestEnv.SavedDcf("5", "files-corrupted.dcf");
            // One stored value is changed after saving, so the file no longer matches what it was
            // saved with and loads as corrupted.
            File.WriteAllText(file, File.ReadAllText(file).Replace("ParameterValue = 0xBB8", "ParameterValue = 0xBB9"));
            DeviceNode node = TestEnv.Open(file);
            Assert.True(node.corrupted);
            Assert.EndsWith("(corrupted)", Ui.Get(() => Table(node).LblTitle.Text));
            // Cells of a corrupted table are read-only, so its values cannot be edited.
            Assert.True(Ui.Get(() => Row(node, "0x2000").Cells["ParameterValue"].ReadOnly));

            string foreign = TestEnv.TempFile("files-foreign.dcf");
            File.WriteAllText(foreign, "this is not a parameter file");
            // A file that is not a parameter file adds no node and only sets the message to
            // str00005.
            Ui.Run(() => EventHandlers.onBtnOpenClick?.Invoke(foreign, EventArgs.Empty));
            Assert.DoesNotContain(Globals.globalDeviceList, x => x.fileName == foreign);
            Assert.Equal(Properties.Resources.str00005, Ui.Get(() => MessageLabel().Text));
            Close(node);
        }

        [Fact]
        public void EnumComboDescriptionAndSynchronisedNavigation()
        {
            Parameters();
            DeviceNode first = TestEnv.Open(TestEnv.SavedDcf("5", "files-enum.dcf"));
            DeviceNode second = TestEnv.Open(TestEnv.SavedDcf("6", "files-synch.dcf"));
            // The combo editor opens on "1: Normal". Picking item 2 stores 2f in the element and
            // the cell shows "2: Sport", so the item position and the stored value agree here.
            string opened = Ui.Get(() =>
            {
                DataGridView grid = Grid(first);
                grid.CurrentCell = Row(first, "0x2003").Cells["ParameterValue"];
                grid.BeginEdit(false);
                ComboBox combo = (ComboBox)grid.EditingControl;
                string text = combo.Text;
                combo.SelectedIndex = 2;
                grid.EndEdit();
                return text;
            });
            Assert.Equal("1: Normal", opened);
            Assert.Equal(2f, first.deviceElements.First(x => x.IndexValue == "0x2003").ParameterValue);
            Assert.Equal("2: Sport", Ui.Get(() => Row(first, "0x2003").Cells["ParameterValue"].FormattedValue));
            // The description box follows the row being edited.
            Assert.StartsWith("Drive mode", Ui.Get(() => Table(first).Controls.Find("txtDescription", true)[0].Text));

            CheckBox synch = Ui.Get(() => (CheckBox)App.DevicesUsrControl.Controls.Find("chkSynchNavigation", true)[0]);
            try
            {
                // With synchronised navigation on, selecting a path in the first tree selects the
                // same path in the second, both for a submenu and for a top menu.
                Ui.Run(() => synch.Checked = true);
                Ui.Run(() => Tree(first).SelectedNode = Tree(first).Nodes[1].Nodes[1]);
                Assert.Equal(@"2 Communication\2.2 PDO", Ui.Get(() => Tree(second).SelectedNode.FullPath));
                Ui.Run(() => Tree(first).SelectedNode = Tree(first).Nodes[0]);
                Assert.Equal("1 Drive", Ui.Get(() => Tree(second).SelectedNode.FullPath));
            }
            finally
            {
                // Unchecked in finally so later tests do not navigate tables together.
                Ui.Run(() => synch.Checked = false);
            }
            // The combo edit marked the first node modified, so its close needs the question
            // answered.
            CloseModified(first);
            Close(second);
        }

        [Fact]
        public void PlaceholderRowsStayLocked()
        {
            Parameters();
            string file = TestEnv.SavedDcf("5", "files-gap.dcf");
            IniData ini = null;
            bool corrupted = false;
            RENVARELData renvarel = new RENVARELData();
            int version = -1;
            // The file is loaded back into IniData, changed, and saved again through dcfData with
            // an empty element list.
            IOProvider.LoadFileFromDisk(ref ini, file, ref corrupted, ref renvarel, ref version);
            ini.Sections.RemoveSection("2002");
            // A gap in the item numbers of the PDO submenu, whose rows follow 0x2A06 (0 here).
            ini["1400sub5"]["DMCxyz ItemNo"] = "3";
            IOProvider.SaveFileToDisk(new DeviceNode { dcfData = ini, deviceElements = new List<DeviceElement>() }, file);

            DeviceNode node = TestEnv.Open(file);
            Assert.False(node.corrupted);
            // Rows whose AuthCode is -1 are the placeholders; the array compare asserts both that
            // there are exactly two and that both are read-only.
            Assert.Equal(new[] { true, true }, Ui.Get(() => Grid(node).Rows.Cast<DataGridViewRow>().Where(r => r.Cells["AuthCode"].Value.ToString() == "-1").Select(r => r.Cells["ParameterValue"].ReadOnly).ToArray()));

            // Changing 0x2A06 reloads the PDO rows of its submenu from the file data.
            Ui.Run(() => Tree(node).SelectedNode = Tree(node).Nodes[1].Nodes[1]);
            // After 0x2A06 is set to 1, the 0x1400 row shows 100.
            Edit(node, "0x2A06", "1");
            Assert.Equal(100f, Convert.ToSingle(Ui.Get(() => Row(node, "0x1400").Cells["ParameterValue"].Value)));
            CloseModified(node);
        }

        [Fact]
        public void SaveAndSaveAllWriteFilesThatOpenAgainWithTheirValues()
        {
            Parameters();
            DeviceNode dcf = TestEnv.Open(TestEnv.SavedDcf("5", "files-save.dcf"));
            Edit(dcf, "0x2000", "2555");
            // Saving one node clears its modified flag and keeps the file name as its description.
            Ui.Run(() => EventHandlers.onSaveClick?.Invoke(dcf.idNode, EventArgs.Empty));
            Assert.False(dcf.modifiedParam);
            Assert.Equal("files-save.dcf", Ui.Get(() => App.DevicesUsrControl.GetNodeList().Single(x => x.IdNode == dcf.idNode).LblDescription.Text));

            DeviceNode classic = TestEnv.Open(SavedRenvarel("files-save.renvarel"));
            Edit(classic, "1050", "312");
            // Save all, raised with a null sender, also writes the classic node and sets str00008.
            Ui.Run(() => EventHandlers.onBtnSaveAllClick?.Invoke(null, EventArgs.Empty));
            Assert.Equal(Properties.Resources.str00008, Ui.Get(() => MessageLabel().Text));
            // The node objects keep their fileName after closing, which the reopen below uses.
            Close(dcf, classic);

            DeviceNode dcfAgain = TestEnv.Open(dcf.fileName);
            Assert.False(dcfAgain.corrupted);
            // The 2555 typed above comes back as 2550 from the saved file.
            Assert.Equal(2550f, dcfAgain.deviceElements.First(x => x.IndexValue == "0x2000").ParameterValue);
            DeviceNode classicAgain = TestEnv.Open(classic.fileName);
            Assert.Equal(312f, classicAgain.deviceElements.First(x => x.IndexValue == "1050").ParameterValue);
            Close(dcfAgain, classicAgain);
        }

        [Fact]
        public void CloneAndSaveFileOfAnOnlineNodeWriteFilesThatOpenAsFileNodes()
        {
            Parameters();
            DeviceNode source = TestEnv.Open(TestEnv.SavedDcf("6", "files-clone-source.dcf"));
            string clone = TestEnv.TempFile("files-clone.dcf");
            // The clone takes its path from the file dialog and opens as a new node with that file
            // name and the source's node number 6.
            Ui.Post(() => EventHandlers.onCloneClick?.Invoke(source.idNode, EventArgs.Empty));
            AnswerFileDialog(clone);
            Assert.True(Ui.WaitFor(() => Globals.globalDeviceList.Exists(x => x.fileName == clone)));
            DeviceNode cloned = Globals.globalDeviceList.Find(x => x.fileName == clone);
            Assert.False(cloned.corrupted);
            Assert.Equal("6", cloned.canNode);

            Ui.Run(() => EventHandlers.onBtnScanClick?.Invoke(null, EventArgs.Empty));
            // Scanning runs until readingStatus returns to 0 and online node 5 is listed, allowing
            // up to 20 seconds.
            Assert.True(Ui.WaitFor(() => Globals.readingStatus == 0 && Globals.globalDeviceList.Exists(x => x.nodeType == 1 && x.canNode == "5"), 20000));
            DeviceNode online = Globals.globalDeviceList.Find(x => x.nodeType == 1 && x.canNode == "5");
            // Save to file is used only after the download has set downloadStatus to 1.
            Ui.Run(() => EventHandlers.onDownloadClick?.Invoke(online.idNode, EventArgs.Empty));
            Assert.True(Ui.WaitFor(() => online.downloadStatus == 1, 20000));
            string saved = TestEnv.TempFile("files-online.dcf");
            Ui.Post(() => EventHandlers.onSaveToFileClick?.Invoke(online.idNode, EventArgs.Empty));
            AnswerFileDialog(saved);
            // Both save to file and export end with a message ending in str00012, which is what
            // the wait looks for.
            Assert.True(Ui.WaitFor(() => MessageLabel().Text.EndsWith(Properties.Resources.str00012)));
            DeviceNode reopened = TestEnv.Open(saved);
            // The file written from the online node opens as an uncorrupted file node with node
            // number 5.
            Assert.False(reopened.corrupted);
            Assert.Equal("5", reopened.canNode);
            Close(source, cloned, reopened);
        }

        [Fact]
        public void ExportToExcelWritesTheThreeSheetsWithTheNodesValues()
        {
            Parameters();
            DeviceNode node = TestEnv.Open(TestEnv.SavedDcf("5", "files-excel.dcf"));
            string xlsx = TestEnv.TempFile("files-excel.xlsx");
            Ui.Post(() => EventHandlers.onExportClick?.Invoke(node.idNode, EventArgs.Empty));
            AnswerFileDialog(xlsx);
            Assert.True(Ui.WaitFor(() => MessageLabel().Text.EndsWith(Properties.Resources.str00012)));
            // The export is checked as text: bracketed sheet names followed by tab-separated rows.
            string text = File.ReadAllText(xlsx);
            // Formatted with the invariant culture so the expected line uses a dot for decimals on
            // any machine.
            decimal speed = (decimal)node.deviceElements.First(x => x.IndexValue == "0x2000").ParameterValue;
            Assert.Contains("[Parameters]", text);
            // Columns are menu, submenu (empty here), index, subindex, name, value and unit.
            Assert.Contains("Drive\t\t0x2000\t0x00\tMaximum speed\t" + speed.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\trpm", text);
            Assert.Contains("[About]", text);
            Assert.Contains("Serial number\t24050005", text);
            Assert.Contains("[Pdo Configuration]", text);
            Assert.Contains("0x185", text);
            Close(node);
        }

        [Fact]
        public void ExportToExcelOfAClassicTableAndOfATableWhoseFirstMenuIsEmpty()
        {
            Parameters();
            DeviceNode classic = TestEnv.Open(SavedRenvarel("files-excel.renvarel"));
            string xlsx = TestEnv.TempFile("files-excel-classic.xlsx");
            Ui.Post(() => EventHandlers.onExportClick?.Invoke(classic.idNode, EventArgs.Empty));
            AnswerFileDialog(xlsx);
            Assert.True(Ui.WaitFor(() => MessageLabel().Text.EndsWith(Properties.Resources.str00012)));
            // Menu 2, the last of the classic dictionary, has its block.
            Assert.Contains("\t1\tCAN node number\t7\t-", File.ReadAllText(xlsx));

            // The parameters of menu 1 moved to menu 2: the empty block goes, menu 2 starts at column 1.
            IniData ini = new IniData();
            string error = "";
            // Every section of menu 1 is moved to menu 2, submenu 1, leaving menu 1 with no
            // parameters.
            Assert.Equal(0, providers.ComProvider.FetchDevice("COM3", "5", ref ini, ref error));
            foreach (SectionData section in ini.Sections.Where(x => x.Keys["DMCxyz MenuNo"] == "1"))
            {
                section.Keys["DMCxyz MenuNo"] = "2";
                section.Keys["DMCxyz SubMenuNo"] = "1";
            }
            string file = TestEnv.TempFile("files-excel-nomenu1.dcf");
            IOProvider.SaveFileToDisk(new DeviceNode { dcfData = ini, deviceElements = new List<DeviceElement>() }, file);
            DeviceNode node = TestEnv.Open(file);
            xlsx = TestEnv.TempFile("files-excel-nomenu1.xlsx");
            Ui.Post(() => EventHandlers.onExportClick?.Invoke(node.idNode, EventArgs.Empty));
            AnswerFileDialog(xlsx);
            Assert.True(Ui.WaitFor(() => MessageLabel().Text.EndsWith(Properties.Resources.str00012)));
            // The leading newline makes sure the row starts a line, with menu 2 in the first
            // column.
            Assert.Contains("\n2 Communication\t2.1 CAN bus\t0x2000\t0x00\tMaximum speed\t", File.ReadAllText(xlsx));
            Close(classic, node);
        }

        [Fact]
        public void ExportEdsCopiesTheObjectDictionary()
        {
            string eds = TestEnv.TempFile("files-export.eds");
            // No node is involved: the written EDS must equal the dictionary file in the data
            // folder, and the message must be exactly str00097.
            Ui.Post(() => EventHandlers.onBtnExportEDS?.Invoke(null, EventArgs.Empty));
            AnswerFileDialog(eds);
            Assert.True(Ui.WaitFor(() => MessageLabel().Text == Properties.Resources.str00097));
            Assert.Equal(File.ReadAllText(TestEnv.DataFolder + @"dictionaries\RENVAREL_ObjectDictionary.eds"), File.ReadAllText(eds));
        }

        [Fact]
        public void CompareColoursTheCellsThatDiffer()
        {
            Parameters();
            string file = TestEnv.SavedDcf("5", "files-compare.dcf");
            string copy = TestEnv.TempFile("files-compare-copy.dcf");
            // The copy starts identical; only 0x2000 of the second node is then changed.
            File.Copy(file, copy);
            DeviceNode first = TestEnv.Open(file);
            DeviceNode second = TestEnv.Open(copy);
            Edit(second, "0x2000", "2000");
            try
            {
                Ui.Run(() =>
                {
                    // Each compare label gets a drop carrying the node's id and file name, as
                    // dragging a node row onto it would; then Compare runs.
                    foreach (var drop in new[] { Tuple.Create("lblCompareFirst", first), Tuple.Create("lblCompareSecond", second) })
                        Ui.Raise(App.DevicesUsrControl.Controls.Find(drop.Item1, true)[0], "OnDragDrop", new DragEventArgs(
                            new DataObject(new MyListNode.DragNode(drop.Item2.idNode, drop.Item2.fileName)), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                    ((Button)App.DevicesUsrControl.Controls.Find("btnCompare", true)[0]).PerformClick();
                });
                // The differing cell turns Orange in both tables, an equal cell stays Black, and
                // only the tree menu holding the difference turns Orange.
                Assert.Equal(Color.Orange, Ui.Get(() => Row(first, "0x2000").Cells[1].Style.ForeColor));
                Assert.Equal(Color.Orange, Ui.Get(() => Row(second, "0x2000").Cells[1].Style.ForeColor));
                Assert.Equal(Color.Black, Ui.Get(() => Row(first, "0x2001").Cells[1].Style.ForeColor));
                Assert.Equal(Color.Orange, Ui.Get(() => Tree(first).Nodes[0].ForeColor));
                Assert.Equal(Color.Black, Ui.Get(() => Tree(first).Nodes[1].ForeColor));
                // Compare leaves only the two compared tables visible.
                Assert.True(Ui.Get(() => App.ParamUsrControl.Panel2.Controls.OfType<ParamTableUsrControl>().All(x => x.Visible == (x.IdNode == first.idNode || x.IdNode == second.idNode))));
            }
            finally
            {
                // In finally the compare is cleared and every table is shown again, since later
                // tests expect visible tables.
                Ui.Run(() =>
                {
                    ((Button)App.DevicesUsrControl.Controls.Find("btnClearCompare", true)[0]).PerformClick();
                    foreach (ParamTableUsrControl table in App.ParamUsrControl.Panel2.Controls.OfType<ParamTableUsrControl>())
                        table.Visible = true;
                });
            }
            Close(first);
            // The second node was edited, so its close needs the question answered.
            CloseModified(second);
        }

        [Fact]
        public void TablesTileMoveResizeExpandHideAndShowAgain()
        {
            Parameters();
            DeviceNode first = TestEnv.Open(TestEnv.SavedDcf("5", "files-tile5.dcf"));
            DeviceNode second = TestEnv.Open(TestEnv.SavedDcf("6", "files-tile6.dcf"));
            ParamTableUsrControl a = Ui.Get(() => Table(first));
            ParamTableUsrControl b = Ui.Get(() => Table(second));
            Panel panel = App.ParamUsrControl.Panel2;

            Ui.Run(() => EventHandlers.onBtnTileVerticalClick?.Invoke(null, EventArgs.Empty));
            // Vertical tiling gives full height and equal widths side by side; horizontal gives
            // full width stacked; grid gives equal sizes at different places.
            Assert.True(Ui.Get(() => a.Top == 0 && a.Height == panel.Height && a.Width == b.Width && a.Left != b.Left));
            Ui.Run(() => EventHandlers.onBtnTileHorizontalClick?.Invoke(null, EventArgs.Empty));
            Assert.True(Ui.Get(() => a.Left == 0 && a.Width == panel.Width && a.Height == b.Height && a.Top != b.Top));
            Ui.Run(() => EventHandlers.onBtnGridClick?.Invoke(null, EventArgs.Empty));
            Assert.True(Ui.Get(() => a.Size == b.Size && a.Location != b.Location));
            // In a panel much wider than tall, the grid puts more views side by side than above each
            // other, whatever other tables are open.
            Ui.Run(() => App.Height -= 500);
            Ui.Run(() => EventHandlers.onBtnGridClick?.Invoke(null, EventArgs.Empty));
            bool wide = Ui.Get(() =>
            {
                Control[] views = panel.Controls.Cast<Control>().Where(c => c.Visible).ToArray();
                return panel.Width > 2 * panel.Height && views.Select(c => c.Left).Distinct().Count() > views.Select(c => c.Top).Distinct().Count();
            });
            // The height is restored before asserting, so a failure does not leave the window
            // shrunk for later tests.
            Ui.Run(() => App.Height += 500);
            Assert.True(wide);

            Ui.Run(() => a.Bounds = new Rectangle(100, 100, 300, 200));
            Settle();
            Ui.Run(() =>
            {
                // The title drag moves the cursor from (500,500) to (480,520), an offset of
                // (-20,+20), so the table at (100,100) ends at (80,120).
                Cursor.Position = new Point(500, 500);
                a.LblTitle_MouseDown(a.LblTitle, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Cursor.Position = new Point(480, 520);
                a.LblTitle_MouseMove(a.LblTitle, new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
                a.LblTitle_MouseUp(a.LblTitle, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            });
            Ui.Run(() =>
            {
                // The resize moves the cursor from (480,520) to (510,530), (+30,+10), so 300x200
                // becomes 330x210.
                a.PicResize_MouseDown(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Cursor.Position = new Point(510, 530);
                a.PicResize_MouseMove(null, new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
                a.PicResize_MouseUp(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            });
            Settle();
            Assert.Equal(new Rectangle(80, 120, 330, 210), Ui.Get(() => a.Bounds));

            // Expand fills the panel; a second click restores the bounds held before expanding.
            Ui.Run(() => a.LblExpand_Click(null, EventArgs.Empty));
            Settle();
            Assert.Equal(Ui.Get(() => new Rectangle(Point.Empty, panel.Size)), Ui.Get(() => a.Bounds));
            Ui.Run(() => a.LblExpand_Click(null, EventArgs.Empty));
            Settle();
            Assert.Equal(new Rectangle(80, 120, 330, 210), Ui.Get(() => a.Bounds));

            // Hiding through lblHide makes the table invisible; double-clicking the node
            // description shows it again.
            Ui.Run(() => Ui.Raise(a.Controls.Find("lblHide", true)[0], "OnClick", EventArgs.Empty));
            Assert.False(Ui.Get(() => a.Visible));
            Ui.Run(() => EventHandlers.onDescriptionDoubleClick?.Invoke(first.idNode, EventArgs.Empty));
            Assert.True(Ui.Get(() => a.Visible));
            Close(first, second);
        }

        [Fact]
        public void ClosingAModifiedFileNodeAsksFirstAndKeepsTheOnlineNodeCount()
        {
            Parameters();
            Ui.Run(() => EventHandlers.onBtnScanClick?.Invoke(null, EventArgs.Empty));
            Assert.True(Ui.WaitFor(() => Globals.readingStatus == 0 && Globals.globalDeviceList.Exists(x => x.nodeType == 1 && x.canNode == "5"), 20000));
            // The count for number 5 is taken with online node 5 present, so closing a file node
            // with the same number must leave it unchanged.
            int count = Globals.canNumbers[5];
            DeviceNode node = TestEnv.Open(TestEnv.SavedDcf("5", "files-close.dcf"));
            Edit(node, "0x2000", "2000");

            Ui.Post(() => EventHandlers.onNodeCloseClick?.Invoke(node.idNode, EventArgs.Empty));
            // Cancel keeps the node; the wait ensures the question has closed before the list is
            // checked.
            Ui.Answer(DialogResult.Cancel);
            Ui.WaitFor(() => !Application.OpenForms.Cast<Form>().Any(f => f.Modal && f.Visible));
            Assert.Contains(node, Globals.globalDeviceList);

            CloseModified(node);
            Assert.DoesNotContain(node, Globals.globalDeviceList);
            // A completed close removes the node from the list, its table and its row.
            Assert.False(HasTable(App.ParamUsrControl, node));
            Assert.DoesNotContain(Ui.Get(() => App.DevicesUsrControl.GetNodeList()), x => x.IdNode == node.idNode);
            Assert.Equal(count, Globals.canNumbers[5]);
        }
    }
}
