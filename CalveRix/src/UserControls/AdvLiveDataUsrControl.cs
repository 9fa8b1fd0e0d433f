using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CalveRix.providers;
using CalveRix.Properties;

namespace CalveRix.UserControls
{
    public class AdvLiveDataUsrControl : ContainerUsrControl
    {
        private readonly System.Windows.Forms.Timer timerRefresh = new System.Windows.Forms.Timer();
        private readonly MenuUsrControl menuUsrControl;
        private TimeSpan startTime = TimeSpan.Zero;
        private readonly StringBuilder liveDataRec = new StringBuilder();
        private int rowIndex = 1;
        private string[] operationalNodes = new string[128];
        private List<CobIdDataRec> cobIdList;
        private List<AdvLiveData>[] lastRead;
        private readonly object lastReadLock = new object();
        private readonly List<RxPdoAdvLiveData> rxPdoValueList = new List<RxPdoAdvLiveData>();
        private readonly VariablesListUsrControl variablesListUsrControl;
        private static CancellationTokenSource tokenSourceRecord;
        private CancellationToken tokenRecord;
        private static CancellationTokenSource tokenSourcePlay;
        private CancellationToken tokenPlay;

        public AdvLiveDataUsrControl(DevicesUsrControl devicesUsrControl, MenuUsrControl menuUsrControl)
            : base(devicesUsrControl)
        {
            InitializeComponent();

            this.menuUsrControl = menuUsrControl;

            variablesListUsrControl = new VariablesListUsrControl(4) { Dock = DockStyle.Fill };
            Panel3.Controls.Add(variablesListUsrControl);

            //Events
            EventHandlers.onDescriptionDoubleClick += (sender, e) =>
            {
                if (isActiveSection && Globals.readingStatus == Globals.status.IDLE)
                {
                    AddTable((int)sender);
                }
            };
            EventHandlers.onBtnRecClick += (sender, e) =>
            {
                if (isActiveSection && (Globals.readingStatus == Globals.status.IDLE ||
                    Globals.readingStatus == 8))
                {
                    StartRecord(sender, e);
                }
            };
            EventHandlers.onBtnStopClick += (sender, e) =>
            {
                if (isActiveSection)
                {
                    StopRecord(sender, e);
                }
            };
            EventHandlers.onBtnPauseClick += (sender, e) =>
            {
                if (isActiveSection)
                {
                    PauseRecord(sender, e);
                }
            };
            EventHandlers.onBtnSaveAllClick += (sender, e) =>
            {
                if (isActiveSection)
                {
                    SaveLiveDataTemplate();
                }
            };
            EventHandlers.onBtnOpenClick += (sender, e) =>
            {
                if (isActiveSection)
                {
                    OpenLiveDataTemplate();
                }
            };
            EventHandlers.onBtnPlayClick += (sender, e) =>
            {
                if (isActiveSection && (Globals.readingStatus == Globals.status.IDLE ||
                    Globals.readingStatus == Globals.status.READING))
                {
                    StartPlay(sender, e);
                }
            };
            EventHandlers.onBtnStopPlayClick += (sender, e) =>
            {
                if (isActiveSection)
                {
                    StopPlaying(sender, e);
                }
            };
            EventHandlers.onBtnOperationalClick += (sender, e) =>
            {
                if (isActiveSection)
                {
                    SetAllOperational(true);
                }
            };
            EventHandlers.onBtnPreOperationalClick += (sender, e) =>
            {
                if (isActiveSection)
                {
                    SetAllOperational(false);
                }
            };
            EventHandlers.onLiveDataValueChanged += (sender, e) =>
            {
                if (isActiveSection)
                {
                    RxPdoCheckChanges(sender, e);
                }
            };
            timerRefresh.Tick += (sender, e) =>
            {
                if (isActiveSection)
                {
                    RefreshLiveData();
                }
            };
        }

        private void AdvLiveDataUsrControl_ParentChanged(object sender, EventArgs e)
        {
            isActiveSection = Parent != null;
            if (isActiveSection)
            {
                Globals.activeSection = 4;

                devicesUsrControl.SetDevicePanels(4);
                Panel1.Controls.Add(devicesUsrControl);
                foreach (DeviceNode deviceNode in Globals.globalDeviceList)
                {
                    devicesUsrControl.SetNodeIcons(deviceNode.idNode, (int)Globals.deviceNodeAction.ACTION_RECORD);
                    devicesUsrControl.SetUploadIconVisible(deviceNode.idNode, false);
                }

                RefreshVariablesSettings();

                if (Globals.globalDeviceList.Find(x => x.idNode == activeNode) != null)
                {
                    SelectNode(activeNode);
                }
            }
        }

        public void AddTable(int idNode)
        {
            DeviceNode node = GlobalFunctions.GetNode(idNode);
            if (node.version == 1)
            {
                return;
            }

            AdvLiveDataTableUsrControl advLiveDataTableUsrControl = (AdvLiveDataTableUsrControl)GetDetailsControl(idNode);
            if (advLiveDataTableUsrControl != null)
            {
                advLiveDataTableUsrControl.Visible = true;
            }
            else
            {
                advLiveDataTableUsrControl = new AdvLiveDataTableUsrControl(idNode)
                {
                    Top = idNode * 30,
                    Left = idNode * 30
                };
                if (advLiveDataTableUsrControl.Top + advLiveDataTableUsrControl.Height > Panel2.Height)
                {
                    advLiveDataTableUsrControl.Top = 0;
                }
                if (advLiveDataTableUsrControl.Left + advLiveDataTableUsrControl.Width > Panel2.Width)
                {
                    advLiveDataTableUsrControl.Left = 0;
                }
                Panel2.Controls.Add(advLiveDataTableUsrControl);
            }
            SelectNode(idNode);
        }

        protected override void SelectNode(int idNode)
        {
            base.SelectNode(idNode);
            foreach (AdvLiveDataTableUsrControl item in Panel2.Controls)
            {
                if (item.IdNode == idNode)
                {
                    DeviceNode node = GlobalFunctions.GetNode(idNode);

                    variablesListUsrControl.ClearList();

                    if (node.pdoElement.Count == 0)
                    {
                        EventHandlers.onShowMessage?.Invoke(new Message
                        {
                            text = Resources.str00065,
                            errorLevel = 2
                        }, null);
                        return;
                    }

                    bool anyEnabled = false;
                    List<PdoElement> pdoList = new List<PdoElement>();
                    foreach (PdoElement item2 in node.pdoElement)
                    {
                        if (item2.enabled)
                        {
                            anyEnabled = true;
                            pdoList.Add(item2);
                        }
                    }
                    if (!anyEnabled)
                    {
                        EventHandlers.onShowMessage?.Invoke(new Message
                        {
                            text = Resources.str00066,
                            errorLevel = 2
                        }, null);
                        return;
                    }
                    variablesListUsrControl.LoadPdoList(pdoList);
                }
            }
        }

        public override void RemoveTable(int idNode)
        {
            base.RemoveTable(idNode);
            variablesListUsrControl.ClearList();
        }

        public void RefreshVariablesSettings()
        {
            foreach (AdvLiveDataTableUsrControl advLiveDataTableUsrControl in Panel2.Controls)
            {
                DeviceNode deviceNode = GlobalFunctions.GetNode(advLiveDataTableUsrControl.IdNode);
                for (int j = advLiveDataTableUsrControl.ReceiveControl.Controls.Count - 1; j >= 0; j--)
                {
                    LiveDataDetails liveDataDetails = (LiveDataDetails)advLiveDataTableUsrControl.ReceiveControl.Controls[j];
                    int idx = GlobalFunctions.GetPdoFromCobId(advLiveDataTableUsrControl.IdNode, liveDataDetails.LblMsgId.Text.Substring(2));
                    if (idx == -1 || !deviceNode.pdoElement[idx].enabled || deviceNode.pdoElement[idx].generate != liveDataDetails.Generate)
                    {
                        advLiveDataTableUsrControl.RemoveDetails(liveDataDetails);
                    }
                    if (idx != -1)
                    {
                        bool found = false;
                        foreach (MappingParam mappingParam in deviceNode.pdoElement[idx].pdoMappingParams)
                        {
                            if (mappingParam.IndexValue == liveDataDetails.LblIndex.Text)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            advLiveDataTableUsrControl.RemoveDetails(liveDataDetails);
                        }
                    }
                }
            }
        }

        private void StartRecord(object sender, EventArgs e)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            if (Panel2.Controls.Count == 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message
                {
                    text = Resources.str00036,
                    errorLevel = 2
                }, null);
                EventHandlers.onResetRec?.Invoke(null, e);
                return;
            }

            int lastId = Globals.globalDeviceList.Last().idNode;
            lastRead = new List<AdvLiveData>[lastId + 1];
            Array.Clear(lastRead, 0, lastId + 1);

            cobIdList = new List<CobIdDataRec>();
            foreach (AdvLiveDataTableUsrControl item in Panel2.Controls)
            {
                lastRead[item.IdNode] = new List<AdvLiveData>();
                cobIdList.AddRange(item.ComDataList);
                foreach (CobIdDataPlay cobIdDataPlay in item.ComDataListPlay)
                {
                    CobIdDataRec cobIdRec = new CobIdDataRec
                    {
                        idNode = cobIdDataPlay.idNode,
                        cobId = cobIdDataPlay.cobId,
                        indexValue = cobIdDataPlay.indexValue,
                    };
                    cobIdList.Add(cobIdRec);
                }
            }

            string[] cobIdArray = new string[cobIdList.Count()];
            int i = 0;
            cobIdList.ForEach(cobIdData => cobIdArray[i++] = cobIdData.cobId);
            cobIdArray = cobIdArray.Distinct().ToArray();
            if (cobIdArray.Length > 28)
            {
                EventHandlers.onShowMessage?.Invoke(new Message
                {
                    text = Resources.str00058 + " " + 28 + " " + Resources.str00059,
                    errorLevel = Message.ErrorLevel.ERROR
                }, null);
                EventHandlers.onResetRec?.Invoke(Globals.recInProgress == 4 ? "pause" : null, e);
                return;
            }

            List<string> msgFilters = new List<string>();
            foreach (DeviceNode deviceNode in Globals.globalDeviceList)
            {
                if (deviceNode.nodeType == 1)
                {
                    msgFilters.Add("8000" + (1792 + int.Parse(deviceNode.canNode)).ToString("X4"));
                }
            }
            string[] filters = msgFilters.ToArray();
            string[] rxCobIdFilter = new string[cobIdArray.Length + filters.Length];
            filters.CopyTo(rxCobIdFilter, 0);
            cobIdArray.CopyTo(rxCobIdFilter, filters.Length);

            Globals.readingStatus = Globals.status.READING;
            Globals.recInProgress = 3;
            EventHandlers.onRecStarted?.Invoke(sender, e);
            SetAllOperational(true);
            if (ComProvider.SetFilter(Globals.comPort.device, rxCobIdFilter, 1) != 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message
                {
                    text = Resources.str00073,
                    errorLevel = Message.ErrorLevel.ERROR
                }, null);
                Globals.readingStatus = Globals.status.IDLE;
                Globals.recInProgress = Globals.recStatus.NO_REC;
                EventHandlers.onResetRec?.Invoke(null, e);
                return;
            }

            devicesUsrControl.SetRecordingPanel();

            timerRefresh.Interval = 100;
            timerRefresh.Start();

            tokenSourceRecord = new CancellationTokenSource();
            tokenRecord = tokenSourceRecord.Token;
            CancellationTokenSource tokenSource = tokenSourceRecord;
            Task.Run(() => RecordLiveData(tokenSource), tokenRecord);

            Task.Run(() =>
            {
                if (ComProvider.StartRecordingPDO(Globals.comPort.device) != 0)
                {
                    EventHandlers.onShowMessage?.Invoke(new Message
                    {
                        text = Resources.str00072,
                        errorLevel = Message.ErrorLevel.ERROR
                    }, null);
                    tokenSource.Cancel();
                    BeginInvoke((Action)(() => timerRefresh.Stop()));
                    Globals.readingStatus = Globals.status.IDLE;
                    Globals.recInProgress = Globals.recStatus.NO_REC;
                    EventHandlers.onResetRec?.Invoke(null, e);
                    return;
                }
            });
        }

        private void StopRecord(object sender, EventArgs e)
        {
            bool askAgain = false;

            timerRefresh.Stop();
            if (!tokenSourceRecord.IsCancellationRequested)
            {
                tokenSourceRecord.Cancel();
            }

            Globals.readingStatus = Globals.status.IDLE;
            Globals.recInProgress = Globals.recStatus.NO_REC;
            devicesUsrControl.SetRecordingPanel();
            ComProvider.StopLiveData(Globals.comPort.device, 1);
            SetOperationalIcons();

            do
            {
                if (MessageBox.Show(Resources.str00053, Resources.str00054, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    string sym = CreateSymFile();
                    int answer = IOProvider.SaveTraceFile(liveDataRec.ToString(), Convert.ToDateTime(startTime.ToString()), sym, 4);
                    if (answer == 0)
                    {
                        EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00055, errorLevel = Message.ErrorLevel.OK }, null);
                        askAgain = false;
                    }
                    else if (answer == 1)
                    {
                        askAgain = true;
                    }
                    else
                    {
                        EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00004, errorLevel = Message.ErrorLevel.ERROR }, null);
                        askAgain = true;
                    }
                }
                else
                {
                    askAgain = false;
                }
            }
            while (askAgain);

            liveDataRec.Clear();
            rowIndex = 1;
            startTime = TimeSpan.Zero;
        }

        private string CreateSymFile()
        {
            string rxEntries = "{RECEIVE}\n";
            string enums = "{ENUMS}\n";
            List<string> enumsHistory = new List<string>();

            foreach (DeviceNode deviceNode in Globals.globalDeviceList)
            {
                if (deviceNode.nodeType == 1)
                {
                    foreach (PdoElement pdoElement in deviceNode.pdoElement)
                    {
                        if (pdoElement.enabled)
                        {
                            CobIdDataRec cobIdData = cobIdList.Find(v => (Convert.ToInt32(v.cobId, 16) & 0x1FFFFFFF) == pdoElement.id);
                            if (cobIdData != null)
                            {
                                int dlc = 0;
                                foreach (MappingParam mappingParam in pdoElement.pdoMappingParams)
                                {
                                    dlc += mappingParam.ByteSize;
                                }
                                string name;
                                if (pdoElement.indexValue.Substring(0, 2) == "14")
                                {
                                    name = "[RxPDO_" + (int.Parse(pdoElement.indexValue) - 1399).ToString()
                                        + "Node" + deviceNode.canNode + "]";
                                }
                                else
                                {
                                    name = "[TxPDO_" + (int.Parse(pdoElement.indexValue) - 1799).ToString()
                                        + "Node" + deviceNode.canNode + "]";
                                }
                                string cobId = pdoElement.frameType == (int)FrameType.frame_std ?
                                    pdoElement.id.ToString("X").PadLeft(4, '0')
                                    : pdoElement.id.ToString("X").PadLeft(8, '0');
                                rxEntries += "\n" + name +
                                    "\nID=" + cobId + "h" +
                                    "\nDLC=" + dlc.ToString() + "\n";

                                int pos = 0;
                                foreach (MappingParam mappingParam in pdoElement.pdoMappingParams)
                                {
                                    string enumName = "";
                                    string sUnits = "";
                                    string sDataType = "";
                                    string sOffset = "";
                                    string sScaling = "";

                                    if (mappingParam.Units == "enum")
                                    {
                                        // var ENUM
                                        EnumDictionaryElement enumDictionaryElement = Globals.enumDictionary.Find(x => x.indexValue == mappingParam.IndexValue);
                                        if (enumDictionaryElement != null)
                                        {
                                            enumName = enumDictionaryElement.enumName;

                                            // enums
                                            if (!enumsHistory.Contains(mappingParam.IndexValue))
                                            {
                                                enums += "enum " + enumName + "(";
                                                foreach (string option in enumDictionaryElement.options)
                                                {
                                                    string[] list = option.Split(':');
                                                    enums += list[ 0 ] + "=\"" + list[ 1 ].Trim() + "\", ";
                                                }
                                                enums = enums.Remove(enums.Length - 2) + ")\n";
                                            }
                                            enumsHistory.Add(mappingParam.IndexValue);
                                        }
                                    }

                                    // units
                                    if (enumName == "")
                                    {
                                        sUnits = " /u:" + mappingParam.Units;
                                        sDataType = (mappingParam.DataType.Substring(0, 1) == "u") ? "unsigned" : "signed";
                                        sOffset = (mappingParam.Offset != null) ? " /o:" + mappingParam.Offset.ToString().Replace(",", ".") : "";
                                        sScaling = (mappingParam.Scaling != null) ? " /f:" + mappingParam.Scaling.ToString().Replace(",", ".") : "";
                                    }

                                    rxEntries += "Var=\"" + mappingParam.ParameterName + "\" " +
                                        sDataType + enumName + " " + pos.ToString() + "," + (mappingParam.ByteSize * 8).ToString() + sUnits + sOffset + sScaling + "\n";
                                    pos += (mappingParam.ByteSize * 8);
                                }
                            }
                        }
                    }
                }
            }

            return "FormatVersion=5.0 // Do not edit!\n" +
                "Title=\"Untitled\"\n\n" + enums + "\n\n" + rxEntries;
        }

        private void PauseRecord(object sender, EventArgs e)
        {
            timerRefresh.Stop();
            tokenSourceRecord.Cancel();
            Globals.readingStatus = Globals.status.IDLE;
            Globals.recInProgress = 4;
            devicesUsrControl.SetRecordingPanel();
            ComProvider.StopLiveData(Globals.comPort.device, 1);
        }

        private void RecordLiveData(CancellationTokenSource tokenSource)
        {
            while (!tokenSource.IsCancellationRequested)
            {
                List<AdvLiveData> advLiveDataList = new List<AdvLiveData>();
                int status = ComProvider.ReadDeviceAdvanced(ref advLiveDataList);
                if (status == 0 && advLiveDataList != null && advLiveDataList.Count() > 0)
                {
                    foreach (AdvLiveData advLiveData in advLiveDataList)
                    {
                        if (startTime == TimeSpan.Zero)
                        {
                            startTime = advLiveData.timeSpan;
                        }

                        //Trace.File
                        string rowNumber = rowIndex.ToString().PadLeft(6) + ")";
                        string cobid;
                        if (advLiveData.cobId.Substring(0, 1) != "8")
                        {
                            cobid = (Convert.ToInt32(advLiveData.cobId, 16) & 0x1FFFFFFF).ToString("X").PadLeft(8, '0');
                        }
                        else
                        {
                            cobid = advLiveData.cobId.Substring(4).PadLeft(8);
                        }
                        string msg = string.Join(" ", advLiveData.values);
                        string timeSpanDiff = Math.Round((decimal)(advLiveData.timeSpan - startTime).TotalMilliseconds, 3)
                            .ToString("0.000", CultureInfo.InvariantCulture).PadLeft(14);
                        msg = msg.Substring(0, (advLiveData.nOfBytes * 2) + (advLiveData.nOfBytes - 1));
                        liveDataRec.Append(rowNumber + timeSpanDiff + " 1  Rx    " + cobid + " -  " + advLiveData.nOfBytes.ToString() + "    " + msg + "\n");
                        rowIndex++;

                        //Traceview
                        advLiveData.cobId = advLiveData.cobId.ToUpper();
                        CobIdDataRec cobIdData = cobIdList.Find(x => x.cobId == advLiveData.cobId);
                        if (cobIdData != null)
                        {
                            int idNode = cobIdData.idNode;
                            lock (lastReadLock)
                            {
                                int idx = lastRead[idNode].FindIndex(x => x.cobId == advLiveData.cobId);
                                if (idx != -1)
                                {
                                    lastRead[idNode].RemoveAt(idx);
                                    lastRead[idNode].Add(advLiveData);
                                }
                                else
                                {
                                    lastRead[idNode].Add(advLiveData);
                                }
                            }
                        }
                    }
                }

                //operational icons
                ComProvider.FetchOperationalStatusAll(ref operationalNodes);
                foreach (DeviceNode deviceNode in Globals.globalDeviceList)
                {
                    devicesUsrControl.SetOperationalIcon(deviceNode.idNode, operationalNodes[int.Parse(deviceNode.canNode)] == "5");
                }

                Thread.Sleep(100); //reduces cpu time
            }
            tokenSource.Dispose();
        }

        private void RefreshLiveData()
        {
            foreach (AdvLiveDataTableUsrControl item in Panel2.Controls)
            {
                List<AdvLiveData> tmpList = lastRead[item.IdNode];
                lock (lastReadLock)
                {
                    item.RefreshValues(tmpList);
                }
                devicesUsrControl.SetOperationalIcon(item.IdNode, operationalNodes[int.Parse(item.CanNode)] == "5");
            }
        }

        private void StartPlay(object sender, EventArgs e)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            if (Panel2.Controls.Count == 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message
                {
                    text = Resources.str00036,
                    errorLevel = 2
                }, null);
                EventHandlers.onResetPlay?.Invoke(null, e);
                return;
            }

            //variables playing
            List<AdvLiveData> advLiveDatasList = new List<AdvLiveData>();
            rxPdoValueList.Clear();
            foreach (AdvLiveDataTableUsrControl item in Panel2.Controls)
            {
                foreach (LiveDataDetails liveDataDetails in item.ReceiveControl.Controls)
                {
                    //live variables
                    if (liveDataDetails.Generate)
                    {
                        string hexString = "";
                        if (liveDataDetails.LblUnit.Text == "bits")
                        {
                            int value = Convert.ToInt32(liveDataDetails.TxtValue.Text, 2);
                            hexString = value.ToString("X").PadLeft(liveDataDetails.ByteSize * 2, '0');
                        }
                        else
                        {
                            decimal numValue = decimal.Parse(liveDataDetails.NudValue.Text);
                            if (numValue < liveDataDetails.NudValue.Minimum)
                            {
                                numValue = liveDataDetails.NudValue.Minimum;
                            }
                            if (numValue > liveDataDetails.NudValue.Maximum)
                            {
                                numValue = liveDataDetails.NudValue.Maximum;
                            }
                            long lValue = (long)(numValue / (decimal)liveDataDetails.Scaling - (decimal)liveDataDetails.Offset);
                            hexString = UtilityFunctions.Right(lValue.ToString("X").PadLeft(liveDataDetails.ByteSize * 2, '0'), (liveDataDetails.ByteSize * 2));
                        }

                        AdvLiveData advLiveData = advLiveDatasList.Find(x => x.cobId == liveDataDetails.CobId);
                        if (advLiveData == null)
                        {
                            int pdoNumber = GlobalFunctions.GetPdoFromCobId(item.IdNode, liveDataDetails.LblMsgId.Text.Substring(2));
                            DeviceNode deviceNode = GlobalFunctions.GetNode(item.IdNode);
                            int dlc = 0;
                            foreach (MappingParam mappingParam in deviceNode.pdoElement[pdoNumber].pdoMappingParams)
                            {
                                dlc += mappingParam.ByteSize;
                            }
                            AdvLiveData advLiveDataNew = new AdvLiveData
                            {
                                cobId = liveDataDetails.LblMsgId.Text.Substring(2),
                                values = new string[8] { "00", "00", "00", "00", "00", "00", "00", "00" },
                                nOfBytes = dlc,
                            };
                            for (int j = 0; j < liveDataDetails.ByteSize; j++)
                            {
                                advLiveDataNew.values[liveDataDetails.BytePos + j] = hexString.Substring((liveDataDetails.ByteSize - 1 - j) * 2, 2);
                            }
                            uint frameType = (advLiveDataNew.cobId.Length > 3) ? 0xA0000000 : 0x80000000;
                            advLiveDataNew.cobId = (UtilityFunctions.HexToUInt(advLiveDataNew.cobId) | frameType).ToString("X8");
                            advLiveDatasList.Add(advLiveDataNew);
                        }
                        else
                        {
                            for (int j = 0; j < liveDataDetails.ByteSize; j++)
                            {
                                advLiveData.values[liveDataDetails.BytePos + j] = hexString.Substring((liveDataDetails.ByteSize - 1 - j) * 2, 2);
                            }
                        }
                    }
                }

                //rxpdo counter variable
                foreach (AdvLiveData advLiveData in advLiveDatasList)
                {
                    int pdoNumber = GlobalFunctions.GetPdoFromCobId(item.IdNode, advLiveData.cobId);
                    if (pdoNumber > -1)
                    {
                        DeviceNode deviceNode = GlobalFunctions.GetNode(item.IdNode);
                        int rolloverBytePos = -1;
                        foreach (string indexValue in Constants.EXCLUDE_FROM_GENERATION)
                        {
                            MappingParam mappingParam = deviceNode.pdoElement[pdoNumber].pdoMappingParams.Find(x => x.IndexValue == indexValue);
                            if (mappingParam != null)
                            {
                                rolloverBytePos = mappingParam.BytePos;
                                break;
                            }
                        }
                        RxPdoAdvLiveData rxpdoValue = new RxPdoAdvLiveData
                        {
                            advLiveData = advLiveData,
                            timer = deviceNode.pdoElement[pdoNumber].timer / 3,
                            timeSpan = 0,
                            rolloverBytePos = rolloverBytePos,
                        };
                        rxPdoValueList.Add(rxpdoValue);
                    }
                }
            }

            Globals.readingStatus = 8;
            Globals.playInProgress = 1;
            EventHandlers.onPlayStarted?.Invoke(sender, e);
            devicesUsrControl.SetPlayingPanel();

            tokenSourcePlay = new CancellationTokenSource();
            tokenPlay = tokenSourcePlay.Token;
            CancellationTokenSource tokenSource = tokenSourcePlay;
            Task.Run(() => PlayLiveData(tokenSource), tokenPlay);

            Task.Run(() =>
            {
                if (ComProvider.StartSendingPDO(Globals.comPort.device) != 0)
                {
                    EventHandlers.onShowMessage?.Invoke(new Message
                    {
                        text = Resources.str00117,
                        errorLevel = Message.ErrorLevel.ERROR
                    }, null);
                    tokenSource.Cancel();
                    if (Globals.recInProgress == 3)
                    {
                        Globals.readingStatus = Globals.status.READING;
                    }
                    else
                    {
                        Globals.readingStatus = Globals.status.IDLE;
                    }
                    Globals.playInProgress = 0;
                    EventHandlers.onResetPlay?.Invoke(null, e);
                    return;
                }
            });
        }

        private void StopPlaying(object sender, EventArgs e)
        {
            if (Globals.playInProgress == 1)
            {
                //check if operational
                bool anyOperational = false;
                foreach (string item in operationalNodes)
                {
                    if (item == "5")
                    {
                        anyOperational = true;
                    }
                }

                if (anyOperational)
                {
                    MessageBoxButtons messageBoxButtons = (((ToolStripButton)sender).Name == "tsBtnStop") ? MessageBoxButtons.YesNo : MessageBoxButtons.YesNoCancel;
                    DialogResult dialogResult = MessageBox.Show(Resources.str00119, Resources.str00120, messageBoxButtons, MessageBoxIcon.Asterisk);
                    if (dialogResult == DialogResult.Cancel)
                    {
                        menuUsrControl.SetPlayButtons(false, true);
                        return;
                    }

                    if (dialogResult == DialogResult.Yes)
                    {
                        List<string> canNodeList = new List<string>();
                        foreach (DeviceNode deviceNode in Globals.globalDeviceList)
                        {
                            foreach (PdoElement item in deviceNode.pdoElement)
                            {
                                canNodeList.Add(int.Parse(deviceNode.canNode).ToString("X").PadLeft(2, '0'));
                                break;
                            }
                        }
                        ComProvider.SetOperational(canNodeList, false);
                    }
                }

                tokenSourcePlay.Cancel();
                ComProvider.StopSendingPDO(Globals.comPort.device);
                if (Globals.recInProgress == 3)
                {
                    Globals.readingStatus = Globals.status.READING;
                }
                else
                {
                    Globals.readingStatus = Globals.status.IDLE;
                }
                Globals.playInProgress = 0;
                devicesUsrControl.SetPlayingPanel();
            }
        }

        private void PlayLiveData(CancellationTokenSource tokenSource)
        {
            List<AdvLiveData> advLiveDataList = new List<AdvLiveData>();
            while (!tokenSource.IsCancellationRequested)
            {
                long currentTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                foreach (RxPdoAdvLiveData rxPdoValue in rxPdoValueList)
                {
                    long elapsedTime = currentTime - rxPdoValue.timeSpan;
                    if (elapsedTime >= rxPdoValue.timer)
                    {
                        if (rxPdoValue.rolloverBytePos != -1)
                        {
                            byte incValue = byte.Parse(rxPdoValue.advLiveData.values[rxPdoValue.rolloverBytePos], System.Globalization.NumberStyles.HexNumber);
                            incValue++;
                            rxPdoValue.advLiveData.values[rxPdoValue.rolloverBytePos] = incValue.ToString("X").PadLeft(2, '0');
                        }
                        rxPdoValue.timeSpan = currentTime;
                        advLiveDataList.Add(rxPdoValue.advLiveData);
                    }
                }
                if (advLiveDataList.Count() > 0)
                {
                    ComProvider.SendDeviceAdvanced(advLiveDataList);
                }
                advLiveDataList.Clear();
                Thread.Sleep(5);
            }
            tokenSource.Dispose();
        }

        private void SetAllOperational(bool operational)
        {
            List<string> canNodeList = new List<string>();
            foreach (DeviceNode deviceNode in Globals.globalDeviceList)
            {
                if (deviceNode.nodeType == 1)
                {
                    canNodeList.Add(int.Parse(deviceNode.canNode).ToString("X").PadLeft(2, '0'));
                }
            }
            int resStatus = ComProvider.SetOperational(canNodeList, operational);
            if (resStatus == 0 && Globals.readingStatus != Globals.status.READING && Globals.readingStatus != 8)
            {
                SetOperationalIcons();
            }
        }

        private void RxPdoCheckChanges(object sender, EventArgs e)
        {
            LiveDataDetails liveDataDetails = (LiveDataDetails)sender;
            string hexString = "";
            if (liveDataDetails.LblUnit.Text == "bits")
            {
                int value = Convert.ToInt32(liveDataDetails.TxtValue.Text, 2);
                hexString = value.ToString("X").PadLeft(liveDataDetails.ByteSize * 2, '0');
            }
            else
            {
                decimal numValue = liveDataDetails.NudValue.Value;
                if (numValue < liveDataDetails.NudValue.Minimum)
                {
                    numValue = liveDataDetails.NudValue.Minimum;
                }
                if (numValue > liveDataDetails.NudValue.Maximum)
                {
                    numValue = liveDataDetails.NudValue.Maximum;
                }
                long lValue = (long)(numValue / (decimal)liveDataDetails.Scaling - (decimal)liveDataDetails.Offset);
                hexString = UtilityFunctions.Right(lValue.ToString("X").PadLeft(liveDataDetails.ByteSize * 2, '0'), (liveDataDetails.ByteSize * 2));
            }

            RxPdoAdvLiveData rxpdoValue = rxPdoValueList.Find(x => x.advLiveData.cobId == liveDataDetails.CobId);
            if (rxpdoValue != null)
            {
                for (int i = 0; i < liveDataDetails.ByteSize; i++)
                {
                    rxpdoValue.advLiveData.values[liveDataDetails.BytePos + i] = hexString.Substring((liveDataDetails.ByteSize - 1 - i) * 2, 2);
                }
            }
        }

        private void SetOperationalIcons()
        {
            string nodeStatus = "7F";
            string[] filter = new string[Globals.globalDeviceList.Count()];

            int i = 0;
            foreach (DeviceNode deviceNode in Globals.globalDeviceList)
            {
                filter[i] = "0x8000" + (0x580 + int.Parse(deviceNode.canNode)).ToString("X4");
                i++;
            }

            ComProvider.SetFilter(Globals.comPort.device, filter, 0);

            foreach (DeviceNode deviceNode in Globals.globalDeviceList)
            {
                ComProvider.FetchOperationalStatus(Globals.comPort.device, deviceNode.canNode, ref nodeStatus);
                devicesUsrControl.SetOperationalIcon(deviceNode.idNode, nodeStatus == "5");
                Thread.Sleep(5);
            }
            ComProvider.StopLiveData(Globals.comPort.device, 0);
        }

        private void SaveLiveDataTemplate()
        {
            if (Globals.readingStatus != Globals.status.READING)
            {
                string content = "";
                foreach (AdvLiveDataTableUsrControl item in Panel2.Controls)
                {
                    foreach (CobIdDataRec cobIdData in item.ComDataList)
                    {
                        content += item.CanNode + "," + cobIdData.cobId + "," + cobIdData.indexValue + ";";
                    }
                    foreach (CobIdDataPlay cobIdDataPlay in item.ComDataListPlay)
                    {
                        content += item.CanNode + "," + cobIdDataPlay.cobId + "," + cobIdDataPlay.indexValue + ";";
                    }
                }

                int ret = IOProvider.SaveLiveTemplateFile(content, 1);
                switch (ret)
                {
                    case 0:
                        EventHandlers.onShowMessage?.Invoke(new Message
                        {
                            text = Resources.str00099,
                            errorLevel = Message.ErrorLevel.OK
                        }, null);
                        return;
                    case 1:
                        return;
                    default:
                        EventHandlers.onShowMessage?.Invoke(new Message
                        {
                            text = Resources.str00100,
                            errorLevel = Message.ErrorLevel.ERROR
                        }, null);
                        return;
                }
            }
            EventHandlers.onShowMessage?.Invoke(new Message
            {
                text = Resources.str00067,
                errorLevel = 2
            }, null);
        }

        private void OpenLiveDataTemplate()
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            if (Globals.readingStatus != Globals.status.READING)
            {
                bool anyPdo = false;
                foreach (DeviceNode deviceNode in Globals.globalDeviceList)
                {
                    if (deviceNode.pdoElement.Count != 0)
                    {
                        anyPdo = true;
                        break;
                    }
                }
                if (!anyPdo)
                {
                    EventHandlers.onShowMessage?.Invoke(new Message
                    {
                        text = Resources.str00065,
                        errorLevel = 2
                    }, null);
                    return;
                }

                string fileContent = "";
                int ret = IOProvider.LoadLiveTemplateFile(ref fileContent, 1);
                if (ret == 1)
                {
                    return;
                }
                else if (ret != 0)
                {
                    EventHandlers.onShowMessage?.Invoke(new Message
                    {
                        text = Resources.str00005,
                        errorLevel = Message.ErrorLevel.ERROR
                    }, null);
                    return;
                }

                try
                {
                    List<string[]>[] pdoLists = new List<string[]>[255];
                    string[] entries = fileContent.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string item in entries)
                    {
                        string[] data = item.Split(',');
                        int index = int.Parse(data[0]);
                        if (pdoLists[index] == null)
                        {
                            pdoLists[index] = new List<string[]>();
                        }
                        pdoLists[index].Add(new string[] { data[1], data[2] });
                    }

                    for (int i = 0; i < 255; i++)
                    {
                        if (pdoLists[i] != null)
                        {
                            DeviceNode deviceNode = Globals.globalDeviceList.Find(x => x.canNode == i.ToString());
                            if (deviceNode != null)
                            {
                                AddTable(deviceNode.idNode);
                            }
                            AdvLiveDataTableUsrControl advLiveDataTableUsrControl = Panel2.Controls.OfType<AdvLiveDataTableUsrControl>().Where(x => x.CanNode == i.ToString()).FirstOrDefault();
                            if (advLiveDataTableUsrControl != null)
                            {
                                if (advLiveDataTableUsrControl.AddVariables(pdoLists[i]) != 0)
                                {
                                    EventHandlers.onShowMessage?.Invoke(new Message
                                    {
                                        text = Resources.str00101,
                                        errorLevel = 2
                                    }, null);
                                }
                            }
                        }
                    }
                }
                catch
                {
                    EventHandlers.onShowMessage?.Invoke(new Message
                    {
                        text = Resources.str00005,
                        errorLevel = Message.ErrorLevel.ERROR
                    }, null);
                }
            }
            else
            {
                EventHandlers.onShowMessage?.Invoke(new Message
                {
                    text = Resources.str00067,
                    errorLevel = 2
                }, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // AdvLiveDataUsrControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "AdvLiveDataUsrControl";
            Size = new System.Drawing.Size(1166, 624);
            ParentChanged += AdvLiveDataUsrControl_ParentChanged;
            ResumeLayout(false);
        }

        #endregion
    }
}
