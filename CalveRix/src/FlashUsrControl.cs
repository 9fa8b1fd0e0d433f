/*
 * Drives firmware flashing of a device node from the Flash section of the UI. The constructor
 * subscribes to the normal and hard flash events, and both lead to FlashDevice with type 0 or 1.
 * When the control gets a parent, it takes over the shared devices panel and shows flash icons for
 * every listed node. FlashDevice asks the user to confirm and pick an image, then checks the
 * version for a normal flash only. It then runs the modal flash dialog, disconnects the dongle,
 * reports the outcome and asks for a reconnect.
 */
using System;
using System.Windows.Forms;

namespace CalveRix
{

    public partial class FlashUsrControl : ContainerUsrControl
    {

        public FlashUsrControl(UserControls.DevicesUsrControl devicesUsrControl) : base(devicesUsrControl)
        {
            InitializeComponent();

            // The event sender carries the node id as a boxed int, so any other sender type makes
            // the cast throw.
            EventHandlers.onFlashClick += (object sender, EventArgs e) =>
            {
                FlashDevice((int)sender, 0);
            };

            EventHandlers.onHardFlashClick += (object sender, EventArgs e) =>
            {
                FlashDevice((int)sender, 1);
            };

        }


        private void FlashUsrControl_ParentChanged(object sender, EventArgs e)
        {
            // The control counts as the active section only while it is attached to a parent;
            // removing it clears the flag and skips the setup below.
            isActiveSection = this.Parent != null;
            if (isActiveSection)
            {
                Globals.activeSection = (int)Globals.buttons.btnFlash;
                HidePanel3();
                devicesUsrControl.SetDevicePanels((int)Globals.buttons.btnFlash);
                // The devices panel is a single shared instance, so adding it here takes it away
                // from whichever section held it before.
                this.Panel1.Controls.Add(devicesUsrControl);

                foreach (var item in Globals.globalDeviceList)
                {
                    devicesUsrControl.SetNodeIcons(item.idNode, (int)GlobalFunctions.nodeStatusType.unlock);

                    devicesUsrControl.SetUploadIconVisible(item.idNode, false);
                    devicesUsrControl.SetFlashIconVisible(item.idNode);
                }
                // The last active node is reselected only if it is still in the global device
                // list, which avoids selecting a node that has gone away.
                var node = Globals.globalDeviceList.Find((DeviceNode x) => { return (x.idNode == activeNode); });
                if (node != null) SelectNode(activeNode);
            }
        }



        /// <summary>
        /// Runs on the UI thread and blocks while the modal flash dialog is open.
        /// </summary>
        public void FlashDevice(int idNode, int flashType)
        {
            string sFileName = "";
            string errInResult = "";
            long lengthFile = 0;

            EventHandlers.onClearMessage?.Invoke(null, null);

            DeviceNode nodeToSend = GlobalFunctions.GetNode(idNode);


            string startMessage = Properties.Resources.str00104 + nodeToSend.canNode + " - " + nodeToSend.fileName + Properties.Resources.str00105;
            string title = Properties.Resources.str00106;

            if (MessageBox.Show(startMessage, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
            {
                return;
            }

            // firmware image to load
            if (IOProvider.SelectImageToLoadFromDisk(ref sFileName) != SEnums.eRc.ok)
            {
                return;
            }
           
            // The byte length is handed to the flash dialog together with the path.
            lengthFile = new System.IO.FileInfo(sFileName).Length;


            // check that the image matches the firmware version of the device
            if (flashType == 0)
            {
                // File name only, without its folder.
                String imageName = System.IO.Path.GetFileName(sFileName);
                String currVersion;
                // Devices whose version field is 0 read the Version row, and all others read the
                // Firmware row.
                int versionRow = nodeToSend.version == 0 ? (int)GlobalFunctions.rowAbout.Version : (int)GlobalFunctions.rowAbout.Firmware;

                int v;
                // The four characters from index 3 decide the prefix length: with a value such as
                // "ABC1234X", "1234" parses, so 8 characters are kept; otherwise only 7 are kept.
                // The row value needs at least 7 characters, and 8 when the parse succeeds.
                if (Int32.TryParse(nodeToSend.aboutElement[versionRow].Value.Substring(3, 4), out v))
                {
                    currVersion = nodeToSend.aboutElement[versionRow].Value.Substring(0, 8);
                }
                else
                {
                    currVersion = nodeToSend.aboutElement[versionRow].Value.Substring(0, 7);
                }

                // The check is an ordinal, case-sensitive substring match, and a mismatch only
                // asks the user to confirm instead of blocking the flash.
                if (!imageName.Contains(currVersion))
                {
                    if (MessageBox.Show(Properties.Resources.str00108, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                    {
                        return;
                    }
                }
            }

            Dialog.FlashDialog form = new Dialog.FlashDialog(Globals.comPort.device, nodeToSend.canNode, sFileName, lengthFile)
            {
                StartPosition = FormStartPosition.CenterScreen,
                HardFlash = flashType == 1
            };
            form.ShowDialog(this);
            // The dongle is disconnected after the dialog closes, whatever the result was.
            providers.FlashProvider.DisconnectDongle(Globals.comPort.device, ref errInResult);

            // A user abort is not reported as an error.
            if ((form.Result != SEnums.eRc.ok) && (form.Result != SEnums.eRc.aborted))
            {
                EventHandlers.onShowMessage?.Invoke(
                    new Message()
                    {
                        text = Properties.Resources.str00095 + " " + nodeToSend.canNode + " - " + form.ErrorMsg,
                        errorLevel = Message.ErrorLevel.ERROR
                    },
                    null
                );

            }
            if (form.Result == SEnums.eRc.ok)
            {
                // After a successful flash the node is closed by raising the close event with its
                // id.
                EventHandlers.onNodeCloseClick?.Invoke(nodeToSend.idNode, null);
            }
            form.Dispose();
            // Raising the connect event after the dialog is disposed starts a new connection.
            EventHandlers.onBtnConnectClick?.Invoke(null, null);
        }

    }
}
