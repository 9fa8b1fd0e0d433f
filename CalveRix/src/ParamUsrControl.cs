/*
 * Hosts one parameter table per device node in a section of the main window and carries out the
 * commands raised through the static EventHandlers hub, where the sender is the node id as an int.
 * When the control gets a parent, it becomes the active section, takes the devices control into
 * Panel1 and refreshes each node's icons; most command handlers act only while the section is
 * active. The per-node ParamTableUsrControl in Panel2, found through GetDetailsControl, does the
 * file, spreadsheet and grid work, while this class shows the dialogs, loading bars and status
 * messages around it. Device writes run the ComProvider calls on worker threads, set
 * Globals.readingStatus before the transfer and put it back to IDLE afterwards, and the write
 * handlers start only while it is IDLE. After a write, the node's stored data and grid are
 * updated, and rejected entries are kept in dcfErrDatalist for the error icon and ShowWriteErrors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CalveRix
{
    /// <summary>
    /// Relies on Panel1, Panel2, devicesUsrControl, GetDetailsControl, SelectNode, TileVertical,
    /// HidePanel3, activeNode and isActiveSection, which come from ContainerUsrControl.
    /// </summary>
    public class ParamUsrControl : ContainerUsrControl
    {
        /// <summary>
        /// Designer container; Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The devices control is handed to the base constructor; inside this constructor the name
        /// refers to the parameter, so the onWriteErrors lambda captures that parameter.
        /// </summary>
        public ParamUsrControl(CalveRix.UserControls.DevicesUsrControl devicesUsrControl) : base(devicesUsrControl)
        {
            InitializeComponent();
            
            // Every subscription goes to a static event shared by all sections; handlers that
            // save, export to file, write or show errors check isActiveSection, so only the
            // section on screen responds.
            EventHandlers.onSetAuthLevel += LockUnAuthorizedParams;
            EventHandlers.onBtnSaveAllClick += (object sender, EventArgs e) => { if (isActiveSection) { SaveAllFiles(); } };
            // The spreadsheet export has no isActiveSection check, so it runs whenever
            // onExportClick fires.
            EventHandlers.onExportClick += async (object sender, EventArgs e) => { await ExportToXls((int)sender); };
            EventHandlers.onCompareClick += CompareNodes;
            EventHandlers.onMenuSelected += SynchNavigation;
            EventHandlers.onSaveClick += (object sender, EventArgs e) => { if (isActiveSection) { SaveToDisk((int)sender); } };
            // Device writes also require readingStatus to be IDLE; the write methods set it before
            // the transfer and restore IDLE afterwards.
            EventHandlers.onUploadClick += async (object sender, EventArgs e) => { if (isActiveSection && Globals.readingStatus == Globals.status.IDLE) { await WriteDeviceParamsAsync((int)sender); } };
            EventHandlers.onWriteSectionClick += async (object sender, EventArgs e) => { if (isActiveSection && Globals.readingStatus == Globals.status.IDLE) { await WriteSectionDeviceAsync((int)sender); } };
            // PDO and free-mapping events are handled whether or not this section is active.
            EventHandlers.onParamPdoModified += (object sender, EventArgs e) => { UpdateOnPdoModified((int)sender); };
            EventHandlers.onFreeMappingEnabled += (object sender, EventArgs e) => { UpdateOnFreeMappingEnabled((int)sender); };
            EventHandlers.onSaveToFileClick += (object sender, EventArgs e) => { if (isActiveSection) { ExportToFile((int)sender); } };
            EventHandlers.onConvertClick += async (object sender, EventArgs e) => { if (isActiveSection && Globals.readingStatus == Globals.status.IDLE) { await ConvertAndWriteDcmAsync((int)sender); } };
            EventHandlers.onWriteErrorClick += (object sender, EventArgs e) => { if (isActiveSection) { ShowWriteErrors((int)sender); } };
            EventHandlers.onFreeMappingChanged += (object sender, EventArgs e) => { ReloadPdoParams((int)sender); };
            EventHandlers.onPDOSaved += (object sender, EventArgs e) => { UpdateOnPdoSaved((int)sender); };
            // Raised with a node id after that node's dcfErrDatalist is replaced; the write-error
            // icon is shown only for a non-null, non-empty list, so setting the list to null and
            // raising the event hides it.
            EventHandlers.onWriteErrors += (object sender, EventArgs e) =>
            {
                if (isActiveSection)
                {
                    int idNode = (int) sender;
                    DeviceNode node = GlobalFunctions.GetNode(idNode);
                    devicesUsrControl.SetWriteErrorIconVisible(idNode, node.dcfErrDatalist != null && node.dcfErrDatalist.Count > 0);
                }
            };

        }
        
        /// <summary>
        /// Runs when the control is added to or removed from a container; having a parent is what
        /// makes this the active section that the event handlers check.
        /// </summary>
        private void ParamUsrControl_ParentChanged(object sender, EventArgs e)
        {
            isActiveSection = (Parent != null);
            if (isActiveSection)
            {
                Globals.activeSection = 1;

                HidePanel3();

                // Adding the devices control to Panel1 removes it from whatever container held it,
                // since a WinForms control has a single parent.
                devicesUsrControl.SetDevicePanels(1);// Display panel 1
                Panel1.Controls.Add(devicesUsrControl);
                // Icons are rebuilt from each node's stored state on every activation.
                foreach (DeviceNode deviceNode in Globals.globalDeviceList)
                {
                    devicesUsrControl.SetNodeIcons(deviceNode.idNode, deviceNode.downloadStatus);
                    // File nodes (ntOffline) get the save icon for unsaved changes; all other
                    // nodes get the upload icon for changes not yet written.
                    if (deviceNode.nodeType == DeviceNode.ENodeType.ntOffline) devicesUsrControl.SetSaveIconVisible(deviceNode.idNode, deviceNode.modifiedParam);
                    else devicesUsrControl.SetUploadIconVisible(deviceNode.idNode, deviceNode.modifiedParam);
                    devicesUsrControl.SetWriteErrorIconVisible(deviceNode.idNode, deviceNode.dcfErrDatalist != null && deviceNode.dcfErrDatalist.Count > 0);
                }

                // The previously active node is reselected only if it is still in the device list.
                if (Globals.globalDeviceList.Find(x => x.idNode == activeNode) != null) SelectNode(activeNode);
            }
        }
        
        /// <summary>
        /// Creates the table for a node, places it and selects the node; the optional title
        /// replaces the table's label text.
        /// </summary>
        public void AddTable(int idNode, string title=null)
        {
            CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl = new CalveRix.UserControls.ParamTableUsrControl(idNode);
            // Tables cascade by node id: node 3 starts at (90, 90).
            paramTableUsrControl.Top = idNode * 30;
            paramTableUsrControl.Left = idNode * 30; 
            // Refresh stays suspended through placement, adding and node selection, and is resumed
            // only at the end.
            UtilityFunctions.SuspendRefresh(paramTableUsrControl);
            // A table that would reach past Panel2's bottom or right edge has that coordinate
            // reset to 0; with Panel2 600 high, node 20 placed at Top 600 goes back to Top 0.
            if (paramTableUsrControl.Top + paramTableUsrControl.Height > Panel2.Height) paramTableUsrControl.Top = 0;
            if (paramTableUsrControl.Left + paramTableUsrControl.Width > Panel2.Width) paramTableUsrControl.Left = 0;
            if (title != null) paramTableUsrControl.LblTitle.Text = title;
            Panel2.Controls.Add(paramTableUsrControl);
            SelectNode(idNode);
            UtilityFunctions.ResumeRefresh(paramTableUsrControl);
        }
        
        public void LockUnAuthorizedParams(object sender, EventArgs e)
        {
            // The loop casts every control in Panel2 to ParamTableUsrControl, so Panel2 must hold
            // only such tables or the cast throws InvalidCastException.
            foreach (CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl in Panel2.Controls) paramTableUsrControl.LockParams();
        }
        
        /// <summary>
        /// Returns 0 after a successful write, 1 when no file name was chosen and -1 when the table
        /// fails to save; the title, list description, save icon and modified flag change only on
        /// success.
        /// </summary>
        private int SaveToDisk(int idNode)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            DeviceNode deviceNode = GlobalFunctions.GetNode(idNode);
            // An empty fileName means the node has no file yet, so a name is asked for first; the
            // second argument is 1 for version 0 nodes and 2 for the others.
            if (deviceNode.fileName == "")
            {
                String fileName = "";
                int res = IOProvider.SetSaveFileName(ref fileName, (deviceNode.version == 0) ? 1 : 2);
                // On 1 the method returns before writing and fileName stays empty, so the next
                // save asks again.
                if (res == 1) return res;
                deviceNode.fileName = fileName;
            }

            // Requires a table for this node in this section; SaveDCF is called on it directly.
            CalveRix.UserControls.ParamTableUsrControl selectedParamTableUsrControl = (CalveRix.UserControls.ParamTableUsrControl) GetDetailsControl(idNode);
            if (selectedParamTableUsrControl.SaveDCF() != 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00004 + " " + deviceNode.fileName, errorLevel = Message.ErrorLevel.ERROR}, null); 
                return -1;
            }

            // The title is the file name without its folder part.
            selectedParamTableUsrControl.LblTitle.Text = System.IO.Path.GetFileName(deviceNode.fileName);
            devicesUsrControl.SetSaveIconVisible(idNode, false);
            devicesUsrControl.SetDescription(idNode, System.IO.Path.GetFileName(deviceNode.fileName));
            // Clearing modifiedParam here is what lets SaveAllFiles pass over this node next time.
            deviceNode.modifiedParam = false;
            EventHandlers.onShowMessage?.Invoke(new Message() { text = deviceNode.fileName + " " + Properties.Resources.str00040 + " " + Properties.Resources.str00003, errorLevel = Message.ErrorLevel.OK }, null); 

            return 0;
        }

        /// <summary>
        /// Saves every file node with unsaved changes and reports one summary message.
        /// </summary>
        private void SaveAllFiles()
        {
            // Stays false when nothing was saved, including when every save dialog was cancelled,
            // which selects the str00037 message at the end.
            bool saveOk = false;
            EventHandlers.onClearMessage?.Invoke(null, null);
            foreach (DeviceNode deviceNode in Globals.globalDeviceList)
            {
                // Only modified file tables are saved. A cancelled save dialog skips that file; the
                // first failure stops the loop, so later files stay unsaved.
                if (deviceNode.nodeType == DeviceNode.ENodeType.ntOffline && deviceNode.modifiedParam)
                {
                    int iRes = SaveToDisk(deviceNode.idNode);
                    if (iRes == 1) continue;
                    if (iRes != 0)
                    {
                        EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00004 + " " + deviceNode.fileName, errorLevel = Message.ErrorLevel.ERROR }, null); 
                        return;
                    }
                    else saveOk = true;
                }
            }
            if (saveOk) EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00008, errorLevel = Message.ErrorLevel.OK }, null); 
            else EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00037, errorLevel = Message.ErrorLevel.OK }, null); 

        }
        
        /// <summary>
        /// An ExportToDisk result of 0 reports success with the table title, 1 shows no message,
        /// and any other value reports an error.
        /// </summary>
        private void ExportToFile(int idNode)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            CalveRix.UserControls.ParamTableUsrControl selectedParamTableUsrControl = (CalveRix.UserControls.ParamTableUsrControl)GetDetailsControl(idNode);
            switch (selectedParamTableUsrControl.ExportToDisk())
            {
                case 0:
                    EventHandlers.onShowMessage?.Invoke(new Message() { text = selectedParamTableUsrControl.LblTitle.Text + " " + Properties.Resources.str00012, errorLevel = Message.ErrorLevel.OK }, null);
                    break;
                case 1:
                    break;
                default:
                    EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00011 + " " + selectedParamTableUsrControl.LblTitle.Text, errorLevel = Message.ErrorLevel.ERROR }, null);
                    break;
            }
        }

        /// <summary>
        /// Exports the node's table to a workbook held by ExcelProvider and saves it through
        /// IOProvider; any exception closes the bar and the workbook and reports an error.
        /// </summary>
        private async Task ExportToXls(int idNode)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            CalveRix.UserControls.ParamTableUsrControl selectedParamTableUsrControl = (CalveRix.UserControls.ParamTableUsrControl) GetDetailsControl(idNode);
            DeviceNode node = GlobalFunctions.GetNode(idNode);

            devicesUsrControl.OpenLoadingBar(3, 70);
            try
            {
                // The workbook is created on the calling thread and filled by the table on a
                // worker thread while the loading bar is shown.
                providers.ExcelProvider.CreateXls();
                await Task.Run(() => { selectedParamTableUsrControl.ExportToXls(); });
                devicesUsrControl.CloseLoadingBar();
                // Saved under the node's fileName; the workbook is closed before the result is
                // checked, for every return value, and the result follows the same 0, 1, other
                // scheme as ExportToFile.
                int iRes = IOProvider.SaveXlsFile(providers.ExcelProvider.WorkBook, node.fileName);
                providers.ExcelProvider.CloseXls();
                switch (iRes)
                {
                    case 0:
                        EventHandlers.onShowMessage?.Invoke(new Message() { text = selectedParamTableUsrControl.LblTitle.Text + " " + Properties.Resources.str00012, errorLevel = Message.ErrorLevel.OK }, null);
                        break;
                    case 1:
                        break;
                    default:
                        EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00011 + " " + selectedParamTableUsrControl.LblTitle.Text, errorLevel = Message.ErrorLevel.ERROR }, null);
                        break;
                }
            }
            catch
            {
                devicesUsrControl.CloseLoadingBar();
                // WorkBook is checked because the exception may occur before or after the workbook
                // exists.
                if (providers.ExcelProvider.WorkBook != null) providers.ExcelProvider.CloseXls();
                EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00011 + " " + selectedParamTableUsrControl.LblTitle.Text, errorLevel = Message.ErrorLevel.ERROR }, null);
            }

        }


        /// <summary>
        /// Writes the node's table to its device and returns 0 on success, 1 when the user cancels
        /// the confirmation and -1 on failure; only success clears the upload icon and
        /// modifiedParam.
        /// </summary>
        private async Task<int> WriteDeviceParamsAsync(int idNode)
        {
            int result = 0;
            string errorDescription = "";
            EventHandlers.onClearMessage?.Invoke(null, null);

            // readingStatus is set here and restored to IDLE on the cancel path and after the
            // transfer.
            Globals.readingStatus = 3;

            DeviceNode node = GlobalFunctions.GetNode(idNode);
            CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl = (CalveRix.UserControls.ParamTableUsrControl) GetDetailsControl(idNode);

            // numModified counts the node flag plus each modified element and is used only to size
            // the loading bar.
            int numModified = 0;
            if (node.modifiedParam) numModified++;
            foreach (DeviceElement deviceElement in node.deviceElements) if (deviceElement.Modified) numModified++;


            if (node.version == 0)
            {
                // The bar length grows with the count: 10 modified elements plus the node flag
                // give (0.25 + 0.061 × 11) × 10 = 9.21, truncated to 9.
                devicesUsrControl.OpenLoadingBar(3, (int)((0.25 + 0.061 * numModified) * 10));
                result = await Task.Run(() => paramTableUsrControl.WriteDeviceParamsAsync());
                devicesUsrControl.CloseLoadingBar();
            }
            else
            {
                // Nodes with a nonzero version need a confirmation before anything is sent; Cancel
                // restores readingStatus and returns 1.
                if (MessageBox.Show(Properties.Resources.str00091, Properties.Resources.str00092, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                {
                    Globals.readingStatus = Globals.status.IDLE;
                    return 1;
                }
                
                result = 0;
                List<string> nodesToStop = new List<string>();
                // Every node whose nodeType is 1 is collected by canNode and stopped in one call,
                // not only the target node.
                foreach (DeviceNode device in Globals.globalDeviceList) if (device.nodeType == 1) nodesToStop.Add(device.canNode);
                devicesUsrControl.OpenLoadingBar(5, 60);
                // result is assigned inside the worker lambda; the classic write runs only if
                // stopping returned 0, otherwise that code falls through to the failure message.
                await Task.Run(() => result = CalveRix.providers.ComProvider.StopPulsingClassic(Globals.comPort.device, nodesToStop.ToArray(), ref errorDescription));
                devicesUsrControl.CloseLoadingBar();
                if (result == 0)
                {
                    devicesUsrControl.OpenLoadingBar(3, (int) ((0.25 + 0.061 * numModified) * 10));
                    result = await Task.Run(() => paramTableUsrControl.WriteDeviceParamsClassicAsync());
                    devicesUsrControl.CloseLoadingBar();
                }
            }

            Globals.readingStatus = Globals.status.IDLE;

            // -22 is reported with the write errors; any other nonzero result (-6, or -1 when the
            // classic nodes could not be stopped) as an unexpected error.
            if (result == -22)
            {
                EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00034 + " " + node.canNode + " " + node.fileName + Properties.Resources.str00049, errorLevel = Message.ErrorLevel.ERROR }, null);
                return -1;
            }
            else if (result != 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00094 + " " + node.canNode + " " + node.fileName, errorLevel = Message.ErrorLevel.ERROR }, null);
                return -1;
            }
            
            devicesUsrControl.SetUploadIconVisible(idNode, false);
            node.modifiedParam = false;
            EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00035 + " " + node.canNode + " - " + node.fileName, errorLevel = Message.ErrorLevel.OK }, null);
            return 0;
        }

        /// <summary>
        /// Writes one chosen section of a node's parameters to a device, possibly a different node
        /// than the source, and returns 0 on success, 1 when cancelled or not possible, -1 on
        /// failure.
        /// </summary>
        private async Task<int> WriteSectionDeviceAsync(int idNode)
        {
            int result;
            List<ComDataElement> modifiedParamList = new List<ComDataElement>();
            List<ErrDataType> errDataList;

            EventHandlers.onClearMessage?.Invoke(null, null);

            DeviceNode node = GlobalFunctions.GetNode(idNode);

            // At least one node with nodeType 1 must exist; otherwise only a message is shown and
            // nothing is sent.
            bool isDeviceNode = false;
            foreach (DeviceNode deviceNode in Globals.globalDeviceList)
            {
                if (deviceNode.nodeType == 1)
                {
                    isDeviceNode = true;
                    break;
                }
            }
            if (!isDeviceNode)
            {
                EventHandlers.onShowMessage?.Invoke(new Message() {text = Properties.Resources.str00036, errorLevel = 2}, null);
                return 1;
            }

            CalveRix.Dialog.WriteSectionDialog WriteSectionDialog = new CalveRix.Dialog.WriteSectionDialog(1) { StartPosition = FormStartPosition.CenterScreen};
            WriteSectionDialog.ShowDialog(this);
            // A SelectedSection of -1 ends the method with 1, before readingStatus is touched.
            if (WriteSectionDialog.SelectedSection == -1) return 1;
            
            int destIdNode = idNode;
            // For a file (ntOffline) source the user picks the destination node; any other node
            // writes to itself.
            if (node.nodeType == DeviceNode.ENodeType.ntOffline)
            {
                CalveRix.Dialog.NodeSelectDialog NodeSelectDialog = new CalveRix.Dialog.NodeSelectDialog() { StartPosition = FormStartPosition.CenterScreen };
                NodeSelectDialog.ShowDialog(this);
                if (NodeSelectDialog.SelectedNode == -1) return 1;
                destIdNode = NodeSelectDialog.SelectedNode;
            }

            DeviceNode destNode = GlobalFunctions.GetNode(destIdNode);
            // The destination's version decides both how the writing list is built and which
            // ComProvider write is used, so source and destination must match.
            if (destNode.version != node.version)
            {
                MessageBox.Show(Properties.Resources.str00089, Properties.Resources.str00090, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return 1;
            }
            Globals.readingStatus = 3;

            result = -1;
            errDataList = new List<ErrDataType>();
            // The destination's previous errors are cleared and announced before the write, which
            // hides its error icon through the onWriteErrors handler.
            destNode.dcfErrDatalist = null;
            EventHandlers.onWriteErrors?.Invoke(destIdNode, null);

            if (destNode.version == 0)
            {
                List<ComDataElement> comDataList = new List<ComDataElement>();
                // The list is built from the source node's values for the chosen section, while
                // the write goes to destNode.canNode; modifiedParamList collects the entries used
                // to update the stored data afterwards.
                CalveRix.UserControls.ParamFunctions.BuildWritingList(node, WriteSectionDialog.SelectedSection, ref comDataList, ref modifiedParamList);
                // Here the loading bar is sized by the number of entries to send rather than by
                // modified elements.
                devicesUsrControl.OpenLoadingBar(3, (int) ((0.25 + 0.061 * comDataList.Count) * 10));
                await Task.Run(() => result = CalveRix.providers.ComProvider.WriteDevice(Globals.comPort.device, destNode.canNode, comDataList, ref errDataList));
                devicesUsrControl.CloseLoadingBar();
                Globals.readingStatus = Globals.status.IDLE;
            }
            else
            {
                // Same confirmation as in WriteDeviceParamsAsync; readingStatus was already set,
                // so Cancel restores it.
                if (MessageBox.Show(Properties.Resources.str00091, Properties.Resources.str00092, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                {
                    Globals.readingStatus = Globals.status.IDLE;
                    return 1;
                }

                result = 0;
                List<string> nodesToStop = new List<string>();
                foreach (DeviceNode device in Globals.globalDeviceList) if (device.nodeType == 1) nodesToStop.Add(device.canNode);
                string errorDescription = "";
                devicesUsrControl.OpenLoadingBar(5, 60);
                // As in WriteDeviceParamsAsync, all nodes with nodeType 1 are stopped first, and
                // the classic write runs only if that returned 0.
                await Task.Run(() => result = CalveRix.providers.ComProvider.StopPulsingClassic(Globals.comPort.device, nodesToStop.ToArray(), ref errorDescription));
                devicesUsrControl.CloseLoadingBar();
                if (result == 0)
                {
                    List<RenvarelComDataElement> dcmComDataList = new List<RenvarelComDataElement>();
                    CalveRix.UserControls.ParamFunctions.BuildWritingListClassic(node, WriteSectionDialog.SelectedSection, ref dcmComDataList, ref modifiedParamList);
                    devicesUsrControl.OpenLoadingBar(3, (int) ((0.25 + 0.061 * dcmComDataList.Count) * 10));
                    await Task.Run(() => result = CalveRix.providers.ComProvider.WriteDeviceClassic(Globals.comPort.device, destNode.canNode, dcmComDataList, ref errDataList));
                    devicesUsrControl.CloseLoadingBar();
                }
                Globals.readingStatus = Globals.status.IDLE;
            }

            // -22 goes on to the update below and is reported with its error list at the end; any
            // other nonzero result stops here with nothing stored.
            if (result != 0 && result != -22)
            {
                EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00095 + " " + destNode.canNode + " - " + destNode.fileName, errorLevel = Message.ErrorLevel.ERROR }, null);
                return -1;
            }
            
            // The stored data and grid are updated only when the destination has a table in this
            // section.
            CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl = (CalveRix.UserControls.ParamTableUsrControl) GetDetailsControl(destIdNode);
            if (paramTableUsrControl != null)
            {
                // modifiedParamList is filtered against errDataList before it updates the
                // destination's data: UpdateInifile for version 0, UpdateRenvarelData otherwise.
                CalveRix.UserControls.ParamFunctions.FilterModifiedParamList(ref modifiedParamList, errDataList);
                if (destNode.version == 0) CalveRix.UserControls.ParamFunctions.UpdateInifile(destIdNode, modifiedParamList);
                else CalveRix.UserControls.ParamFunctions.UpdateRenvarelData(destIdNode, modifiedParamList);
                paramTableUsrControl.SetErrorColor(errDataList);
                paramTableUsrControl.UpdateGridModifiedValues();
            }
            // modifiedParam is recomputed from the destination's elements, so elements still
            // marked Modified after this section write keep the upload icon shown.
            bool isModified = false;
            foreach (DeviceElement deviceElement in destNode.deviceElements)
            {
                if (deviceElement.Modified)
                {
                    isModified = true;
                    break;
                }
            }
            devicesUsrControl.SetUploadIconVisible(destIdNode, isModified); 
            
            destNode.modifiedParam = isModified;

            // On -22 the error list is kept on the node and announced, which shows the error icon,
            // and the method returns -1 even though the stored data was updated.
            if (result == -22)
            {
                destNode.dcfErrDatalist = errDataList;
                EventHandlers.onWriteErrors?.Invoke(destIdNode, null);
                EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00034 + " " + destNode.canNode + " - " + destNode.fileName + Properties.Resources.str00049, errorLevel = Message.ErrorLevel.ERROR }, null);
                return -1;
            }

            EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00035 + " " + destNode.canNode + " - " + destNode.fileName, errorLevel = Message.ErrorLevel.OK }, null);
            return 0;
        }

        /// <summary>
        /// Converts a node's parameter list with Renvarel2Dcf and writes the result to a version 0
        /// node; returns 0 on success, 1 when cancelled or the destination does not fit, -1 on
        /// failure.
        /// </summary>
        private async Task<int> ConvertAndWriteDcmAsync(int idNode)
        {
            int result;
            
            List<ComDataElement> modifiedParamList = new List<ComDataElement>();
            List<ErrDataType> errDataList;

            EventHandlers.onClearMessage?.Invoke(null, null);
            
            DeviceNode node = GlobalFunctions.GetNode(idNode);

            int destIdNode = idNode;
            // A file source needs a confirmation and then a destination choice; any other node
            // writes to itself.
            if (node.nodeType == DeviceNode.ENodeType.ntOffline)
            {
                if (MessageBox.Show(Properties.Resources.str00088, Properties.Resources.str00087, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    return 1;
                CalveRix.Dialog.NodeSelectDialog NodeSelectDialog = new CalveRix.Dialog.NodeSelectDialog() { StartPosition = FormStartPosition.CenterScreen };
                NodeSelectDialog.ShowDialog(this);
                if (NodeSelectDialog.SelectedNode == -1) return 1;
                destIdNode = NodeSelectDialog.SelectedNode;
            }
            
            DeviceNode destNode = GlobalFunctions.GetNode(destIdNode);
            // Only version 0 destinations are accepted, as the converted list is sent with
            // WriteDevice.
            if (destNode.version != 0)
            {
                MessageBox.Show(Properties.Resources.str00096, Properties.Resources.str00090, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return 1;
            }

            // The software type entry is matched under either key; without it there is no
            // controller type and the method stops with -1 before readingStatus is set.
            AboutElement aboutElement = node.aboutElement.Find(x => x.Key == "SWtyp " || x.Key == "SW type");
            if (aboutElement == null)
            {
                EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00082, errorLevel = Message.ErrorLevel.ERROR }, null);
                return -1;
            }

            Globals.readingStatus = 3;
            
            List<ComDataElement> comDataList = new List<ComDataElement>();

            // The first three characters of that entry become the controller field of every input
            // item.
            string type = aboutElement.Value.Substring(0, 3);
            List<ClassicSwProvider.RENVARELConvert> allParameters = new List<ClassicSwProvider.RENVARELConvert>();
            List<ClassicSwProvider.RENVARELConvert> resultParameters = new List<ClassicSwProvider.RENVARELConvert>();

            // Each element of the source node becomes one input item carrying its index, value,
            // format and menu number.
            foreach (DeviceElement deviceElement in node.deviceElements)
            {
                ClassicSwProvider.RENVARELConvert item = new ClassicSwProvider.RENVARELConvert()
                {
                    index = deviceElement.IndexValue, 
                    value = deviceElement.ParameterValue,
                    controller = type,
                    format = deviceElement.ParameterFormat,
                    menuNo = (byte) deviceElement.IdMenu
                };
                allParameters.Add(item);
            }

            bool isSwUpload = false;
            // isSwUpload is true when the firmware row contains a '-' followed by "00": for
            // "1.2-00" the '-' is at 3 and characters 4 and 5 are "00".
            int index = node.aboutElement[(int)GlobalFunctions.rowAbout.Firmware].Value.IndexOf('-');
            
            if (index != -1) isSwUpload = node.aboutElement[(int)GlobalFunctions.rowAbout.Firmware].Value.Substring(index + 1,2) == "00";
        
            // resultParameters receives the converted list, which supplies the index, subindex,
            // value and format of each entry written below.
            ClassicSwProvider.ClassicSwFunctions.Renvarel2Dcf(allParameters, isSwUpload, ref resultParameters);

            foreach (ClassicSwProvider.RENVARELConvert parameter in resultParameters)
            {
                // Format bits scale the value before sending: 0x10 multiplies by 10 and 0x20 by
                // 100, 0x20 wins when both are set because it is checked second, and a null format
                // keeps the factor at 1.
                int factor = 1;
                if (parameter.format != null)
                {
                    if ((parameter.format & 0x10) == 0x10) factor = 10;
                    if ((parameter.format & 0x20) == 0x20) factor = 100;
                }
                
                // The value is sent as "0x" plus Convert.ToInt32(value × factor) in lowercase hex
                // padded to at least four digits: 12 with bit 0x10 set gives 120, sent as 0x0078.
                ComDataElement comData = new ComDataElement()
                {
                    index = parameter.index,
                    subIndex = parameter.subIndex,
                    value = "0x" + Convert.ToInt32(parameter.value * factor).ToString("x4")
                };
                
                comDataList.Add(comData);
                // The copy kept for updating the stored data holds the unscaled value as text.
                ComDataElement updData = new ComDataElement()
                {
                    index = parameter.index,
                    subIndex = parameter.subIndex,
                    value = parameter.value.ToString()
                };
                modifiedParamList.Add(updData);
            }
            
            result = -1;
            errDataList = new List<ErrDataType>();
            
            // The converted list goes to the destination's canNode in one WriteDevice call on a
            // worker thread.
            devicesUsrControl.OpenLoadingBar(3, (int) ((0.25 + 0.061 * comDataList.Count) * 10));
            await Task.Run(() => result = CalveRix.providers.ComProvider.WriteDevice(Globals.comPort.device, destNode.canNode, comDataList, ref errDataList));
            devicesUsrControl.CloseLoadingBar();
            
            Globals.readingStatus = Globals.status.IDLE;

            // As in WriteSectionDeviceAsync, -22 still updates the stored data and grid and is
            // reported at the end.
            if (result != 0 && result != -22)
            {
                EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00095 + " " + destNode.canNode + " - " + destNode.fileName, errorLevel = Message.ErrorLevel.ERROR }, null);
                return -1;
            }
            
            CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl = (CalveRix.UserControls.ParamTableUsrControl) GetDetailsControl(destIdNode);
            if (paramTableUsrControl != null)
            {
                CalveRix.UserControls.ParamFunctions.FilterModifiedParamList(ref modifiedParamList, errDataList);
                CalveRix.UserControls.ParamFunctions.UpdateInifile(destIdNode, modifiedParamList);
                paramTableUsrControl.SetErrorColor(errDataList);
                paramTableUsrControl.UpdateGridModifiedValues();
            }
            // Here modifiedParam is cleared outright rather than recomputed from the elements.
            devicesUsrControl.SetUploadIconVisible(destIdNode, false); 
            destNode.modifiedParam = false;

            // -22 stores the error list on the destination and announces it, showing its error
            // icon; the message ends with str00084 rather than str00049.
            if (result == -22)
            {
                destNode.dcfErrDatalist = errDataList;
                EventHandlers.onWriteErrors?.Invoke(destIdNode, null);
                EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00034 + " " + destNode.canNode + " - " + destNode.fileName + Properties.Resources.str00084, errorLevel = Message.ErrorLevel.ERROR }, null);
                return -1;
            }

            EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00083 + " " + destNode.canNode + " - " + destNode.fileName, errorLevel = Message.ErrorLevel.OK }, null);
            return 0;
        }
        
        /// <summary>
        /// Acts only while this section is not the active one; the node's table, if it exists,
        /// refreshes itself for the PDO change.
        /// </summary>
        public void UpdateOnPdoModified(int idNode)
        {
            if (!isActiveSection)
            {
                CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl = (CalveRix.UserControls.ParamTableUsrControl)GetDetailsControl(idNode);
                paramTableUsrControl?.UpdateOnPdoModified();
            }
        }

        /// <summary>
        /// Forwards to the node's table whatever section is active; with no table for the node,
        /// nothing happens.
        /// </summary>
        public void UpdateOnPdoSaved(int idNode)
        {
            CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl = (CalveRix.UserControls.ParamTableUsrControl)GetDetailsControl(idNode);
            paramTableUsrControl?.UpdateOnPdoSaved(idNode);
        }

        /// <summary>
        /// Same forwarding as UpdateOnPdoSaved, reloading the table's PDO parameters after the free
        /// mapping changed.
        /// </summary>
        public void ReloadPdoParams(int idNode)
        {
            CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl = (CalveRix.UserControls.ParamTableUsrControl)GetDetailsControl(idNode);
            paramTableUsrControl?.ReloadPdoParams();
        }
        
        /// <summary>
        /// Shows only the two tables chosen in the devices control, tiles them and colours each
        /// table's rows by how they differ from the other node.
        /// </summary>
        private void CompareNodes(object sender, EventArgs e)
        {
            int compare1st = 0;
            int compare2nd = 0;
            // The two ids come back through ref and are used as node ids for the table and node
            // lookups below.
            devicesUsrControl.GetCompareNodes(ref compare1st, ref compare2nd);
            
            // SHOW ONLY TWO NODES and ORDENATE THEM
            foreach (CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl in Panel2.Controls)
            {
                // Every other table is hidden rather than removed.
                if (paramTableUsrControl.IdNode != compare1st && paramTableUsrControl.IdNode != compare2nd) paramTableUsrControl.Visible = false;
                else paramTableUsrControl.Visible = true;
            }
            TileVertical();

            CalveRix.UserControls.ParamTableUsrControl refParamTableUsrControl = Panel2.Controls.OfType<CalveRix.UserControls.ParamTableUsrControl>().Where(x => x.IdNode == compare1st).FirstOrDefault();
            CalveRix.UserControls.ParamTableUsrControl destParamTableUsrControl = Panel2.Controls.OfType<CalveRix.UserControls.ParamTableUsrControl>().Where(x => x.IdNode == compare2nd).FirstOrDefault();
            // If either node has no table, the method stops after hiding and tiling, with no
            // colours changed.
            if (refParamTableUsrControl == null || destParamTableUsrControl == null) return;

            // NODE PARAM COMPARISON
            DeviceNode refNode = Globals.globalDeviceList.Find(x => x.idNode == compare1st);
            DeviceNode destNode = Globals.globalDeviceList.Find(x => x.idNode == compare2nd);

            // Colours and errors from earlier comparisons or writes are cleared on both tables
            // first.
            refParamTableUsrControl.ResetColor();
            destParamTableUsrControl.ResetColor();
            refParamTableUsrControl.ResetErrors();
            destParamTableUsrControl.ResetErrors();

            foreach (DeviceElement deviceElement in refNode.deviceElements)
            {
                // Elements with index "1000" are skipped unless their menu id is 12.
                if (deviceElement.IndexValue != "1000" || deviceElement.IdMenu == 12)
                {
                    int error = 0;
                    // Elements are paired by index and subindex; the first match in the other node
                    // is used.
                    DeviceElement destDevElem = destNode.deviceElements.Find(x => x.IndexValue == deviceElement.IndexValue && x.SubIndexValue == deviceElement.SubIndexValue);
                    if (destDevElem == null) error++;
                    else
                    {
                        // The error code is a bit mask: 1 when the other node lacks the element,
                        // otherwise 2 for a differing value, 4 for a differing menu and 8 for a
                        // differing submenu; a value and submenu mismatch gives 10.
                        if (destDevElem.ParameterValue != deviceElement.ParameterValue) error += 2;
                        if (destDevElem.IdMenu != deviceElement.IdMenu) error += 4;
                        if (destDevElem.IdSubMenu != deviceElement.IdSubMenu) error += 8;
                    }
                    refParamTableUsrControl.SetComparisonColor(deviceElement.IndexValue, deviceElement.SubIndexValue, error);
                }
            }
            // The same check runs from the other side, so elements present only in the second node
            // are coloured in its table too.
            foreach (DeviceElement deviceElement in destNode.deviceElements)
            {
                if (deviceElement.IndexValue != "1000" || deviceElement.IdMenu == 12)
                {
                    int error = 0;
                    DeviceElement refDevElem = refNode.deviceElements.Find(x => x.IndexValue == deviceElement.IndexValue && x.SubIndexValue == deviceElement.SubIndexValue);
                    if (refDevElem == null) error++;
                    else
                    {
                        if (refDevElem.ParameterValue != deviceElement.ParameterValue) error += 2;
                        if (refDevElem.IdMenu != deviceElement.IdMenu) error += 4;
                        if (refDevElem.IdSubMenu != deviceElement.IdSubMenu) error += 8;
                    }
                    destParamTableUsrControl.SetComparisonColor(deviceElement.IndexValue, deviceElement.SubIndexValue, error);
                }
            }
        }

        /// <summary>
        /// When navigation sync is enabled, a menu selection is passed to every table so they all
        /// select the same menu node.
        /// </summary>
        private void SynchNavigation(object sender, EventArgs e)
        {
            if (!devicesUsrControl.IsSynchNavigation()) return;
            // The event is emptied while the tables select their menu node, so an onMenuSelected
            // raised during the loop reaches no handler and cannot re-enter this method;
            // SynchNavigation is subscribed again afterwards.
            EventHandlers.onMenuSelected = null;
            foreach (CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl in Panel2.Controls) paramTableUsrControl.SelectMenuNode(e);
            EventHandlers.onMenuSelected += SynchNavigation;
        }

        /// <summary>
        /// Passes the value of the node's 0x2A06 element to that node's table so its PDO mapping
        /// cell matches it.
        /// </summary>
        private void UpdateOnFreeMappingEnabled(int idNode)
        {
            DeviceNode deviceNode = GlobalFunctions.GetNode(idNode);
            // The node must contain an element with index "0x2A06", as its ParameterValue is read
            // directly.
            DeviceElement pdoIdType = deviceNode.deviceElements.Find(x => x.IndexValue == "0x2A06");
            foreach (CalveRix.UserControls.ParamTableUsrControl paramTableUsrControl in Panel2.Controls)
            {
                if (paramTableUsrControl.IdNode == idNode) paramTableUsrControl.SetPdoMappingCell(pdoIdType.ParameterValue);
            }
        }
        
        /// <summary>
        /// Opens the node's dcfErrDatalist in a modal dialog titled with its canNode and file name;
        /// the version is passed along with the list.
        /// </summary>
        private void ShowWriteErrors(int idNode)
        {
            DeviceNode deviceNode = GlobalFunctions.GetNode(idNode);
            new CalveRix.Dialog.ErrorsDialog("Node " + deviceNode.canNode + " - " + deviceNode.fileName, deviceNode.version, deviceNode.dcfErrDatalist) { StartPosition = FormStartPosition.CenterScreen }.ShowDialog(this);
        }

        /// <summary> 
        /// Limpiar los recursos que se estén usando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de componentes

        /// <summary> 
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ParamUsrControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ParamUsrControl";
            this.Size = new System.Drawing.Size(1166, 624);
            this.ParentChanged += new System.EventHandler(this.ParamUsrControl_ParentChanged);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
