using System;
using System.IO;
using CalveRix.providers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalveRix.Tests
{
    /// <summary>
    /// The program keeps its state in statics, so the dictionaries are loaded once for the whole run,
    /// the way MainForm loads them: from the download stand-in into an empty data folder.
    /// </summary>
    public static class TestEnv
    {
        public static readonly string Root = FindRoot();
        public static readonly string DataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RENVAREL GmbH\RENVAREL Configurator\";
        public static readonly int DictionaryStatus;

        static TestEnv()
        {
            if (Environment.GetEnvironmentVariable("DONGLE_SIM_DIR") == null)
                Environment.SetEnvironmentVariable("DONGLE_SIM_DIR", Path.Combine(Root, "stubs", "dongle", "bus"));
            string dictionaries = DataFolder + @"dictionaries\";
            if (Directory.Exists(dictionaries))
                foreach (string file in Directory.GetFiles(dictionaries))
                    File.Delete(file);
            DictionaryStatus = DictionaryProvider.UpdateAndLoadDictionaries();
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

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "CalveRix.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }
}
