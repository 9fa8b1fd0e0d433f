/*
 * Hosts the configurator's main window: a top menu control, a left column of section buttons, a
 * main panel that shows one section control at a time, and a bottom status bar. The constructor
 * loads session data and dictionaries, builds every section control once around a shared
 * DevicesUsrControl, hands most of them to a MainController, connects the com port and opens the
 * parameters section. MainForm_Load then acts on the stored dictionary status and update check,
 * and may exit the application. Section button handlers swap the control in pnlMain and set the
 * menu's record and play buttons from Globals.recInProgress and Globals.playInProgress. Closing
 * confirms unsaved changes or an active reading, saves the session, disconnects the dongle and
 * kills other processes with the same name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalveRix.Properties;
using CalveRix.providers;
using CalveRix.UserControls;
using System.Threading;
using CalveRix;

namespace CalveRix
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Section controls are created once in the constructor and reused; switching sections only
        /// removes them from pnlMain with Controls.Clear, which does not dispose them, so each
        /// section keeps its state between visits.
        /// </summary>
        readonly DevicesUsrControl devicesUsrControl;
        readonly ParamUsrControl paramUsrControl;
        readonly LogViewerUsrControl logViewerUsrControl;
        readonly PdoUsrControl pdoUsrControl;
        readonly LiveDataUsrControl liveDataUsrControl;
        readonly AdvLiveDataUsrControl advLiveDataUsrControl;
        readonly NetworkTraceUsrControl networkTraceUsrControl;
        readonly GraphUsrControl graphUsrControl;
        readonly FlashUsrControl flashUsrControl;
        /// <summary>
        /// Return code of UpdateAndLoadDictionaries, taken in the constructor but only acted on in
        /// MainForm_Load, after the form is shown.
        /// </summary>
        readonly int status;
        /// <summary>
        /// Filled by reference in CheckForUpdates, then used in MainForm_Load as the name to
        /// download and to launch from the Desktop folder.
        /// </summary>
        readonly string execName = "";
        /// <summary>
        /// True when CheckForUpdates reported an update; gates the download prompt in
        /// MainForm_Load.
        /// </summary>
        readonly bool update;

        /// <summary>
        /// Read-only accessors give other code the same instances the form displays.
        /// </summary>
        public MenuUsrControl MenuUsrControl => menuUsrControl;
        public DevicesUsrControl DevicesUsrControl => devicesUsrControl;
        public ParamUsrControl ParamUsrControl => paramUsrControl;
        public LogViewerUsrControl LogViewerUsrControl => logViewerUsrControl;
        public PdoUsrControl PdoUsrControl => pdoUsrControl;
        public LiveDataUsrControl LiveDataUsrControl => liveDataUsrControl;
        public AdvLiveDataUsrControl AdvLiveDataUsrControl => advLiveDataUsrControl;
        public NetworkTraceUsrControl NetworkTraceUsrControl => networkTraceUsrControl;
        public GraphUsrControl GraphUsrControl => graphUsrControl;
        public FlashUsrControl FlashUsrControl => flashUsrControl;

        /// <summary>
        /// menuUsrControl exists only after InitializeComponent, and AdvLiveDataUsrControl and
        /// MainController both receive it, so their construction has to stay below that call.
        /// </summary>
        public MainForm()
        {
            //load the ini file
            DictionaryProvider.LoadSessionData();
            InitializeComponent();
            // Whoever raises onShowMessage must pass the Message as the sender, because it is cast
            // here and the event args are ignored.
            EventHandlers.onShowMessage += (sender, e) => ShowMessage((Message)sender);
            EventHandlers.onClearMessage += (sender, e) => ClearMessage();
            status = DictionaryProvider.UpdateAndLoadDictionaries();
            DictionaryProvider.DownloadAuthFile();
            // Besides returning whether an update exists, this call writes the executable name
            // into execName.
            update = DictionaryProvider.CheckForUpdates(ref execName);

            // DevicesUsrControl is built first because every other section control except
            // GraphUsrControl takes it as a constructor argument, so all of them share one device
            // view.
            devicesUsrControl = new DevicesUsrControl
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            paramUsrControl = new ParamUsrControl(devicesUsrControl)
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            logViewerUsrControl = new LogViewerUsrControl(devicesUsrControl)
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            pdoUsrControl = new PdoUsrControl(devicesUsrControl)
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            liveDataUsrControl = new LiveDataUsrControl(devicesUsrControl)
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            advLiveDataUsrControl = new AdvLiveDataUsrControl(devicesUsrControl, menuUsrControl)
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            networkTraceUsrControl = new NetworkTraceUsrControl(devicesUsrControl) { Dock = System.Windows.Forms.DockStyle.Fill };
            graphUsrControl = new GraphUsrControl() { Dock = System.Windows.Forms.DockStyle.Fill };
            flashUsrControl = new FlashUsrControl(devicesUsrControl) { Dock = System.Windows.Forms.DockStyle.Fill };

            // The controller gets the form, the menu and seven section controls; the network trace
            // and flash controls are not passed to it.
            MainController mainController = new MainController(this, menuUsrControl, DevicesUsrControl, ParamUsrControl, LogViewerUsrControl, PdoUsrControl, LiveDataUsrControl, AdvLiveDataUsrControl, graphUsrControl);

            // Once main controller forms are open, set the dll version
            Globals.dllVersion = ComProvider.GetDllVersion();

            mainController.ConnectComPort(false);

            // Starting on the parameters section matches what BtnParameters_Click would set up, so
            // a first click on that button finds paramUsrControl already in pnlMain and does
            // nothing.
            HighlightSectionButton(btnParameters);
            menuUsrControl.ShowMenuButtons(1);
            pnlMain.Controls.Add(paramUsrControl);
            Thread.Sleep(2000);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // SynchronizationContext.Current is read here, inside a UI event, where it is the
            // Windows Forms context of the UI thread rather than null.
            OnlyOneProvider.MainContext = SynchronizationContext.Current;

            //workaround for maximization issue
            WindowState = FormWindowState.Minimized;
            WindowState = FormWindowState.Maximized;
            Focus();
            Show();
            bool error = false;
            // Example: status 2 gives a green success message; -4 gives a yellow warning; -13 to
            // -16, -20, -21 or -23 show str00122 in red and set error; -17, -18, -19, -22 and any
            // code not listed show nothing and startup continues.
            switch (status)
            {
                case 2:     //update of version file made. Inform user download was successful
                    ShowMessage(new Message() { text = Resources.str00018, errorLevel = Message.ErrorLevel.OK });
                    break;
                case -4:    //update of version file not made. Inform user that download was not possible. Version file could not be found or older that stored dictionaries
                    // The plain value 2 selects the yellow warning branch in ShowMessage.
                    ShowMessage(new Message() { text = Resources.str00017, errorLevel = 2 });
                    break;
                case -13:   //update attempt failed. Inform user
                    ShowMessage(new Message() { text = Resources.str00122, errorLevel = Message.ErrorLevel.ERROR });
                    error = true;
                    break;
                case -14:   //update attempt failed. Inform user
                    ShowMessage(new Message() { text = Resources.str00122, errorLevel = Message.ErrorLevel.ERROR });
                    error = true;
                    break;
                case -15:   //update attempt failed. Inform user
                    ShowMessage(new Message() { text = Resources.str00122, errorLevel = Message.ErrorLevel.ERROR });
                    error = true;
                    break;
                case -16:   //update attempt failed. Inform user
                    ShowMessage(new Message() { text = Resources.str00122, errorLevel = Message.ErrorLevel.ERROR });
                    error = true;
                    break;
                case -20:   //Update cloud file from local. Inform user that the files where not modified.
                    ShowMessage(new Message() { text = Resources.str00122, errorLevel = Message.ErrorLevel.ERROR });
                    error = true;
                    break;
                case -21:   //Parameter dictionary file not found in the specified location. Inform user that the files where not modified.
                    ShowMessage(new Message() { text = Resources.str00122, errorLevel = Message.ErrorLevel.ERROR });
                    error = true;
                    break;
                case -23:   //Some error occurred while moving the new dictionaries files over the current. Inform user about probably corrupted files.
                    ShowMessage(new Message() { text = Resources.str00122, errorLevel = Message.ErrorLevel.ERROR });
                    error = true;
                    break;

                case -22:   //local Path for updating files was not specified.
                case -19:   //Parameter dictionary file not found in the specified location.
                case -18:   //Verstion dictionary file not found in the specified location.
                case -17:   //Error occurred during conversion from Version.dro -> Version.dr2
                    break;

            }
            // After the modal error box the application exits; Application.Exit still raises
            // FormClosing, so the closing prompts and session save in MainForm_FormClosing run.
            // The return skips the update check.
            if (error)
            {
                MessageBox.Show(Resources.str00021, Resources.str00010, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }

            // The update prompt appears only when update is true, because && short-circuits before
            // MessageBox.Show. Cancel leaves the running program as it is.
            if (update && MessageBox.Show(Resources.str00123, Resources.str00124, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
            {
                if (DictionaryProvider.DownloadConfigurator(execName))
                {
                    // The launched path is the Desktop folder joined to execName with a backslash;
                    // exiting only follows a successful download.
                    System.Diagnostics.Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\" + execName);
                    Application.Exit();
                }
                else
                {
                    // On a failed download the current program keeps running and only the status
                    // bar reports it.
                    ShowMessage(new Message() { text = Resources.str00125, errorLevel = Message.ErrorLevel.ERROR });
                }
            }

        }

        /// <summary>
        /// Prompts run inside the device loop, so with an empty globalDeviceList neither question
        /// is asked. Example: two nodes both with modified parameters give a single prompt; if the
        /// user cancels, e.Cancel stops the reading prompt as well. The reading check depends only
        /// on Globals.readingStatus, not on the node.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Each question is asked once, and none after the user has cancelled.
            bool askedChanges = false;
            bool askedReading = false;
            Globals.globalDeviceList.ForEach(delegate (DeviceNode node)
            {
                if (!e.Cancel && !askedChanges && (node.modifiedParam || node.modifiedPdo))
                {
                    askedChanges = true;
                    if (MessageBox.Show(Resources.str00009, Resources.str00010, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }

                // If someone tries to close the program while device is in recording, pop up message
                if (!e.Cancel && !askedReading && Globals.readingStatus == Globals.status.READING)
                {
                    askedReading = true;
                    if (MessageBox.Show(Resources.str00042, Resources.str00010, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }
            });

            // Save user preferences before shutting down
            // - Collect Menu Info
            Globals.scanProtocol = menuUsrControl.GetProtocol();

            // Session data is saved even when the user cancelled closing.
            DictionaryProvider.SaveSessionData();

            // Disconnecting and killing other processes happen only when closing was not cancelled
            // by either prompt.
            if (!e.Cancel)
            {
                // Disconnect from device before closing
                if (Globals.comPort.device != null)
                    ComProvider.DisconnectDongle(Globals.comPort.device, true);
            }

            if (!e.Cancel)
                KillAnyZombie();
        }


        /// <summary>
        /// Kill's any instance of configurator (for zombie cleanup)
        /// </summary>
        private void KillAnyZombie()
        {
            // Every process with the same process name as this one, other than itself (matched by
            // Id), is killed, including separate instances the user may have open.
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            foreach (System.Diagnostics.Process toKill in System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName))
            {
                if (toKill.Id != currentProcess.Id)
                    toKill.Kill();
            }
        }

        /// <summary>
        /// Parameters and PDO are the only sections that return early when already shown; the other
        /// handlers always clear and re-add their control and reset the menu buttons.
        /// </summary>
        private void BtnParameters_Click(object sender, EventArgs e)
        {
            if (!pnlMain.Controls.Contains(paramUsrControl))
            {
                // SuspendRefresh and ResumeRefresh wrap the highlight, menu change and panel swap
                // for the same control.
                UtilityFunctions.SuspendRefresh(paramUsrControl);
                HighlightSectionButton((Button)sender);
                menuUsrControl.ShowMenuButtons(1);
                pnlMain.Controls.Clear();
                pnlMain.Controls.Add(paramUsrControl);
                UtilityFunctions.ResumeRefresh(paramUsrControl);
            }
        }

        private void BtnPdo_Click(object sender, EventArgs e)
        {
            if (!pnlMain.Controls.Contains(pdoUsrControl))
            {
                UtilityFunctions.SuspendRefresh(pdoUsrControl);
                HighlightSectionButton((Button)sender);
                menuUsrControl.ShowMenuButtons(2);
                pnlMain.Controls.Clear();
                pnlMain.Controls.Add(pdoUsrControl);
                UtilityFunctions.ResumeRefresh(pdoUsrControl);
            }
        }

        /// <summary>
        /// Each recording page enables its own pair of recInProgress values: live data 1 and 2,
        /// advanced live data 3 and 4, network trace 5 and 6; values owned by another page disable
        /// all record buttons. A value outside 0 to 6 leaves the record buttons as they were.
        /// </summary>
        private void BtnLiveData_Click(object sender, EventArgs e)
        {
            UtilityFunctions.SuspendRefresh(liveDataUsrControl);

            HighlightSectionButton((Button)sender);
            menuUsrControl.ShowMenuButtons(3);

            switch (Globals.recInProgress)
            {
                case 1:     // CAN Fault Log recording between these pages is permitted (BUT NOT RECOMMENDED) so... reset the state to Record available and Save Data
                    menuUsrControl.SetRecordButtons(false, true, true);
                    break;
                case 2:
                    menuUsrControl.SetRecordButtons(true, false, true);
                    break;
                case 3:
                case 4:
                case 5:
                case 6:
                    menuUsrControl.SetRecordButtons(false, false, false);
                    break;
                // With no recording, recording is offered only when playInProgress is 0 or -1; any
                // other playback state disables all record buttons.
                case 0:
                    if (Globals.playInProgress == 0 || Globals.playInProgress == -1)
                        menuUsrControl.SetRecordButtons(true, false, false);
                    else
                        menuUsrControl.SetRecordButtons(false, false, false);
                    break;
            }

            pnlMain.Controls.Clear();
            pnlMain.Controls.Add(liveDataUsrControl);
            UtilityFunctions.ResumeRefresh(liveDataUsrControl);
        }

        /// <summary>
        /// The play switch runs first, and values of playInProgress other than 0 and 1 leave the
        /// play buttons unchanged. Example: playInProgress 1 and recInProgress 2 call
        /// SetPlayButtons(false, true) and then SetPlayButtons(false, false), so the second switch
        /// wins.
        /// </summary>
        private void BtnAdvLiveData_Click(object sender, EventArgs e)
        {
            UtilityFunctions.SuspendRefresh(advLiveDataUsrControl);

            HighlightSectionButton((Button)sender);
            menuUsrControl.ShowMenuButtons(4);

            switch (Globals.playInProgress)
            {
                case 0: // Playback available
                    menuUsrControl.SetPlayButtons(true, false);
                    break;
                case 1: // Playback in progress
                    menuUsrControl.SetPlayButtons(false, true);
                    break;
            }

            switch (Globals.recInProgress)      // Determine state of Record Button
            {
                case 3: // Recording in progress
                    menuUsrControl.SetRecordButtons(false, true, true);
                    break;
                case 4: // Paused
                    menuUsrControl.SetRecordButtons(true, false, true);
                    break;
                // States belonging to the other recording pages turn off both record and play
                // buttons here.
                case 1:
                case 2:
                case 5:
                case 6:
                    menuUsrControl.SetRecordButtons(false, false, false);
                    menuUsrControl.SetPlayButtons(false, false);
                    break;
                case 0: // Recording available
                    menuUsrControl.SetRecordButtons(true, false, false);
                    break;
            }

            pnlMain.Controls.Clear();
            pnlMain.Controls.Add(advLiveDataUsrControl);
            UtilityFunctions.ResumeRefresh(advLiveDataUsrControl);
        }

        /// <summary>
        /// Same pattern as BtnLiveData_Click, with 5 and 6 as this page's active recording states.
        /// </summary>
        private void BtnNetworkTrace_Click(object sender, EventArgs e)
        {
            UtilityFunctions.SuspendRefresh(networkTraceUsrControl);

            HighlightSectionButton((Button)sender);
            menuUsrControl.ShowMenuButtons(7);

            switch (Globals.recInProgress)
            {
                case 5:
                    menuUsrControl.SetRecordButtons(false, true, true);
                    break;
                case 6:
                    menuUsrControl.SetRecordButtons(true, false, true);
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                    menuUsrControl.SetRecordButtons(false, false, false);
                    break;
                case 0:
                    if (Globals.playInProgress == 0 || Globals.playInProgress == -1)
                        menuUsrControl.SetRecordButtons(true, false, false);
                    else
                        menuUsrControl.SetRecordButtons(false, false, false);
                    break;
            }

            pnlMain.Controls.Clear();
            pnlMain.Controls.Add(networkTraceUsrControl);
            UtilityFunctions.ResumeRefresh(networkTraceUsrControl);
        }

        private void BtnLogViewer_Click(object sender, EventArgs e)
        {
            UtilityFunctions.SuspendRefresh(logViewerUsrControl);
            HighlightSectionButton((Button)sender);
            menuUsrControl.ShowMenuButtons(5);
            pnlMain.Controls.Clear();
            pnlMain.Controls.Add(logViewerUsrControl);
            UtilityFunctions.ResumeRefresh(logViewerUsrControl);
        }

        private void BtnGraph_Click(object sender, EventArgs e)
        {
            UtilityFunctions.SuspendRefresh(graphUsrControl);
            HighlightSectionButton((Button)sender);
            menuUsrControl.ShowMenuButtons(6);
            pnlMain.Controls.Clear();
            pnlMain.Controls.Add(graphUsrControl);
            UtilityFunctions.ResumeRefresh(graphUsrControl);
        }

        private void BtnFlash_Click(object sender, EventArgs e)
        {
            UtilityFunctions.SuspendRefresh(flashUsrControl);
            HighlightSectionButton((Button)sender);
            menuUsrControl.ShowMenuButtons(8);
            pnlMain.Controls.Clear();
            pnlMain.Controls.Add(flashUsrControl);
            UtilityFunctions.ResumeRefresh(flashUsrControl);
        }

        /// <summary>
        /// Only buttons in PnlLeft are restyled; other controls there are skipped. The passed
        /// button gets the bold Gainsboro and MediumBlue look and every other button returns to
        /// regular black on transparent, so exactly one stays highlighted when the argument is one
        /// of them.
        /// </summary>
        private void HighlightSectionButton(Button button)
        {
            foreach (Control ctrl in PnlLeft.Controls)
            {
                if ((ctrl as Button) != null)
                {
                    if (ctrl == button)
                    {
                        ctrl.BackColor = Color.Gainsboro;
                        ctrl.ForeColor = Color.MediumBlue;
                        // A new Font is built from the old name and size each time because the
                        // style of an existing Font cannot be changed.
                        ctrl.Font = new Font(ctrl.Font.Name, ctrl.Font.Size, FontStyle.Bold);
                    }
                    else
                    {
                        ctrl.BackColor = Color.Transparent;
                        ctrl.ForeColor = Color.Black;
                        ctrl.Font = new Font(ctrl.Font.Name, ctrl.Font.Size, FontStyle.Regular);
                    }
                }
            }
        }


        #region Resolves Cross Thread Calls ; Status Bar of Main Form

        delegate void SetLblAuthLevelCallback(string value);
        /// <summary>
        /// Changes the text of a label in the Main Form that indicates the authorization level of the connected RENVAREL device over CAN Bus
        /// </summary>
        /// <param name="value">Authorization level of connected RENVAREL device</param>
        public void SetLblAuthLevel(string value)
        {
            // Called from another thread, the method re-invokes itself on the UI thread through
            // Invoke, which blocks the caller until the label is set; the return stops the
            // caller's thread from touching the label.
            if (InvokeRequired)
            {
                SetLblAuthLevelCallback callback = new SetLblAuthLevelCallback(SetLblAuthLevel);
                Invoke(callback, new object[] { value });
                return;     // Thread the updating of this label
            }

            lblAuthLevel.Text = value;
        }

        delegate void ShowMessageCallback(Message message);
        /// <summary>
        /// Changes the text of the message in the Main Form status bar. Also changes color scheme based on success of error. 0 is Successs, 1 is Error, 2 is Warning
        /// </summary>
        /// <param name="message">Object containing the message and message severity</param>
        public void ShowMessage(Message message)
        {
            // Same marshalling as SetLblAuthLevel: a background caller waits on Invoke and the
            // label is only changed on the UI thread.
            if (lblMessage.InvokeRequired)
            {
                ShowMessageCallback callback = new ShowMessageCallback(ShowMessage);
                Invoke(callback, new object[] { message });
                return;     // Thread the updating of this label
            }
            // Set the color scheme based on the message type
            switch (message.errorLevel)
            {
                // errorLevel 0 is green, 1 is white bold on red, 2 is black on LemonChiffon; any
                // other level keeps the previous colours and font but still replaces the text.
                case 0:
                    lblMessage.ForeColor = Color.Black;
                    lblMessage.BackColor = Color.FromArgb(255, 192, 255, 192);
                    lblMessage.Font = new Font(lblMessage.Font, FontStyle.Regular);
                    break;
                case 1:
                    lblMessage.ForeColor = Color.White;
                    lblMessage.BackColor = Color.Red;
                    lblMessage.Font = new Font(lblMessage.Font, FontStyle.Bold);
                    break;
                case 2:
                    lblMessage.ForeColor = Color.Black;
                    lblMessage.BackColor = Color.LemonChiffon;
                    lblMessage.Font = new Font(lblMessage.Font, FontStyle.Regular);
                    break;
            }

            // Set the new text to the status bar
            lblMessage.Text = message.text;
        }

        /// <summary>
        /// Change the color scheme and text of the status bar to defaults
        /// </summary>
        public void ClearMessage()
        {
            // Restores the colours, font and empty text the status bar has before any message,
            // undoing whichever ShowMessage branch ran last.
            lblMessage.ForeColor = Color.Black;
            lblMessage.BackColor = SystemColors.Control;
            lblMessage.Font = new Font(lblMessage.Font, FontStyle.Regular);
            lblMessage.Text = "";
        }
        #endregion
    }

}
