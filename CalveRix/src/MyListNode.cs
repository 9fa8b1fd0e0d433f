/*
 * Shows one node as a list row: a version icon, a description label and a strip of left-docked
 * picture-box buttons. The constructor keeps the caller's params object, and the owner then calls
 * SetIcons and the single-icon setters to choose which buttons show, based on node type,
 * Globals.activeSection, Globals.canNumbers, the corrupted flag and version. Each button click
 * passes this row's IdNode to a static EventHandlers delegate. FlashVisible records a status in
 * flashStatus, and PicFlash_Click later branches on it. A single left press on the description
 * starts a drag that carries a DragNode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalveRix
{
    public partial class MyListNode : UserControl {

        /// <summary>
        /// canNode must hold an integer text that is a valid index into Globals.canNumbers.
        /// Otherwise SetIcons throws when typeNode is 1.
        /// </summary>
        public class MyListNodeParams {
        public int idNode;
        public int typeNode;
        public string description;
        public bool corrupted;
        public int version;
        public string canNode;
        }

        /// <summary>
        /// Immutable drag payload built from the row's id and the label text at the moment the drag
        /// starts.
        /// </summary>
        public class DragNode {
            public readonly int idNode;
            public readonly string label;
            public DragNode(int idNode, string label) {
                this.idNode = idNode;
                this.label = label;
            }
        }

        /// <summary>
        /// Defaults to 0, so a click before any FlashVisible call shows the str00113 message. It is
        /// not updated while the section is not 8.
        /// </summary>
        private int flashStatus;

        /// <summary>
        /// The constructor replaces this instance with the caller's object. The row therefore reads
        /// later changes the caller makes to that object.
        /// </summary>
        private readonly MyListNodeParams myListNodeParams = new MyListNodeParams();

        public MyListNode(MyListNodeParams myListNodeParams) {
            InitializeComponent();
            this.myListNodeParams = myListNodeParams;
            lblDescription.Text = myListNodeParams.description;
            // Version 0 selects canversion; any other value selects classicversion.
            picVersion.Image = myListNodeParams.version == 0 ? Properties.Resources.canversion : Properties.Resources.classicversion;
            // Reading Handle forces each visible PictureBox's native window to be created now
            // rather than when the row is first shown. The value is discarded. Under Mono a hidden
            // one made before the row has a parent never shows once made visible.
            foreach (Control control in Controls) {
                if (control is PictureBox && control.Visible) {
                    _ = control.Handle;
                }
            }
        }

        #region PROPERTIES

        public int IdNode => myListNodeParams.idNode;
        public int TypeNode => myListNodeParams.typeNode;
        /// <summary>
        /// Exposes the controls themselves, so outside code can change their text, images or
        /// visibility directly.
        /// </summary>
        public Label LblDescription => lblDescription;
        public PictureBox PicDownload => picDownload;

        #endregion


        #region PUBLIC METHODS

        /// <summary>
        /// lblSavePlaceHolder has the same 36-pixel width as picSave. Showing it whenever the icon
        /// is hidden keeps the left-docked icons from shifting.
        /// </summary>
        public void SaveVisible(bool status) {
            picSave.Visible = status;
            lblSavePlaceHolder.Visible = !status;
        }

        public void WriteErrorVisible(bool status) {
            picWriteError.Visible = status;
        }

        /// <summary>
        /// Outside section 8 this always hides the icon and returns without storing status. Status
        /// 1 hides it; 0, 2 and 3 show it with different images or tooltips. Any other value only
        /// updates flashStatus.
        /// </summary>
        public void FlashVisible(int status) {
            if (Globals.activeSection != 8) {
                picFlash.Visible = false;
                return;
            }

            flashStatus = status;

            switch (status) {
                case 0:
                    picFlash.Visible = true;
                    picFlash.Image = Properties.Resources.uploadflashbn;
                    toolTip1.SetToolTip(picFlash, Properties.Resources.str00113);
                    break;
                case 1:
                    picFlash.Visible = false;
                    break;
                case 2:
                    picFlash.Visible = true;
                    picFlash.Image = Properties.Resources.uploadflash;
                    toolTip1.SetToolTip(picFlash, Properties.Resources.str00114);
                    break;
                case 3:
                    picFlash.Visible = true;
                    picFlash.Image = Properties.Resources.uploadflash;
                    toolTip1.SetToolTip(picFlash, Properties.Resources.str00132);
                    break;
            }

        }

        /// <summary>
        /// Toggles the same placeholder as SaveVisible, so whichever of the two runs last decides
        /// whether it shows.
        /// </summary>
        public void UploadVisible(bool status) {
            picUpload.Visible = status;
            lblSavePlaceHolder.Visible = !status;
        }

        public void SetOperational(bool status) {
            picOperational.Image = status ? Properties.Resources.operational : Properties.Resources.preoperational;
        }

        public void CloseEnable(bool status) {
            picClose.Enabled = status;
        }

        /// <summary>
        /// Branches are tested in order: a type-1 node whose CAN number count is 1, then one whose
        /// count is greater than 1, then a corrupted node, then everything else. Example: typeNode
        /// 1, canNode "5", canNumbers[5] = 2 takes the second branch. A type-1 node with a count of
        /// 0 falls through to the corrupted or last branch. Not every branch sets the same icons;
        /// for example, picWriteBms is set only in the last branch. Icons left unset keep their
        /// earlier state.
        /// </summary>
        public void SetIcons(int nodeStatus) {
            if (myListNodeParams.typeNode == 1 && Globals.canNumbers[int.Parse(myListNodeParams.canNode)] == 1) {
                // Ordinal comparison, so the match is case-sensitive. A matching description hides
                // picDownload below.
                bool generic = (
                    myListNodeParams.description.EndsWith("Generic Device", StringComparison.Ordinal)
                );
                picClose.Visible = true;
                picNoOperation.Visible = false;
                picCorrupted.Visible = false;
                // In this branch the placeholder follows picUpload, whereas the other branches
                // follow picSave.
                lblSavePlaceHolder.Visible = !picUpload.Visible;
                picClone.Visible = false;
                picSaveDcf.Visible = Globals.activeSection == 1 && (nodeStatus == 1 || nodeStatus == 2);
                picExport.Visible = Globals.activeSection == 1 && (nodeStatus == 1 || nodeStatus == 2);
                // Example: section 1 shows it for any version. Version 0 in section 2 or 5 shows
                // it. Version 1 in section 2 hides it.
                picDownload.Visible = !generic && (Globals.activeSection == 1 || (myListNodeParams.version == 0 && (Globals.activeSection == 2 || Globals.activeSection == 5)));
                picWriteSection.Visible = Globals.activeSection == 1 && nodeStatus == 1;
                picWritePdo.Visible = Globals.activeSection == 2 && myListNodeParams.version == 0 && nodeStatus == 1;
                picWriteError.Visible = false;
                picConvert.Visible = false;
                // This shows the icon even after a FlashVisible(1) call, so a FlashVisible call
                // made after SetIcons is needed to apply the status.
                picFlash.Visible = Globals.activeSection == 8;
                picOperational.Visible = Globals.activeSection == 4;

            } else if (myListNodeParams.typeNode == 1 && Globals.canNumbers[int.Parse(myListNodeParams.canNode)] > 1) {
                // The count is greater than 1 here, so picNoOperation is shown and most write and
                // read actions are hidden.
                picClose.Visible = true;
                picNoOperation.Visible = true;
                picCorrupted.Visible = false;
                lblSavePlaceHolder.Visible = true;
                picClone.Visible = false;
                picSaveDcf.Visible = Globals.activeSection == 1 && (nodeStatus == 1 || nodeStatus == 2);
                picExport.Visible = Globals.activeSection == 1 && (nodeStatus == 1 || nodeStatus == 2);
                picWriteSection.Visible = false;
                picDownload.Visible = false;
                picWriteError.Visible = false;
                picConvert.Visible = false;
                picFlash.Visible = false;
                picOperational.Visible = false;

            } else if (myListNodeParams.corrupted) {
                picClose.Visible = true;
                picNoOperation.Visible = false;
                picCorrupted.Visible = true;
                lblSavePlaceHolder.Visible = !picSave.Visible;
                picClone.Visible = false;
                picSaveDcf.Visible = false;
                picExport.Visible = false;
                picWriteSection.Visible = false;
                picDownload.Visible = false;
                picWriteError.Visible = false;
                picConvert.Visible = false;
                picOperational.Visible = false;

            } else {
                picClose.Visible = true;
                picCorrupted.Visible = false;
                lblSavePlaceHolder.Visible = !picSave.Visible;
                picSaveDcf.Visible = false;
                // Nodes that are not type 1 and not corrupted get clone, export and write-section
                // buttons only in section 1. picConvert additionally requires version 1.
                picClone.Visible = Globals.activeSection == 1;
                picExport.Visible = Globals.activeSection == 1;
                picWriteSection.Visible = Globals.activeSection == 1;
                picWritePdo.Visible = Globals.activeSection == 2 && myListNodeParams.version == 0;
                picWriteBms.Visible = Globals.activeSection == 2 && myListNodeParams.version == 0;
                picDownload.Visible = false;
                picWriteError.Visible = false;
                picConvert.Visible = Globals.activeSection == 1 && myListNodeParams.version == 1;
                picOperational.Visible = false;
                picFlash.Visible = false;

            }

        }
        #endregion


        #region PRIVATE EVENTS

        /// <summary>
        /// The click event is raised for every button and click count. A drag starts only on a
        /// single left press, so the second press of a double-click, where Clicks is 2, does not
        /// start a drag and DoubleClick can still fire.
        /// </summary>
        private void LblDescription_MouseDown(object sender, MouseEventArgs e) {
            // The sender is lblDescription, whose Parent is this row, so the id passed is this
            // row's IdNode.
            EventHandlers.onDescriptionClick?.Invoke(((((Control)sender).Parent) as MyListNode).IdNode, e);
            if (e.Button == MouseButtons.Left && e.Clicks == 1) {
                DragNode dragNode = new DragNode(((MyListNode)lblDescription.Parent).IdNode, lblDescription.Text);
                // DoDragDrop returns only after the drag ends. Copy is the only effect offered.
                lblDescription.DoDragDrop(dragNode, DragDropEffects.Copy);
            }
        }

        private void PicClose_Click(object sender, EventArgs e) {
            // The handlers below follow the same pattern: the sender's parent row supplies IdNode,
            // and nothing happens when no handler is attached.
            EventHandlers.onNodeCloseClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void LblDescription_DoubleClick(object sender, EventArgs e) {
            EventHandlers.onDescriptionDoubleClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicSave_Click(object sender, EventArgs e) {
            EventHandlers.onSaveClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicClone_Click(object sender, EventArgs e) {
            EventHandlers.onCloneClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicExport_Click(object sender, EventArgs e) {
            EventHandlers.onExportClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicDownload_Click(object sender, EventArgs e) {
            EventHandlers.onDownloadClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicUpload_Click(object sender, EventArgs e) {
            EventHandlers.onUploadClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicWriteSection_Click(object sender, EventArgs e) {
            EventHandlers.onWriteSectionClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicSaveDcf_Click(object sender, EventArgs e) {
            EventHandlers.onSaveToFileClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicWriteError_Click(object sender, EventArgs e) {
            EventHandlers.onWriteErrorClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicConvert_Click(object sender, EventArgs e) {
            EventHandlers.onConvertClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicFlash_Click(object sender, EventArgs e) {
            // Status 0 only shows the str00113 message. Status 2 raises onFlashClick and status 3
            // raises onHardFlashClick. Status 1, or any other value, does nothing.
            switch (flashStatus) {
                case 0:
                    EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00113, errorLevel = 2 }, null);
                    break;
                case 2:
                    EventHandlers.onFlashClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
                    break;
                case 3:
                    EventHandlers.onHardFlashClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
                    break;
            }
        }

        private void PicNoOperation_Click(object sender, EventArgs e) {
            // Shows the str00131 message at error level 2 without passing a node id.
            EventHandlers.onShowMessage?.Invoke(new Message() { text = Properties.Resources.str00131, errorLevel = 2 }, null);
        }

        private void PicWritePdo_Click(object sender, EventArgs e) {
            EventHandlers.onWritePdoClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        private void PicWriteBms_Click(object sender, EventArgs e) {
            EventHandlers.onWriteBmsClick?.Invoke((((sender as Control).Parent) as MyListNode).IdNode, e);
        }

        #endregion

    }
}
