/*
 * Section for saving and writing PDO data of device nodes. It places the shared device list in
 * Panel1, one PdoDetailsUsrControl per opened node in Panel2, and a variables list in Panel3.
 * Commands arrive through the static EventHandlers fields wired in the constructor, and most of
 * them act only while ParentChanged has marked this section active. Device writes run on a worker
 * thread with Globals.readingStatus set to 3, then back to IDLE, and the write handlers run only
 * while it is IDLE. After each operation the section updates node flags and device icons and
 * reports through onShowMessage.
 */
using CalveRix.Dialog;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace CalveRix.UserControls
{
    public class PdoUsrControl : ContainerUsrControl
    {
        /// <summary>
        /// Created with the argument 2 and shown in Panel3; SelectNode clears it and reloads it for
        /// the selected node.
        /// </summary>
        readonly VariablesListUsrControl variablesListUsrControl;
        /// <summary>
        /// InitializeComponent never assigns this, so Dispose skips it while it is null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Every handler below casts sender to int, so raisers must pass the node id as a boxed
        /// int.
        /// </summary>
        public PdoUsrControl(DevicesUsrControl devicesUsrControl) : base(devicesUsrControl)
        {
            InitializeComponent();
            variablesListUsrControl = new VariablesListUsrControl(2) { Dock = DockStyle.Fill };
            Panel3.Controls.Add(variablesListUsrControl);

            // The isActiveSection check stops this section from reacting to a command while it is
            // not the one shown.
            EventHandlers.onBtnSaveAllClick += (sender, e) =>
            {
                if (isActiveSection)
                    SaveAllFiles();
            };
            // The IDLE check means a click that arrives during a running write is dropped, not
            // queued.
            EventHandlers.onUploadClick += async (sender, e) =>
            {
                if (isActiveSection && Globals.readingStatus == Globals.status.IDLE)
                    await WriteDeviceParamsAsync((int)sender);
            };
            EventHandlers.onWritePdoClick += async (sender, e) =>
            {
                if (isActiveSection && Globals.readingStatus == Globals.status.IDLE)
                    await WriteSectionDeviceAsync((int)sender, false);
            };
            EventHandlers.onWriteBmsClick += async (sender, e) =>
            {
                if (isActiveSection && Globals.readingStatus == Globals.status.IDLE)
                    await WriteSectionDeviceAsync((int)sender, true);
            };
            EventHandlers.onSaveClick += (sender, e) =>
            {
                if (isActiveSection)
                    SaveFile((int)sender);
            };
            // No gate here, because UpdateOnParamModified itself acts only while the section is
            // hidden.
            EventHandlers.onParamPdoModified += (sender, e) =>
            {
                UpdateOnParamModified((int)sender);
            };
            EventHandlers.onFreeMappingChanged += (sender, e) =>
            {
                ReloadPdoParams((int)sender);
            };
            EventHandlers.onWriteErrorClick += (sender, e) =>
            {
                if (isActiveSection)
                    ShowWriteErrors((int)sender);
            };
            // The error icon appears only when the node has a non-empty pdoErrDatalist.
            EventHandlers.onWriteErrors += (sender, e) =>
            {
                if (isActiveSection)
                {
                    int idNode = (int)sender;
                    DeviceNode node = GlobalFunctions.GetNode(idNode);
                    devicesUsrControl.SetWriteErrorIconVisible(idNode, node.pdoErrDatalist != null && node.pdoErrDatalist.Count > 0);
                }
            };
        }

        /// <summary>
        /// Runs on every attach and detach; a non-null Parent marks this as the active section.
        /// </summary>
        private void PdoUsrControl_ParentChanged(object sender, EventArgs e)
        {
            isActiveSection = Parent != null;
            if (isActiveSection)
            {
                // Adding the shared device panel to Panel1 removes it from its previous parent,
                // because a WinForms control has a single parent.
                Globals.activeSection = 2;
                devicesUsrControl.SetDevicePanels(2);
                Panel1.Controls.Add(devicesUsrControl);

                foreach (var item in Globals.globalDeviceList)
                {
                    devicesUsrControl.SetNodeIcons(item.idNode, item.downloadStatus);
                    if (item.nodeType == DeviceNode.ENodeType.ntOffline)
                    {
                        // ntOffline nodes show the save icon only when version is 0 and either PDO
                        // or parameter changes are pending.
                        devicesUsrControl.SetSaveIconVisible(item.idNode, item.version == 0 && (item.modifiedPdo || item.modifiedParam));
                    }
                    else
                    {
                        // For other nodes, only the 0x2A06 element's Modified flag counts as a
                        // parameter change, and a node without that element counts as unmodified.
                        bool paramModified = false;
                        DeviceElement element = item.deviceElements.Find(x => x.IndexValue == "0x2A06");
                        if (element != null)
                            paramModified = element.Modified;
                        devicesUsrControl.SetUploadIconVisible(item.idNode, item.version == 0 && (item.modifiedPdo || paramModified));
                    }
                    devicesUsrControl.SetWriteErrorIconVisible(item.idNode, item.pdoErrDatalist != null && item.pdoErrDatalist.Count > 0);
                }
                // Reselects the earlier node only if it still exists, which also reloads the
                // variables list.
                if (Globals.globalDeviceList.Find(x => x.idNode == activeNode) != null)
                    SelectNode(activeNode);
            }
        }

        /// <summary>
        /// Cascades each details control 30 pixels per node id. For example, idNode 4 starts at
        /// (120,120), and if 120 plus the control's height exceeds Panel2's height, Top resets to
        /// 0; Left is handled the same way using the width. Refresh is suspended while the control
        /// is placed and titled.
        /// </summary>
        public void AddTable(int idNode, string title = null)
        {
            var pdoDetailsUsrControl = new PdoDetailsUsrControl(idNode)
            {
                Top = idNode * 30,
                Left = idNode * 30
            };
            UtilityFunctions.SuspendRefresh(pdoDetailsUsrControl);
            if (pdoDetailsUsrControl.Top + pdoDetailsUsrControl.Height > Panel2.Height)
                pdoDetailsUsrControl.Top = 0;
            if (pdoDetailsUsrControl.Left + pdoDetailsUsrControl.Width > Panel2.Width)
                pdoDetailsUsrControl.Left = 0;
            if (title != null)
                pdoDetailsUsrControl.LblTitle.Text = title;
            Panel2.Controls.Add(pdoDetailsUsrControl);
            SelectNode(idNode);
            UtilityFunctions.ResumeRefresh(pdoDetailsUsrControl);
        }

        protected override void SelectNode(int idNode)
        {
            base.SelectNode(idNode);
            variablesListUsrControl.ClearList();
            variablesListUsrControl.LoadList(idNode);
        }

        /// <summary>
        /// Returns 1 when the file-name prompt is cancelled, -1 when SaveDCF fails and 0 on
        /// success. A name chosen at the prompt stays on the node even if the save then fails. Only
        /// success clears modifiedPdo and raises onPDOSaved.
        /// </summary>
        private int SaveFile(int idNode)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            DeviceNode node = GlobalFunctions.GetNode(idNode);
            if (node.fileName == "")
            {
                string fileName = "";
                if (IOProvider.SetSaveFileName(ref fileName, 1) == 1)
                {
                    return 1;
                }
                node.fileName = fileName;
            }
            // The node must already have an open details control, because the result is used
            // without a null check.
            var pdoDetailsUsrControl = (PdoDetailsUsrControl)GetDetailsControl(idNode);
            if (pdoDetailsUsrControl.SaveDCF() != 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00004 + " " + node.fileName, errorLevel = Message.ErrorLevel.ERROR }, null);
                return -1;
            }
            pdoDetailsUsrControl.LblTitle.Text = System.IO.Path.GetFileName(node.fileName);
            devicesUsrControl.SetSaveIconVisible(idNode, false);
            devicesUsrControl.SetDescription(idNode, System.IO.Path.GetFileName(node.fileName));
            node.modifiedPdo = false;
            EventHandlers.onPDOSaved?.Invoke(idNode, null);
            EventHandlers.onShowMessage?.Invoke(new Message { text = node.fileName + " " + Properties.Resources.str00041 + " " + Properties.Resources.str00003, errorLevel = Message.ErrorLevel.OK }, null);
            return 0;
        }

        private void SaveAllFiles()
        {
            bool savedOK = false;
            EventHandlers.onClearMessage?.Invoke(null, null);
            foreach (DeviceNode node in Globals.globalDeviceList)
            {
                // Only nodeType 0 nodes with modifiedPdo set are saved. The first failure stops
                // the loop, and files saved before it stay saved.
                if (node.nodeType == DeviceNode.ENodeType.ntOffline && node.modifiedPdo)
                {
                    // A cancelled prompt returns 1, so a cancel also stops the loop and shows the
                    // error message.
                    if (SaveFile(node.idNode) != 0)
                    {
                        EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00004 + " " + node.fileName, errorLevel = Message.ErrorLevel.ERROR }, null);
                        return;
                    }
                    else
                        savedOK = true;
                }
            }
            // savedOK picks between two OK messages: one when something was saved and one when
            // nothing was pending.
            if (savedOK)
                EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00008, errorLevel = Message.ErrorLevel.OK }, null);
            else
                EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00037, errorLevel = Message.ErrorLevel.OK }, null);
        }

        /// <summary>
        /// Flags are left untouched on failure. On success, modifiedPdo and the 0x2A03/0x00 and
        /// 0x2A06/0x00 Modified flags are cleared, and modifiedParam is recomputed from the
        /// elements.
        /// </summary>
        private async Task<int> WriteDeviceParamsAsync(int idNode)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            Globals.readingStatus = 3;
            DeviceNode node = GlobalFunctions.GetNode(idNode);
            var pdoDetailsUsrControl = (PdoDetailsUsrControl)GetDetailsControl(idNode);
            // Obtain number of files that will be writen
            int totalFiles = 0;
            // For example, modifiedPdo set plus two modified PDO elements gives 3 units for the
            // loading bar.
            if (node.modifiedPdo)
                totalFiles++;
            foreach (var pdo in node.pdoElement)
            {
                if (pdo.modified)
                    totalFiles++;
            }
            devicesUsrControl.OpenLoadingBar(3, totalFiles);
            // The await resumes in the UI context, so the loading bar and icons are updated there.
            int result = await Task.Run(() => pdoDetailsUsrControl.WriteDeviceParamsAsync());
            devicesUsrControl.CloseLoadingBar();
            Globals.readingStatus = Globals.status.IDLE;
            if (result != 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00034 + " " + node.canNode + " - " + node.fileName, errorLevel = Message.ErrorLevel.ERROR }, null);
                return -1;
            }
            devicesUsrControl.SetUploadIconVisible(idNode, false);
            node.modifiedPdo = false;
            // Both elements must exist, because each Find result is used directly.
            node.deviceElements.Find(x => x.IndexValue == "0x2A03" && x.SubIndexValue == "0x00").Modified = false;
            node.deviceElements.Find(x => x.IndexValue == "0x2A06" && x.SubIndexValue == "0x00").Modified = false;
            node.modifiedParam = false;

            // modifiedParam ends up true only if some element besides the two just cleared is
            // still Modified.
            foreach (var de in node.deviceElements)
            {
                if (de.Modified)
                {
                    node.modifiedParam = true;
                    break;
                }
            }
            EventHandlers.onGridUpdateModified?.Invoke(node.idNode, null);
            EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00035 + " " + node.canNode + " - " + node.fileName, errorLevel = Message.ErrorLevel.OK }, null);
            return 0;
        }

        /// <summary>
        /// An ntOffline source lets the user pick the target node; any other source writes to
        /// itself after an OK/Cancel prompt. Returns 1 when there is no target or the user cancels,
        /// -1 on a build or write error, and 0 on success.
        /// </summary>
        private async Task<int> WriteSectionDeviceAsync(int idNode, bool isBms)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            DeviceNode node = GlobalFunctions.GetNode(idNode);
            // Verify there is actually a rtu node to write to
            bool rtuNodeExists = false;
            foreach (var device in Globals.globalDeviceList)
            {
                if (device.nodeType == 1)
                {
                    rtuNodeExists = true;
                    break;
                }
            }
            if (!rtuNodeExists)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00036, errorLevel = 2 }, null);
                return 1;
            }
            int destIdNode = idNode;
            // Show dialog to selet target RTU node
            if (node.nodeType == DeviceNode.ENodeType.ntOffline)
            {
                var dialog = new NodeSelectDialog
                {
                    StartPosition = FormStartPosition.CenterScreen
                };
                dialog.ShowDialog(this);
                if (dialog.SelectedNode == -1)
                    return 1;
                destIdNode = dialog.SelectedNode;
            }
            else
            {
                if (MessageBox.Show(Properties.Resources.str00046, Properties.Resources.str00047, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                {
                    return 1;
                }
            }

            DeviceNode destNode = GlobalFunctions.GetNode(destIdNode);

            // Set only after the user confirms, so cancelling leaves readingStatus unchanged; each
            // later return resets it to IDLE.
            Globals.readingStatus = 3;
            // Write the file we'll send
            List<ComDataElement> comDataList;
            // Only the -24 code aborts; any other return value goes ahead with the comDataList
            // that was produced.
            if (PdoFunctions.BuildWritingList(node.pdoElement, node, isBms, out comDataList) == -24)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00133, errorLevel = Message.ErrorLevel.ERROR }, null);
                Globals.readingStatus = Globals.status.IDLE;
                return -1;
            }
            List<ErrDataType> errDataList = new List<ErrDataType>();
            // For example, 10 entries give (0.25 + 0.61) * 10 = 8.6, truncated to 8.
            devicesUsrControl.OpenLoadingBar(3, (int)((0.25 + 0.061 * comDataList.Count) * 10));
            int result = -1;
            // The lambda stores WriteDevice's return in the outer result, and errDataList is
            // filled through ref. The ini update that follows runs for a downloadStatus of 1
            // whether or not the write succeeded.
            await Task.Run(() => { return result = providers.ComProvider.WriteDevice(Globals.comPort.device, destNode.canNode, comDataList, ref errDataList); });
            // Modify CDF file
            if (destNode.downloadStatus == 1)
                PdoFunctions.UpdateInifile(destNode.idNode, comDataList, errDataList);
            devicesUsrControl.CloseLoadingBar();
            Globals.readingStatus = Globals.status.IDLE;
            // On failure the errors are kept on the target node for onWriteErrors and
            // ShowWriteErrors, and the modified flags stay set.
            if (result != 0)
            {
                destNode.pdoErrDatalist = errDataList;
                EventHandlers.onWriteErrors?.Invoke(destIdNode, null);
                EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00034 + " " + destNode.canNode + " - " + destNode.fileName, errorLevel = Message.ErrorLevel.ERROR }, null);
                return -1;
            }

            foreach (PdoElement pdo in destNode.pdoElement)
            {
                pdo.modified = false;
            }
            devicesUsrControl.SetUploadIconVisible(destIdNode, false);
            destNode.modifiedPdo = false;

            // When the target is a different node, it takes the source's pdoElement, and its open
            // details control reselects tree node 0 to display it.
            if (destIdNode != idNode)
            {
                 destNode.pdoElement = node.pdoElement;
                var pdoDetailsUsrControl = (PdoDetailsUsrControl)GetDetailsControl(destIdNode);
                if (pdoDetailsUsrControl != null)
                    pdoDetailsUsrControl.SelectTreeNode(0);
            }

            EventHandlers.onShowMessage?.Invoke(new Message { text = Properties.Resources.str00048 + " " + destNode.canNode + " - " + destNode.fileName, errorLevel = Message.ErrorLevel.OK }, null);


            return 0;
        }

        /// <summary>
        /// Every child of Panel2 is cast to PdoDetailsUsrControl, so only such controls may be
        /// added there.
        /// </summary>
        private void UpdateOnParamModified(int idNode)
        {
            if (!isActiveSection)
            {
                foreach (PdoDetailsUsrControl pdoDetailsUsrControl in Panel2.Controls)
                {
                    if (pdoDetailsUsrControl.IdNode == idNode)
                    {
                        pdoDetailsUsrControl.UpdateOnParamModified();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same Panel2 scan but runs whether or not the section is active; every control
        /// with a matching IdNode reloads.
        /// </summary>
        private void ReloadPdoParams(int idNode)
        {
            foreach (PdoDetailsUsrControl pdoDetailsUsrControl in Panel2.Controls)
            {
                if (pdoDetailsUsrControl.IdNode == idNode)
                {
                    pdoDetailsUsrControl.ReloadPdoParams();
                }
            }
        }

        private void ShowWriteErrors(int idNode)
        {
            DeviceNode node = GlobalFunctions.GetNode(idNode);
            var dialog = new ErrorsDialog("Node " + node.canNode + " - " + node.fileName, node.version, node.pdoErrDatalist)
            {
                StartPosition = FormStartPosition.CenterScreen
            };
            dialog.ShowDialog(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This is the only place ParentChanged is hooked, so section activation depends on it
        /// running in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // PdoUsrControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PdoUsrControl";
            this.Size = new System.Drawing.Size(1166, 624);
            this.ParentChanged += this.PdoUsrControl_ParentChanged;
            this.ResumeLayout(false);
        }
    }
}
