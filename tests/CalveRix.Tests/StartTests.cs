/*
 * Checks what the shared start leaves behind (loaded dictionaries, a port connected to COM3, an
 * auth label ending in 0), then clicks each section button and expects its section number and
 * exactly one control in the main panel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CalveRix.Tests
{
    public class StartTests
    {
        [Fact]
        public void ProgramStartsConnectedWithEverySectionOpeningFromItsButton()
        {
            MainForm app = TestEnv.App;
            Assert.NotEmpty(Globals.objectDictionary);
            Assert.True(Globals.comPort.connected);
            Assert.Equal("COM3", Globals.comPort.device);
            Assert.EndsWith("0", Ui.Get(() => app.Controls.Find("lblAuthLevel", true)[0].Text));

            string[] buttons = { "btnPdo", "btnLiveData", "btnAdvLiveData", "btnLogViewer", "btnGraph", "btnNetworkTrace", "btnFlashing", "btnParameters" };
            // Paired by index with buttons; the parameters button comes last and maps to section
            // 1.
            int[] sections = { 2, 3, 4, 5, 6, 7, 8, 1 };
            for (int i = 0; i < buttons.Length; i++)
            {
                Ui.Run(() => ((Button)app.Controls.Find(buttons[i], true)[0]).PerformClick());
                Assert.Equal(sections[i], Globals.activeSection);
                Assert.Single(Ui.Get(() => app.Controls.Find("pnlMain", true)[0].Controls.Cast<Control>().ToList()));
            }
        }
    }
}
