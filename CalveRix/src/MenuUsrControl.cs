/*
 * Each section shows its own subset of tool bar items: itemSections maps every item to the section
 * numbers in which it is visible, and ShowMenuButtons applies that map. Clicks are forwarded
 * unchanged to the static EventHandlers delegates, except that Pause, Stop and Stop play first set
 * the button states themselves. The Set* methods may be reached from the event subscriptions made
 * in the constructor, so each one re-runs itself on the UI thread before touching controls. The
 * protocol combo and Globals.scanProtocol are kept equal in both directions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CalveRix
{
    /// <summary>
    /// Tool bar over every section. Each button raises its EventHandlers.onBtn* delegate; the
    /// section that is active acts on it. Record and play button states follow the
    /// onRecStarted/onResetRec/onPlayStarted/onResetPlay events raised by the sections.
    /// </summary>
    public partial class MenuUsrControl : UserControl
    {
        /// <summary>
        /// Read only by ShowMenuButtons; an item missing from this map would keep whatever
        /// visibility it last had.
        /// </summary>
        private readonly Dictionary<ToolStripItem, int[]> itemSections;

        public MenuUsrControl()
        {
            InitializeComponent();

            // Sections (1 params, 2 PDO, 3 live data, 4 adv. live data, 5 log viewer, 6 graph,
            // 7 net trace, 8 flash) whose subscribers act on each button.
            int[] all = { 1, 2, 3, 4, 5, 6, 7, 8 };
            // Recording is offered in live data (3), advanced live data (4) and net trace (7).
            int[] rec = { 3, 4, 7 };
            itemSections = new Dictionary<ToolStripItem, int[]>
            {
                { tsBtnOpen, new[] { 1, 2, 3, 4, 5, 6 } },
                { tsBtnSaveAll, new[] { 1, 2, 3, 4 } },
                { tsBtnTileVertical, new[] { 1, 2, 3, 4, 5 } },
                { tsBtnTileHorizontal, new[] { 1, 2, 3, 4, 5 } },
                { tsBtnGrid, new[] { 1, 2, 3, 4, 5 } },
                { tsBtnConnect, all },
                { tsBtnScan, all },
                { tsCmbProtocol, all },
                { tsBtnRec, rec },
                { tsBtnPause, rec },
                { tsBtnStop, rec },
                { tsBtnPlay, new[] { 4 } },
                { tsBtnStopPlay, new[] { 4 } },
                { tsBtnOperational, new[] { 4 } },
                { tsBtnPreOperational, new[] { 4 } },
                { tsBtnCsv, new[] { 6 } },
                { tsBtnScreenShot, new[] { 6 } },
                { tsBtnExportEds, new[] { 1, 2 } },
                { tsLblConnected, all }
            };

            // Out-of-range values are clamped to 0 (auto). Because InitializeComponent already
            // wired SelectedIndexChanged, this assignment writes back to Globals.scanProtocol: a
            // stored 5 becomes index 0 and Globals.scanProtocol becomes 0.
            tsCmbProtocol.SelectedIndex = Globals.scanProtocol >= 0 && Globals.scanProtocol <= 2 ? Globals.scanProtocol : 0;

            // Once recording runs, Rec is disabled and Pause and Stop are enabled.
            EventHandlers.onRecStarted += (sender, e) => SetRecordButtons(false, true, true);
            // "pause": a resume was refused, so the recording stays paused.
            EventHandlers.onResetRec += (sender, e) => SetRecordButtons(true, false, (sender as string) == "pause");
            // Play and Stop play are kept mutually exclusive: exactly one of them is enabled after
            // each event.
            EventHandlers.onPlayStarted += (sender, e) => SetPlayButtons(false, true);
            EventHandlers.onResetPlay += (sender, e) => SetPlayButtons(true, false);
        }

        /// <summary>
        /// A section matching no entry hides every item. Example: section 6 (graph) leaves Open,
        /// Connect, Scan, the protocol combo, CSV, Screenshot and the connection label visible.
        /// </summary>
        public void ShowMenuButtons(int section)
        {
            foreach (KeyValuePair<ToolStripItem, int[]> item in itemSections)
            {
                item.Key.Visible = item.Value.Contains(section);
            }
            // The strip is re-laid out and repainted so the remaining items close up after
            // visibility changes.
            toolStrip.PerformLayout();
            toolStrip.Invalidate();
        }

        /// <summary>
        /// Invoke is synchronous, so the calling thread waits until the UI thread has applied the
        /// states.
        /// </summary>
        public void SetRecordButtons(bool rec, bool pause, bool stop)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetRecordButtons(rec, pause, stop)));
                return;
            }

            tsBtnRec.Enabled = rec;
            tsBtnPause.Enabled = pause;
            tsBtnStop.Enabled = stop;
        }

        public void SetPlayButtons(bool play, bool stop)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetPlayButtons(play, stop)));
                return;
            }

            tsBtnPlay.Enabled = play;
            tsBtnStopPlay.Enabled = stop;
        }

        public void SetConnectedLabel(bool connected)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetConnectedLabel(connected)));
                return;
            }

            tsLblConnected.Text = connected ? "Connected" : "Not connected";
            tsLblConnected.ForeColor = connected ? Color.ForestGreen : Color.Red;
        }

        /// <summary>
        /// 0 auto, 1 DCOM, 2 classic.
        /// </summary>
        public int GetProtocol()
        {
            // SelectedIndex is -1 when nothing is selected; that case is reported as 0 (auto).
            return tsCmbProtocol.SelectedIndex < 0 ? 0 : tsCmbProtocol.SelectedIndex;
        }

        private void TsCmbProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps Globals.scanProtocol equal to the combo, so any reader of the global sees the
            // user's latest choice.
            Globals.scanProtocol = GetProtocol();
        }

        // MainController casts the Open sender to a file name; null lets the user pick one.
        private void TsBtnOpen_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnOpenClick?.Invoke(null, e);
        }

        private void TsBtnSaveAll_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnSaveAllClick?.Invoke(sender, e);
        }

        private void TsBtnTileVertical_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnTileVerticalClick?.Invoke(sender, e);
        }

        private void TsBtnTileHorizontal_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnTileHorizontalClick?.Invoke(sender, e);
        }

        private void TsBtnGrid_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnGridClick?.Invoke(sender, e);
        }

        private void TsBtnConnect_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnConnectClick?.Invoke(sender, e);
        }

        private void TsBtnScan_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnScanClick?.Invoke(sender, e);
        }

        // The buttons are set by onRecStarted / onResetRec, raised by the section that starts.
        private void TsBtnRec_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnRecClick?.Invoke(sender, e);
        }

        private void TsBtnPause_Click(object sender, EventArgs e)
        {
            // Pause leaves Rec enabled to resume and keeps Stop available. The states are set
            // before the delegate runs, so an onRecStarted or onResetRec raised while the click is
            // handled overrides them.
            SetRecordButtons(true, false, true);
            EventHandlers.onBtnPauseClick?.Invoke(sender, e);
        }

        // Sender is this button, named "tsBtnStop" (stop everything).
        private void TsBtnStop_Click(object sender, EventArgs e)
        {
            // Stop disables both Pause and Stop ahead of the subscribers, so the tool bar is
            // already idle even if no section reacts.
            SetRecordButtons(true, false, false);
            EventHandlers.onBtnStopClick?.Invoke(sender, e);
        }

        private void TsBtnPlay_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnPlayClick?.Invoke(sender, e);
        }

        // The buttons are reset first: AdvLiveDataUsrControl restores them when the user
        // cancels. Its sender must be this ToolStripButton (not named "tsBtnStop").
        private void TsBtnStopPlay_Click(object sender, EventArgs e)
        {
            SetPlayButtons(true, false);
            EventHandlers.onBtnStopPlayClick?.Invoke(sender, e);
        }

        /// <summary>
        /// Operational and Pre-operational are visible only in the advanced live data section (4),
        /// like Play and Stop play.
        /// </summary>
        private void TsBtnOperational_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnOperationalClick?.Invoke(sender, e);
        }

        private void TsBtnPreOperational_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnPreOperationalClick?.Invoke(sender, e);
        }

        private void TsBtnCsv_Click(object sender, EventArgs e)
        {
            // CSV and Screenshot are shown only in the graph section (6).
            EventHandlers.onBtnCsvClick?.Invoke(sender, e);
        }

        private void TsBtnScreenShot_Click(object sender, EventArgs e)
        {
            EventHandlers.onBtnScreenShot?.Invoke(sender, e);
        }

        private void TsBtnExportEds_Click(object sender, EventArgs e)
        {
            // Export EDS is visible only in the params (1) and PDO (2) sections.
            EventHandlers.onBtnExportEDS?.Invoke(sender, e);
        }
    }
}
