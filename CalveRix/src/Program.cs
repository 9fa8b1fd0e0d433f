/*
 * Starts the application: it returns at once unless OnlyOneProvider.IsRunning() is true, otherwise
 * it enables visual styles and runs MainForm on an STA thread.
 */
using System;
using System.Windows.Forms;
using CalveRix.providers;

namespace CalveRix
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            if (!OnlyOneProvider.IsRunning())
                return;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
