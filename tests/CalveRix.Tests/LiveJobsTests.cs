using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using CalveRix.Properties;
using CalveRix.UserControls;
using Xunit;

namespace CalveRix.Tests
{
    /// <summary>
    /// Live data, advanced live data, play, network trace and graph, as the tool bar, the node rows
    /// and the variables list drive them, on the simulated bus (TPDO1 0x185 of node 5 sends 2100
    /// and 2101; RPDO1 0x205 writes 2102 and 2103).
    /// </summary>
    public class LiveJobsTests
    {
        static MainForm App => TestEnv.App;

        static ToolStripItem Tool(string name)
        {
            return Ui.Get(() => ((ToolStrip)App.MenuUsrControl.Controls.Find("toolStrip", true)[0]).Items[name]);
        }

        static void Click(string name)
        {
            ToolStripItem item = Tool(name);
            Ui.Run(() => item.PerformClick());
        }

        static void Until(Func<bool> condition, int milliseconds = 10000, [CallerLineNumber] int line = 0)
        {
            Assert.True(Ui.WaitFor(condition, milliseconds), "line " + line + ", status: " + Status());
        }

        static string Status()
        {
            return Ui.Get(() => App.Controls.Find("lblMessage", true)[0].Text);
        }

        /// <summary>The online node with that number, scanned and read if needed.</summary>
        static DeviceNode Online(string canNode, bool read = true)
        {
            Func<DeviceNode> find = () => Globals.globalDeviceList.Find(x => x.nodeType == 1 && x.canNode == canNode);
            if (find() == null)
            {
                Click("tsBtnScan");
                Until(() => Globals.readingStatus == 0 && find() != null, 20000);
            }
            DeviceNode node = find();
            if (read && node.pdoElement.Count == 0)
            {
                TestEnv.Section("btnParameters");
                Ui.Run(() => EventHandlers.onDownloadClick?.Invoke(node.idNode, EventArgs.Empty));
                Until(() => Globals.readingStatus == 0 && node.pdoElement.Count > 0, 20000);
            }
            return node;
        }

        /// <summary>Opens a DCF saved from the simulated node 5 with some objects changed (section, value pairs).</summary>
        static DeviceNode FileNode(string name, params string[] changes)
        {
            TestEnv.Section("btnParameters");
            IniParser.Model.IniData ini = new IniParser.Model.IniData();
            string error = "";
            Assert.Equal(0, providers.ComProvider.FetchDevice("COM3", "5", ref ini, ref error));
            for (int i = 0; i < changes.Length; i += 2)
                ini[changes[i]]["ParameterValue"] = changes[i + 1];
            string file = TestEnv.TempFile(name);
            IOProvider.SaveFileToDisk(new DeviceNode { dcfData = ini, deviceElements = new List<DeviceElement>() }, file);
            return TestEnv.Open(file);
        }

        static T Table<T>(ContainerUsrControl section, DeviceNode node) where T : CommonUsrControl
        {
            Ui.Run(() => EventHandlers.onDescriptionDoubleClick?.Invoke(node.idNode, EventArgs.Empty));
            return Ui.Get(() => section.Panel2.Controls.OfType<T>().Single(x => x.IdNode == node.idNode));
        }

        /// <summary>Drags a variable of the section's list onto a panel of a table.</summary>
        static void Drop(ContainerUsrControl section, Control panel, string index)
        {
            Ui.Run(() =>
            {
                ListView list = (ListView)section.Panel3.Controls.Find("lvVariables", true)[0];
                MappingParam param = list.Items.Cast<ListViewItem>().Select(x => (MappingParam)x.Tag).First(x => x.IndexValue == index);
                DragEventArgs args = new DragEventArgs(new DataObject(param), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                Ui.Raise(panel, "OnDragEnter", args);
                Assert.Equal(DragDropEffects.Copy, args.Effect);
                Ui.Raise(panel, "OnDragDrop", args);
            });
        }

        static LiveDataDetails Row(Control panel, string index)
        {
            return Ui.Get(() => panel.Controls.OfType<LiveDataDetails>().Single(x => x.LblIndex.Text == index));
        }

        /// <summary>Waits until the row shows a value and then a different one.</summary>
        static void ValueChanges(LiveDataDetails row)
        {
            string first = null;
            Until(() => (first = row.LblValue.Text) != "");
            Until(() => row.LblValue.Text != first);
        }

        /// <summary>Answers the open file dialog with a path, as typing it and pressing Save/Open.</summary>
        static void FileDialog(string path)
        {
            Form dialog = Ui.Dialog();
            Ui.Run(() =>
            {
                List<Control> all = new List<Control>();
                Action<Control> walk = null;
                walk = c => { all.Add(c); foreach (Control child in c.Controls) walk(child); };
                walk(dialog);
                all.OfType<ComboBox>().First(x => x.DropDownStyle == ComboBoxStyle.DropDown && x.GetType() == typeof(ComboBox)).Text = path;
                all.OfType<Button>().First(x => x.Text.Replace("&", "") == "Save" || x.Text.Replace("&", "") == "Open").PerformClick();
            });
        }

        /// <summary>Stop on the tool bar, answering "save?" and the save dialog.</summary>
        static void StopAndSave(string file)
        {
            ToolStripItem stop = Tool("tsBtnStop");
            Ui.Post(() => stop.PerformClick());
            Ui.Answer(DialogResult.OK);
            FileDialog(file);
            Until(() => File.Exists(file) && Status() == Resources.str00055);
        }

        static uint ObjectValue(string canNode, string index)
        {
            List<LiveData> values = new List<LiveData>();
            providers.ComProvider.ReadDeviceSDO("COM3", canNode, 0, new[] { new ComDataElement { index = index, subIndex = "0x00", value = "0x00" } }, ref values, TimeSpan.Zero);
            return UtilityFunctions.HexToUInt(values.Single().hexValue);
        }

        static bool Operational(DeviceNode node)
        {
            string[] states = new string[128];
            providers.ComProvider.FetchOperationalStatusAll(ref states);
            return states[int.Parse(node.canNode)] == "5";
        }

        [Fact]
        public void LiveDataPollsDroppedVariablesPausesStopsAndSavesTheTrace()
        {
            DeviceNode node = Online("5");
            TestEnv.Section("btnLiveData");
            LiveDataUsrControl section = App.LiveDataUsrControl;
            LiveDataTableUsrControl table = Table<LiveDataTableUsrControl>(section, node);
            Control panel = Ui.Get(() => table.Controls.Find("pnlMain", true)[0]);
            try
            {
                Drop(section, panel, "0x2100");
                Drop(section, panel, "0x2101");
                Drop(section, panel, "0x2104");
                Assert.Equal(Resources.str00050, Status());
                Drop(section, panel, "0x2100");
                Assert.Equal(Resources.str00051, Status());
                Assert.Equal(2, table.ComDataList.Count);

                Click("tsBtnRec");
                Label recording = Ui.Get(() => (Label)App.DevicesUsrControl.Controls.Find("lblRecording", true)[0]);
                Assert.True(Ui.Get(() => recording.Visible && recording.Text == "Recording"));
                ValueChanges(Row(panel, "0x2100"));
                ValueChanges(Row(panel, "0x2101"));

                Click("tsBtnPause");
                Assert.Equal(2, Globals.recInProgress);
                Assert.Equal("Recording paused", Ui.Get(() => recording.Text));

                string file = TestEnv.TempFile("livejobs-live.trc");
                StopAndSave(file);
                string trace = File.ReadAllText(file);
                Assert.Contains(";   LiveDataTrace", trace);
                Assert.Contains(" 1  Rx        0585 -  8    4b 00 21 00 ", trace);
                Assert.Contains(" 1  Rx        0585 -  8    4b 01 21 00 ", trace);
                Assert.Equal(0, Globals.readingStatus);
                Assert.False(Ui.Get(() => recording.Visible));
            }
            finally
            {
                Ui.Run(() => section.RemoveTable(node.idNode));
            }
        }

        [Fact]
        public void LiveDataTemplatesSaveAndOpenTheVariablesOfBothSections()
        {
            // Templates name the node by its number and open on the first node with it, so a
            // number no other node has is used.
            int number = Enumerable.Range(100, 28).First(n => !Globals.globalDeviceList.Exists(x => x.canNode == n.ToString()));
            DeviceNode node = FileNode("livejobs-template.dcf", "2A03", "0x" + number.ToString("X"));
            try
            {
                TestEnv.Section("btnLiveData");
                LiveDataUsrControl live = App.LiveDataUsrControl;
                Drop(live, Ui.Get(() => Table<LiveDataTableUsrControl>(live, node).Controls.Find("pnlMain", true)[0]), "0x2101");
                string sld = TestEnv.TempFile("livejobs-template.sld");
                Ui.Post(() => Tool("tsBtnSaveAll").PerformClick());
                FileDialog(sld);
                Until(() => File.Exists(sld));
                Assert.Equal(number + ",0x2101;", File.ReadAllText(sld));
                Ui.Run(() => live.RemoveTable(node.idNode));

                Ui.Post(() => Tool("tsBtnOpen").PerformClick());
                FileDialog(sld);
                Until(() => live.Panel2.Controls.OfType<LiveDataTableUsrControl>().Any(x => x.IdNode == node.idNode));
                Control panel = Ui.Get(() => live.Panel2.Controls.OfType<LiveDataTableUsrControl>().Single(x => x.IdNode == node.idNode).Controls.Find("pnlMain", true)[0]);
                Assert.Equal("0x2101", Row(panel, "0x2101").LblIndex.Text);
                Ui.Run(() => live.RemoveTable(node.idNode));

                TestEnv.Section("btnAdvLiveData");
                AdvLiveDataUsrControl adv = App.AdvLiveDataUsrControl;
                AdvLiveDataTableUsrControl table = Table<AdvLiveDataTableUsrControl>(adv, node);
                Drop(adv, table.ReceiveControl, "0x2103");
                Drop(adv, Ui.Get(() => table.Controls.Find("pnlTransmit", true)[0]), "0x2101");
                string ald = TestEnv.TempFile("livejobs-template.ald");
                Ui.Post(() => Tool("tsBtnSaveAll").PerformClick());
                FileDialog(ald);
                Until(() => File.Exists(ald));
                Assert.Equal(number + ",80000185,0x2101;" + number + ",80000205,0x2103;", File.ReadAllText(ald));
                Ui.Run(() => adv.RemoveTable(node.idNode));

                Ui.Post(() => Tool("tsBtnOpen").PerformClick());
                FileDialog(ald);
                Until(() => adv.Panel2.Controls.OfType<AdvLiveDataTableUsrControl>().Any(x => x.IdNode == node.idNode));
                table = Ui.Get(() => adv.Panel2.Controls.OfType<AdvLiveDataTableUsrControl>().Single(x => x.IdNode == node.idNode));
                Assert.Equal("0x205", Row(table.ReceiveControl, "0x2103").LblMsgId.Text);
                Assert.Equal("0x185", Row(Ui.Get(() => table.Controls.Find("pnlTransmit", true)[0]), "0x2101").LblMsgId.Text);
                Ui.Run(() => adv.RemoveTable(node.idNode));
            }
            finally
            {
                Ui.Run(() => EventHandlers.onNodeCloseClick?.Invoke(node.idNode, EventArgs.Empty));
            }
        }

        [Fact]
        public void AdvancedLiveDataRecordsThePdosOfTheOperationalNodesAndSavesTraceAndSym()
        {
            DeviceNode node = Online("5");
            TestEnv.Section("btnAdvLiveData");
            AdvLiveDataUsrControl section = App.AdvLiveDataUsrControl;
            AdvLiveDataTableUsrControl table = Table<AdvLiveDataTableUsrControl>(section, node);
            Control transmit = Ui.Get(() => table.Controls.Find("pnlTransmit", true)[0]);
            try
            {
                Drop(section, transmit, "0x2100");
                Drop(section, transmit, "0x2101");
                Click("tsBtnRec");
                Assert.True(Operational(node));
                MyListNode row = Ui.Get(() => App.DevicesUsrControl.GetNodeList().Single(x => x.IdNode == node.idNode));
                Assert.True(Ui.Get(() => row.Controls.Find("picOperational", true)[0].Visible));
                ValueChanges(Row(transmit, "0x2100"));
                ValueChanges(Row(transmit, "0x2101"));

                string file = TestEnv.TempFile("livejobs-adv.trc");
                StopAndSave(file);
                Assert.Contains(";   AdvancedLiveDataTrace", File.ReadAllText(file));
                Assert.Contains(" 1  Rx        0185 -  4    ", File.ReadAllText(file));
                string sym = File.ReadAllText(Path.ChangeExtension(file, ".sym"));
                Assert.Contains("[TxPDO_1Node5]\nID=0185h\nDLC=4\nVar=\"Life counter\" unsigned 0,16 /u:- /o:0 /f:1\nVar=\"Motor current\" signed 16,16 /u:A /o:0 /f:0.1\n", sym);
            }
            finally
            {
                Click("tsBtnPreOperational");
                Ui.Run(() => section.RemoveTable(node.idNode));
            }
        }

        [Fact]
        public void PlaySendsTheRxPdoWithEditedValuesAndStopPlayAsksForPreOperational()
        {
            DeviceNode node = Online("5");
            TestEnv.Section("btnAdvLiveData");
            AdvLiveDataUsrControl section = App.AdvLiveDataUsrControl;
            AdvLiveDataTableUsrControl table = Table<AdvLiveDataTableUsrControl>(section, node);
            try
            {
                Drop(section, table.ReceiveControl, "0x2102");
                Drop(section, table.ReceiveControl, "0x2103");
                Click("tsBtnRec");
                Click("tsBtnPlay");
                Assert.Equal(1, Globals.playInProgress);
                LiveDataDetails speed = Row(table.ReceiveControl, "0x2102");
                Ui.Run(() => speed.NudValue.Value = 1234);
                Ui.Run(() => Row(table.ReceiveControl, "0x2103").NudValue.Value = 42);
                Until(() => ObjectValue("5", "0x2102") == 1234 && ObjectValue("5", "0x2103") == 42);
                Until(() => speed.LblValue.Text == "1234");
                Ui.Run(() => speed.NudValue.Value = 2000);
                Until(() => ObjectValue("5", "0x2102") == 2000);

                ToolStripItem stopPlay = Tool("tsBtnStopPlay");
                Ui.Post(() => stopPlay.PerformClick());
                Form question = Ui.Dialog();
                Assert.Equal(Resources.str00120, Ui.Get(() => question.Text));
                Ui.Answer(DialogResult.Yes);
                Until(() => Globals.playInProgress == 0 && !Operational(node));

                ToolStripItem stop = Tool("tsBtnStop");
                Ui.Post(() => stop.PerformClick());
                Ui.Answer(DialogResult.Cancel);
                Until(() => Globals.readingStatus == 0 && Globals.recInProgress == 0);
            }
            finally
            {
                Ui.Run(() => section.RemoveTable(node.idNode));
            }
        }

        [Fact]
        public void PlayShowsAFourByteBitFieldAndTakesTheNegativeOffsetOfAnUnsignedVariable()
        {
            // Two objects added to the dictionary: a 32-bit bit field and an 8-bit temperature
            // with offset -40. The file node 9 (free COB-IDs) maps them after 2102 in its RPDO1
            // 0x205, so the simulated node 5 takes the temperature as its 2103.
            ObjectDictionaryElement bits = new ObjectDictionaryElement { indexValue = "0x2105", subIndexValue = "0x00", parameterName = "Status bits", dataType = "0x0007", pdoMapping = 1, units = "bits", scaling = 1, offset = 0 };
            ObjectDictionaryElement temperature = new ObjectDictionaryElement { indexValue = "0x2106", subIndexValue = "0x00", parameterName = "Temperature request", dataType = "0x0005", pdoMapping = 1, units = "C", scaling = 1, offset = -40 };
            Ui.Run(() => Globals.objectDictionary.AddRange(new[] { bits, temperature }));
            DeviceNode node = FileNode("livejobs-bits.dcf", "2A03", "0x9", "2A06", "0x2", "1600sub0", "0x3", "1600sub2", "0x21060008", "1600sub3", "0x21050020");
            TestEnv.Section("btnAdvLiveData");
            AdvLiveDataUsrControl section = App.AdvLiveDataUsrControl;
            AdvLiveDataTableUsrControl table = Table<AdvLiveDataTableUsrControl>(section, node);
            try
            {
                Drop(section, table.ReceiveControl, "0x2105");
                Drop(section, table.ReceiveControl, "0x2106");
                LiveDataDetails field = Row(table.ReceiveControl, "0x2105");
                Ui.Run(() => field.TxtValue.Text = "10000000000000000000000000000001");
                Ui.Run(() => Row(table.ReceiveControl, "0x2106").NudValue.Value = -15);
                Click("tsBtnRec");
                Click("tsBtnPlay");
                Until(() => ObjectValue("5", "0x2103") == 25);
                Until(() => field.LblValue.Text == "10000000000000000000000000000001");

                ToolStripItem stopPlay = Tool("tsBtnStopPlay");
                Ui.Post(() => stopPlay.PerformClick());
                // Asked only when a node is operational.
                if (Ui.Dialog(2000) != null)
                    Ui.Answer(DialogResult.Yes);
                Until(() => Globals.playInProgress == 0);
                ToolStripItem stop = Tool("tsBtnStop");
                Ui.Post(() => stop.PerformClick());
                Ui.Answer(DialogResult.Cancel);
                Until(() => Globals.readingStatus == 0 && Globals.recInProgress == 0);
            }
            finally
            {
                Ui.Run(() => section.RemoveTable(node.idNode));
                Ui.Run(() => EventHandlers.onNodeCloseClick?.Invoke(node.idNode, EventArgs.Empty));
                Ui.Run(() => Globals.objectDictionary.RemoveAll(x => x == bits || x == temperature));
            }
        }

        [Fact]
        public void PlayAndRecordingThatTheDongleRefusesToStartStopTheirLoops()
        {
            string busy = Path.Combine(Environment.GetEnvironmentVariable("DONGLE_SIM_DIR"), "busy");
            DeviceNode node = Online("5");
            TestEnv.Section("btnAdvLiveData");
            AdvLiveDataUsrControl section = App.AdvLiveDataUsrControl;
            AdvLiveDataTableUsrControl table = Table<AdvLiveDataTableUsrControl>(section, node);
            Control transmit = Ui.Get(() => table.Controls.Find("pnlTransmit", true)[0]);
            try
            {
                Drop(section, transmit, "0x2100");
                Drop(section, table.ReceiveControl, "0x2102");
                File.WriteAllText(busy, "");
                Click("tsBtnPlay");
                Until(() => Status() == Resources.str00117 && Globals.playInProgress == 0);
                Click("tsBtnRec");
                Until(() => Status() == Resources.str00072 && Globals.recInProgress == 0);
                File.Delete(busy);

                // Nothing sends the edited value once play is refused.
                Ui.Run(() => Row(table.ReceiveControl, "0x2102").NudValue.Value = 3210);
                System.Threading.Thread.Sleep(300);
                Assert.NotEqual(3210u, ObjectValue("5", "0x2102"));

                // Nothing reads the dongle once recording is refused, so the frames it records
                // next (TPDO1 of the operational node 5 every 100 ms) are all still there.
                Assert.Equal(0, providers.ComProvider.SetFilter("COM3", new string[0], 2));
                Assert.Equal(0, providers.ComProvider.StartRecordingPDO("COM3"));
                System.Threading.Thread.Sleep(350);
                List<AdvLiveData> read = new List<AdvLiveData>();
                providers.ComProvider.ReadDeviceAdvanced(ref read);
                providers.ComProvider.StopLiveData("COM3", 2);
                Assert.True(read.Count(x => x.cobId == "80000185") >= 3, read.Count + " frames");
            }
            finally
            {
                File.Delete(busy);
                Click("tsBtnPreOperational");
                Ui.Run(() => section.RemoveTable(node.idNode));
            }
        }

        [Fact]
        public void OperationalAndPreOperationalSwitchEveryOnlineNode()
        {
            DeviceNode node5 = Online("5", false);
            DeviceNode node6 = Online("6", false);
            TestEnv.Section("btnAdvLiveData");
            MyListNode row = Ui.Get(() => App.DevicesUsrControl.GetNodeList().Single(x => x.IdNode == node6.idNode));
            Func<Color> icon = () => Ui.Get(() => ((Bitmap)((PictureBox)row.Controls.Find("picOperational", true)[0]).Image).GetPixel(8, 8));
            Click("tsBtnOperational");
            Assert.True(Operational(node5) && Operational(node6));
            // The row icon comes from the node's status object, read back in its full "0x4128;0x5" reply.
            Assert.Equal(Resources.operational.GetPixel(8, 8), icon());
            Click("tsBtnPreOperational");
            Assert.False(Operational(node5) || Operational(node6));
            Assert.Equal(Resources.preoperational.GetPixel(8, 8), icon());
            Assert.True(Ui.Get(() => row.Controls.Find("picOperational", true)[0].Visible));
        }

        [Fact]
        public void NetworkTraceShowsTheBusFramesAndSavesThemOnStop()
        {
            Online("5", false);
            TestEnv.Section("btnNetworkTrace");
            TextBox text = Ui.Get(() => (TextBox)App.NetworkTraceUsrControl.Controls.Find("txtTrace", true)[0]);
            Click("tsBtnRec");
            Until(() => text.Text.Contains(" -     0705 - 7F"));
            // Rec right after Pause, before the paused reader looks at its flag: only the new
            // reader, whose text starts after the pause, may fill the box.
            string first = Ui.Get(() => text.Text.Split('\n')[0]);
            ToolStripItem pause = Tool("tsBtnPause"), rec = Tool("tsBtnRec");
            Ui.Run(() => { pause.PerformClick(); rec.PerformClick(); });
            Until(() => !text.Text.StartsWith(first));
            Assert.False(Ui.WaitFor(() => text.Text.StartsWith(first), 1500), "the paused reader still runs");
            Click("tsBtnPause");
            Assert.Equal(6, Globals.recInProgress);
            string file = TestEnv.TempFile("livejobs-network.trc");
            StopAndSave(file);
            Assert.Contains(";   CanNetworktrace", File.ReadAllText(file));
            Assert.Contains(" 1  Rx        0705 -  1    7F", File.ReadAllText(file));
        }

        [Fact]
        public void NetworkTraceEndsItsReaderWhenTheDongleRefusesToRecord()
        {
            Online("5", false);
            TestEnv.Section("btnNetworkTrace");
            TextBox text = Ui.Get(() => (TextBox)App.NetworkTraceUsrControl.Controls.Find("txtTrace", true)[0]);
            // The dongle records already and refuses a new start: a reader left running shows its frames.
            string busy = Path.Combine(Environment.GetEnvironmentVariable("DONGLE_SIM_DIR"), "busy");
            Assert.Equal(0, providers.ComProvider.StartRecordingPDO("COM3"));
            File.WriteAllText(busy, "");
            try
            {
                Click("tsBtnRec");
                Until(() => Status() == Resources.str00072 && Globals.readingStatus == Globals.status.IDLE);
                Thread.Sleep(300);
                string shown = Ui.Get(() => text.Text);
                // The dongle's heartbeats come every second: a reader still running shows them.
                Thread.Sleep(1500);
                Assert.Equal(shown, Ui.Get(() => text.Text));
                Assert.False(Ui.Get(() => App.DevicesUsrControl.Controls.Find("lblRecording", true)[0].Visible));
            }
            finally
            {
                File.Delete(busy);
                providers.ComProvider.StopLiveData("COM3", 2);
            }
        }

        static string SdoLine(int row, int ms, string index, int value)
        {
            string v = value.ToString("X8");
            return row.ToString().PadLeft(6) + ")" + (ms + ".000").PadLeft(14) + " 1  Rx        0585 -  8    4b " + index.Substring(4, 2) + " " + index.Substring(2, 2)
                + " 00 " + v.Substring(6, 2) + " " + v.Substring(4, 2) + " " + v.Substring(2, 2) + " " + v.Substring(0, 2) + "\n";
        }

        static string Header(string marker)
        {
            return ";$FILEVERSION=1.3\n;$STARTTIME=45000.5\n;\n" + (marker == null ? "" : ";   " + marker + "\n") + ";---+-- ------+------ +- --+-- ----+--- +- -+-- -+ -- -- -- -- -- -- --\n";
        }

        static DataGridView Grid()
        {
            return Ui.Get(() => (DataGridView)App.GraphUsrControl.Controls.Find("dgvObjects", true)[0]);
        }

        static void Tick(int row)
        {
            DataGridView grid = Grid();
            Ui.Run(() =>
            {
                grid.CurrentCell = grid.Rows[row].Cells[3];
                Ui.Raise(grid, "OnCellContentClick", new DataGridViewCellEventArgs(3, row));
            });
        }

        static void OpenTrace(string file)
        {
            ToolStripItem open = Tool("tsBtnOpen");
            Ui.Post(() => open.PerformClick());
            FileDialog(file);
        }

        [Fact]
        public void GraphPlotsLiveAndAdvancedTracesAndExportsCsvAndScreenshot()
        {
            TestEnv.Section("btnGraph");
            Click("tsBtnCsv");
            Assert.Equal(Resources.str00077, Status());

            string live = TestEnv.TempFile("livejobs-graph.trc");
            File.WriteAllText(live, Header("LiveDataTrace") + SdoLine(1, 0, "0x2100", 10) + SdoLine(2, 50, "0x2101", 250) + SdoLine(3, 100, "0x2100", 11) + SdoLine(4, 150, "0x2101", 260));
            OpenTrace(live);
            Until(() => Grid().Rows.Count == 2);
            Tick(0);
            Tick(1);
            Control top = Ui.Get(() => App.GraphUsrControl.Controls.Find("pnlTop", true)[0]);
            Assert.Equal(3, Ui.Get(() => top.Controls.OfType<RadioButton>().Count(x => x.Visible)));
            string csv = TestEnv.TempFile("livejobs-graph.csv");
            ToolStripItem export = Tool("tsBtnCsv");
            Ui.Post(() => export.PerformClick());
            FileDialog(csv);
            Until(() => File.Exists(csv) && Status() == Resources.str00076);
            string[] lines = File.ReadAllLines(csv);
            Assert.Equal("Life counter 005(X);Life counter 005(Y);Motor current 005(X);Motor current 005(Y);", lines[0]);
            Assert.Equal(new[] { "10", "25" }, lines[1].Split(';').Where((x, i) => i % 2 == 1 && x != "").ToArray());
            Assert.Equal(new[] { "11", "26" }, lines[2].Split(';').Where((x, i) => i % 2 == 1 && x != "").ToArray());

            string unmarked = TestEnv.TempFile("livejobs-unmarked.trc");
            File.WriteAllText(unmarked, Header(null) + SdoLine(1, 0, "0x2101", 100));
            OpenTrace(unmarked);
            Form dialog = Ui.Dialog();
            Assert.IsType<Dialog.TraceTypeDialog>(dialog);
            Ui.Run(() => ((Button)dialog.Controls.Find("btnOk", true)[0]).PerformClick());
            Until(() => Grid().Rows.Count == 1 && (string)Grid().Rows[0].Cells["IndexValue"].Value == "0x2101");

            string adv = TestEnv.TempFile("livejobs-graphadv.trc");
            File.WriteAllText(adv, Header("AdvancedLiveDataTrace")
                + "     1)         0.000 1  Rx        0185 -  4    0A 00 FA 00\n"
                + "     2)       100.000 1  Rx        0185 -  4    0B 00 06 FF\n");
            File.WriteAllText(Path.ChangeExtension(adv, ".sym"), "FormatVersion=5.0 // Do not edit!\nTitle=\"Untitled\"\n\n{ENUMS}\n\n\n{RECEIVE}\n\n[TxPDO_1Node5]\nID=0185h\nDLC=4\n"
                + "Var=\"Life counter\" unsigned 0,16 /u:- /o:0 /f:1\nVar=\"Motor current\" signed 16,16 /u:A /o:0.5 /f:0.1\n");
            // Opened on a machine whose decimal mark is a comma: the offset 0.5 is still a half.
            ToolStripItem open = Tool("tsBtnOpen");
            Ui.Post(() =>
            {
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try { open.PerformClick(); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }
            });
            FileDialog(adv);
            Until(() => Grid().Rows.Count == 2 && (string)Grid().Rows[1].Cells["CobId"].Value == "0x0185");
            Tick(1);
            Assert.Equal(new[] { 25.5, -24.5 }, Globals.graphDataList.Where(x => x.parameterName == "Motor current").Select(x => x.numValue).ToArray());

            string jpg = TestEnv.TempFile("livejobs-graph.jpg");
            ToolStripItem shot = Tool("tsBtnScreenShot");
            Ui.Post(() => shot.PerformClick());
            FileDialog(jpg);
            Until(() => File.Exists(jpg) && Status() == Resources.str00078);
            using (Bitmap image = new Bitmap(jpg))
            {
                bool drawn = false;
                for (int x = 0; x < image.Width && !drawn; x += 2)
                    for (int y = 0; y < image.Height && !drawn; y += 2)
                        drawn = image.GetPixel(x, y).GetBrightness() < 0.3f;
                Assert.True(drawn, "the screenshot shows no plot");
            }
        }

        [Fact]
        public void RecordingRefusesMoreThanTwentyFiveVariables()
        {
            string bus = Environment.GetEnvironmentVariable("DONGLE_SIM_DIR");
            string[] copies = Enumerable.Range(10, 5).Select(n => Path.Combine(bus, "canopen_" + n + "_LIMIT.txt")).ToArray();
            TestEnv.Section("btnLiveData");
            LiveDataUsrControl section = App.LiveDataUsrControl;
            Func<List<DeviceNode>> online = () => Globals.globalDeviceList.Where(x => x.nodeType == 1).ToList();
            try
            {
                foreach (string copy in copies)
                    File.Copy(Path.Combine(bus, "canopen_5_RENVAREL-SIM.txt"), copy);
                Click("tsBtnScan");
                Until(() => Globals.readingStatus == 0 && online().Count == 7, 20000);
                foreach (DeviceNode node in online())
                {
                    Control panel = Ui.Get(() => Table<LiveDataTableUsrControl>(section, node).Controls.Find("pnlMain", true)[0]);
                    foreach (string index in new[] { "0x2100", "0x2101", "0x2102", "0x2103" })
                        Drop(section, panel, index);
                }
                ToolStripItem rec = Tool("tsBtnRec");
                Ui.Run(() => rec.PerformClick());
                Assert.Equal(Resources.str00058 + " 25 " + Resources.str00059, Status());
                Assert.Equal(0, Globals.recInProgress);
                Assert.True(Ui.Get(() => rec.Enabled));
            }
            finally
            {
                foreach (string copy in copies)
                    File.Delete(copy);
                Ui.Run(() => online().ForEach(x => section.RemoveTable(x.idNode)));
                Click("tsBtnScan");
                Until(() => Globals.readingStatus == 0 && online().Count == 2, 20000);
            }
        }

        [Fact]
        public void PlayKeepsTheVariablesOfAnExtendedRxPdoInOneFrameAndAppliesTheirEdits()
        {
            // A file node (number 9, free COB-IDs) whose RPDO1 is the 29-bit frame 0x205; the
            // simulated node 5 takes it as its own RPDO1, whose 29-bit id matches.
            DeviceNode node = FileNode("livejobs-extended.dcf", "2A03", "0x9", "2A06", "0x2", "1400sub1", "0x20000205");
            TestEnv.Section("btnAdvLiveData");
            AdvLiveDataUsrControl section = App.AdvLiveDataUsrControl;
            AdvLiveDataTableUsrControl table = Table<AdvLiveDataTableUsrControl>(section, node);
            try
            {
                Drop(section, table.ReceiveControl, "0x2102");
                Drop(section, table.ReceiveControl, "0x2103");
                Click("tsBtnPlay");
                Ui.Run(() => Row(table.ReceiveControl, "0x2103").NudValue.Value = 17);
                Ui.Run(() => Row(table.ReceiveControl, "0x2102").NudValue.Value = 4321);
                Until(() => ObjectValue("5", "0x2102") == 4321 && ObjectValue("5", "0x2103") == 17);
            }
            finally
            {
                ToolStripItem stopPlay = Tool("tsBtnStopPlay");
                Ui.Post(() => stopPlay.PerformClick());
                // Asked only when a recording last saw a node operational.
                if (Ui.Dialog(2000) != null)
                    Ui.Answer(DialogResult.No);
                Until(() => Globals.playInProgress == 0 && Globals.readingStatus == 0);
                Ui.Run(() => section.RemoveTable(node.idNode));
                Ui.Run(() => EventHandlers.onNodeCloseClick?.Invoke(node.idNode, EventArgs.Empty));
            }
        }
    }
}
