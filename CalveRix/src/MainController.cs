/*
 * Connects the main window's user controls to the device providers. Button events become file
 * opens, COM port selection, bus scans, device reads, clones, node removals and EDS export, and
 * unplugging the USB dongle tears down the online state. State is shared through Globals:
 * globalDeviceList is searched for file and online nodes, canNumbers counts scanned nodes per CAN
 * number, readingStatus keeps bus operations from overlapping, and comPort holds the selected
 * port. Scans and reads run the blocking ComProvider calls inside Task.Run and then return to the
 * UI thread to rebuild tables and the device tree.
 */
using Usb.Events;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using CalveRix.Dialog;
using CalveRix.UserControls;
using CalveRix.data;
using CalveRix.providers;
using System.Threading.Tasks;
using System.Threading;
using IniParser.Model;
using ClassicSwProvider;

namespace CalveRix {
    /// <summary>
    /// Keeps only the control references and the scan cancellation source; node data is reached
    /// through Globals and GlobalFunctions.
    /// </summary>
    public class MainController {
        // function results
        private const int FUNC_OK = 0;
        /// <summary>
        /// Returned when the user stops an action, as AskForRefresh and IOProvider.SetSaveFileName
        /// use it here; callers return without showing an error.
        /// </summary>
        private const int FUNC_HALTED = 1;

        // node types
        private const int NODE_FILE = 0;
        /// <summary>
        /// Online nodes come from a bus scan and are dropped on a rescan or a dongle removal; file
        /// nodes come from disk or a clone.
        /// </summary>
        private const int NODE_ONLINE = 1;

        // file versions
        private const int VERSION_0 = 0;
        /// <summary>
        /// New nodes carry this idNode when they are passed to GlobalFunctions.NewNode. Version 0
        /// nodes hold INI-style DCF data with parameter, PDO and log tables; any other version
        /// holds RENVAREL data, is read through the classic path and gets only a parameter table.
        /// </summary>
        private const int INVALID_NODE = -1;

        // sections
        private const int LIVE_DATA_SECTION = 3;
        /// <summary>
        /// Compared with Globals.activeSection in OpenFile: the plot section loads a trace instead
        /// of a file, and both live data sections ignore the open request.
        /// </summary>
        private const int ADV_LIVE_DATA_SECTION = 4;
        private const int PLOT_SECTION = 6;

        // message levels
        private const int MESSAGE_INFO = 0;
        /// <summary>
        /// Passed as Message.errorLevel; here warnings cover problems such as unreadable files,
        /// while errors cover a missing port or a busy bus.
        /// </summary>
        private const int MESSAGE_WARNING = 2;
        private const int MESSAGE_ERROR = 1;

        // download status
        private const int EDS_FILE_NOT_DOWNLOADED = 0;
        /// <summary>
        /// Values of a node's downloadStatus: a read sets DOWNLOADING before the fetch and
        /// DOWNLOADED or NOT_DOWNLOADED after it, and nodes opened from disk are added to the tree
        /// with EDS_FILE_FROM_DISK. DoRemoveNodeFromList leaves a DOWNLOADING node in place.
        /// </summary>
        private const int EDS_FILE_DOWNLOADED = 1;
        private const int EDS_FILE_DOWNLOADING = 3;
        private const int EDS_FILE_FROM_DISK = 4;

        // reading status
        private const int READING_FREE = 0;
        /// <summary>
        /// Globals.readingStatus acts as one lock for bus work: a scan sets ONGOING and a device
        /// read sets IN_OPEN. Any value other than READING_FREE makes a scan return silently, a
        /// read show str00067 and a manual removal show str00074.
        /// </summary>
        private const int READING_ONGOING = 1;
        private const int READING_IN_OPEN = 2;

        // protocols
        private const int COM_PROTOCOL_DCOM = 0;
        /// <summary>
        /// These values do not follow the menu order; ScanBusAsync maps menu index 0, 1 and 2 to
        /// AUTO, DCOM and CLASSIC.
        /// </summary>
        private const int COM_PROTOCOL_CLASSIC = 1;
        private const int COM_PROTOCOL_AUTO = 2;

        // bus results
        private const int STOP_BUS_TIMEOUT = -5;
        /// <summary>
        /// Results of ComProvider.Scanbus and StopPulsingClassic. Under the auto protocol,
        /// CONNECT_ERROR_CYCLE triggers the fallback to a classic scan, and each of these three
        /// gets its own message after a scan.
        /// </summary>
        private const int CONNECT_ERROR_COMPORT_CLOSED = -7;
        private const int CONNECT_ERROR_CYCLE = -12;

        // loading bar
        private const int SCAN_BUS = 1;
        /// <summary>
        /// Passed as the two arguments of devicesUsrControl.OpenLoadingBar; scans use the external
        /// display value and device reads use the internal one.
        /// </summary>
        private const int DOWNLOAD = 2;
        private const int READ_CLASSIC = 5;
        private const int DISPLAY_READING_EXTERNALLY = 32;
        private const int DISPLAY_READING_INTERNALLY = 60;

        // forms
        private readonly MainForm mainForm;
        private readonly MenuUsrControl menuUsrControl;
        private readonly DevicesUsrControl devicesUsrControl;
        /// <summary>
        /// Each of these controls keeps its own table per idNode, so removing a node calls
        /// RemoveTable on each one that holds a table.
        /// </summary>
        private readonly ParamUsrControl paramUsrControl;
        private readonly LogViewerUsrControl logViewerUsrControl;
        private readonly PdoUsrControl pdoUsrControl;
        private readonly LiveDataUsrControl liveDataUsrControl;
        private readonly AdvLiveDataUsrControl advLiveDataUsrControl;
        private readonly GraphUsrControl graphUsrControl;
                                        
        // providers
        private static readonly IUsbEventWatcher usbEventWatcher = new UsbEventWatcher();
        /// <summary>
        /// Only ScanBusAsync observes this token, and it is taken when the scan click is handled.
        /// DongleRemoved cancels the source and then replaces it, because a cancelled source stays
        /// cancelled and would otherwise stop every later scan as soon as it started.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Stores the controls and subscribes to the dongle watcher and to the static EventHandlers
        /// events. Each event passes its data in the sender argument: a file name string for open,
        /// an int idNode for download, clone and close, and the level text for onSetAuthLevel. At
        /// the end it opens OnlyOneProvider.Argument if one is set.
        /// </summary>
        public MainController(MainForm mainForm, MenuUsrControl menuUsrControl, DevicesUsrControl devicesUsrControl, ParamUsrControl paramUsrControl,
            LogViewerUsrControl logViewerUsrControl, PdoUsrControl pdoUsrControl, LiveDataUsrControl liveDataUsrControl, AdvLiveDataUsrControl advLiveDataUsrControl,
            GraphUsrControl graphUsrControl)
        {
            this.mainForm = mainForm;
            this.menuUsrControl = menuUsrControl;
            this.devicesUsrControl = devicesUsrControl;
            this.paramUsrControl = paramUsrControl;
            this.logViewerUsrControl = logViewerUsrControl;
            this.pdoUsrControl = pdoUsrControl;
            this.liveDataUsrControl = liveDataUsrControl;
            this.advLiveDataUsrControl = advLiveDataUsrControl;
            this.graphUsrControl = graphUsrControl;

            // The watcher is static, but each controller adds its own handler. The watcher raises
            // the event on its own thread, so the handler is run on the UI thread.
            usbEventWatcher.UsbDeviceRemoved += (_, device) => mainForm.BeginInvoke((Action)(() => DongleRemoved(device)));
            /*-----------------------------------------------------------------------------------------------*/
            /*---------------------------------- Handle form controls events ------------------------------ */
            /*-----------------------------------------------------------------------------------------------*/
            EventHandlers.onBtnOpenClick += (sender, e) => {
                // A null sender makes OpenFile show the file selection dialog; a non-null sender
                // opens that path directly.
                OpenFile((string)sender);

                // ugly hack: when the execution gets here, you have already clicked over the
                // second instance icon. However, if the focus remains there, the program will
                // never be executed again. 
                // Furthermore, you can not simply call form.focus() because the window will be behind 
                // the rest of active windows.  
                // So I minimize and maximize the window. This way it gets to the 
                // front and gets the focus. 
                if (OnlyOneProvider.Argument != null) {
                    // Argument is cleared first, so the window trick below runs once per
                    // handed-over file and not on later ordinary opens.
                    OnlyOneProvider.Argument = null;
                    mainForm.WindowState = FormWindowState.Minimized;
                    mainForm.WindowState = FormWindowState.Maximized;
                    mainForm.Focus();
                }
            };

            EventHandlers.onBtnConnectClick += (sender, e) => {
                // Passing true lets the method report an empty port list and show the port chooser
                // when several ports exist.
                ConnectComPort(true);
            };

            // The token is read when the click is handled, so a scan started after a dongle
            // removal gets the new, uncancelled source.
            EventHandlers.onBtnScanClick += async (sender, e) => await ScanBusAsync(cancellationTokenSource.Token);

            EventHandlers.onDownloadClick += async (sender, e) => {
                // The path follows the node's version: version 0 nodes are read as DCF data
                // through FetchDevice, and any other version goes through the classic read, which
                // first stops pulsing on the online nodes.
                if (GlobalFunctions.GetNode((int)sender).version == VERSION_0) {
                    await ReadDeviceAsync((int)sender);
                } else {
                    await ReadDeviceClassicAsync((int)sender);
                }
            };

            EventHandlers.onCloneClick += (sender, e) => {
                CloneDCF((int)sender);
            };

            EventHandlers.onNodeCloseClick += (sender, e) => {
                // Goes through the readingStatus check, unlike the internal removals made during
                // scans and failed opens.
                RemoveNodeFromList((int)sender);
            };
            EventHandlers.onSetAuthLevel += (sender, e) => {
                mainForm.SetLblAuthLevel((string)sender);
            };

            EventHandlers.onBtnExportEDS += (sender, e) => {
                ExportEdsFile();
            };

            // Runs after every event is hooked up, so a file handed over at start-up opens by the
            // same path as the open button.
            if (OnlyOneProvider.Argument != null) {
                OpenFile(OnlyOneProvider.Argument);
            }
        }

        /*-----------------------------------------------------------------------------------------------*/
        /*-------------------------- Handle events raiased by the providers ----------------------------- */
        /*-----------------------------------------------------------------------------------------------*/
        private void DongleRemoved(UsbDevice device) {
            // Only the removal of the device whose path matches Globals.comPort.hwid matters;
            // unplugging any other USB device leaves the state untouched.
            if (device.DeviceSystemPath == Globals.comPort.hwid) {
                if (Globals.comPort.device != null) {
                    ComProvider.DisconnectDongle(Globals.comPort.device, false);
                }
                Globals.comPort.connected = false;
                menuUsrControl.SetConnectedLabel(false);
                cancellationTokenSource.Cancel(); // this cancels the ScanBusAsync

                // If we are reading, we stop the reading
                ToolStripButton tsBtnStop = new ToolStripButton { Name = "tsBtnStop" };
                menuUsrControl.SetRecordButtons(true, false, false);
                menuUsrControl.SetPlayButtons(true, false);
                EventHandlers.onBtnStopPlayClick?.Invoke(tsBtnStop, null);
                if (Globals.recInProgress != Globals.recStatus.NO_REC) {
                    EventHandlers.onBtnStopClick?.Invoke(tsBtnStop, null);
                }
                // We clear the devices tables
                foreach (DeviceNode deviceNode in Globals.globalDeviceList) {
                    // Passing true also removes the live data table of each online node.
                    if (deviceNode.nodeType == NODE_ONLINE) {
                        RemoveTables(deviceNode.idNode, true);
                    }
                }

                // Reset the count of nodes
                Array.Clear(Globals.canNumbers, 0, Globals.canNumbers.Length);
                // The online nodes are removed from the device tree and from the global list by
                // two separate calls.
                devicesUsrControl.RemoveOnlineNodes();
                GlobalFunctions.RemoveOnlineNodes();

                // Reset the cancellationToken
                cancellationTokenSource.Dispose();
                cancellationTokenSource = new CancellationTokenSource();

                // Set the auth level to zero
                Globals.authLevel = 0;
                EventHandlers.onSetAuthLevel?.Invoke("0", null);
            }
        }

        /*-----------------------------------------------------------------------------------------------*/
        /*------------------------------- Action functions of controllers ------------------------------- */
        /*-----------------------------------------------------------------------------------------------*/

        private void OpenFile(string fileName) {
            // The open action depends on the active section: the plot section loads a trace and
            // ignores fileName, the live data sections do nothing, and any other section opens a
            // device file.
            if (Globals.activeSection == PLOT_SECTION) {
                mainForm.ClearMessage();
                graphUsrControl.LoadTrace();
                return;
            } else if (Globals.activeSection == LIVE_DATA_SECTION || Globals.activeSection == ADV_LIVE_DATA_SECTION) {
                return;
            }

            IniData iniFile = new IniData();
            RENVARELData renvarelData = new RENVARELData();
            bool corruptedFile = false;
            // Filled by LoadFileFromDisk through ref; -1 remains only if the load does not set it.
            int version = -1;

            mainForm.ClearMessage();
            // Because && short-circuits, the selection dialog appears only when no name was given;
            // a dialog result other than FUNC_OK ends the open without a message.
            if (fileName 
                == null && IOProvider.SelectFileToLoadFromDisk(ref fileName) != FUNC_OK) {
                return;
            }

            // Is the file already opened?
            if (Globals.globalDeviceList.Find(x => x.fileName == fileName) != null) {
                EventHandlers.onShowMessage?.Invoke(new Message {
                    text = fileName + " " + Properties.Resources.str00007,
                    errorLevel = MESSAGE_WARNING
                }, null);
                return;
            }

            // We open the file
            if (IOProvider.LoadFileFromDisk(ref iniFile, fileName, ref corruptedFile, ref renvarelData, ref version) != FUNC_OK) {
                EventHandlers.onShowMessage?.Invoke(new Message {
                    text = Properties.Resources.str00005,
                    errorLevel = MESSAGE_WARNING
                }, null);
                return;
            }

            // The file is empty
            if (iniFile.Sections.Count == 0 && renvarelData.RENVARELElements == null) {
                return;
            }

            string canNode;
            // Version 0 files take the CAN node from the hex ParameterValue of section 2A03; other
            // versions take it from the element with index 1059, or use "0" when it is missing. A
            // version 0 file without a 2A03 section is reported as a file that could not be read.
            if (version == VERSION_0) {
                if (iniFile.Sections.GetSectionData("2A03") == null) {
                    EventHandlers.onShowMessage?.Invoke(new Message {
                        text = Properties.Resources.str00005,
                        errorLevel = MESSAGE_WARNING
                    }, null);
                    return;
                }
                canNode = UtilityFunctions.HexToUInt(iniFile.Sections.GetSectionData("2A03").Keys["ParameterValue"]).ToString();
            } else {
                // Example: an element with indexValue "1059" and parameterValue 5 gives canNode
                // "5".
                var tmpRENVARELElement = renvarelData.RENVARELElements.Find(x => x.indexValue == "1059");
                canNode = tmpRENVARELElement != null ? tmpRENVARELElement.parameterValue.ToString() : "0";
            }

            // We cretae the node
            var deviceNode = new DeviceNode {
                idNode = INVALID_NODE,
                canNode = canNode,
                fileName = fileName,
                description = iniFile["FileInfo"]["Description"],
                fileDate = iniFile["FileInfo"]["ModificationDate"],
                fileTime = iniFile["FileInfo"]["ModificationTime"],
                aboutElement = new List<AboutElement>(),
                deviceElements = new List<DeviceElement>(),
                pdoElement = new List<PdoElement>(),
                dcfData = iniFile,
                renvarelData = renvarelData,
                corrupted = corruptedFile,
                modifiedParam = false,
                modifiedPdo = false,
                version = version,
                nodeType = NODE_FILE
            };

            // The tables and the tree entry below are keyed on deviceNode.idNode as it stands
            // after NewNode returns.
            GlobalFunctions.NewNode(deviceNode);

            // If building the parameter table fails, the node is removed again so it is not left
            // in the list without a table. modifiedParam and modifiedPdo are false here, so the
            // removal does not prompt.
            try {
                paramUsrControl.AddTable(deviceNode.idNode, null);
            }
            catch {
                DoRemoveNodeFromList(deviceNode.idNode);
                EventHandlers.onShowMessage?.Invoke(new Message {
                    text = Properties.Resources.str00016,
                    errorLevel = MESSAGE_WARNING
                }, null);
                return;
            }

            try {
                // Only version 0 files get PDO and log tables; if building them fails, the message
                // puts the exception text between str00024 and str00025.
                if (deviceNode.version == VERSION_0) {
                    pdoUsrControl.AddTable(deviceNode.idNode, null);
                    logViewerUsrControl.AddTable(deviceNode.idNode, null);
                }
            }
            catch (Exception ex) {
                DoRemoveNodeFromList(deviceNode.idNode);
                EventHandlers.onShowMessage?.Invoke(new Message {
                    text = Properties.Resources.str00024 + ex.Message + Properties.Resources.str00025,
                    errorLevel = MESSAGE_WARNING
                }, null);
                return;
            }

            // The node reaches the device tree only after all its tables were built.
            devicesUsrControl.AddNode(deviceNode, EDS_FILE_FROM_DISK);
        }

        public void ConnectComPort(bool fromButtonClick)
        {
            
            // The connection is marked down before the ports are listed, so every early return
            // leaves the label and Globals.comPort.connected showing disconnected.
            menuUsrControl.SetConnectedLabel(false);
            Globals.comPort.connected = false;
            List<ComPort> availableComPorts = new List<ComPort>();

            // Get the list of com ports or the dongle used
            if (ComProvider.GetComPorts(ref availableComPorts) != FUNC_OK) {
                EventHandlers.onShowMessage?.Invoke(new Message {
                    text = Properties.Resources.str00029,
                    errorLevel = MESSAGE_WARNING
                }, null);
                return;
            }

            // When no port is found, an automatic call returns silently; only a button click
            // reports str00030.
            if (fromButtonClick && availableComPorts.Count == 0) {
                EventHandlers.onShowMessage?.Invoke(new Message {
                    text = Properties.Resources.str00030,
                    errorLevel = MESSAGE_ERROR
                }, null);
                return;
            } 
            
            // Only one port connected, we select this one without let the user choose
            if (availableComPorts.Count == 1) {
                // Example: when exactly one port is found, it becomes Globals.comPort whether or
                // not the call came from the button, and connected takes the result of IsConnected
                // on its device.
                Globals.comPort = availableComPorts[0];
                Globals.comPort.connected = ComProvider.IsConnected(availableComPorts[0].device);
            }

            // If the user is trying to connect to a COM port manually and there are several available 
            // ports we show a window to let the user chosse
            if (fromButtonClick && availableComPorts.Count > 1) {
                var comSelectDialog = new ComSelectDialog(availableComPorts);
                comSelectDialog.ShowDialog(mainForm);

                if (comSelectDialog.SelectedPort != null) {
                    Globals.comPort = comSelectDialog.SelectedPort;
                    Globals.comPort.connected = ComProvider.IsConnected(comSelectDialog.SelectedPort.device);
                } else {
                    Globals.comPort.connected = false;
                }
            }
            menuUsrControl.SetConnectedLabel(Globals.comPort.connected);
            // The current auth level is raised again so its label is refreshed after the
            // connection state changes.
            EventHandlers.onSetAuthLevel?.Invoke(Globals.authLevel.ToString(), null);
        }

        /// <summary>
        /// Scans the bus with the chosen protocol, replaces the online nodes with the result and
        /// rebuilds the tree. Without a connected port it shows str00030; while other bus work
        /// holds readingStatus it returns silently.
        /// </summary>
        private async Task ScanBusAsync(CancellationToken token) {
            mainForm.ClearMessage();
            if (!Globals.comPort.connected) {
                EventHandlers.onShowMessage?.Invoke(new Message {
                    text = Properties.Resources.str00030,
                    errorLevel = MESSAGE_ERROR
                }, null);
                return;
            }

            if (Globals.readingStatus == READING_FREE) {
                Globals.readingStatus = READING_ONGOING;
                var deviceList = new List<DeviceHeader>();

                int version = -1;
                int result = FUNC_OK;
                int protocol = COM_PROTOCOL_AUTO;
                // Example: menu index 0 gives AUTO, which scans with DCOM first and falls back to
                // classic if that returns CONNECT_ERROR_CYCLE (-12); index 2 skips the DCOM scan.
                // An index outside 0 to 2 keeps the AUTO default.
                switch (menuUsrControl.GetProtocol()) {
                    case 0:
                        protocol = COM_PROTOCOL_AUTO;
                        break;
                    case 1:
                        protocol = COM_PROTOCOL_DCOM;
                        break;
                    case 2:
                        protocol = COM_PROTOCOL_CLASSIC;
                        break;
                }

                // In this case we always use scanbus
                if (protocol == COM_PROTOCOL_AUTO
                    || protocol == COM_PROTOCOL_DCOM) {

                    devicesUsrControl.OpenLoadingBar(SCAN_BUS, DISPLAY_READING_EXTERNALLY);

                    await Task.Run(() => result = ComProvider.Scanbus(Globals.comPort.device, ref deviceList,
                        COM_PROTOCOL_DCOM, ref version));
                }

                // In this case we have to use scanbusClassic
                if (protocol == COM_PROTOCOL_AUTO && result == CONNECT_ERROR_CYCLE
                    || protocol == COM_PROTOCOL_CLASSIC) {

                    if (MessageBox.Show(Properties.Resources.str00103, Properties.Resources.str00092,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel) {
                        devicesUsrControl.CloseLoadingBar();
                        Globals.readingStatus = READING_FREE;
                        return;
                    }

                    devicesUsrControl.OpenLoadingBar(SCAN_BUS, DISPLAY_READING_EXTERNALLY);

                    await Task.Run(() => result = ComProvider.Scanbus(Globals.comPort.device, ref deviceList,
                        COM_PROTOCOL_CLASSIC, ref version));

                    // Stop pulsing
                    if (result == FUNC_OK) {
                        // Pulsing is stopped on each node the classic scan found, and this result
                        // replaces the scan's, so a failure here keeps the scanned nodes out of
                        // the list.
                        string errorDescription = "";
                        var nodesToStop = new List<string>();
                        foreach (var cNode in deviceList) {
                            nodesToStop.Add(cNode.canNode);
                        }

                        await Task.Run(() => result = ComProvider.StopPulsingClassic(Globals.comPort.device, nodesToStop.ToArray(), 
                            ref errorDescription));
                    }
                }

                // There is no error, we update the device tree
                if (result == FUNC_OK && !token.IsCancellationRequested) {
                    // First we remove the every device already scanned
                    for (int i = Globals.globalDeviceList.Count - 1; i >= 0; i--) {
                        if (Globals.globalDeviceList[i].nodeType == NODE_ONLINE) {
                            DoRemoveNodeFromList(Globals.globalDeviceList[i].idNode);
                        }
                    }

                    // Update the node table and the counter of active nodes
                    foreach (var node in deviceList) {
                        // canNode must parse as an integer within the bounds of canNumbers. The
                        // count is per CAN number, so two scanned nodes that share a number give a
                        // count of 2.
                        Globals.canNumbers[Int32.Parse(node.canNode)]++;
                        // The scan's device name is stored as fileName, and every scanned node
                        // gets the single version the scan returned.
                        GlobalFunctions.NewNode(new DeviceNode {
                            idNode = INVALID_NODE,
                            canNode = node.canNode,
                            fileName = node.deviceName,
                            aboutElement = new List<AboutElement>(),
                            deviceElements = new List<DeviceElement>(),
                            pdoElement = new List<PdoElement>(),
                            corrupted = false,
                            modifiedParam = false,
                            modifiedPdo = false,
                            downloadStatus = EDS_FILE_NOT_DOWNLOADED,
                            version = version,
                            nodeType = NODE_ONLINE
                        });
                    }
                }

                // Cancellation
                if (token.IsCancellationRequested) {
                    // The adding step above also checks the token, so a scan cancelled by a dongle
                    // removal adds no nodes and leaves the tree as DongleRemoved left it.
                    devicesUsrControl.CloseLoadingBar();
                    Globals.readingStatus = READING_FREE;
                    return;
                }

                // Refresh the GUI
                devicesUsrControl.RemoveOnlineNodes();
                // Results other than these three are not reported.
                switch (result) {
                    case CONNECT_ERROR_COMPORT_CLOSED:
                        mainForm.ShowMessage(new Message {
                            text = Properties.Resources.str00030,
                            errorLevel = MESSAGE_ERROR
                        });
                        break;
                    case CONNECT_ERROR_CYCLE:
                        mainForm.ShowMessage(new Message {
                            text = Properties.Resources.str00036,
                            errorLevel = MESSAGE_ERROR
                        });
                        break;
                    case STOP_BUS_TIMEOUT:
                        mainForm.ShowMessage(new Message {
                            text = Properties.Resources.str00029,
                            errorLevel = MESSAGE_WARNING
                        });
                        break;
                }

                foreach (var node in Globals.globalDeviceList) {
                    // Online nodes
                    if (node.nodeType == NODE_ONLINE) {
                        devicesUsrControl.AddNode(node, node.downloadStatus);
                        devicesUsrControl.SetDownloadStatus(node.idNode, node.downloadStatus);
                        devicesUsrControl.SetFlashIconVisible(node.idNode);
                    } else { // Any other kind of node
                        // A file node's upload icon is shown only when its version equals the
                        // version the scan returned.
                        devicesUsrControl.SetUploadIconVisible(node.idNode, node.version == version);
                    }
                }
                devicesUsrControl.CloseLoadingBar();
                Globals.readingStatus = READING_FREE;
            }
        }

        /// <summary>
        /// Reads a version 0 device over the bus into the node's DCF data and rebuilds its
        /// parameter, PDO and log tables. It holds readingStatus as READING_IN_OPEN and sets it
        /// back to READING_FREE on each return path after taking it.
        /// </summary>
        private async Task ReadDeviceAsync(int idNode) {
            string errorDescription = "";
            if (Globals.readingStatus == READING_FREE) {
                mainForm.ClearMessage();
                Globals.readingStatus = READING_IN_OPEN;
                var deviceNode = GlobalFunctions.GetNode(idNode);

                // Cant read a node if there is another open with same ID
                foreach (var node in Globals.globalDeviceList) {
                    if (node.nodeType == NODE_ONLINE && node.canNode == deviceNode.canNode
                        && node.idNode != deviceNode.idNode) {

                        Globals.readingStatus = READING_FREE;
                        mainForm.ShowMessage(new Message {
                            text = Properties.Resources.str00131,
                            errorLevel = MESSAGE_WARNING
                        });
                        return;
                    }
                }

                // A node that is already downloaded asks before being overwritten; if
                // AskForRefresh returns FUNC_HALTED, the lock is released and the old data is
                // kept.
                if (deviceNode != null && deviceNode.downloadStatus ==
                    EDS_FILE_DOWNLOADED && AskForRefresh(deviceNode) == FUNC_HALTED) {
                    Globals.readingStatus = READING_FREE;
                    return;
                }

                // Delete the tables of this node
                RemoveTables(idNode, false);
                devicesUsrControl.SetUploadIconVisible(idNode, false);
                devicesUsrControl.OpenLoadingBar(DOWNLOAD, DISPLAY_READING_INTERNALLY);

                // Set before the fetch, so DoRemoveNodeFromList leaves this node alone while the
                // read is on the bus.
                deviceNode.downloadStatus = EDS_FILE_DOWNLOADING;

                IniData iniFile = new IniData();
                int fetchResult = -1;
                // The lambda writes fetchResult and the ref iniFile and errorDescription on a
                // worker thread; they are read only after the await.
                await Task.Run(() => fetchResult = ComProvider.FetchDevice(Globals.comPort.device, deviceNode.canNode,
                    ref iniFile, ref errorDescription));

                // A fetch that returns only the dictionary headers is a failed read.
                if (fetchResult == FUNC_OK && iniFile.Sections.Count > Globals.objectDictionaryHeaders.Sections.Count) {
                    if (iniFile.Sections.Count > 0) {
                        // Clear already-existing data in the node
                        deviceNode.aboutElement.Clear();
                        deviceNode.deviceElements.Clear();
                        deviceNode.modifiedParam = false;
                        deviceNode.modifiedPdo = false;
                        deviceNode.dcfData = iniFile;
                        deviceNode.dcfErrDatalist = null;
                        deviceNode.pdoErrDatalist = null;

                        paramUsrControl.AddTable(idNode, null);
                        pdoUsrControl.AddTable(idNode, null);
                        logViewerUsrControl.AddTable(idNode, null);

                        deviceNode.downloadStatus = EDS_FILE_DOWNLOADED;
                        devicesUsrControl.SetDownloadStatus(idNode, EDS_FILE_DOWNLOADED);
                        devicesUsrControl.SetNodeIcons(idNode, deviceNode.downloadStatus);
                    }
                } else {
                    // The node can leave the global list during the await, for example through a
                    // dongle removal, so its status is updated only when GetNode still finds it.
                    if (GlobalFunctions.GetNode(idNode) != null) {
                        devicesUsrControl.SetDownloadStatus(idNode, EDS_FILE_NOT_DOWNLOADED);
                        deviceNode.downloadStatus = EDS_FILE_NOT_DOWNLOADED;
                    }

                    if (errorDescription == "") {
                        errorDescription = Properties.Resources.str00121; // bus timeout
                    }
                    mainForm.ShowMessage(new Message {
                        text = Properties.Resources.str00031 + ": " + errorDescription, // error downloading
                        errorLevel = MESSAGE_WARNING
                    });
                }
                devicesUsrControl.CloseLoadingBar();
                Globals.readingStatus = READING_FREE;
            } else {
                mainForm.ShowMessage(new Message {
                    text = Properties.Resources.str00067,
                    errorLevel = MESSAGE_ERROR
                });
            }
        }

        /// <summary>
        /// Reads a device whose version is not 0 through the classic protocol into RENVAREL data,
        /// rebuilding only its parameter table. After the refresh question the user must also
        /// confirm, then pulsing is stopped on the online nodes, and the fetch runs only if that
        /// stop succeeds.
        /// </summary>
        private async Task ReadDeviceClassicAsync(int idNode) {
            string errorDescription = "";
            if (Globals.readingStatus == READING_FREE) {
                mainForm.ClearMessage();
                Globals.readingStatus = READING_IN_OPEN;
                var deviceNode = GlobalFunctions.GetNode(idNode);

                if (deviceNode != null && deviceNode.downloadStatus == EDS_FILE_DOWNLOADED
                    && AskForRefresh(deviceNode) == FUNC_HALTED) {
                    Globals.readingStatus = READING_FREE;
                    return;
                }

                if (MessageBox.Show(Properties.Resources.str00091, Properties.Resources.str00092,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel) {
                    Globals.readingStatus = READING_FREE;
                    return;
                }

                int result = FUNC_OK;
                var nodesToStop = new List<string>();

                // Stop pulsing in any other open node
                foreach (var node in Globals.globalDeviceList) {
                    // The node being read is included, since every online node is collected.
                    if (node.nodeType == NODE_ONLINE) {
                        nodesToStop.Add(node.canNode);
                    }
                }

                devicesUsrControl.OpenLoadingBar(READ_CLASSIC, DISPLAY_READING_INTERNALLY);

                await Task.Run(() => result = ComProvider.StopPulsingClassic(Globals.comPort.device, nodesToStop.ToArray(), 
                    ref errorDescription));

                // The stop step and the download step each show their own loading bar.
                devicesUsrControl.CloseLoadingBar();
                if (result == FUNC_OK) {
                    // Delete the tables of this node
                    RemoveTables(idNode, false);
                    devicesUsrControl.SetUploadIconVisible(idNode, false);
                    devicesUsrControl.OpenLoadingBar(DOWNLOAD, DISPLAY_READING_INTERNALLY);

                    deviceNode.downloadStatus = EDS_FILE_DOWNLOADING;

                    var renvarelData = new RENVARELData();
                    int fetchResult = -1;
                    await Task.Run(() => fetchResult = ComProvider.FetchDeviceClassic(Globals.comPort.device, deviceNode.canNode,
                        ref renvarelData, ref errorDescription));

                    // An empty element list counts as a failed read.
                    if (fetchResult == FUNC_OK && renvarelData.RENVARELElements.Count > 0) {
                        if (renvarelData.RENVARELElements.Count > 0) {
                            // Clear already-existing data in the node
                            deviceNode.aboutElement.Clear();
                            deviceNode.deviceElements.Clear();
                            deviceNode.modifiedParam = false;
                            deviceNode.modifiedPdo = false;
                            deviceNode.renvarelData = renvarelData;
                            deviceNode.dcfErrDatalist = null;
                            deviceNode.pdoErrDatalist = null;

                            paramUsrControl.AddTable(idNode, null);

                            deviceNode.downloadStatus = EDS_FILE_DOWNLOADED;
                            devicesUsrControl.SetDownloadStatus(idNode, EDS_FILE_DOWNLOADED);
                            devicesUsrControl.SetNodeIcons(idNode, deviceNode.downloadStatus);
                        }
                    } else {
                        if (GlobalFunctions.GetNode(idNode) != null) {
                            devicesUsrControl.SetDownloadStatus(idNode, EDS_FILE_NOT_DOWNLOADED);
                            deviceNode.downloadStatus = EDS_FILE_NOT_DOWNLOADED;
                        }

                        mainForm.ShowMessage(new Message {
                            text = Properties.Resources.str00031 + ": " + errorDescription, // error downloading
                            errorLevel = MESSAGE_WARNING
                        });
                    }
                } else {
                    // When stopping fails, no table is removed and the node keeps its data and
                    // download status.
                    mainForm.ShowMessage(new Message {
                        text = Properties.Resources.str00093,
                        errorLevel = MESSAGE_WARNING
                    });
                }
                devicesUsrControl.CloseLoadingBar();
                Globals.readingStatus = READING_FREE;
            } else {
                mainForm.ShowMessage(new Message {
                    text = Properties.Resources.str00067,
                    errorLevel = MESSAGE_ERROR
                });
            }
        }

        /// <summary>
        /// Saves a copy of an existing node under a new name and reopens the saved file as a new
        /// file node; the node's version picks the save filter.
        /// </summary>
        public void CloneDCF(int idNode) {
            mainForm.ClearMessage();
            string newFileName = "";

            DeviceNode deviceNode = GlobalFunctions.GetNode(idNode);
            // The save dialog filter follows the file version: DCF for version 0, RENVAREL
            // otherwise.
            int filterIndex = (deviceNode.version == VERSION_0) ? (int)OpenFileDialogEx.FilterIndices.DCF_FILTER :
                (int)OpenFileDialogEx.FilterIndices.RENVAREL_FILTER;

            // Set the name of the file
            if (IOProvider.SetSaveFileName(ref newFileName, filterIndex) == FUNC_HALTED) {
                return;
            }

            // Copies the element lists so the clone's lists are separate from the source node's;
            // dcfData and renvarelData are still shared by reference.
            var deviceElements = new List<DeviceElement>();
            deviceElements.AddRange(deviceNode.deviceElements);

            var aboutElements = new List<AboutElement>();
            aboutElements.AddRange(deviceNode.aboutElement);

            var pdoElements = new List<PdoElement>();
            pdoElements.AddRange(deviceNode.pdoElement);

            DeviceNode newNode = new DeviceNode {
                idNode = INVALID_NODE,
                canNode = deviceNode.canNode,
                description = deviceNode.description,
                fileName = newFileName,
                fileDate = deviceNode.fileDate,
                fileTime = deviceNode.fileTime,
                dcfData = deviceNode.dcfData,
                renvarelData = deviceNode.renvarelData,
                modifiedParam = false,
                modifiedPdo = false,
                corrupted = false,
                version = deviceNode.version,
                deviceElements = deviceElements,
                aboutElement = aboutElements,
                pdoElement = pdoElements,
                nodeType = NODE_FILE,
            };

            // PdoMappingToDcf is applied to version 0 nodes only, before the save.
            if (newNode.version == VERSION_0) {
                GlobalFunctions.PdoMappingToDcf(newNode);
            }

            // The clone is registered only while it is saved, and it is removed before OpenFile
            // because OpenFile rejects a file name that is already in the list. The reopen follows
            // the active section rules, so from the plot or live data sections the file is saved
            // but not opened.
            GlobalFunctions.NewNode(newNode);
            IOProvider.SaveFileToDisk(newNode, newFileName);
            GlobalFunctions.RemoveNode(newNode);
            OpenFile(newFileName);
        }

        public void RemoveNodeFromList(int idNode) {
                // Manual removal is refused during any scan or read.
                if (Globals.readingStatus != READING_FREE) {
                    mainForm.ShowMessage(new Message {
                        text = Properties.Resources.str00074,
                        errorLevel = MESSAGE_ERROR
                    });
                    return;
                }
                DoRemoveNodeFromList(idNode);
        }

        /// <summary>
        /// Removes a node and its tables without checking readingStatus; scans and failed opens
        /// call it directly. A null node or one still downloading is left alone, and a modified
        /// node is removed only after the user confirms.
        /// </summary>
        public void DoRemoveNodeFromList(int idNode)
        {
            var deviceNode = GlobalFunctions.GetNode(idNode);

            // Never remove the node downloading
            if (deviceNode != null && deviceNode.downloadStatus != EDS_FILE_DOWNLOADING) {
                if (deviceNode.modifiedParam || deviceNode.modifiedPdo) {
                    if (MessageBox.Show(Properties.Resources.str00001, Properties.Resources.str00002,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel) {
                        return;
                    }
                }

                GlobalFunctions.RemoveNode(deviceNode);
                
                // Clear tables
                paramUsrControl.RemoveTable(idNode);
                logViewerUsrControl.RemoveTable(idNode);
                pdoUsrControl.RemoveTable(idNode);
                devicesUsrControl.RemoveNode(idNode);
                liveDataUsrControl.RemoveTable(idNode);
                advLiveDataUsrControl.RemoveTable(idNode);

                // Decrement can node number (only online nodes are counted)
                int cNodePos = Int32.Parse(deviceNode.canNode);
                if (deviceNode.nodeType == NODE_ONLINE && Globals.canNumbers[cNodePos] > 0) {
                    Globals.canNumbers[cNodePos]--;
                }
            }
        }

        /// <summary>
        /// Example: with both flags set, the prompt reads "Parameters section and PDO section "
        /// followed by str00038; with only modifiedPdo set, it reads "PDO section " plus str00038.
        /// An unmodified node that IsNodeDownloaded reports as downloaded gets str00032 instead,
        /// and any other node returns FUNC_OK without a prompt.
        /// </summary>
        private int AskForRefresh(DeviceNode deviceNode) {
            string text = "";

            // When set some fields must be updated
            if (deviceNode.modifiedParam) {
                text += "Parameters section ";
            }
            if (deviceNode.modifiedParam && deviceNode.modifiedPdo) {
                text += "and ";
            }
            if (deviceNode.modifiedPdo) {
                text += "PDO section ";
            }

            if (deviceNode.modifiedParam || deviceNode.modifiedPdo) {
                if (MessageBox.Show(text + Properties.Resources.str00038, Properties.Resources.str00033,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel) {
                    return FUNC_HALTED;
                }
            } else if (GlobalFunctions.IsNodeDownloaded(deviceNode)) {
                if (MessageBox.Show(Properties.Resources.str00032, Properties.Resources.str00033,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel) {
                    return FUNC_HALTED;
                }
            }
            return FUNC_OK;
        }

        /// <summary>
        /// Removes the node's parameter, PDO, advanced live data and log tables, while the tree
        /// entry and the node stay. Device reads pass false so the live data table survives a
        /// re-read; DongleRemoved passes true.
        /// </summary>
        private void RemoveTables(int idNode, bool everyTable) {
            paramUsrControl.RemoveTable(idNode);
            pdoUsrControl.RemoveTable(idNode);
            advLiveDataUsrControl.RemoveTable(idNode);
            logViewerUsrControl.RemoveTable(idNode);
            // If any of these tables were set in an online node, clear any of them, not only the ones
            // connected to that specific node
            if (everyTable) {
                liveDataUsrControl.RemoveTable(idNode);
            }
        }

        private void ExportEdsFile() {
            // The whole save is done inside IOProvider.SaveEdsFile; FUNC_OK shows the str00097
            // info message and any other result the str00098 warning.
            if (IOProvider.SaveEdsFile() == FUNC_OK) {
                mainForm.ShowMessage(new Message {
                    text = Properties.Resources.str00097,
                    errorLevel = MESSAGE_INFO
                });
            } else {
                mainForm.ShowMessage(new Message {
                    text = Properties.Resources.str00098,
                    errorLevel = MESSAGE_WARNING
                });
            }
        }
    }
}
