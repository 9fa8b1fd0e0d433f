/*
 * Shows a live trace of messages read from the device connection and keeps them in a buffer for
 * saving. Rec, Stop and Pause clicks arrive through the shared static EventHandlers and are acted
 * on only while the control has a parent; gaining a parent also marks the trace section active and
 * moves the devices panel into the left pane. Starting sets the global status, applies a filter,
 * launches a background reader that polls every 50 ms and appends formatted rows to liveDataRec,
 * and separately starts recording. Stop offers to save the buffer and then resets it along with
 * the row counter and start time, while Pause halts reading and keeps them, so a later start
 * continues the same trace.
 */
using CalveRix.providers;
using CalveRix.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CalveRix.UserControls
{
    public partial class NetworkTraceUsrControl : UserControl
    {
        /// <summary>
        /// Zero means no row read yet; the first row sets it, and every row's time is measured from
        /// it.
        /// </summary>
        private TimeSpan startTime = TimeSpan.Zero;
        /// <summary>
        /// Grows across pauses and is only cleared at the end of StopRecord.
        /// </summary>
        private readonly StringBuilder liveDataRec = new StringBuilder();
        /// <summary>
        /// One-based counter printed at the start of each saved row.
        /// </summary>
        private int rowIndex = 1;

        private readonly DevicesUsrControl devicesUsrControl;
        /// <summary>
        /// True while the control has a parent; the click handlers check it, so clicks are ignored
        /// while the control is not shown.
        /// </summary>
        private bool isActiveSection = false;
        /// <summary>
        /// Set by Stop, Pause or a failed recording start; the reader loop checks it on each pass.
        /// </summary>
        private bool stopMe = false;
        // Each start numbers its reader, which also ends once a later start moves the number on.
        private int recordRun = 0;
        /// <summary>
        /// Latest reader task; the next start waits for it to complete before reading.
        /// </summary>
        private Task recordTask;
        public NetworkTraceUsrControl(DevicesUsrControl devicesUsrControl)
        {
            InitializeComponent();
            this.devicesUsrControl = devicesUsrControl;

            EventHandlers.onBtnRecClick += delegate (object sender, EventArgs e)
            {
                // Only starts when no reading is in progress, so a second Rec click while
                // recording does nothing.
                if (isActiveSection && Globals.readingStatus == Globals.status.IDLE)
                    StartRecordAsync(sender, e);
            };

            EventHandlers.onBtnStopClick += delegate (object sender, EventArgs e)
            {
                if (isActiveSection)
                    StopRecord(sender, e);
            };

            EventHandlers.onBtnPauseClick += delegate (object sender, EventArgs e)
            {
                if (isActiveSection)
                    PauseRecord(sender, e);
            };
        }

        private void NetworkTraceUsrControl_ParentChanged(object sender, EventArgs e)
        {
            isActiveSection = Parent != null;
            if (isActiveSection)
            {
                Globals.activeSection = (int)Globals.sectionIndex.SECTION_TRACE;
                devicesUsrControl.SetDevicePanels((int)Globals.sectionIndex.SECTION_TRACE);
                // A WinForms control has one parent at a time, so adding it here takes the shared
                // panel away from its previous parent.
                splitContainer.Panel1.Controls.Add(devicesUsrControl);

                foreach (var device in Globals.globalDeviceList)
                {
                    devicesUsrControl.SetNodeIcons(device.idNode, (int)Globals.deviceNodeAction.ACTION_RECORD);
                    devicesUsrControl.SetUploadIconVisible(device.idNode, false);
                }
            }
        }

        private void StartRecordAsync(object sender, EventArgs e)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);

            Globals.readingStatus = Globals.status.READING;
            Globals.recInProgress = Globals.recStatus.TRACE_REC;

            EventHandlers.onRecStarted?.Invoke(sender, e);

            // Any nonzero result counts as failure; status set just above is then reverted and
            // onResetRec raised.
            if (providers.ComProvider.SetFilter(Globals.comPort.device, new string[] { }, 2) != 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00073, errorLevel = Message.ErrorLevel.ERROR }, null);
                Globals.readingStatus = Globals.status.IDLE;
                Globals.recInProgress = Globals.recStatus.NO_REC;
                EventHandlers.onResetRec?.Invoke(null, e);
                return;
            }

            devicesUsrControl.SetRecordingPanel();

            // Must be cleared before the new reader starts, or its loop would exit on its first
            // check.
            stopMe = false;

            // A reader paused just before may not have seen stopMe yet. It ends on the new number,
            // and the new reader starts after it, so only one reads and appends at a time.
            var run = ++recordRun;
            var previousTask = recordTask;
            recordTask = Task.Run(() =>
            {
                SpinWait.SpinUntil(() => previousTask?.IsCompleted ?? true);
                RecordLiveData(run);
            });

            // Not awaited; on failure stopMe ends the reader and the state is reset from this
            // worker thread.
            _ = Task.Run(() =>
            {
                if (providers.ComProvider.StartRecordingPDO(Globals.comPort.device) != 0)
                {
                    stopMe = true;
                    EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00072, errorLevel = Message.ErrorLevel.ERROR }, null);
                    Globals.readingStatus = Globals.status.IDLE;
                    Globals.recInProgress = Globals.recStatus.NO_REC;
                    devicesUsrControl.SetRecordingPanel();
                    EventHandlers.onResetRec?.Invoke(null, e);
                    return;
                }
            });
        }

        private void StopRecord(object sender, EventArgs e)
        {
            bool retry;

            stopMe = true;
            Globals.readingStatus = Globals.status.IDLE;
            Globals.recInProgress = Globals.recStatus.NO_REC;
            devicesUsrControl.SetRecordingPanel();

            // Live data is stopped before the dialog, so nothing is appended while the user
            // decides.
            ComProvider.StopLiveData(Globals.comPort.device, 2);
            do
            {
                // Loops until the user cancels or the save returns 0: result 1 asks again
                // silently, any other result shows an error and asks again. Cancel discards the
                // trace.
                if (MessageBox.Show(Resources.str00053, Resources.str00054, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    switch (IOProvider.SaveTraceFile(liveDataRec.ToString(), Convert.ToDateTime(startTime.ToString()), string.Empty, (int)Globals.sectionIndex.SECTION_TRACE))
                    {
                        case 0:
                            EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00055, errorLevel = Message.ErrorLevel.OK }, null);
                            retry = false;
                            break;

                        case 1:
                            retry = true;
                            break;

                        default:
                            EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00004, errorLevel = Message.ErrorLevel.ERROR }, null);
                            retry = true;
                            break;
                    }
                }
                else
                    retry = false;
            } while (retry);

            // Runs whether or not the trace was saved.
            liveDataRec.Clear();
            rowIndex = 1;
            startTime = TimeSpan.Zero;
        }

        /// <summary>
        /// Same as stopping except the status is PAUSING and the buffer, row counter and start time
        /// are kept.
        /// </summary>
        private void PauseRecord(object sender, EventArgs e)
        {
            stopMe = true;
            Globals.readingStatus = Globals.status.IDLE;
            Globals.recInProgress = Globals.recStatus.PAUSING;
            devicesUsrControl.SetRecordingPanel();
            ComProvider.StopLiveData(Globals.comPort.device, 2);
        }

        private void RecordLiveData(int run)
        {
            List<AdvLiveData> retPDO;
            string lineTrace = "";

            // Ends when stopMe is set or a later start has moved recordRun past this run's number.
            while (!stopMe && run == recordRun)
            {
                retPDO = new List<AdvLiveData>();

                // A zero result means success; an empty or null list still refreshes the display
                // with the text so far.
                if (ComProvider.ReadDeviceAdvanced(ref retPDO) == 0)
                {
                    if (retPDO != null && retPDO.Count() > 0)
                    {
                        foreach (AdvLiveData data in retPDO)
                        {
                            if (startTime == TimeSpan.Zero)
                                startTime = data.timeSpan;

                            // For example, rowIndex 7 gives "     7)".
                            string progressive = rowIndex.ToString().PadLeft(6) + ")";

                            string nodeId = "";
                            // A cobId not starting with "8" is parsed as hex, masked to 29 bits
                            // and printed as eight digits, e.g. "1A5" becomes "000001A5";
                            // otherwise the text from index 4 on is space-padded to eight.
                            if (data.cobId.Substring(0, 1) != "8")
                                nodeId = (Convert.ToInt32(data.cobId, 16) & 0x1FFFFFFF).ToString("X").PadLeft(8, '0');
                            else
                                nodeId = data.cobId.Substring(4).PadLeft(8);

                            string sData = String.Join(" ", data.values);

                            // Keeps nOfBytes*3-1 characters, which for two-character values is the
                            // first nOfBytes of them, e.g. 3 bytes gives "01 02 03"; nOfBytes 0
                            // gives an empty string.
                            sData = sData.Substring(0, Math.Max((data.nOfBytes * 3) - 1, 0));

                            // Milliseconds since the first row, three decimals in invariant
                            // culture, padded to 14, e.g. 1.5 ms gives "         1.500".
                            string sTime = Math.Round((decimal)(data.timeSpan - startTime).TotalMilliseconds, 3).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture).PadLeft(14);

                            // Saved rows end with "\n", while the display text below uses "\r\n"
                            // for the multiline TextBox.
                            liveDataRec.Append(progressive + sTime + " 1  Rx    " + nodeId + " -  " + data.nOfBytes.ToString() + "    " + sData + "\n");
                            rowIndex += 1;

                            // Declared outside the loop and never cleared, so it holds every row
                            // of this run and each refresh redraws all of them.
                            lineTrace += sTime + " - " + nodeId + " - " + sData + "\r\n";
                        }
                    }
                    RefreshValue(lineTrace);
                }

                // Polling interval between reads, also taken after a failed read.
                Thread.Sleep(50);
            }
        }

        private delegate void RefreshValueCallback(string message);
        /// <summary>
        /// Called from the reader task; Invoke blocks it until the UI thread has applied the text.
        /// </summary>
        public void RefreshValue(string message)
        {
            // InvokeRequired required compares the thread ID of the 
            // calling thread to the thread ID of the creating thread. 
            // If these threads are different, it returns true.

            if (txtTrace.InvokeRequired)
            {
                RefreshValueCallback d = new RefreshValueCallback(RefreshValue);
                Invoke(d, new object[] { message });
            }
            else
            {
                // Replaces the whole text, then moving the caret to the end scrolls to the latest
                // row.
                txtTrace.Text = message;
                txtTrace.SelectionStart = txtTrace.Text.Length;
                txtTrace.ScrollToCaret();
            }
        }
    }
}
