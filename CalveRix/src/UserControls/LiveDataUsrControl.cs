/*
 * Records live readings from the devices whose tables are shown in Panel2, displays them, and
 * builds a trace text that can be saved when recording stops. Starting a recording sets a receive
 * filter and then runs two pool tasks. One polls every table and pushes each reading into a
 * concurrent queue and into lastRead. The other drains the queue into lines appended to
 * liveDataRec. A 100 ms UI timer copies lastRead into the tables. Stop and Pause set the shared
 * stopMe flag; only Stop offers to save the trace and restarts the clock and row count for the
 * next start. Table layouts can also be saved to and loaded from template files.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CalveRix.UserControls
{
    public class LiveDataUsrControl : ContainerUsrControl
    {
        /// <summary>
        /// Ticks on the UI thread every 100 ms while recording, which is why the table refresh runs
        /// there and not on the polling task.
        /// </summary>
        readonly System.Windows.Forms.Timer timerRefresh = new System.Windows.Forms.Timer();
        /// <summary>
        /// True after Stop and at first use, false after Pause, so a resumed recording keeps its
        /// start time, trace text and row numbering.
        /// </summary>
        bool resetStartTime = true;
        /// <summary>
        /// Trace text appended by the formatting task and written out by StopRecord; it is only
        /// cleared when a start follows a Stop.
        /// </summary>
        readonly StringBuilder liveDataRec = new StringBuilder();
        /// <summary>
        /// Gives each reading its time stamp. Pause does not stop it, so readings taken after a
        /// resume include the paused time.
        /// </summary>
        readonly Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// Latest reading list per device, indexed by idNode; written by the polling task and read
        /// by the refresh timer.
        /// </summary>
        List<LiveData>[] lastRead;

        /// <summary>
        /// Shared stop signal for the polling and formatting tasks, set by Stop and Pause and
        /// cleared at each start.
        /// </summary>
        bool stopMe;

        /// <summary>
        /// Hands readings from the polling task to the formatting task; Stop replaces it with an
        /// empty queue once saving is done.
        /// </summary>
        ConcurrentQueue<LiveData> concurrentQueue = new ConcurrentQueue<LiveData>();

        /// <summary>
        /// UTC moment the current recording began, passed to the trace file when saving.
        /// </summary>
        DateTime startTime;

        private readonly VariablesListUsrControl variablesListUsrControl;

        /// <summary>
        /// The formatting task of the latest start; StopRecord waits for it before saving, and the
        /// next start waits for it before formatting.
        /// </summary>
        private Task bufferTask;
        /// <summary>
        /// Number of the next trace row, starting at 1.
        /// </summary>
        private int rowIndex;
        // Each start numbers its tasks, which also end once a later start moves the number on.
        private int recordRun;

        /// <summary>
        /// The EventHandlers events are global, so every handler here first checks isActiveSection
        /// and acts only while this section is shown. Adding a table and starting a recording also
        /// require the reading status to be IDLE.
        /// </summary>
        public LiveDataUsrControl(DevicesUsrControl devicesUsrControl) : base(devicesUsrControl)
        {
            InitializeComponent();
            variablesListUsrControl = new VariablesListUsrControl(3) { Dock = DockStyle.Fill };
            Panel3.Controls.Add(variablesListUsrControl);

            EventHandlers.onDescriptionDoubleClick += (sender, e) =>
            {
                if (isActiveSection && Globals.readingStatus == Globals.status.IDLE)
                    AddTable((int)sender);
            };

            // The handler awaits StartRecordAsync, which only finishes when polling stops.
            EventHandlers.onBtnRecClick += async (sender, e) =>
            {
                if (isActiveSection && Globals.readingStatus == Globals.status.IDLE)
                    await StartRecordAsync(sender, e);
            };

            EventHandlers.onBtnStopClick += (sender, e) =>
            {
                if (isActiveSection)
                    StopRecord();
            };

            EventHandlers.onBtnPauseClick += (sender, e) =>
            {
                if (isActiveSection)
                    PauseRecord();
            };

            timerRefresh.Tick += (sender, e) =>
            {
                if (isActiveSection)
                    RefreshLiveData();
            };

            EventHandlers.onBtnSaveAllClick += (sender, e) =>
            {
                if (isActiveSection)
                    SaveLiveDataTemplate();
            };

            EventHandlers.onBtnOpenClick += (sender, e) =>
            {
                if (isActiveSection)
                    OpenLiveDataTemplate();
            };
        }

        /// <summary>
        /// Being placed in a parent makes this the active section (number 3). The shared devices
        /// control is moved into Panel1, and every device gets the record icon with its upload icon
        /// hidden. The previously active node is selected again if it is still in the device list.
        /// </summary>
        private void LiveDataUsrControl_ParentChanged(object sender, EventArgs e)
        {
            isActiveSection = Parent != null;
            if (isActiveSection)
            {
                Globals.activeSection = 3;
                devicesUsrControl.SetDevicePanels(3);
                Panel1.Controls.Add(devicesUsrControl);

                foreach (var d in Globals.globalDeviceList)
                {
                    devicesUsrControl.SetNodeIcons(d.idNode, (int)Globals.deviceNodeAction.ACTION_RECORD);
                    devicesUsrControl.SetUploadIconVisible(d.idNode, false);
                }
                if (Globals.globalDeviceList.Find(x => x.idNode == activeNode) != null)
                    SelectNode(activeNode);
            }
        }

        /// <summary>
        /// Nodes of version 1 get no table. If a node already has one, it is only made visible
        /// again, so each node has at most one table.
        /// </summary>
        public void AddTable(int idNode)
        {
            if (GlobalFunctions.GetNode(idNode).version == 1)
                return;

            if (GetDetailsControl(idNode) is LiveDataTableUsrControl containerUsrControl)
            {
                containerUsrControl.Visible = true;
                return;
            }

            // New tables are cascaded by node: for idNode 5 the table starts at Top 150, Left 150.
            // An edge that would go past Panel2 moves that coordinate back to 0.
            var usrControlLiveData = new LiveDataTableUsrControl(idNode) { Top = idNode * 30, Left = idNode * 30 };

            if (usrControlLiveData.Top + usrControlLiveData.Height > Panel2.Height)
                usrControlLiveData.Top = 0;
            if (usrControlLiveData.Left + usrControlLiveData.Width > Panel2.Width)
                usrControlLiveData.Left = 0;

            Panel2.Controls.Add(usrControlLiveData);
            SelectNode(idNode);
        }

        /// <summary>
        /// Selecting a node also reloads the variable list on the right for that node.
        /// </summary>
        protected override void SelectNode(int idNode)
        {
            base.SelectNode(idNode);
            variablesListUsrControl.ClearList();
            variablesListUsrControl.LoadList(idNode);
        }

        /// <summary>
        /// Checks run in order, and each failure shows a message and raises onResetRec: there must
        /// be at least one table, the tables together may hold at most 25 parameters, and the
        /// receive filter must be accepted. Only after that do the recording state, timer and clock
        /// start, and then the formatting and polling tasks are launched.
        /// </summary>
        async Task StartRecordAsync(object sender, EventArgs e)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);

            if (Panel2.Controls.Count == 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00036, errorLevel = 2 }, null);
                EventHandlers.onResetRec?.Invoke(null, e);
                return;
            }
            EventHandlers.onRecStarted?.Invoke(sender, e);

            // lastRead is sized from the idNode of the last device in the list, so it can be
            // indexed by any idNode up to that value.
            var numMax = Globals.globalDeviceList.Last().idNode;
            lastRead = new List<LiveData>[numMax+1];
            Array.Clear(lastRead, 0, numMax + 1);

            var size = 0;
            foreach (LiveDataTableUsrControl usrControlLiveData in Panel2.Controls)
            {
                lastRead[usrControlLiveData.IdNode] = new List<LiveData>();
                size += usrControlLiveData.FillParamArray();
            }

            // FillParamArray returns each table's parameter count; the sum is checked against the
            // limit of 25. When a paused recording is rejected, onResetRec gets "pause" so the
            // paused state can be restored.
            if (size > 25)
            {
                EventHandlers.onShowMessage?.Invoke(new Message
                { text = Properties.Resources.str00058 + " " + (25).ToString() + " " + Properties.Resources.str00059, errorLevel = Message.ErrorLevel.ERROR }, null);
                EventHandlers.onResetRec?.Invoke(Globals.recInProgress == 2 ? "pause" : null, e);
                return;
            }
            //Filter
            var listFilter = new List<string>();
            foreach (var usrControlLiveData in Panel2.Controls.OfType<LiveDataTableUsrControl>())
            {
                if (usrControlLiveData is LiveDataTableUsrControl && usrControlLiveData.Visible)
                {
                    // Each visible table adds one filter entry, 0x580 plus its CAN node read as a
                    // decimal number, as four hex digits: CAN node "3" gives "0583".
                    listFilter.Add((0x580 + int.Parse(usrControlLiveData.CanNode)).ToString("X4"));
                }
            }
            string[] filter = listFilter.ToArray();
            var result = CalveRix.providers.ComProvider.SetFilter(Globals.comPort.device, filter, 0);
            if (result != 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00073, errorLevel = Message.ErrorLevel.ERROR }, null);
                EventHandlers.onResetRec?.Invoke(null, e);
                return;
            }
            Globals.recInProgress = 1;
            devicesUsrControl.SetRecordingPanel();
            Globals.readingStatus = Globals.status.READING;
            timerRefresh.Interval = 100;
            timerRefresh.Start();

            stopMe = false;

            // After a Pause this block is skipped, so the clock, trace and row number carry on
            // from where they stopped.
            if (resetStartTime)
            {
                startTime = DateTime.UtcNow;
                stopWatch.Reset();
                liveDataRec.Clear();
                rowIndex = 1;
            }
            stopWatch.Start();

            // Tasks of a pause just before may not have seen stopMe yet. They end on the new
            // number, and the new formatting task starts after the old one has ended.
            var run = ++recordRun;
            var previousBufferTask = bufferTask;

            // The formatting task keeps draining the queue after stopMe is set and ends once the
            // queue is empty, or at a later start, which formats what is left.
            bufferTask = Task.Run(() =>
            {
                // Waiting for the previous formatting task keeps two tasks from appending to
                // liveDataRec and advancing rowIndex at the same time.
                SpinWait.SpinUntil(() => previousBufferTask?.IsCompleted ?? true);
                BufferLiveData(run);
            });

            // Polling blocks a pool thread until stopMe is set by Stop or Pause, or a later start.
            await Task.Run(() =>
            {
                RecordLiveData(devicesUsrControl.GetPollingTime(), run);
            });
        }

        /// <summary>
        /// Stopping clears stopMe's partners in order: the tasks see the flag, the timer and clock
        /// stop, and the device is told to stop live data. Only then is the user asked whether to
        /// save. The next start sees resetStartTime and begins a fresh trace.
        /// </summary>
        void StopRecord()
        {
            var retry = false;

            stopMe = true;
            timerRefresh.Stop();

            resetStartTime = true;
            stopWatch.Stop();

            Globals.readingStatus = Globals.status.IDLE;
            Globals.recInProgress = Globals.recStatus.NO_REC;

            devicesUsrControl.SetRecordingPanel();
            CalveRix.providers.ComProvider.StopLiveData(Globals.comPort.device, 0);

            do
            {
                var dialogResult = MessageBox.Show(Properties.Resources.str00053,
                Properties.Resources.str00054, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (dialogResult == DialogResult.OK)
                {
                    while (!bufferTask.IsCompleted) Thread.Sleep(1000);

                    // Saving waits until the formatting task has finished, so the file holds every
                    // reading already queued.
                    var result = IOProvider.SaveTraceFile(liveDataRec.ToString(), startTime, string.Empty, 3);
                    switch (result)
                    {
                        case 0:
                            EventHandlers.onShowMessage?.Invoke(new Message
                            { text = Properties.Resources.str00055, errorLevel = Message.ErrorLevel.OK }, null);
                            retry = false;
                            break;
                        // Result 1 loops back to the question without a message; any result other
                        // than 0 or 1 shows an error and also asks again. Only a success or
                        // choosing Cancel ends the loop.
                        case 1:
                            retry = true;
                            break;
                        default:
                            EventHandlers.onShowMessage?.Invoke(new Message
                            { text = Properties.Resources.str00004, errorLevel = Message.ErrorLevel.ERROR }, null);
                            retry = true;
                            break;
                    }
                }
                else
                {
                    retry = false;
                }
            } while (retry);
            // A fresh queue makes sure no readings left over from this recording reach the next
            // one.
            concurrentQueue = new ConcurrentQueue<LiveData>();
        }

        /// <summary>
        /// Pausing stops polling and the device's live data like Stop does, but with no save prompt
        /// and with resetStartTime false. The formatting task still empties the queue, and
        /// recInProgress 2 marks the recording as paused.
        /// </summary>
        void PauseRecord()
        {
            stopMe = true;
            timerRefresh.Stop();
            resetStartTime = false;
            Globals.readingStatus = Globals.status.IDLE;
            Globals.recInProgress = 2;
            devicesUsrControl.SetRecordingPanel();
            CalveRix.providers.ComProvider.StopLiveData(Globals.comPort.device, 0);
        }

        /// <summary>
        /// Runs on a pool thread until stopMe is set or a later start changes recordRun. Each pass
        /// reads every table in turn, time-stamping the read with the stopwatch before it is taken.
        /// </summary>
        void RecordLiveData(int interval, int run)
        {
            while (!stopMe && run == recordRun)
            {
                foreach (LiveDataTableUsrControl usrControlLiveData in Panel2.Controls)
                {
                    if (usrControlLiveData is LiveDataTableUsrControl)
                    {
                        var timeSpan = stopWatch.Elapsed;
                        var readDataList = new List<LiveData>();
                        CalveRix.providers.ComProvider.ReadDeviceSDO(Globals.comPort.device, usrControlLiveData.CanNode, usrControlLiveData.IdNode,
                            usrControlLiveData.ComDataArray, ref readDataList, timeSpan);
                        // The polling interval is slept after each table's read, so one full pass
                        // over n tables takes at least n times the interval.
                        Thread.Sleep(interval);
                        // readDataList is passed by ref, so the provider can replace it; a null
                        // result leaves both the queue and that table's last reading unchanged.
                        if (readDataList != null)
                        {
                            readDataList.ForEach(v => { concurrentQueue.Enqueue(v); });
                            lastRead[usrControlLiveData.IdNode] = readDataList;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns queued readings into trace lines until a later start changes recordRun, or until
        /// stopMe is set and the queue is empty. Readings still queued when Stop or Pause arrives
        /// are therefore still written.
        /// </summary>
        void BufferLiveData(int run)
        {
            while (run == recordRun && !(stopMe && concurrentQueue.IsEmpty))
            {
                if (concurrentQueue.TryDequeue(out LiveData dati))
                {
                    var element = Globals.objectDictionary.Find(x => x.indexValue == dati.index);

                    // Row 42 becomes "    42)", with the number padded to six characters.
                    var number = rowIndex.ToString().PadLeft(6) + ")";
                    // Elapsed time in milliseconds with three decimals in invariant culture,
                    // padded to 14 characters: 1234.5678 ms becomes "      1234.568".
                    var time = Math.Round((decimal)dati.timeSpan.TotalMilliseconds, 3).ToString("0.000",
                        System.Globalization.CultureInfo.InvariantCulture).PadLeft(14);
                    // 0x580 is the same SDO response base used in the receive filter.
                    var fromTo = (0x580 + int.Parse(dati.canNode)).ToString("X4").PadLeft(8);
                    var dataBytes = "";
                    var value = dati.hexValue.PadLeft(8, '0');

                    // The first data byte is chosen from the element's data type code: 0x02 or
                    // 0x05 give 4f, 0x03 or 0x06 give 4b, 0x04 or 0x07 give 43, and anything else
                    // gives 40.
                    switch (element.dataType)
                    {
                        case "0x02":
                        case "0x05":
                            dataBytes += "4f ";
                            break;
                        case "0x03":
                        case "0x06":
                            dataBytes += "4b ";
                            break;
                        case "0x04":
                        case "0x07":
                            dataBytes += "43 ";
                            break;
                        default:
                            dataBytes += "40 ";
                            break;
                    }

                    // For an index such as "0x6041" this writes "41 60", low byte first, followed
                    // by a fixed "00" byte.
                    dataBytes += dati.index.Substring(4, 2) + " ";
                    dataBytes += dati.index.Substring(2, 2) + " ";
                    dataBytes += "00 ";
                    // The value is padded to eight hex digits and written in reverse byte order:
                    // "1234" becomes "00001234" and then "34 12 00 00".
                    dataBytes += value.Substring(6, 2) + " ";
                    dataBytes += value.Substring(4, 2) + " ";
                    dataBytes += value.Substring(2, 2) + " ";
                    dataBytes += value.Substring(0, 2);

                    // Every line has the same layout: row, time, channel 1 and Rx, the 0x580-based
                    // identifier, a length of 8, and the eight data bytes, ending with "\n".
                    liveDataRec.Append(number + time + " 1  Rx    " + fromTo + " -  8    " + dataBytes + "\n");

                    rowIndex++;
                }
            }
        }

        /// <summary>
        /// Called by the timer and gives each table the latest list the polling task stored for its
        /// node.
        /// </summary>
        void RefreshLiveData()
        {
            foreach (LiveDataTableUsrControl usrControlLiveData in Panel2.Controls)
            {
                var valori = lastRead[usrControlLiveData.IdNode];
                usrControlLiveData.RefreshValues(valori);
            }
        }

        /// <summary>
        /// Not allowed while reading. The template lists every variable of every table as
        /// "CanNode,index;", so two variables on CAN node 3 give "3,0x6041;3,0x6064;". Result 0
        /// shows success, 1 shows nothing, and anything else shows an error.
        /// </summary>
        void SaveLiveDataTemplate()
        {
            if (Globals.readingStatus == Globals.status.READING)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00067, errorLevel = 2 }, null);
                return;
            }
            var strToSave = "";
            foreach (LiveDataTableUsrControl usrControlLiveData in Panel2.Controls)
            {
                foreach (ComDataElement variable in usrControlLiveData.ComDataList)
                {
                    strToSave += usrControlLiveData.CanNode + "," + variable.index + ";";
                }
            }

            var result = IOProvider.SaveLiveTemplateFile(strToSave, 0);
            switch (result)
            {
                case 0:
                    EventHandlers.onShowMessage?.Invoke(new Message
                    { text = Properties.Resources.str00099, errorLevel = Message.ErrorLevel.OK }, null);
                    break;
                case 1:
                    break;
                default:
                    EventHandlers.onShowMessage?.Invoke(new Message
                    { text = Properties.Resources.str00100, errorLevel = Message.ErrorLevel.ERROR }, null);
                    break;
            }

        }

        /// <summary>
        /// Result 1 from loading returns without a message, and any other non-zero result shows an
        /// error. Otherwise entries are grouped by CAN node and each group is loaded into that
        /// node's table.
        /// </summary>
        void OpenLiveDataTemplate()
        {
            string content = "";

            var result = IOProvider.LoadLiveTemplateFile(ref content, 0);
            if (result == 1)
                return;
            if (result != 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message
                { text = Properties.Resources.str00005, errorLevel = Message.ErrorLevel.ERROR }, null);
                return;
            }

            try
            {
                // CAN nodes 0 to 254 fit here. A node number outside that range, a missing comma
                // or a number that does not parse raises an exception, and the catch reports it as
                // a load error.
                var nodi = new List<string>[255];
                foreach (var item in content.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var data = item.Split(',');
                    var nodo = int.Parse(data[0]);
                    if (nodi[nodo] == null)
                        nodi[nodo] = new List<string>();

                    nodi[nodo].Add(data[1]);
                }

                for (var i = 0; i < 255; i++)
                {
                    if (nodi[i] != null)
                    {
                        // A table is added only for a device with that CAN node. The lookup below
                        // still finds a table that already existed, and groups with no matching
                        // table are skipped.
                        var prodotto = Globals.globalDeviceList.Find(x => x.canNode == i.ToString());
                        if (prodotto != null)
                        {
                            AddTable(prodotto.idNode);
                        }

                        var lv = Panel2.Controls.OfType<LiveDataTableUsrControl>().Where(x => x.CanNode == i.ToString()).FirstOrDefault();
                        lv?.AddVariables(nodi[i]);
                    }
                }
            }
            catch
            {
                EventHandlers.onShowMessage?.Invoke(new Message
                { text = Properties.Resources.str00005, errorLevel = Message.ErrorLevel.ERROR }, null);
                return;
            }
        }

        private IContainer components = null;

        /// <summary>
        /// Disposes the designer's component container, when there is one, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione componenti

        /// <summary>
        /// Designer setup. It also connects ParentChanged, which is what makes this section active
        /// when it is shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LiveDataUsrControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "LiveDataUsrControl";
            this.Size = new System.Drawing.Size(1166, 624);
            this.ParentChanged += new System.EventHandler(this.LiveDataUsrControl_ParentChanged);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
