/*
 * Runs the PDO configurator through the same handlers and controls that the buttons and tables
 * use. It covers files opened from saved DCFs and the live node "6" on COM3. The helpers post or
 * run handler calls and then poll shared Globals state, readingStatus and globalDeviceList, until
 * a job ends. Until closes each modal question with OK while it waits. The tests that write to the
 * device first fetch node 6 with ComProvider.FetchDevice. Their finally blocks hand that snapshot
 * to Restore, which writes the PDO and settings objects back and rescans, so later tests start
 * from the same device contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CalveRix.providers;
using CalveRix.UserControls;
using IniParser.Model;
using Xunit;

namespace CalveRix.Tests
{
    /// <summary>The PDO configurator jobs, raised as the section buttons, node rows and table controls raise them.</summary>
    public class PdoJobsTests
    {
        static MainForm App => TestEnv.App;

        static PdoJobsTests()
        {
            // The program sizes the fetch buffer from its dictionaries, so it must be started first.
            Assert.NotNull(TestEnv.App);
        }

        /// <summary>
        /// Reads the main window's lblMessage, where the jobs report their outcome. The tests
        /// compare it with resource strings.
        /// </summary>
        static string Message()
        {
            return App.Controls.Find("lblMessage", true)[0].Text;
        }

        /// <summary>
        /// Single throws unless exactly one PdoDetailsUsrControl in Panel2 belongs to the node.
        /// </summary>
        static PdoDetailsUsrControl Table(DeviceNode node)
        {
            return Ui.Get(() => App.PdoUsrControl.Panel2.Controls.OfType<PdoDetailsUsrControl>().Single(x => x.IdNode == node.idNode));
        }

        /// <summary>
        /// Searches child controls at every depth and casts the first match, so a missing name
        /// throws.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        static void SelectPdo(PdoDetailsUsrControl table, int index)
        {
            Ui.Run(() => { TreeView tree = Find<TreeView>(table, "treePdo"); tree.SelectedNode = tree.Nodes[index]; });
        }

        static void SetIdType(PdoDetailsUsrControl table, int idType)
        {
            Ui.Run(() => Find<ComboBox>(table, "cmbIdType").SelectedIndex = idType);
        }

        /// <summary>Drops the variables list's entry for the index onto the mapping grid.</summary>
        static void Drop(PdoDetailsUsrControl table, string index)
        {
            Ui.Run(() =>
            {
                ListView list = Find<ListView>(App.PdoUsrControl.Panel3, "lvVariables");
                object param = list.Items.Cast<ListViewItem>().First(x => x.Text == index).Tag;
                Ui.Raise(Find<DataGridView>(table, "dgvMapping"), "OnDragDrop", new DragEventArgs(new DataObject(param), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            });
        }

        /// <summary>Waits for the condition, answering OK to the questions the program asks meanwhile.</summary>
        static bool Until(Func<bool> done)
        {
            return Ui.WaitFor(() =>
            {
                // Only the most recently opened visible modal form is answered on each poll. The
                // condition is tested only when no such form is open.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (dialog == null)
                    return done();
                dialog.DialogResult = DialogResult.OK;
                dialog.Close();
                // Returning false after closing a dialog keeps the wait going, so each later
                // question is answered on a later poll.
                return false;
            }, 20000);
        }

        static void Rescan(string canNode)
        {
            Ui.Post(() => EventHandlers.onBtnScanClick?.Invoke(null, EventArgs.Empty));
            // The scan counts as finished only when reading has stopped and a node of type 1 with
            // that number is listed with downloadStatus 0, that is, found but not yet read.
            Assert.True(Until(() => Globals.readingStatus == 0 && Globals.globalDeviceList.Exists(x => x.nodeType == 1 && x.canNode == canNode && x.downloadStatus == 0)));
        }

        static void Close(DeviceNode node)
        {
            // The node's idNode is passed as the sender, the way the node row raises it. The
            // wait's result is not asserted, so a close that never completes ends only when the
            // limit runs out.
            Ui.Post(() => EventHandlers.onNodeCloseClick?.Invoke(node.idNode, EventArgs.Empty));
            Until(() => !Globals.globalDeviceList.Contains(node));
        }

        static DeviceNode ReadOnline(string canNode)
        {
            Rescan(canNode);
            // Rescan has just asserted that a node with this number and type 1 exists, so Find
            // returns it.
            DeviceNode node = Globals.globalDeviceList.Find(x => x.nodeType == 1 && x.canNode == canNode);
            Ui.Run(() => EventHandlers.onDownloadClick?.Invoke(node.idNode, EventArgs.Empty));
            // downloadStatus 1 together with readingStatus 0 marks a finished read of the node.
            Assert.True(Ui.WaitFor(() => node.downloadStatus == 1 && Globals.readingStatus == 0, 20000));
            return node;
        }

        static IniData Fetch(string canNode)
        {
            IniData ini = new IniData();
            string error = "";
            // A return of 0 is treated as success, and the ini is filled through the ref
            // parameter.
            Assert.Equal(0, ComProvider.FetchDevice("COM3", canNode, ref ini, ref error));
            return ini;
        }

        static uint Value(IniData ini, string section)
        {
            // The ParameterValue key is parsed as hex.
            return UtilityFunctions.HexToUInt(ini[section]["ParameterValue"]);
        }

        /// <summary>Writes the node's PDO objects, 0x2A03, 0x2A06 and 0x2803 back as they were, and scans so no node stays read.</summary>
        static void Restore(string canNode, IniData original)
        {
            List<ComDataElement> list = new List<ComDataElement>();
            foreach (SectionData section in original.Sections)
            {
                string name = section.SectionName;
                // Only sections whose names start with 14, 16, 18 or 1A are kept, plus the exact
                // names 2A03, 2A06 and 2803. These are the objects the tests change.
                if (!new[] { "14", "16", "18", "1A" }.Contains(name.Substring(0, 2)) && name != "2A03" && name != "2A06" && name != "2803")
                    continue;
                // A name is split at "sub". For example, "1800sub5" gives sub 4, index "0x1800"
                // and subIndex "0x5", while "2A06" has no "sub" and gives index "0x2A06" with
                // subIndex "0x0".
                int sub = name.IndexOf("sub");
                list.Add(new ComDataElement
                {
                    index = "0x" + (sub < 0 ? name : name.Substring(0, sub)),
                    subIndex = "0x" + (sub < 0 ? "0" : name.Substring(sub + 3)),
                    value = section.Keys["ParameterValue"]
                });
            }
            List<ErrDataType> errors = new List<ErrDataType>();
            Assert.Equal(0, ComProvider.WriteDevice("COM3", canNode, list, ref errors));
            // The rescan after the write leaves node 6 found but unread, as the other tests expect
            // to find it.
            Rescan(canNode);
        }

        /// <summary>Answers the node select dialog with the online node of that number.</summary>
        static void ChooseNode(string canNode)
        {
            // Ui.Dialog returns the node select dialog. Its only ListBox lists entries that begin
            // with the node number and " - ".
            Form dialog = Ui.Dialog();
            Ui.Run(() =>
            {
                ListBox list = dialog.Controls.OfType<ListBox>().Single();
                list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(x => x.ToString().StartsWith(canNode + " - "));
                dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            });
        }

        [Fact]
        public void TableShowsTheSixteenPdosAsTheDcfHasThem()
        {
            DeviceNode node = TestEnv.Open(TestEnv.SavedDcf("5", "pdo-show.dcf"));
            TestEnv.Section("btnPdo");
            PdoDetailsUsrControl table = Table(node);
            Assert.Equal(16, Ui.Get(() => Find<TreeView>(table, "treePdo").Nodes.Count));

            PdoElement rx1 = node.pdoElement[0];
            // The first PDO is expected to hold index 1400, enabled, frame type 0, id 0x205,
            // transmission type 255 and timer 100. The values are compared in one array so that a
            // single mismatch shows every field.
            Assert.Equal(new object[] { "1400", true, 0, 0x205u, 255, 100 }, new object[] { rx1.indexValue, rx1.enabled, rx1.frameType, rx1.id, rx1.transmissionType, rx1.timer });
            Assert.Equal(new[] { "0x2102", "0x2103" }, rx1.pdoMappingParams.Select(x => x.IndexValue));
            Assert.False(node.pdoElement[1].enabled);

            // Position 8 is the PDO whose timer the next test finds at 0x1800 sub 0x05. Selecting
            // it fills txtCobId and dgvMapping from that element.
            SelectPdo(table, 8);
            Assert.Equal("0x185", Ui.Get(() => Find<TextBox>(table, "txtCobId").Text));
            Assert.Equal(new[] { "0x2100", "0x2101" }, Ui.Get(() => Find<DataGridView>(table, "dgvMapping").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray()));
            Close(node);
        }

        [Fact]
        public void EditsMarkTheNodeAndTheParameterTableFollows()
        {
            DeviceNode node = TestEnv.Open(TestEnv.SavedDcf("5", "pdo-edit.dcf"));
            TestEnv.Section("btnPdo");
            PdoDetailsUsrControl table = Table(node);
            // Id type index 2 is written to 0x2A06 as 2. The change shows in the node, in the
            // parameter grid of the other section, and as the save icon on the node row.
            SetIdType(table, 2);
            Assert.True(node.modifiedPdo);
            Assert.Equal(2f, node.deviceElements.First(x => x.IndexValue == "0x2A06").ParameterValue);
            DataGridView paramGrid = Ui.Get(() => Find<DataGridView>(App.ParamUsrControl.Panel2.Controls.OfType<ParamTableUsrControl>().Single(x => x.IdNode == node.idNode), "dgvParams"));
            Assert.Equal(2f, Convert.ToSingle(Ui.Get(() => paramGrid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["IndexValue"].Value == "0x2A06").Cells["ParameterValue"].Value)));
            MyListNode row = Ui.Get(() => App.DevicesUsrControl.GetNodeList().Single(x => x.IdNode == node.idNode));
            Assert.True(Ui.Get(() => row.Controls.Find("picSave", true)[0].Visible));

            SelectPdo(table, 8);
            Ui.Run(() =>
            {
                Find<CheckBox>(table, "chkEnabled").Checked = false;
                Find<NumericUpDown>(table, "nudTransmissionType").Value = 1;
                Find<NumericUpDown>(table, "nudTimer").Value = 300;
                TextBox cobId = Find<TextBox>(table, "txtCobId");
                cobId.Text = "0x190";
                // The typed id is followed by a raised Leave, and the id of 0x190 on the element
                // is checked only after that.
                Ui.Raise(cobId, "OnLeave", EventArgs.Empty);
            });
            PdoElement tx1 = node.pdoElement[8];
            Assert.Equal(new object[] { false, 1, 300, 0x190u }, new object[] { tx1.enabled, tx1.transmissionType, tx1.timer, tx1.id });
            // The timer set in the table is also kept in the element for 0x1800 sub 0x05, so the
            // PDO and parameter views share that value.
            Assert.Equal(300f, node.deviceElements.First(x => x.IndexValue == "0x1800" && x.SubIndexValue == "0x05").ParameterValue);

            Drop(table, "0x2104");
            Drop(table, "0x2100");
            // Two entries are already mapped, and after the three drops four are expected. 0x2104
            // and a second 0x2100 are appended, and the drop of 0x2102 leaves the list unchanged.
            Drop(table, "0x2102");
            Assert.Equal(new[] { "0x2100", "0x2101", "0x2104", "0x2100" }, tx1.pdoMappingParams.Select(x => x.IndexValue));
            Ui.Run(() =>
            {
                DataGridView mapping = Find<DataGridView>(table, "dgvMapping");
                mapping.ClearSelection();
                // Row 2 holds 0x2104. Only that row is selected so btnRemove takes out that one
                // entry.
                mapping.Rows[2].Selected = true;
                Find<Button>(table, "btnRemove").PerformClick();
            });
            Assert.Equal(new[] { "0x2100", "0x2101", "0x2100" }, tx1.pdoMappingParams.Select(x => x.IndexValue));
            // After the removal the second 0x2100 moves to position 2 with BytePos 4, so byte
            // positions follow the entries that remain.
            Assert.Equal(4, tx1.pdoMappingParams[2].BytePos);
            Close(node);
        }

        [Fact]
        public void SaveAllWritesThePdosAndTheFileOpensAgainAsEdited()
        {
            DeviceNode node = TestEnv.Open(TestEnv.SavedDcf("5", "pdo-save.dcf"));
            TestEnv.Section("btnPdo");
            PdoDetailsUsrControl table = Table(node);
            SetIdType(table, 1);
            // The node is saved once after the id type change, so its flags are clear before the
            // edits that Save All must write.
            Ui.Run(() => EventHandlers.onSaveClick?.Invoke(node.idNode, EventArgs.Empty));
            Assert.False(node.modifiedPdo || node.modifiedParam);
            SelectPdo(table, 9);
            Ui.Run(() => Find<CheckBox>(table, "chkEnabled").Checked = true);
            Drop(table, "0x2104");

            Ui.Run(() => EventHandlers.onBtnSaveAllClick?.Invoke(null, EventArgs.Empty));
            // Save All reports str00008 and clears both flags of the node. The file is then closed
            // and opened again from node.fileName to check what was written.
            Assert.Equal(Properties.Resources.str00008, Ui.Get(Message));
            Assert.False(node.modifiedPdo || node.modifiedParam);
            Close(node);

            DeviceNode again = TestEnv.Open(node.fileName);
            Assert.False(again.corrupted);
            Assert.Equal(1f, again.deviceElements.First(x => x.IndexValue == "0x2A06").ParameterValue);
            Assert.True(again.pdoElement[9].enabled);
            // PDO 9 was enabled and given one mapping in the table, and after reopening it is
            // expected to carry id 0x285.
            Assert.Equal(0x285u, again.pdoElement[9].id);
            Assert.Equal("0x2104", again.pdoElement[9].pdoMappingParams.Single().IndexValue);
            Close(again);
        }

        [Fact]
        public void ChangedPdosAreWrittenToTheDeviceAndReadBack()
        {
            // The device's state is fetched before the try, so the finally block always has a
            // snapshot to restore.
            IniData original = Fetch("6");
            try
            {
                TestEnv.Section("btnPdo");
                DeviceNode node = ReadOnline("6");
                PdoDetailsUsrControl table = Table(node);
                SetIdType(table, 2);
                SelectPdo(table, 8);
                Ui.Run(() =>
                {
                    Find<NumericUpDown>(table, "nudTimer").Value = 250;
                    Find<NumericUpDown>(table, "nudTransmissionType").Value = 1;
                });

                // The upload must finish with a message starting with str00035. It must also clear
                // modifiedPdo and the Modified flag of 0x2A06, and store 0x2A06 in dcfData as its
                // own section without a separate 2A06sub0 section.
                Ui.Run(() => EventHandlers.onUploadClick?.Invoke(node.idNode, EventArgs.Empty));
                Assert.True(Ui.WaitFor(() => Globals.readingStatus == 0 && Message().StartsWith(Properties.Resources.str00035), 20000));
                Assert.False(node.modifiedPdo);
                Assert.False(node.deviceElements.First(x => x.IndexValue == "0x2A06").Modified);
                Assert.Equal(2u, UtilityFunctions.HexToUInt(node.dcfData["2A06"]["ParameterValue"]));
                Assert.False(node.dcfData.Sections.ContainsSection("2A06sub0"));

                // The download is posted rather than run, so Ui.Answer can reply to the question
                // it raises. The values read back then show that the upload reached the device.
                Ui.Post(() => EventHandlers.onDownloadClick?.Invoke(node.idNode, EventArgs.Empty));
                Ui.Answer(DialogResult.OK);
                Assert.True(Ui.WaitFor(() => node.downloadStatus == 1 && Globals.readingStatus == 0, 20000));
                Assert.Equal(2f, node.deviceElements.First(x => x.IndexValue == "0x2A06").ParameterValue);
                Assert.Equal(new object[] { 250, 1 }, new object[] { node.pdoElement[8].timer, node.pdoElement[8].transmissionType });
            }
            finally
            {
                Restore("6", original);
            }
        }

        [Fact]
        public void PdoAndBmsSectionsAreWrittenFromAFileAndBmsNeedsItsSettings()
        {
            IniData original = Fetch("6");
            // The file is opened outside the try, but the finally block closes it along with
            // restoring node 6.
            DeviceNode file = TestEnv.Open(TestEnv.SavedDcf("5", "pdo-section.dcf"));
            try
            {
                DeviceNode online = ReadOnline("6");
                TestEnv.Section("btnParameters");
                // The parameter edit on the online node leaves it marked. The test later checks
                // that writing PDOs from the file keeps this flag.
                Ui.Run(() =>
                {
                    DataGridView grid = Find<DataGridView>(App.ParamUsrControl.Panel2.Controls.OfType<ParamTableUsrControl>().Single(x => x.IdNode == online.idNode), "dgvParams");
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["IndexValue"].Value == "0x2000").Cells["ParameterValue"];
                    grid.BeginEdit(false);
                    grid.EditingControl.Text = "2000";
                    grid.EndEdit();
                });
                Assert.True(online.modifiedParam);
                TestEnv.Section("btnPdo");

                // The first BMS write is made before the file has an id type set, and it is
                // expected to end with str00133 instead of a write.
                Ui.Post(() => EventHandlers.onWriteBmsClick?.Invoke(file.idNode, EventArgs.Empty));
                ChooseNode("6");
                Assert.True(Ui.WaitFor(() => Message() == Properties.Resources.str00133));

                PdoDetailsUsrControl table = Table(file);
                SetIdType(table, 2);
                Ui.Post(() => EventHandlers.onWriteBmsClick?.Invoke(file.idNode, EventArgs.Empty));
                ChooseNode("6");
                // With id type 2 set, the BMS write ends with str00048. The device then holds 2 in
                // 0x2A06 and the file's 1404sub1, while 1400sub1 keeps the original value, so only
                // some PDO entries are written.
                Assert.True(Ui.WaitFor(() => Globals.readingStatus == 0 && Message().StartsWith(Properties.Resources.str00048), 20000));
                IniData device = Fetch("6");
                Assert.Equal(2u, Value(device, "2A06"));
                Assert.Equal(Value(file.dcfData, "1404sub1"), Value(device, "1404sub1"));
                Assert.Equal(Value(original, "1400sub1"), Value(device, "1400sub1"));

                SelectPdo(table, 9);
                Ui.Run(() => Find<CheckBox>(table, "chkEnabled").Checked = true);
                Ui.Post(() => EventHandlers.onWritePdoClick?.Invoke(file.idNode, EventArgs.Empty));
                ChooseNode("6");
                Assert.True(Ui.WaitFor(() => Globals.readingStatus == 0 && Message().StartsWith(Properties.Resources.str00048), 20000));
                // The PDO write sends the newly enabled PDO 9, which reads back from the device as
                // 0x285 in 1801sub1.
                Assert.Equal(0x285u, Value(Fetch("6"), "1801sub1"));
                // The online node keeps its own parameter edit and has no PDO change. Its dcfData
                // shows 0x2A06 as 2 in the plain section, with no 2A06sub0.
                Assert.True(online.modifiedParam);
                Assert.False(online.modifiedPdo);
                Assert.Equal(2u, Value(online.dcfData, "2A06"));
                Assert.False(online.dcfData.Sections.ContainsSection("2A06sub0"));
            }
            finally
            {
                // The file is closed before the restore, so the restore's rescan does not run
                // while the file is still listed.
                Close(file);
                Restore("6", original);
            }
        }
    }
}
