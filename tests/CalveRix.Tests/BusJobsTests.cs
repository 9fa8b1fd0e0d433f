/*
 * Drives the running main form the way a user would, by raising the program's event handlers and
 * answering the dialogs they open, while the test controls the simulated bus through files in the
 * bus folder. The "ports" file decides which dongle ports are plugged in, and the "auth" file
 * decides the authorization level. Node files are added or rewritten to decide which nodes answer
 * and what they hold. The helpers wrap three steps: raise a job, answer its questions, then wait
 * until Globals.readingStatus is back to 0. Every test that touches the bus restores it in a
 * finally block: COM3 plugged, no auth file, extra node files deleted and a fresh auto scan. This
 * keeps the shared app and Globals in the state the next test expects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CalveRix.CustomComponents;
using CalveRix.Dialog;
using CalveRix.Properties;
using CalveRix.UserControls;
using ClassicSwProvider;
using IniParser.Model;
using Xunit;

namespace CalveRix.Tests
{
    /// <summary>
    /// Jobs on the dongle and the bus (connect, scan, read, write, section write, convert, unplug,
    /// authorization), raised the way the tool bar and the node rows raise them, on the simulated
    /// bus. Writes go to node copies of the test's own (numbers 41-44), which the dongle forgets
    /// once their file is gone and the bus is scanned again.
    /// </summary>
    public class BusJobsTests
    {
        /// <summary>
        /// The same folder the simulated bus reads. The tests rewrite its ports file and auth file
        /// here and copy node files into it.
        /// </summary>
        static readonly string Bus = Environment.GetEnvironmentVariable("DONGLE_SIM_DIR") ?? Path.Combine(TestEnv.Root, "stubs", "dongle", "bus");
        static readonly string Ports = Path.Combine(Bus, "ports");
        /// <summary>
        /// Writing "2" here makes the next connect report level 2. Deleting the file and connecting
        /// again brings the level back to 0.
        /// </summary>
        static readonly string Auth = Path.Combine(Bus, "auth");
        static MainForm App => TestEnv.App;

        /// <summary>
        /// Fails every test early when the shared main form could not be started.
        /// </summary>
        static BusJobsTests()
        {
            Assert.NotNull(TestEnv.App);
        }

        /// <summary>
        /// Reads the status line by control name. Find searches nested controls, and [0] throws if
        /// the label is missing.
        /// </summary>
        static string Message()
        {
            return Ui.Get(() => App.Controls.Find("lblMessage", true)[0].Text);
        }

        /// <summary>
        /// The text is expected to end with the level digit, which is why the tests use
        /// EndsWith("2") and EndsWith("0").
        /// </summary>
        static string Level()
        {
            return Ui.Get(() => App.Controls.Find("lblAuthLevel", true)[0].Text);
        }

        static void Connect()
        {
            // Uses Run rather than Post because connecting with a single port or with none opens
            // no dialog here.
            Ui.Run(() => EventHandlers.onBtnConnectClick?.Invoke(null, EventArgs.Empty));
        }

        /// <summary>Lets the USB watcher see a change of the ports file and the program act on it.</summary>
        static void Settle()
        {
            // 1200 ms covers at least two of the watcher's 500 ms polls, so a change to the ports
            // file is seen. The empty UI call then goes through the UI thread after the watcher's
            // reaction.
            Thread.Sleep(1200);
            Ui.Run(() => { });
        }

        /// <summary>
        /// Scans with protocol 0 auto, 1 DCOM or 2 classic, then puts the menu back. Answers OK to
        /// the classic question and to online nodes with unsaved changes that ask before they go.
        /// </summary>
        static void Scan(int protocol)
        {
            // Set the protocol, raise the scan and restore the previous index, all in one posted
            // UI step. The scan sees the chosen index, and the menu looks unchanged afterwards.
            Ui.Post(() =>
            {
                ToolStripComboBox combo = (ToolStripComboBox)((ToolStrip)App.MenuUsrControl.Controls.Find("toolStrip", true)[0]).Items["tsCmbProtocol"];
                int before = combo.SelectedIndex;
                combo.SelectedIndex = protocol;
                EventHandlers.onBtnScanClick?.Invoke(null, EventArgs.Empty);
                combo.SelectedIndex = before;
            });
            // Only the classic scan (index 2) asks a question before it starts.
            if (protocol == 2)
                Ui.Answer(DialogResult.OK);
            // Waits up to 20 s in 300 ms slices. Whenever the scan is still running, the last
            // visible modal form is closed with OK, for example a node with unsaved changes that
            // asks before it is dropped. Once the deadline passes, the assert fails.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!Ui.WaitFor(() => Globals.readingStatus == 0, 300))
            {
                Form dialog = Ui.Get(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible));
                if (dialog != null)
                    Ui.Run(() => { dialog.DialogResult = DialogResult.OK; dialog.Close(); });
                Assert.True(DateTime.Now < end);
            }
        }

        static List<DeviceNode> Online()
        {
            // Online nodes are the entries with nodeType 1. The list is copied on the UI thread so
            // later LINQ does not race the program.
            return Ui.Get(() => Globals.globalDeviceList.Where(x => x.nodeType == 1).ToList());
        }

        static DeviceNode Online(string canNode)
        {
            // Single throws when the number is missing or repeated, so it cannot pick one of two
            // nodes that share a number.
            return Online().Single(x => x.canNode == canNode);
        }

        /// <summary>Raises a node row's event and answers the questions it asks.</summary>
        static void Act(Action raise, params DialogResult[] answers)
        {
            // Posted, so this thread stays free to answer the questions in the order given. The
            // wait is for the job itself to end.
            Ui.Post(raise);
            foreach (DialogResult answer in answers)
                Ui.Answer(answer);
            Assert.True(Ui.WaitFor(() => Globals.readingStatus == 0));
        }

        static void Read(DeviceNode node, params DialogResult[] answers)
        {
            // A node's read job is its download event, and its write job (Upload) is its upload
            // event. Both are keyed by idNode.
            Act(() => EventHandlers.onDownloadClick?.Invoke(node.idNode, EventArgs.Empty), answers);
        }

        static void Upload(DeviceNode node, params DialogResult[] answers)
        {
            Act(() => EventHandlers.onUploadClick?.Invoke(node.idNode, EventArgs.Empty), answers);
        }

        static T Dialog<T>() where T : Form
        {
            T dialog = null;
            // Waits for the last visible open form of type T. The assignment inside the lambda
            // hands it out of the wait.
            Assert.True(Ui.WaitFor(() => (dialog = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible)) != null));
            return dialog;
        }

        static void Ok(Form dialog)
        {
            Ui.Run(() => ((Button)dialog.Controls.Find("btnOk", true)[0]).PerformClick());
        }

        static void Choose(DeviceNode destination)
        {
            NodeSelectDialog dialog = Dialog<NodeSelectDialog>();
            Ui.Run(() =>
            {
                ListBox list = (ListBox)dialog.Controls.Find("lstNodes", true)[0];
                // Rows read "<canNode> - ...", so the prefix with the dash keeps 4 from matching
                // 41. With no match, FindIndex gives -1, which clears the selection.
                list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(x => x.ToString().StartsWith(destination.canNode + " - "));
            });
            Ok(dialog);
        }

        static bool Icon(DeviceNode node, string name)
        {
            // Looks up the node's row in the device panel by IdNode and reports whether the named
            // icon is visible.
            return Ui.Get(() => App.DevicesUsrControl.GetNodeList().Single(x => x.IdNode == node.idNode).Controls.Find(name, true)[0].Visible);
        }

        static DataGridView Grid(DeviceNode node)
        {
            // The parameter table of the node is the ParamTableUsrControl in Panel2 with the same
            // IdNode. Single throws when none or several are open.
            return Ui.Get(() => (DataGridView)App.ParamUsrControl.Panel2.Controls.OfType<ParamTableUsrControl>()
                .Single(x => x.IdNode == node.idNode).Controls.Find("dgvParams", true)[0]);
        }

        static DataGridViewRow Row(DataGridView grid, string index)
        {
            // First throws when the grid has no row with this index.
            return grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["IndexValue"].Value == index);
        }

        /// <summary>Types a value into the table of the node, in the menu of the parameter.</summary>
        static void Edit(DeviceNode node, string index, string text)
        {
            DataGridView grid = Grid(node);
            Ui.Run(() =>
            {
                DataGridViewRow row = Row(grid, index);
                // The tree sits three parents above the grid, and the row's menu must be selected
                // before its cell is edited. The flattened list puts each top node before its
                // children, so Last prefers a matching submenu child over its parent. IdSubMenu -1
                // marks a menu node that matches any submenu.
                TreeView tree = (TreeView)grid.Parent.Parent.Parent.Controls.Find("treeParams", true)[0];
                tree.SelectedNode = tree.Nodes.Cast<MyTreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<MyTreeNode>()))
                    .Last(n => n.IdMenu == (int)row.Cells["IdMenu"].Value && (n.IdSubMenu == -1 || n.IdSubMenu == (int)row.Cells["IdSubMenu"].Value));
                grid.CurrentCell = row.Cells["ParameterValue"];
                // Editing through the editing control and EndEdit follows the same path as typing
                // in a cell, so the program's cell validation runs.
                grid.BeginEdit(false);
                grid.EditingControl.Text = text;
                grid.EndEdit();
            });
        }

        static float Value(DeviceNode node, string index)
        {
            // Read from the node's elements rather than the grid, so it shows what the last read
            // or edit stored.
            return node.deviceElements.First(x => x.IndexValue == index).ParameterValue;
        }

        /// <summary>A node of the test's own on the bus, a copy of the given node file.</summary>
        static string AddNode(string source, string name)
        {
            string file = Path.Combine(Bus, name);
            // Overwrites, so a copy left by an earlier failed run is replaced.
            File.Copy(Path.Combine(Bus, source), file, true);
            return file;
        }

        /// <summary>Takes the test's node copies off the bus, and out of the device panel by a new scan.</summary>
        static void RemoveNodes(params string[] files)
        {
            foreach (string file in files)
                File.Delete(file);
            // The auto scan is what drops the removed nodes from the device panel. Only deleting
            // the files does not.
            Scan(0);
        }

        /// <summary>Closes a file node, confirming when it has unsaved changes.</summary>
        static void Close(DeviceNode node)
        {
            // Read before posting, since closing may change the flag. When the node is modified,
            // closing asks for confirmation.
            bool modified = node.modifiedParam;
            Ui.Post(() => EventHandlers.onNodeCloseClick?.Invoke(node.idNode, EventArgs.Empty));
            if (modified)
                Ui.Answer(DialogResult.OK);
            Assert.True(Ui.WaitFor(() => !Globals.globalDeviceList.Contains(node)));
        }

        [Fact]
        public void ConnectTakesTheOnlyPortAsksAmongSeveralAndSaysWhenThereIsNone()
        {
            try
            {
                // Auth "2" with only COM3 plugged: Connect connects directly and reports level 2.
                File.WriteAllText(Auth, "2");
                Connect();
                Assert.True(Globals.comPort.connected);
                Assert.EndsWith("2", Level());

                // With two ports a selection dialog appears, so the connect is posted. OK keeps
                // the default choice, and the test expects COM3.
                File.WriteAllText(Ports, "COM3\nCOM4\n");
                Ui.Post(() => EventHandlers.onBtnConnectClick?.Invoke(null, EventArgs.Empty));
                ComSelectDialog dialog = Dialog<ComSelectDialog>();
                Assert.Equal(2, Ui.Get(() => ((ListBox)dialog.Controls.Find("lstPorts", true)[0]).Items.Count));
                Ok(dialog);
                Assert.True(Ui.WaitFor(() => Globals.comPort.connected));
                Assert.Equal("COM3", Globals.comPort.device);

                // With no ports, Settle lets the watcher report the unplug, so the following
                // connect finds nothing and shows str00030.
                File.WriteAllText(Ports, "");
                Settle();
                Connect();
                Assert.Equal(Resources.str00030, Message());
                Assert.False(Globals.comPort.connected);
            }
            finally
            {
                // Restores the default bus: one port, no auth file, connected again. The asserts
                // after the finally block check that the level dropped back to 0.
                File.Delete(Auth);
                File.WriteAllText(Ports, "COM3\n");
                Settle();
                Connect();
            }
            Assert.True(Globals.comPort.connected);
            Assert.EndsWith("0", Level());
        }

        [Fact]
        public void ScanListsTheOnlineNodesMarksADuplicatedNumberAndAsksBeforeClassic()
        {
            // A copy of node 6's file gives the bus a second node numbered 6.
            string twin = AddNode("canopen_6_RENVAREL-SIM2.txt", "canopen_6_BUS-TWIN.txt");
            TestEnv.Section("btnParameters");
            try
            {
                Scan(0);
                // The auto scan lists both 6s. The duplicated number is marked by picNoOperation,
                // and only node 5 offers picDownload.
                Assert.Equal(new[] { "5", "6", "6" }, Online().Select(x => x.canNode).OrderBy(x => x));
                Assert.All(Online(), x => Assert.Equal(0, x.version));
                foreach (DeviceNode node in Online())
                {
                    Assert.Equal(node.canNode == "6", Icon(node, "picNoOperation"));
                    Assert.Equal(node.canNode == "5", Icon(node, "picDownload"));
                }

                // The DCOM scan finds the same three nodes. The classic scan finds only node 7,
                // with version 1 instead of 0.
                Scan(1);
                Assert.Equal(3, Online().Count);

                Scan(2);
                Assert.Equal("7", Online().Single().canNode);
                Assert.Equal(1, Online().Single().version);
            }
            finally
            {
                RemoveNodes(twin);
            }
        }

        [Fact]
        public void ReadingAsksBeforeReadingAgainAndAFailedReadLeavesTheNodeClosable()
        {
            // Node 44 answers the scan but its settings come back empty.
            string empty = Path.Combine(Bus, "canopen_44_BUS-EMPTY.txt");
            // An empty file makes node 44 appear in the scan, but it has no settings to read.
            File.WriteAllText(empty, "");
            TestEnv.Section("btnParameters");
            try
            {
                Scan(0);
                DeviceNode canopen = Online("5");
                Read(canopen);
                Assert.Equal(1, canopen.downloadStatus);
                Assert.NotEmpty(canopen.deviceElements);
                // A second read of a node that was already read asks first. Cancel leaves
                // downloadStatus at 1.
                Read(canopen, DialogResult.Cancel);
                Assert.Equal(1, canopen.downloadStatus);

                DeviceNode silent = Online("44");
                Read(silent);
                Assert.Equal(Resources.str00031 + ": " + Resources.str00121, Message());
                // Uses Run because the failed node has no changes, so closing asks nothing.
                Ui.Run(() => EventHandlers.onNodeCloseClick?.Invoke(silent.idNode, EventArgs.Empty));
                Assert.DoesNotContain(silent, Online());

                Scan(2);
                DeviceNode classic = Online("7");
                // The classic read asks one question first, which is answered OK.
                Read(classic, DialogResult.OK);
                Assert.Equal(1, classic.downloadStatus);
                Assert.Contains(classic.deviceElements, x => x.IndexValue == "1050");

                // The dongle stops answering: the classic nodes cannot be stopped.
                string port = Globals.comPort.device;
                try
                {
                    // Pointing at a port the bus does not list makes the dongle stop answering.
                    // The second OK answers the extra question that this failing read raises.
                    Globals.comPort.device = "COM9";
                    Read(classic, DialogResult.OK, DialogResult.OK);
                }
                finally
                {
                    Globals.comPort.device = port;
                }
                Assert.Equal(Resources.str00093, Message());
                Ui.Run(() => EventHandlers.onNodeCloseClick?.Invoke(classic.idNode, EventArgs.Empty));
                Assert.DoesNotContain(classic, Online());
            }
            finally
            {
                RemoveNodes(empty);
            }
        }

        [Fact]
        public void WrittenParametersAreThereWhenTheNodeIsReadAgain()
        {
            // Numbers 41 and 42 exist only in these copies, so the writes do not touch the shared
            // nodes 5, 6 and 7.
            string canopenFile = AddNode("canopen_6_RENVAREL-SIM2.txt", "canopen_41_BUS-WRITE.txt");
            string classicFile = AddNode("classic_7_DCM-SIM.txt", "classic_42_BUS-WRITE.txt");
            TestEnv.Section("btnParameters");
            try
            {
                Scan(0);
                DeviceNode canopen = Online("41");
                Read(canopen);
                Edit(canopen, "0x2000", "4500");
                Upload(canopen);
                Assert.StartsWith(Resources.str00035, Message());
                // The second read asks before reading again. Reading back the node shows the
                // written value reached the bus file.
                Read(canopen, DialogResult.OK);
                Assert.Equal(4500f, Value(canopen, "0x2000"));

                Scan(2);
                DeviceNode classic = Online("42");
                Read(classic, DialogResult.OK);
                Edit(classic, "1050", "250");
                // The classic write asks one question and the classic re-read asks two, hence the
                // different answer counts.
                Upload(classic, DialogResult.OK);
                Assert.StartsWith(Resources.str00035, Message());
                Read(classic, DialogResult.OK, DialogResult.OK);
                Assert.Equal(250f, Value(classic, "1050"));
            }
            finally
            {
                RemoveNodes(canopenFile, classicFile);
            }
        }

        [Fact]
        public void AValueTheNodeRejectsComesBackAsAWriteErrorShownInErrorsDialog()
        {
            // A file whose 0x2000 allows more than node 6 takes (6000).
            IniData ini = new IniData();
            string error = "";
            // Fetches node 6's settings straight from the provider, without the UI. A return of 0
            // means success.
            Assert.Equal(0, providers.ComProvider.FetchDevice("COM3", "6", ref ini, ref error));
            // 0x2710 is 10000, so the file accepts 8000 while node 6 itself takes at most 6000.
            ini["2000"]["DMCxyz Max"] = "0x2710";
            string file = TestEnv.TempFile("busjobs-wider.dcf");
            // Saves a file node with no elements, only the fetched dcf data, then opens it as a
            // file node.
            IOProvider.SaveFileToDisk(new DeviceNode { dcfData = ini, deviceElements = new List<DeviceElement>() }, file);
            TestEnv.Section("btnParameters");
            DeviceNode node = TestEnv.Open(file);

            Edit(node, "0x2000", "8000");
            Upload(node);
            Assert.StartsWith(Resources.str00034, Message());
            // The error icon may appear after the message, so the test waits for it.
            Assert.True(Ui.WaitFor(() => Icon(node, "picWriteError")));

            Ui.Post(() => EventHandlers.onWriteErrorClick?.Invoke(node.idNode, EventArgs.Empty));
            ErrorsDialog dialog = Dialog<ErrorsDialog>();
            ListView errors = Ui.Get(() => (ListView)dialog.Controls.Find("lvErrors", true)[0]);
            Assert.Equal(new[] { "0x2000" }, Ui.Get(() => errors.Items.Cast<ListViewItem>().Select(x => x.Text).ToArray()));
            Ok(dialog);
            Close(node);
        }

        [Fact]
        public void AWriteErrorOnACobIdThatWasNotEditedLeavesTheProgramFree()
        {
            // Node 43 has no RPDO8: a new node number rewrites every COB-ID, and it refuses 0x1407.
            string file = Path.Combine(Bus, "canopen_43_BUS-NORPDO8.txt");
            // The pattern removes each [1407subN] section along with its lines up to the next '[',
            // so node 43 has no 0x1407 entries.
            File.WriteAllText(file, Regex.Replace(File.ReadAllText(Path.Combine(Bus, "canopen_6_RENVAREL-SIM2.txt")), @"\[1407sub\d\][^\[]*", ""));
            TestEnv.Section("btnParameters");
            try
            {
                Scan(0);
                DeviceNode node = Online("43");
                Read(node);
                // Changing 0x2A03 rewrites every COB-ID. The only error expected is 0x1407,
                // although it was never edited.
                Edit(node, "0x2A03", "24");
                Upload(node);
                Assert.StartsWith(Resources.str00034, Message());
                Assert.Equal(new[] { "0x1407" }, node.dcfErrDatalist.Select(x => x.index));
            }
            finally
            {
                RemoveNodes(file);
            }
        }

        [Fact]
        public void AClassicWriteWhoseNodesCannotBeStoppedIsNotReportedAsWritten()
        {
            TestEnv.Section("btnParameters");
            Scan(2);
            DeviceNode node = Online("7");
            Read(node, DialogResult.OK);
            Edit(node, "1050", "250");
            string port = Globals.comPort.device;
            try
            {
                // With the dongle silent, the classic nodes cannot be stopped.
                Globals.comPort.device = "COM9";
                Upload(node, DialogResult.OK);
            }
            finally
            {
                Globals.comPort.device = port;
            }
            // The failure message names the node and file, and the edit stays marked unsaved.
            Assert.Equal(Resources.str00094 + " 7 " + node.fileName, Message());
            Assert.True(node.modifiedParam);
            // The dialog loop in Scan answers OK when the modified classic node asks before being
            // dropped, and the bus returns to auto.
            Scan(0);
        }

        [Fact]
        public void ASectionOfAFileIsWrittenToTheOnlineNodeChosen()
        {
            string destinationFile = AddNode("canopen_6_RENVAREL-SIM2.txt", "canopen_41_BUS-SECTION.txt");
            TestEnv.Section("btnParameters");
            try
            {
                Scan(0);
                // The source is a saved copy of node 6 opened as a file, and the destination is
                // the online copy numbered 41.
                DeviceNode source = TestEnv.Open(TestEnv.SavedDcf("6", "busjobs-section.dcf"));
                Edit(source, "0x2000", "4400");

                Ui.Post(() => EventHandlers.onWriteSectionClick?.Invoke(source.idNode, EventArgs.Empty));
                Ok(Dialog<WriteSectionDialog>());
                DeviceNode destination = Online("41");
                Choose(destination);
                // The section write runs after the node is chosen. Its success message names node
                // 41.
                Assert.True(Ui.WaitFor(() => Globals.readingStatus == 0 && Message().StartsWith(Resources.str00035 + " 41")));

                Read(destination);
                Assert.Equal(4400f, Value(destination, "0x2000"));
                Close(source);
            }
            finally
            {
                RemoveNodes(destinationFile);
            }
        }

        [Fact]
        public void AClassicFileIsConvertedAndWrittenToACanOpenNode()
        {
            // Node 41 takes at most 5000 for 0x2000.
            string destinationFile = Path.Combine(Bus, "canopen_41_BUS-CONVERT.txt");
            // Lowers the 0x2000 Max of node 41 from 0x1770 to 0x1388 (5000).
            File.WriteAllText(destinationFile, Regex.Replace(File.ReadAllText(Path.Combine(Bus, "canopen_6_RENVAREL-SIM2.txt")), @"(\[2000\][^\[]*Max=)0x1770", "${1}0x1388"));
            RENVARELData data = new RENVARELData();
            string error = "";
            // Fetches classic node 7 straight from the provider and saves it as a file to convert.
            Assert.Equal(0, providers.ComProvider.FetchDeviceClassic("COM3", "7", ref data, ref error));
            string file = TestEnv.TempFile("busjobs-classic.renvarel");
            IOProvider.SaveFileToDisk(new DeviceNode { renvarelData = data, deviceElements = new List<DeviceElement>() }, file);
            TestEnv.Section("btnParameters");
            try
            {
                Scan(0);
                DeviceNode source = TestEnv.Open(file);
                Edit(source, "1050", "420");

                Ui.Post(() => EventHandlers.onConvertClick?.Invoke(source.idNode, EventArgs.Empty));
                Ui.Answer(DialogResult.OK);
                DeviceNode destination = Online("41");
                Choose(destination);
                Assert.True(Ui.WaitFor(() => Globals.readingStatus == 0 && Message().StartsWith(Resources.str00083)));

                // Rule 1050 -> 0x2000, value times 10.
                Read(destination);
                // 420 in 1050 is converted times 10 to 4200 in 0x2000, within the 5000 limit.
                Assert.Equal(4200f, Value(destination, "0x2000"));

                // A value the node rejects is not taken as written.
                Edit(source, "1050", "510");
                Ui.Post(() => EventHandlers.onConvertClick?.Invoke(source.idNode, EventArgs.Empty));
                Ui.Answer(DialogResult.OK);
                Choose(destination);
                Assert.True(Ui.WaitFor(() => Globals.readingStatus == 0 && Message().StartsWith(Resources.str00034)));
                Assert.Equal(4200f, Value(destination, "0x2000"));
                Close(source);
            }
            finally
            {
                RemoveNodes(destinationFile);
            }
        }

        [Fact]
        public void UnpluggingTheDongleStopsTheRecordingAndDropsTheOnlineNodesAndTheLevel()
        {
            try
            {
                File.WriteAllText(Auth, "2");
                Connect();
                TestEnv.Section("btnParameters");
                Scan(0);
                DeviceNode node = Online("5");
                Read(node);
                TestEnv.Section("btnLiveData");
                // The double click puts the node in the live data view, and the record button then
                // starts a recording.
                Ui.Run(() => EventHandlers.onDescriptionDoubleClick?.Invoke(node.idNode, EventArgs.Empty));
                Ui.Run(() => ((ToolStrip)App.MenuUsrControl.Controls.Find("toolStrip", true)[0]).Items["tsBtnRec"].PerformClick());
                Assert.Equal(1, Globals.recInProgress);

                // Unplugging during a recording stops it. The save question must come from the UI
                // thread, which is why InvokeRequired is checked as false.
                File.WriteAllText(Ports, "");
                // The stopped recording asks to be saved, from the program's UI thread.
                Form question = Ui.Dialog();
                Assert.False(Ui.Get(() => question.InvokeRequired));
                Ui.Answer(DialogResult.Cancel);
                // After Cancel, the online nodes, the recording, the connection and the level are
                // all cleared, and the node's parameter table is closed.
                Assert.True(Ui.WaitFor(() => Online().Count == 0));
                Assert.Equal(0, Globals.recInProgress);
                Assert.Equal(0, Globals.readingStatus);
                Assert.False(Globals.comPort.connected);
                Assert.Equal(0, Globals.authLevel);
                Assert.EndsWith("0", Level());
                Assert.Empty(Ui.Get(() => App.ParamUsrControl.Panel2.Controls.OfType<ParamTableUsrControl>().Where(x => x.IdNode == node.idNode).ToList()));
            }
            finally
            {
                // Plugs COM3 back, reconnects at level 0 and returns to the parameters section.
                File.Delete(Auth);
                File.WriteAllText(Ports, "COM3\n");
                Settle();
                Connect();
                TestEnv.Section("btnParameters");
            }
        }

        [Fact]
        public void UnpluggingWhileNothingIsRecordedAsksNothing()
        {
            TestEnv.Section("btnLiveData");
            try
            {
                File.WriteAllText(Ports, "");
                Settle();
                Assert.False(Globals.comPort.connected);
                // With no recording running, the unplug disconnects without opening any modal
                // dialog.
                Assert.Null(Ui.Get(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible)));
            }
            finally
            {
                File.WriteAllText(Ports, "COM3\n");
                Settle();
                Connect();
                TestEnv.Section("btnParameters");
            }
        }

        [Fact]
        public void ALevelChangeReachesTheOpenTablesAndCellsAboveTheLevelStayLocked()
        {
            TestEnv.Section("btnParameters");
            DeviceNode node = TestEnv.Open(TestEnv.SavedDcf("5", "busjobs-level.dcf"));
            DataGridView grid = Grid(node);
            // At level 0, 0x2002 is locked while 0x2000 is editable.
            Assert.True(Ui.Get(() => Row(grid, "0x2002").Cells["ParameterValue"].ReadOnly));
            try
            {
                File.WriteAllText(Auth, "2");
                Connect();
                Assert.EndsWith("2", Level());
                // Connecting with auth "2" unlocks 0x2002 in the table that is already open,
                // without reopening it.
                Assert.False(Ui.Get(() => Row(grid, "0x2002").Cells["ParameterValue"].ReadOnly));
            }
            finally
            {
                File.Delete(Auth);
                // Deleting the auth file and connecting again brings the level back to 0 and locks
                // the cell again.
                Connect();
            }
            Assert.EndsWith("0", Level());
            Assert.True(Ui.Get(() => Row(grid, "0x2002").Cells["ParameterValue"].ReadOnly));
            Assert.False(Ui.Get(() => Row(grid, "0x2000").Cells["ParameterValue"].ReadOnly));
            Close(node);
        }
    }
}
