/*
 * Drives the one running program through its static globals and its UI thread to check start-up
 * dictionary and auth-file downloads, the program-update check, the fault-log table, firmware
 * flashing and a command-line file. The helpers at the top keep shared state in check:
 * UpdateAndLoadDictionaries swaps the dictionary lists for fresh ones and restores them, Scan
 * reads the bus with the protocol combo forced to its first entry, and Flash plays the click,
 * confirm and file-dialog sequence. Tests save the files, culture, environment variables or event
 * handlers they alter and put them back in finally blocks, because all tests share one window and
 * one set of data files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CalveRix.Dialog;
using CalveRix.providers;
using CalveRix.UserControls;
using IniParser.Model;
using Xunit;

namespace CalveRix.Tests
{
    /// <summary>
    /// Start-up (dictionaries, auth file, session), program update, fault log, firmware flash and
    /// the command-line file. The download stand-in of the test run serves build/www of the work
    /// tree; a test that changes a file there or in the data folder puts it back.
    /// </summary>
    public class StartFlashTests
    {
        /// <summary>
        /// TestEnv.Root walks up from the test binaries to the folder holding CalveRix.sln, so this
        /// path does not depend on the build output folder.
        /// </summary>
        static readonly string Www = Path.Combine(TestEnv.Root, "build", "www");
        /// <summary>
        /// DataFolder already ends in a backslash, so concatenation gives the dictionaries
        /// subfolder with its own trailing backslash, ready for the file names appended below.
        /// </summary>
        static readonly string Dictionaries = TestEnv.DataFolder + @"dictionaries\";
        /// <summary>
        /// Www above touches TestEnv first, so its static constructor has already set
        /// DONGLE_SIM_DIR to stubs/dongle/bus under the root if the environment had none.
        /// </summary>
        static readonly string Bus = Environment.GetEnvironmentVariable("DONGLE_SIM_DIR");
        // The version the simulated node 5 reports in its 4500 (SW type) row.
        const string Version5 = "RSM0102A";

        /// <summary>
        /// All tests share the single MainForm that TestEnv's static constructor creates and shows
        /// on the Ui thread.
        /// </summary>
        static MainForm App => TestEnv.App;

        /// <summary>
        /// Find searches nested controls and the first match is taken, so a missing label throws
        /// rather than returning null.
        /// </summary>
        static string Message()
        {
            return Ui.Get(() => App.Controls.Find("lblMessage", true)[0].Text);
        }

        /// <summary>
        /// Lazy depth-first, pre-order walk over every descendant; callers enumerate it on the UI
        /// thread, as Flash and the fault-log test do.
        /// </summary>
        static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        /// <summary>The start's dictionary update, loading into fresh lists; the program's lists are put back after.</summary>
        static int UpdateAndLoadDictionaries(Action checkLoaded)
        {
            // The current lists are kept so the finally block can put them back and later tests
            // still see the lists loaded at start.
            var objects = Globals.objectDictionary; var headers = Globals.objectDictionaryHeaders; var menus = Globals.menuDictionary;
            var enums = Globals.enumDictionary; var descs = Globals.descDictionary; var classicMenus = Globals.classicMenuDictionary;
            var classicData = Globals.classicDataDictionary; var flash = Globals.flashList; var mapFilter = Globals.deviceMapFilterList;
            var rules = ClassicSwProvider.Globals.convertRules;
            // Fresh empty containers let checkLoaded prove that this call filled them; the device
            // map filter gets a new 256-slot array.
            Globals.objectDictionary = new List<ObjectDictionaryElement>(); Globals.objectDictionaryHeaders = new IniData(); Globals.menuDictionary = new List<MenuDictionaryElement>();
            Globals.enumDictionary = new List<EnumDictionaryElement>(); Globals.descDictionary = new List<ParamDictionaryElement>(); Globals.classicMenuDictionary = new List<ClassicMenuDictionaryElement>();
            Globals.classicDataDictionary = new List<ClassicDataDictionaryElement>(); Globals.flashList = new List<string>(); Globals.deviceMapFilterList = new string[256];
            ClassicSwProvider.Globals.convertRules = new List<ClassicSwProvider.ConvertRule>();
            try
            {
                // The tests expect status 2 after a newer served dictionary was taken and -4 when
                // a served dictionary is missing.
                int status = DictionaryProvider.UpdateAndLoadDictionaries();
                // Runs inside the try so its assertions see the fresh lists before the finally
                // swaps the originals back.
                checkLoaded();
                return status;
            }
            finally
            {
                // Restored even when the load or checkLoaded throws.
                Globals.objectDictionary = objects; Globals.objectDictionaryHeaders = headers; Globals.menuDictionary = menus;
                Globals.enumDictionary = enums; Globals.descDictionary = descs; Globals.classicMenuDictionary = classicMenus;
                Globals.classicDataDictionary = classicData; Globals.flashList = flash; Globals.deviceMapFilterList = mapFilter;
                ClassicSwProvider.Globals.convertRules = rules;
            }
        }

        static void Scan()
        {
            // Posted rather than run, because the scan may open a modal confirmation that would
            // block a synchronous Invoke.
            Ui.Post(() =>
            {
                ToolStripComboBox combo = (ToolStripComboBox)((ToolStrip)App.MenuUsrControl.Controls.Find("toolStrip", true)[0]).Items["tsCmbProtocol"];
                int before = combo.SelectedIndex;
                // Index 0 picks the first protocol entry for this scan; the previous choice is
                // restored once the click handler returns.
                combo.SelectedIndex = 0;
                // The null-conditional call does nothing if no controller has subscribed the scan
                // handler.
                EventHandlers.onBtnScanClick?.Invoke(null, EventArgs.Empty);
                combo.SelectedIndex = before;
            });
            // online nodes with unsaved changes ask before the scan removes them
            while (!Ui.WaitFor(() => Globals.readingStatus == 0, 300))
            {
                // Each WaitFor gives the scan up to 300 ms; if it is still reading, the topmost
                // visible modal form, if any, is accepted so the scan can go on.
                Form dialog = Ui.Get(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible));
                if (dialog != null)
                    Ui.Run(() => { dialog.DialogResult = DialogResult.OK; dialog.Close(); });
            }
        }

        /// <summary>
        /// Single throws unless exactly one entry with nodeType 1 has this CAN node id, so an
        /// opened file of the same node does not match.
        /// </summary>
        static DeviceNode Online(string canNode)
        {
            return Ui.Get(() => Globals.globalDeviceList.Single(x => x.nodeType == 1 && x.canNode == canNode));
        }

        static string Hex(string name, bool bad = false)
        {
            // TempFile deletes any earlier file of that name; the name may contain a subfolder, as
            // in Version5 + "/...", hence the directory creation.
            string file = TestEnv.TempFile(name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // A three-record Intel HEX image; with bad set only the last two characters of the
            // data record change, and the flash test expects an "Invalid hex file" message for
            // that variant.
            File.WriteAllText(file, ":020000040000FA\r\n:10000000000102030405060708090A0B0C0D0E0F" + (bad ? "00" : "78") + "\r\n:00000001FF\r\n");
            return file;
        }

        /// <summary>Clicks the node's flash icon in section 8, confirms and picks the image in the file dialog.</summary>
        static void Flash(int idNode, string image)
        {
            // Posted because the click opens a confirmation box and then a file dialog, both
            // modal.
            Ui.Post(() =>
            {
                // Single fails if the devices control holds no row, or more than one row, for this
                // node.
                Control picFlash = All(App.DevicesUsrControl).OfType<MyListNode>().Single(x => x.IdNode == idNode).Controls["picFlash"];
                // OnClick is protected, so Ui.Raise calls it through reflection.
                Ui.Raise(picFlash, "OnClick", EventArgs.Empty);
            });
            // Accepts the confirmation that comes before the file dialog.
            Ui.Answer(DialogResult.OK);
            Form dialog = null;
            // The file dialog is recognised as a visible modal form with a button captioned Open;
            // the assignment inside the lambda hands the form out of the polling loop.
            Assert.True(Ui.WaitFor(() => (dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && All(f).Any(c => c is Button && c.Text == "Open"))) != null));
            Ui.Run(() =>
            {
                // Only the exact ComboBox type with DropDown style counts as the file-name box,
                // excluding derived combo types; typing the path and clicking Open selects the
                // image.
                All(dialog).OfType<ComboBox>().First(x => x.GetType() == typeof(ComboBox) && x.DropDownStyle == ComboBoxStyle.DropDown).Text = image;
                All(dialog).OfType<Button>().First(x => x.Text == "Open").PerformClick();
            });
        }

        /// <summary>
        /// Raises the served menu dictionary's FileVersion, makes the served auth file an hour
        /// newer and writes a session with protocol 2, then expects the load to return 2, the local
        /// dictionary replaced with its old bytes kept as .bak, the newer auth file taken and the
        /// protocol read.
        /// </summary>
        [Fact]
        public void StartTakesANewerDictionaryKeepingABackupTheNewerAuthFileAndTheSessionProtocol()
        {
            string served = Path.Combine(Www, "RENVAREL_MenuDictionary.prn"), local = Dictionaries + "RENVAREL_MenuDictionary.prn";
            string servedAuth = Path.Combine(Www, "RENVARELAuth.cfg"), localAuth = TestEnv.DataFolder + "RENVARELAuth.cfg", session = TestEnv.DataFolder + "Session.cfg";
            // Bytes and write times are kept so the finally block restores the exact files,
            // including the timestamps the auth download is compared on.
            byte[] servedBytes = File.ReadAllBytes(served), localBytes = File.ReadAllBytes(local), servedAuthBytes = File.ReadAllBytes(servedAuth), localAuthBytes = File.ReadAllBytes(localAuth);
            DateTime servedAuthTime = File.GetLastWriteTimeUtc(servedAuth), localAuthTime = File.GetLastWriteTimeUtc(localAuth);
            // The session file may be absent; null means it is deleted again afterwards.
            byte[] sessionBytes = File.Exists(session) ? File.ReadAllBytes(session) : null;
            int protocol = Globals.scanProtocol;
            try
            {
                // Setting the served FileVersion to 9.9 makes the start treat that file as newer,
                // as the assertions below expect.
                File.WriteAllText(served, Regex.Replace(File.ReadAllText(served), @"FileVersion=[0-9.]+", "FileVersion=9.9"));
                File.WriteAllText(servedAuth, "[Authorization]\r\nLevel=0\r\n; newer\r\n");
                File.SetLastWriteTimeUtc(servedAuth, DateTime.UtcNow.AddHours(1));
                // LoadSessionData is expected to read protocol 2 from this content into
                // scanProtocol.
                File.WriteAllText(session, "2;");

                Assert.Equal(2, UpdateAndLoadDictionaries(() => Assert.NotEmpty(Globals.menuDictionary)));
                Assert.Contains("FileVersion=9.9", File.ReadAllText(local));
                // The .bak copy must hold the previous local bytes exactly.
                Assert.Equal(localBytes, File.ReadAllBytes(local + ".bak"));
                DictionaryProvider.DownloadAuthFile();
                Assert.Contains("; newer", File.ReadAllText(localAuth));
                DictionaryProvider.LoadSessionData();
                Assert.Equal(2, Globals.scanProtocol);
            }
            finally
            {
                File.WriteAllBytes(served, servedBytes);
                File.WriteAllBytes(local, localBytes);
                File.Delete(local + ".bak");
                File.WriteAllBytes(servedAuth, servedAuthBytes);
                File.SetLastWriteTimeUtc(servedAuth, servedAuthTime);
                File.WriteAllBytes(localAuth, localAuthBytes);
                File.SetLastWriteTimeUtc(localAuth, localAuthTime);
                if (sessionBytes != null) File.WriteAllBytes(session, sessionBytes); else File.Delete(session);
                Globals.scanProtocol = protocol;
            }
        }

        /// <summary>
        /// de-DE uses a comma as decimal separator, so an offset written with a point must still
        /// load as 0.5 instead of failing or losing the fraction.
        /// </summary>
        [Fact]
        public void AnOffsetWithADecimalPointLoadsUnderADecimalCommaCulture()
        {
            string local = Dictionaries + "RENVAREL_ObjectDictionary.eds";
            byte[] localBytes = File.ReadAllBytes(local);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The pattern includes the file's CRLF endings; if the text does not match, the
                // file stays unchanged and the assertion below fails.
                File.WriteAllText(local, File.ReadAllText(local).Replace(";RENVAREL SCALING=0.1\r\n;RENVAREL OFFSET=0\r", ";RENVAREL SCALING=0.1\r\n;RENVAREL OFFSET=0.5\r"));
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                UpdateAndLoadDictionaries(() => Assert.Equal(0.5f, Globals.objectDictionary.Single(x => x.indexValue == "0x2101").offset));
            }
            finally
            {
                // The culture is restored first so that later code on this thread parses under the
                // original culture.
                Thread.CurrentThread.CurrentCulture = culture;
                File.WriteAllBytes(local, localBytes);
            }
        }

        /// <summary>
        /// With one served dictionary hidden, the update returns -4, yet the local enum dictionary
        /// and flash list must still load.
        /// </summary>
        [Fact]
        public void StartWithoutTheServersDictionaryWarnsThatNoUpdateWasPossibleAndLoadsTheLocalOnes()
        {
            string served = Path.Combine(Www, "RENVAREL_EnumDictionary.prn");
            // Renamed rather than deleted so the finally can move it back intact.
            File.Move(served, served + ".away");
            try
            {
                Assert.Equal(-4, UpdateAndLoadDictionaries(() =>
                {
                    Assert.NotEmpty(Globals.enumDictionary);
                    Assert.NotEmpty(Globals.flashList);
                }));
            }
            finally
            {
                File.Move(served + ".away", served);
            }
        }

        /// <summary>
        /// Publishes version 1_2_0 with a matching installer, expects CheckForUpdates to name it in
        /// execName and DownloadConfigurator to copy identical bytes into the folder given by
        /// XDG_DESKTOP_DIR.
        /// </summary>
        [Fact]
        public void ANewerVersionOnTheServerIsOfferedAndItsInstallerDownloadedToTheDesktop()
        {
            string version = Path.Combine(Www, "setup", "version"), installer = Path.Combine(Www, "setup", "RENVAREL_ConfiguratorV1_2_0.msi");
            string desktop = Path.Combine(Path.GetTempPath(), "calverix-tests", "desktop");
            byte[] versionBytes = File.ReadAllBytes(version);
            try
            {
                Directory.CreateDirectory(desktop);
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
                File.WriteAllText(version, "1_2_0\n");
                // Arbitrary bytes; only equality with the downloaded copy is checked.
                File.WriteAllBytes(installer, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 1, 2, 3 });

                // The ref parameter receives the installer file name reported by the update check.
                string execName = "";
                Assert.True(DictionaryProvider.CheckForUpdates(ref execName));
                Assert.Equal("RENVAREL_ConfiguratorV1_2_0.msi", execName);
                Assert.True(DictionaryProvider.DownloadConfigurator(execName));
                Assert.Equal(File.ReadAllBytes(installer), File.ReadAllBytes(Path.Combine(desktop, execName)));
            }
            finally
            {
                File.WriteAllBytes(version, versionBytes);
                // Deleted rather than restored, since no earlier bytes were saved for it.
                File.Delete(installer);
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null);
                Directory.Delete(desktop, true);
            }
        }

        [Fact]
        public void FaultLogTableListsTheErrorHistoryOfADcfNode()
        {
            // Saves node 5's device data as a DCF and opens it as a file node, so the log viewer
            // shows that file's error history.
            DeviceNode node = TestEnv.Open(TestEnv.SavedDcf("5", "start_log.dcf"));
            try
            {
                TestEnv.Section("btnLogViewer");
                string[] codes = Ui.Get(() =>
                {
                    LogViewerTableUsrControl table = All(App.LogViewerUsrControl).OfType<LogViewerTableUsrControl>().Single(x => x.IdNode == node.idNode);
                    // Column 1 of each row holds the error code text.
                    return ((DataGridView)table.Controls.Find("dgvLog", true)[0]).Rows.Cast<DataGridViewRow>().Select(x => (string)x.Cells[1].Value).ToArray();
                });
                // the [1003subN] entries of the simulated node
                Assert.Equal(new[] { "0x3210", "0x4310", "0x8130" }, codes);
            }
            finally
            {
                // The node is closed from the parameters section, the section Open started from.
                TestEnv.Section("btnParameters");
                Ui.Run(() => EventHandlers.onNodeCloseClick?.Invoke(node.idNode, EventArgs.Empty));
            }
        }

        /// <summary>
        /// Three attempts on online node 5: an image under another version name must not reach
        /// FlashDialog and is cancelled, a corrupt hex must report "Invalid hex file" and leave the
        /// node listed, and an image under Version5 must flash, drop the node and leave the port
        /// connected.
        /// </summary>
        [Fact]
        public void FlashRefusesAnotherVersionAndABadHexThenFlashesTheNodesVersionClosesItAndReconnects()
        {
            Scan();
            DeviceNode node = Online("5");
            // Download reads the node, filling the about rows; the wait needs both an idle reader
            // and at least one about element.
            Ui.Post(() => EventHandlers.onDownloadClick?.Invoke(node.idNode, EventArgs.Empty));
            Assert.True(Ui.WaitFor(() => Globals.readingStatus == 0 && node.aboutElement.Count > 0));
            TestEnv.Section("btnFlashing");
            try
            {
                Flash(node.idNode, Hex(Version5 + "/RSM0999A_app.hex"));
                // The mismatch shows some other modal box, which is answered with Cancel.
                Assert.IsNotType<FlashDialog>(Ui.Dialog());
                Ui.Answer(DialogResult.Cancel);

                Flash(node.idNode, Hex(Version5 + "_bad.hex", true));
                Assert.True(Ui.WaitFor(() => App.Controls.Find("lblMessage", true)[0].Text.Contains("Invalid hex file"), 20000));
                Assert.NotNull(Ui.Get(() => GlobalFunctions.GetNode(node.idNode)));

                Flash(node.idNode, Hex(Version5 + "_app.hex"));
                // After a good flash the node leaves the device list, so GetNode returning null
                // marks completion.
                Assert.True(Ui.WaitFor(() => GlobalFunctions.GetNode(node.idNode) == null, 20000));
                Assert.True(Ui.Get(() => Globals.comPort.connected));
                Assert.DoesNotContain("Error", Message());
            }
            finally
            {
                TestEnv.Section("btnParameters");
            }
        }

        /// <summary>
        /// Copies simulated node 6's bus file under node 28's name; after the scan node 28 is
        /// listed but never read, and flashing it must still drop the node and keep the port
        /// connected.
        /// </summary>
        [Fact]
        public void HardFlashOfAnUnreadListedNodeSkipsTheVersionCheck()
        {
            string file = Path.Combine(Bus, "canopen_28_RSM-BOOT.txt");
            File.Copy(Path.Combine(Bus, "canopen_6_RENVAREL-SIM2.txt"), file);
            try
            {
                Scan();
                DeviceNode node = Online("28");
                TestEnv.Section("btnFlashing");
                Flash(node.idNode, Hex("RSM0999A_boot.hex"));
                Assert.True(Ui.WaitFor(() => GlobalFunctions.GetNode(node.idNode) == null, 20000));
                Assert.True(Ui.Get(() => Globals.comPort.connected));
            }
            finally
            {
                // The copy is removed so later scans see the bus as before.
                File.Delete(file);
                TestEnv.Section("btnParameters");
            }
        }

        /// <summary>
        /// Checks that building a controller while OnlyOneProvider.Argument names a saved DCF opens
        /// that file.
        /// </summary>
        [Fact]
        public void AFileGivenOnTheCommandLineOpensAtStart()
        {
            string file = TestEnv.SavedDcf("5", "start_cmdline.dcf");
            TestEnv.Section("btnParameters");
            // A second controller joined to the window, as MainForm makes it; its subscriptions
            // are taken back afterwards so the window's own controller stays the only one.
            FieldInfo[] handlers = typeof(EventHandlers).GetFields(BindingFlags.Public | BindingFlags.Static);
            // Values of every public static field of EventHandlers, taken before the new
            // controller subscribes.
            object[] saved = handlers.Select(x => x.GetValue(null)).ToArray();
            // The USB watcher is a private static of MainController; its private UsbDeviceRemoved
            // delegate is saved in the same way.
            object watcher = typeof(MainController).GetField("usbEventWatcher", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            FieldInfo removed = watcher.GetType().GetField("UsbDeviceRemoved", BindingFlags.NonPublic | BindingFlags.Instance);
            object savedRemoved = removed.GetValue(watcher);
            try
            {
                // Set before the controller is built, which the assertions below expect to open
                // this file.
                OnlyOneProvider.Argument = file;
                Ui.Run(() => new MainController(App, App.MenuUsrControl, App.DevicesUsrControl, App.ParamUsrControl, App.LogViewerUsrControl,
                    App.PdoUsrControl, App.LiveDataUsrControl, App.AdvLiveDataUsrControl, App.GraphUsrControl));
            }
            finally
            {
                for (int i = 0; i < handlers.Length; i++)
                    handlers[i].SetValue(null, saved[i]);
                removed.SetValue(watcher, savedRemoved);
                // Cleared so no later controller sees the argument.
                OnlyOneProvider.Argument = null;
            }
            // The node opened by the new controller stays in the global list after the handlers
            // are restored.
            DeviceNode node = Ui.Get(() => Globals.globalDeviceList.Find(x => x.fileName == file));
            Assert.NotNull(node);
            Ui.Run(() => EventHandlers.onNodeCloseClick?.Invoke(node.idNode, EventArgs.Empty));
        }
    }
}
