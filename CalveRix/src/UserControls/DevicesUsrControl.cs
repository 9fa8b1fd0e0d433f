/*
 * Drives the device panel: node rows in MyListView above a bottom strip of stacked status and
 * option rows. Most public setters test InvokeRequired and re-enter themselves through the
 * blocking Invoke, so callers on other threads wait while the change runs on the UI thread.
 * Per-node state sits in two dictionaries keyed by node id, filled by AddNode and cleared by
 * ForgetNode together with any compare slot holding that node. Whenever ShowRow changes a row, the
 * strip's height is recomputed from the set of visible rows. The constructor subscribes to
 * EventHandlers.onModifiedCell so edited nodes get the upload or save icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CalveRix.UserControls
{
    /// <summary>
    /// Device panel shared by all sections: the node rows (MyListView/MyListNode), the loading
    /// bar, the recording/playing indicators and the compare, synchronise and polling options.
    /// Setters may be reached from worker threads, so they re-run themselves on the UI thread.
    /// </summary>
    public partial class DevicesUsrControl : UserControl
    {
        /// <summary>
        /// Compared with DeviceNode.nodeType and MyListNode.TypeNode; any other type takes the
        /// file-node branches (no "Node n" prefix, save icon instead of upload).
        /// </summary>
        private const int NODE_ONLINE = 1;
        /// <summary>
        /// Only this status, together with a long enough version row, gives the normal flash icon.
        /// </summary>
        private const int EDS_FILE_DOWNLOADED = 1;
        /// <summary>
        /// While a node has this status its close control and download icon are disabled.
        /// </summary>
        private const int EDS_FILE_DOWNLOADING = 3;

        // flash icon states of MyListNode.FlashVisible
        private const int FLASH_NOT_AVAILABLE = 0;
        private const int FLASH_HIDDEN = 1;
        private const int FLASH_NORMAL = 2;
        /// <summary>
        /// Chosen for a listed node whose version row can't be used for the version check.
        /// </summary>
        private const int FLASH_HARD = 3;

        /// <summary>
        /// Row parameters per node id; a repeated id overwrites the earlier entry.
        /// </summary>
        private readonly Dictionary<int, MyListNode.MyListNodeParams> nodeParams = new Dictionary<int, MyListNode.MyListNodeParams>();
        /// <summary>
        /// Last download status per node id; SetFlashIconVisible reads 0 for a missing id, which
        /// counts as not downloaded.
        /// </summary>
        private readonly Dictionary<int, int> downloadStatus = new Dictionary<int, int>();
        /// <summary>
        /// Rows whose heights add up to pnlBottom's height; a set, so showing a row twice counts it
        /// once.
        /// </summary>
        private readonly HashSet<Control> shownRows = new HashSet<Control>();

        /// <summary>
        /// -1 marks an empty compare slot.
        /// </summary>
        private int compareFirst = -1;
        private int compareSecond = -1;
        /// <summary>
        /// Copy of nudPollingTime.Value, kept current by NudPollingTime_ValueChanged, so
        /// GetPollingTime returns it without reading the control.
        /// </summary>
        private int pollingTime;

        public DevicesUsrControl()
        {
            InitializeComponent();
            pollingTime = (int)nudPollingTime.Value;
            // pnlCompare and pnlSynch are the rows the designer leaves visible, so they are seeded
            // here; LayoutBottom then shrinks the strip from 137 to 85 + 26 = 111.
            shownRows.Add(pnlCompare);
            shownRows.Add(pnlSynch);
            LayoutBottom();

            // The handler treats the event's sender as the node id.
            EventHandlers.onModifiedCell += OnModifiedCell;
        }

        #region NODES

        public List<MyListNode> GetNodeList()
        {
            return myListView.GetList();
        }

        public void AddNode(DeviceNode deviceNode, int downloadStatus)
        {
            if (InvokeRequired)
            {
                // Invoke blocks until the row has been added on the UI thread.
                Invoke((Action)(() => AddNode(deviceNode, downloadStatus)));
                return;
            }

            MyListNode.MyListNodeParams listNodeParams = new MyListNode.MyListNodeParams
            {
                idNode = deviceNode.idNode,
                typeNode = deviceNode.nodeType,
                description = BuildDescription(deviceNode),
                corrupted = deviceNode.corrupted,
                version = deviceNode.version,
                canNode = deviceNode.canNode
            };
            // Indexer assignment, not Add, so a repeated idNode replaces the stored entries
            // instead of throwing.
            nodeParams[deviceNode.idNode] = listNodeParams;
            this.downloadStatus[deviceNode.idNode] = downloadStatus;

            MyListNode myListNode = new MyListNode(listNodeParams);
            myListView.Add(myListNode);
            // Icons come from the same status that was just stored for the flash check.
            myListNode.SetIcons(downloadStatus);
        }

        public void RemoveNode(int idNode)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => RemoveNode(idNode)));
                return;
            }

            // Get yields null for an unknown id; ForgetNode below still runs so dictionary entries
            // and compare slots are cleared anyway.
            MyListNode myListNode = myListView.Get(idNode);
            if (myListNode != null)
            {
                myListNode.Parent?.Controls.Remove(myListNode);
                myListNode.Dispose();
            }
            ForgetNode(idNode);
        }

        public void RemoveOnlineNodes()
        {
            if (InvokeRequired)
            {
                Invoke((Action)RemoveOnlineNodes);
                return;
            }

            // Snapshot taken before the view drops its online rows, so their ids are still at hand
            // for ForgetNode and Dispose.
            List<MyListNode> onlineNodes = myListView.GetList().Where(x => x.TypeNode == NODE_ONLINE).ToList();
            myListView.RemoveOnlineNodes();
            foreach (MyListNode myListNode in onlineNodes)
            {
                ForgetNode(myListNode.IdNode);
                myListNode.Dispose();
            }
        }

        public void HighlightSelected(int idNode)
        {
            // No InvokeRequired check, so this must be called on the UI thread.
            myListView.HighlightNode(idNode);
        }

        /// <summary>
        /// Offline/online lists as MyListView shows them per section, plus the options that
        /// belong to a section: compare and synchronised navigation for parameters (1), polling
        /// time for live data (3).
        /// </summary>
        public void SetDevicePanels(int section)
        {
            // Example: section 3 hides compare and synchronise and shows polling, leaving a strip
            // of 28 plus any visible recording, playing or loading rows.
            myListView.SetPanelsVisibility(section);
            ShowRow(pnlCompare, section == 1);
            ShowRow(pnlSynch, section == 1);
            ShowRow(pnlPolling, section == 3);
        }

        public void SetNodeIcons(int idNode, int nodeStatus)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetNodeIcons(idNode, nodeStatus)));
                return;
            }

            // An id with no row is ignored; the same holds for the icon setters below.
            myListView.Get(idNode)?.SetIcons(nodeStatus);
        }

        public void SetUploadIconVisible(int idNode, bool visible)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetUploadIconVisible(idNode, visible)));
                return;
            }

            myListView.Get(idNode)?.UploadVisible(visible);
        }

        public void SetSaveIconVisible(int idNode, bool visible)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetSaveIconVisible(idNode, visible)));
                return;
            }

            myListView.Get(idNode)?.SaveVisible(visible);
        }

        public void SetWriteErrorIconVisible(int idNode, bool visible)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetWriteErrorIconVisible(idNode, visible)));
                return;
            }

            myListView.Get(idNode)?.WriteErrorVisible(visible);
        }

        public void SetOperationalIcon(int idNode, bool operational)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetOperationalIcon(idNode, operational)));
                return;
            }

            myListView.Get(idNode)?.SetOperational(operational);
        }

        public void SetDescription(int idNode, string description)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetDescription(idNode, description)));
                return;
            }

            // Updates the stored parameters and the visible label separately, each only if it
            // exists.
            if (nodeParams.TryGetValue(idNode, out MyListNode.MyListNodeParams listNodeParams))
                listNodeParams.description = description;
            MyListNode myListNode = myListView.Get(idNode);
            if (myListNode != null) myListNode.LblDescription.Text = description;
        }

        /// <summary>
        /// Keeps the status for the flash state; while a node is downloading it can be neither
        /// closed nor read again.
        /// </summary>
        public void SetDownloadStatus(int idNode, int status)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetDownloadStatus(idNode, status)));
                return;
            }

            // Stored even when no row exists, so a later flash check still sees it.
            downloadStatus[idNode] = status;
            MyListNode myListNode = myListView.Get(idNode);
            if (myListNode == null) return;
            // Example: status 3 disables both controls; any other value enables them again.
            myListNode.CloseEnable(status != EDS_FILE_DOWNLOADING);
            myListNode.PicDownload.Enabled = status != EDS_FILE_DOWNLOADING;
        }

        /// <summary>
        /// Online nodes whose device name or SW type is in Globals.flashList can be flashed: with
        /// the version check when their about data has been read, otherwise as a hard flash
        /// (FlashUsrControl skips the check). Other online nodes show the grey icon; file nodes
        /// and duplicated node numbers none.
        /// </summary>
        public void SetFlashIconVisible(int idNode)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => SetFlashIconVisible(idNode)));
                return;
            }

            MyListNode myListNode = myListView.Get(idNode);
            DeviceNode deviceNode = GlobalFunctions.GetNode(idNode);
            // Needs both the row and the DeviceNode; without either, nothing changes.
            if (myListNode == null || deviceNode == null) return;

            // A count above 1 in Globals.canNumbers marks a node number used more than once;
            // int.Parse throws if canNode is not a number.
            if (deviceNode.nodeType != NODE_ONLINE || Globals.canNumbers[int.Parse(deviceNode.canNode)] > 1)
            {
                myListNode.FlashVisible(FLASH_HIDDEN);
                return;
            }

            // The SW type is the about row the version check reads: the 4500 row of a DCF node
            // (its key is the dictionary's name), the firmware row of a classic node.
            string deviceName = deviceNode.fileName ?? "";
            // Version 0 reads the Version row, any other version the Firmware row.
            int versionRow = deviceNode.version == 0 ? (int)GlobalFunctions.rowAbout.Version : (int)GlobalFunctions.rowAbout.Firmware;
            // swType becomes empty when aboutElement is null, too short for versionRow, or its
            // Value is null.
            string swType = deviceNode.aboutElement != null && deviceNode.aboutElement.Count > versionRow ? deviceNode.aboutElement[versionRow].Value ?? "" : "";
            // Blank entries are skipped; a trimmed entry matches if the file name contains it
            // anywhere or swType starts with it, both ignoring case, e.g. entry " abc " matches
            // file name "x_ABC.eds".
            bool listed = Globals.flashList.Exists(x =>
                !string.IsNullOrWhiteSpace(x) &&
                (deviceName.IndexOf(x.Trim(), StringComparison.OrdinalIgnoreCase) >= 0 ||
                 swType.StartsWith(x.Trim(), StringComparison.OrdinalIgnoreCase)));
            if (!listed)
            {
                myListNode.FlashVisible(FLASH_NOT_AVAILABLE);
                return;
            }

            // The normal flash compares the image name with the first 7-8 characters of the
            // version row, so that row must be there.
            downloadStatus.TryGetValue(idNode, out int status);
            // Example: status 1 with an 8-character swType gives FLASH_NORMAL; status 1 with 7
            // characters, or status 3, gives FLASH_HARD.
            bool hasVersion = status == EDS_FILE_DOWNLOADED && swType.Length >= 8;
            myListNode.FlashVisible(hasVersion ? FLASH_NORMAL : FLASH_HARD);
        }

        private void OnModifiedCell(object sender, EventArgs e)
        {
            // The sender must be a boxed int node id, otherwise the cast throws
            // InvalidCastException.
            int idNode = (int)sender;
            DeviceNode deviceNode = GlobalFunctions.GetNode(idNode);
            if (deviceNode == null) return;
            // Both setters marshal themselves, so the event may be raised from any thread.
            if (deviceNode.nodeType == NODE_ONLINE) SetUploadIconVisible(idNode, true);
            else SetSaveIconVisible(idNode, true);
        }

        private static string BuildDescription(DeviceNode deviceNode)
        {
            string name = deviceNode.fileName ?? "";
            name = System.IO.Path.GetFileName(name);
            // Example: online node with canNode "5" and fileName "C:\dir\a.eds" gives "Node 5 -
            // a.eds"; a file node gives just "a.eds".
            return deviceNode.nodeType == NODE_ONLINE ? "Node " + deviceNode.canNode + " - " + name : name;
        }

        private void ForgetNode(int idNode)
        {
            nodeParams.Remove(idNode);
            downloadStatus.Remove(idNode);
            // Cleared through SetCompareNode so the Compare button's state is recomputed.
            if (compareFirst == idNode) SetCompareNode(lblCompareFirst, -1, "");
            if (compareSecond == idNode) SetCompareNode(lblCompareSecond, -1, "");
        }

        #endregion

        #region LOADING BAR AND INDICATORS

        /// <summary>
        /// kind: 1 scan, 2 read, 3 write/export, 5 classic read. duration: expected time in
        /// tenths of a second; the bar advances one step every 100 ms and stays full after that.
        /// </summary>
        public void OpenLoadingBar(int kind, int duration)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => OpenLoadingBar(kind, duration)));
                return;
            }

            // Any kind not listed, 4 included, shows the generic text.
            switch (kind)
            {
                case 1:
                    lblLoading.Text = "Scanning the bus...";
                    break;
                case 2:
                    lblLoading.Text = "Reading the device...";
                    break;
                case 3:
                    lblLoading.Text = "Writing...";
                    break;
                case 5:
                    lblLoading.Text = "Reading the classic device...";
                    break;
                default:
                    lblLoading.Text = "Please wait...";
                    break;
            }
            progressLoading.Minimum = 0;
            // Math.Max keeps the maximum at least 1 for zero or negative durations; duration 50
            // fills the bar after 50 ticks of 100 ms, that is 5 s.
            progressLoading.Maximum = Math.Max(duration, 1);
            // Reset before starting, so a second call restarts the bar from zero.
            progressLoading.Value = 0;
            ShowRow(pnlLoading, true);
            timerLoading.Start();
        }

        public void CloseLoadingBar()
        {
            if (InvokeRequired)
            {
                Invoke((Action)CloseLoadingBar);
                return;
            }

            // Stopped first so no further tick advances the bar after the reset.
            timerLoading.Stop();
            progressLoading.Value = 0;
            ShowRow(pnlLoading, false);
        }

        private void TimerLoading_Tick(object sender, EventArgs e)
        {
            // The guard keeps Value within Maximum, since setting a ProgressBar beyond it throws
            // ArgumentOutOfRangeException.
            if (progressLoading.Value < progressLoading.Maximum) progressLoading.Value++;
        }

        /// <summary>
        /// Called after Globals.recInProgress changed: odd values record, even non-zero values
        /// are paused, 0 hides the indicator.
        /// </summary>
        public void SetRecordingPanel()
        {
            if (InvokeRequired)
            {
                Invoke((Action)SetRecordingPanel);
                return;
            }

            // Text and colour are set even when the row is about to be hidden.
            lblRecording.Text = Globals.recInProgress % 2 == 0 ? "Recording paused" : "Recording";
            pnlRecording.BackColor = Globals.recInProgress % 2 == 0 ? System.Drawing.Color.DarkOrange : System.Drawing.Color.Red;
            ShowRow(pnlRecording, Globals.recInProgress != Globals.recStatus.NO_REC);
        }

        public void SetPlayingPanel()
        {
            if (InvokeRequired)
            {
                Invoke((Action)SetPlayingPanel);
                return;
            }

            // Only the value 1 shows the row.
            ShowRow(pnlPlaying, Globals.playInProgress == 1);
        }

        private void ShowRow(Control row, bool show)
        {
            row.Visible = show;
            if (show) shownRows.Add(row);
            else shownRows.Remove(row);
            LayoutBottom();
        }

        private void LayoutBottom()
        {
            // Example: recording 24 + compare 85 + synch 26 = 135; with no rows shown the strip's
            // height is 0.
            pnlBottom.Height = shownRows.Sum(x => x.Height);
        }

        #endregion

        #region OPTIONS

        public int GetPollingTime()
        {
            return pollingTime;
        }

        public bool IsSynchNavigation()
        {
            return chkSynchNavigation.Checked;
        }

        /// <summary>
        /// A slot left empty comes back as -1.
        /// </summary>
        public void GetCompareNodes(ref int first, ref int second)
        {
            first = compareFirst;
            second = compareSecond;
        }

        private void NudPollingTime_ValueChanged(object sender, EventArgs e)
        {
            pollingTime = (int)nudPollingTime.Value;
        }

        private void LblCompare_DragEnter(object sender, DragEventArgs e)
        {
            // Only a MyListNode.DragNode payload is accepted, as a copy.
            e.Effect = e.Data.GetDataPresent(typeof(MyListNode.DragNode)) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void LblCompare_DragDrop(object sender, DragEventArgs e)
        {
            // Any other payload is ignored.
            if (!(e.Data.GetData(typeof(MyListNode.DragNode)) is MyListNode.DragNode dragNode)) return;
            // The sender is whichever label received the drop, so dropping the same node on both
            // leaves Compare disabled.
            SetCompareNode((Label)sender, dragNode.idNode, dragNode.label);
        }

        private void SetCompareNode(Label label, int idNode, string text)
        {
            label.Text = text;
            if (label == lblCompareFirst) compareFirst = idNode;
            else compareSecond = idNode;
            // Example: slots 4 and 7 enable the button; 4 and 4, or either at -1, disable it.
            btnCompare.Enabled = compareFirst != -1 && compareSecond != -1 && compareFirst != compareSecond;
        }

        private void BtnCompare_Click(object sender, EventArgs e)
        {
            // Raised with this control as sender; nothing happens when no handler is subscribed.
            EventHandlers.onCompareClick?.Invoke(this, e);
        }

        private void BtnClearCompare_Click(object sender, EventArgs e)
        {
            // Clearing both slots sets them to -1, which leaves the Compare button disabled.
            SetCompareNode(lblCompareFirst, -1, "");
            SetCompareNode(lblCompareSecond, -1, "");
        }

        #endregion
    }
}
