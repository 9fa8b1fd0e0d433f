/*
 * Runs the two-step flash of one node on a background task started from the Shown event, showing
 * status text, a marquee bar and the elapsed time. Flash first calls
 * FlashProvider.SetBootLoadingMode, which may change the node, and then programs with
 * FlashProvider.StartFlashingDevice on that node. The sync lock with the cancelRequested and
 * programming flags decides whether a cancel from the button or a close attempt still counts. The
 * running flag keeps the form open until the task finishes, after which FlashDialog_Shown closes
 * it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using CalveRix.providers;

namespace CalveRix.Dialog
{
    /// <summary>
    /// Flashes a firmware image into a node. When shown it puts the node into boot loading mode
    /// and programs the file on a background task, then closes with Result set to SEnums.eRc.ok,
    /// SEnums.eRc.aborted (cancelled before programming started) or the failing provider code
    /// with ErrorMsg. The caller disconnects the dongle afterwards.
    /// </summary>
    public class FlashDialog : Form
    {
        private Label lblFile;
        private Label lblStatus;
        private Label lblElapsed;
        private ProgressBar pbFlash;
        private Button btnCancel;
        private Timer timerElapsed;
        private System.ComponentModel.IContainer components;

        private readonly string portName;
        private readonly string canNode;
        private readonly string fileName;
        private readonly Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Guards cancelRequested and programming, so a cancel and the start of programming cannot
        /// both go ahead.
        /// </summary>
        private readonly object sync = new object();
        private bool cancelRequested;
        private bool programming;
        /// <summary>
        /// True while the background task runs; FormClosing refuses to close while it is set.
        /// </summary>
        private bool running;

        public int Result { get; private set; } = SEnums.eRc.aborted;
        public string ErrorMsg { get; private set; } = "";
        /// <summary>Hard flash (FlashUsrControl's flash type 1): the boot loader catches a node without a running firmware.</summary>
        public bool HardFlash { get; set; }

        public FlashDialog(string portName, string canNode, string fileName, long fileLength)
        {
            InitializeComponent();
            this.portName = portName;
            this.canNode = canNode;
            this.fileName = fileName;

            lblFile.Text = "Node " + canNode + ": " + Path.GetFileName(fileName) + " (" + (fileLength / 1024.0).ToString("0.0") + " KB)";
            lblStatus.Text = "Waiting...";
        }

        private async void FlashDialog_Shown(object sender, EventArgs e)
        {
            running = true;
            stopwatch.Start();
            timerElapsed.Start();

            // Awaiting keeps the UI thread free, so the timer, status updates and Cancel keep
            // working during the flash.
            await Task.Run(() => Flash());

            timerElapsed.Stop();
            stopwatch.Stop();
            running = false;
            // DialogResult is OK whatever the outcome; callers read Result and ErrorMsg instead.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Runs on the background task. Cancelling is honoured only up to the start of programming,
        /// because an interrupted programming leaves the node without firmware.
        /// </summary>
        private void Flash()
        {
            // Copies passed by ref, so the boot loading call may replace the node and fill in
            // bitrate and error text.
            string node = canNode;
            int bitrate = 0;
            string error = "";
            try
            {
                SetStatus("Setting node " + canNode + " into boot loading mode...");
                int result = FlashProvider.SetBootLoadingMode(portName, ref node, HardFlash, ref bitrate, ref error);
                // Any nonzero provider code is kept as Result together with the provider's error
                // text, and programming is not attempted.
                if (result != 0)
                {
                    Result = result;
                    ErrorMsg = error;
                    return;
                }

                // The cancel check and setting programming happen under one lock: a RequestCancel
                // either lands first and aborts here, or later and is ignored.
                lock (sync)
                {
                    if (cancelRequested)
                    {
                        Result = SEnums.eRc.aborted;
                        ErrorMsg = "";
                        return;
                    }
                    programming = true;
                }
                // BeginInvoke because this runs off the UI thread, where controls must not be
                // touched.
                BeginInvoke((Action)(() => btnCancel.Enabled = false));

                SetStatus("Programming node " + node + ", do not disconnect the dongle or switch off the device...");
                // Uses node as returned by SetBootLoadingMode, not the constructor's canNode.
                result = FlashProvider.StartFlashingDevice(portName, fileName, node, ref error);
                if (result != 0)
                {
                    Result = result;
                    ErrorMsg = error;
                    return;
                }
                Result = SEnums.eRc.ok;
                ErrorMsg = "";
            }
            catch (Exception ex)
            {
                // An exception in either step reports -1 with its message.
                Result = -1;
                ErrorMsg = ex.Message;
            }
        }

        private void SetStatus(string text)
        {
            BeginInvoke((Action)(() => lblStatus.Text = text));
        }

        private void RequestCancel()
        {
            lock (sync)
            {
                // Once programming has begun the request is dropped, leaving the button as Flash
                // set it.
                if (programming)
                    return;
                cancelRequested = true;
            }
            btnCancel.Enabled = false;
            lblStatus.Text = "Cancelling, waiting for the device...";
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            RequestCancel();
        }

        private void FlashDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The dialog stays open while the background task runs; it closes itself at the end.
            if (running)
            {
                // Esc and other close requests become a cancel request instead of closing.
                e.Cancel = true;
                RequestCancel();
            }
        }

        private void TimerElapsed_Tick(object sender, EventArgs e)
        {
            // Only minutes and seconds are shown, so the display wraps after 59:59.
            lblElapsed.Text = "Elapsed: " + stopwatch.Elapsed.ToString(@"mm\:ss");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblFile = new Label();
            this.lblStatus = new Label();
            this.lblElapsed = new Label();
            this.pbFlash = new ProgressBar();
            this.btnCancel = new Button();
            this.timerElapsed = new Timer(this.components);
            this.SuspendLayout();
            // 
            // lblFile
            // 
            this.lblFile.AutoEllipsis = true;
            this.lblFile.Location = new Point(12, 12);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new Size(400, 18);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoEllipsis = true;
            this.lblStatus.Location = new Point(12, 36);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(400, 32);
            // 
            // pbFlash
            // 
            this.pbFlash.Location = new Point(12, 74);
            this.pbFlash.MarqueeAnimationSpeed = 30;
            this.pbFlash.Name = "pbFlash";
            this.pbFlash.Size = new Size(400, 20);
            this.pbFlash.Style = ProgressBarStyle.Marquee;
            // 
            // lblElapsed
            // 
            this.lblElapsed.Location = new Point(12, 106);
            this.lblElapsed.Name = "lblElapsed";
            this.lblElapsed.Size = new Size(200, 18);
            this.lblElapsed.Text = "Elapsed: 00:00";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(337, 102);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.BtnCancel_Click);
            // 
            // timerElapsed
            // 
            this.timerElapsed.Interval = 1000;
            this.timerElapsed.Tick += new EventHandler(this.TimerElapsed_Tick);
            // 
            // FlashDialog
            // 
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(424, 139);
            this.ControlBox = false;
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.pbFlash);
            this.Controls.Add(this.lblElapsed);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FlashDialog";
            this.ShowInTaskbar = false;
            this.Text = "Flash software";
            this.FormClosing += new FormClosingEventHandler(this.FlashDialog_FormClosing);
            this.Shown += new EventHandler(this.FlashDialog_Shown);
            this.ResumeLayout(false);
        }
    }
}
