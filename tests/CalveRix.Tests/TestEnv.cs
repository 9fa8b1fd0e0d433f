using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalveRix.Tests
{
    /// <summary>
    /// The program keeps its state in statics, so it is started once for the whole run, the way
    /// Program starts it: MainForm on a UI thread of its own, with an empty data folder so that the
    /// dictionaries come from the download stand-in. Tests reach the window through Ui.
    /// </summary>
    public static class TestEnv
    {
        public static readonly string Root = FindRoot();
        public static readonly string DataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RENVAREL GmbH\RENVAREL Configurator\";
        public static readonly string FirstMessage;
        public static MainForm App;

        static TestEnv()
        {
            if (Environment.GetEnvironmentVariable("DONGLE_SIM_DIR") == null)
                Environment.SetEnvironmentVariable("DONGLE_SIM_DIR", Path.Combine(Root, "stubs", "dongle", "bus"));
            string dictionaries = DataFolder + @"dictionaries\";
            if (Directory.Exists(dictionaries))
                foreach (string file in Directory.GetFiles(dictionaries))
                    File.Delete(file);
            // Nothing that runs on the UI thread may touch TestEnv while this initialiser runs.
            MainForm app = Ui.Get(() => { MainForm form = new MainForm(); form.Show(); return form; });
            FirstMessage = Ui.Get(() => app.Controls.Find("lblMessage", true)[0].Text);
            App = app;
        }

        public static string TempFile(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "calverix-tests");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            if (File.Exists(path))
                File.Delete(path);
            return path;
        }

        /// <summary>A DCF saved from a simulated CANopen node, as "save file" of an online node writes it.</summary>
        public static string SavedDcf(string canNode, string name)
        {
            IniParser.Model.IniData ini = new IniParser.Model.IniData();
            string error = "";
            if (providers.ComProvider.FetchDevice("COM3", canNode, ref ini, ref error) != 0)
                throw new Exception(error);
            string file = TempFile(name);
            IOProvider.SaveFileToDisk(new DeviceNode { dcfData = ini, deviceElements = new System.Collections.Generic.List<DeviceElement>() }, file);
            return file;
        }

        /// <summary>Opens a file the way the tool bar's Open and the command line do, and returns its node.</summary>
        public static DeviceNode Open(string file)
        {
            // The tests run in any order; Open reads no parameter file in the live data and graph sections.
            Section("btnParameters");
            Ui.Run(() => EventHandlers.onBtnOpenClick?.Invoke(file, EventArgs.Empty));
            DeviceNode node = Globals.globalDeviceList.Find(x => x.fileName == file);
            if (node == null) throw new Exception("the file did not open: " + Ui.Get(() => App.Controls.Find("lblMessage", true)[0].Text));
            return node;
        }

        /// <summary>Opens a section from its button on the left, as a click does.</summary>
        public static void Section(string button)
        {
            Ui.Run(() => ((Button)App.Controls.Find(button, true)[0]).PerformClick());
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "CalveRix.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }

    /// <summary>The program's UI thread: runs code on it and waits for what the program does in the background.</summary>
    public static class Ui
    {
        static Control marshal;

        static Ui()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            Exception failed = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    control = new Control();
                    IntPtr handle = control.Handle;
                }
                catch (Exception e)
                {
                    failed = e;
                }
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            if (failed != null)
                throw new Exception("the UI thread did not start", failed);
            marshal = control;
        }

        public static void Run(Action action)
        {
            Get(() => { action(); return 0; });
        }

        public static T Get<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            marshal.Invoke((MethodInvoker)(() => { try { result = func(); } catch (Exception e) { error = e; } }));
            if (error != null)
                throw new Exception("on the UI thread: " + error.Message, error);
            return result;
        }

        /// <summary>Starts an action on the UI thread without waiting, for actions that open a modal dialog.</summary>
        public static void Post(Action action)
        {
            marshal.BeginInvoke(action);
        }

        /// <summary>Waits for a modal dialog (a message box or a dialog form) other than the main window and returns it.</summary>
        public static Form Dialog(int milliseconds = 10000)
        {
            Form dialog = null;
            WaitFor(() => (dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible)) != null, milliseconds);
            return dialog;
        }

        /// <summary>Answers the open modal dialog with the given result.</summary>
        public static void Answer(DialogResult result)
        {
            Form dialog = Dialog();
            if (dialog == null)
                throw new Exception("no dialog is open");
            Run(() => { dialog.DialogResult = result; dialog.Close(); });
        }

        /// <summary>Raises a control's protected handler (OnClick, OnDragDrop, ...) as the mouse would; call it on the UI thread.</summary>
        public static void Raise(Control control, string handler, EventArgs args)
        {
            control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
        }

        /// <summary>Waits until the condition, checked on the UI thread, holds.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (Get(condition))
                    return true;
                Thread.Sleep(50);
            }
            return false;
        }
    }
}
