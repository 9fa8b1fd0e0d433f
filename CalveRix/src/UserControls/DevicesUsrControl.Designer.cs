namespace CalveRix.UserControls
{
    partial class DevicesUsrControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.myListView = new CalveRix.MyListView();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.pnlRecording = new System.Windows.Forms.Panel();
            this.lblRecording = new System.Windows.Forms.Label();
            this.pnlPlaying = new System.Windows.Forms.Panel();
            this.lblPlaying = new System.Windows.Forms.Label();
            this.pnlLoading = new System.Windows.Forms.Panel();
            this.progressLoading = new System.Windows.Forms.ProgressBar();
            this.lblLoading = new System.Windows.Forms.Label();
            this.pnlCompare = new System.Windows.Forms.Panel();
            this.lblCompareTitle = new System.Windows.Forms.Label();
            this.lblCompareFirst = new System.Windows.Forms.Label();
            this.lblCompareSecond = new System.Windows.Forms.Label();
            this.btnCompare = new System.Windows.Forms.Button();
            this.btnClearCompare = new System.Windows.Forms.Button();
            this.pnlSynch = new System.Windows.Forms.Panel();
            this.chkSynchNavigation = new System.Windows.Forms.CheckBox();
            this.pnlPolling = new System.Windows.Forms.Panel();
            this.lblPolling = new System.Windows.Forms.Label();
            this.nudPollingTime = new System.Windows.Forms.NumericUpDown();
            this.timerLoading = new System.Windows.Forms.Timer(this.components);
            this.pnlBottom.SuspendLayout();
            this.pnlRecording.SuspendLayout();
            this.pnlPlaying.SuspendLayout();
            this.pnlLoading.SuspendLayout();
            this.pnlCompare.SuspendLayout();
            this.pnlSynch.SuspendLayout();
            this.pnlPolling.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPollingTime)).BeginInit();
            this.SuspendLayout();
            // 
            // myListView
            // 
            this.myListView.AutoScroll = true;
            this.myListView.BackColor = System.Drawing.Color.White;
            this.myListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myListView.Location = new System.Drawing.Point(0, 0);
            this.myListView.Name = "myListView";
            this.myListView.Size = new System.Drawing.Size(370, 400);
            this.myListView.TabIndex = 0;
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlBottom.Controls.Add(this.pnlPolling);
            this.pnlBottom.Controls.Add(this.pnlSynch);
            this.pnlBottom.Controls.Add(this.pnlCompare);
            this.pnlBottom.Controls.Add(this.pnlLoading);
            this.pnlBottom.Controls.Add(this.pnlPlaying);
            this.pnlBottom.Controls.Add(this.pnlRecording);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 400);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(370, 137);
            this.pnlBottom.TabIndex = 1;
            // 
            // pnlRecording
            // 
            this.pnlRecording.BackColor = System.Drawing.Color.Red;
            this.pnlRecording.Controls.Add(this.lblRecording);
            this.pnlRecording.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRecording.Name = "pnlRecording";
            this.pnlRecording.Size = new System.Drawing.Size(370, 24);
            this.pnlRecording.TabIndex = 0;
            this.pnlRecording.Visible = false;
            // 
            // lblRecording
            // 
            this.lblRecording.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblRecording.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRecording.ForeColor = System.Drawing.Color.White;
            this.lblRecording.Name = "lblRecording";
            this.lblRecording.Text = "Recording";
            this.lblRecording.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlPlaying
            // 
            this.pnlPlaying.BackColor = System.Drawing.Color.ForestGreen;
            this.pnlPlaying.Controls.Add(this.lblPlaying);
            this.pnlPlaying.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPlaying.Name = "pnlPlaying";
            this.pnlPlaying.Size = new System.Drawing.Size(370, 24);
            this.pnlPlaying.TabIndex = 1;
            this.pnlPlaying.Visible = false;
            // 
            // lblPlaying
            // 
            this.lblPlaying.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPlaying.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPlaying.ForeColor = System.Drawing.Color.White;
            this.lblPlaying.Name = "lblPlaying";
            this.lblPlaying.Text = "Playing";
            this.lblPlaying.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlLoading
            // 
            this.pnlLoading.Controls.Add(this.progressLoading);
            this.pnlLoading.Controls.Add(this.lblLoading);
            this.pnlLoading.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLoading.Name = "pnlLoading";
            this.pnlLoading.Padding = new System.Windows.Forms.Padding(4, 0, 4, 4);
            this.pnlLoading.Size = new System.Drawing.Size(370, 40);
            this.pnlLoading.TabIndex = 2;
            this.pnlLoading.Visible = false;
            // 
            // progressLoading
            // 
            this.progressLoading.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressLoading.Name = "progressLoading";
            this.progressLoading.TabIndex = 1;
            // 
            // lblLoading
            // 
            this.lblLoading.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblLoading.Name = "lblLoading";
            this.lblLoading.Size = new System.Drawing.Size(362, 18);
            this.lblLoading.TabIndex = 0;
            this.lblLoading.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlCompare
            // 
            this.pnlCompare.Controls.Add(this.lblCompareTitle);
            this.pnlCompare.Controls.Add(this.lblCompareFirst);
            this.pnlCompare.Controls.Add(this.lblCompareSecond);
            this.pnlCompare.Controls.Add(this.btnCompare);
            this.pnlCompare.Controls.Add(this.btnClearCompare);
            this.pnlCompare.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCompare.Name = "pnlCompare";
            this.pnlCompare.Size = new System.Drawing.Size(370, 85);
            this.pnlCompare.TabIndex = 3;
            // 
            // lblCompareTitle
            // 
            this.lblCompareTitle.AutoSize = true;
            this.lblCompareTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCompareTitle.Location = new System.Drawing.Point(4, 4);
            this.lblCompareTitle.Name = "lblCompareTitle";
            this.lblCompareTitle.Text = "Compare (drag two nodes here)";
            // 
            // lblCompareFirst
            // 
            this.lblCompareFirst.AllowDrop = true;
            this.lblCompareFirst.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCompareFirst.BackColor = System.Drawing.Color.White;
            this.lblCompareFirst.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblCompareFirst.Location = new System.Drawing.Point(4, 22);
            this.lblCompareFirst.Name = "lblCompareFirst";
            this.lblCompareFirst.Size = new System.Drawing.Size(270, 20);
            this.lblCompareFirst.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCompareFirst.DragEnter += new System.Windows.Forms.DragEventHandler(this.LblCompare_DragEnter);
            this.lblCompareFirst.DragDrop += new System.Windows.Forms.DragEventHandler(this.LblCompare_DragDrop);
            // 
            // lblCompareSecond
            // 
            this.lblCompareSecond.AllowDrop = true;
            this.lblCompareSecond.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCompareSecond.BackColor = System.Drawing.Color.White;
            this.lblCompareSecond.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblCompareSecond.Location = new System.Drawing.Point(4, 46);
            this.lblCompareSecond.Name = "lblCompareSecond";
            this.lblCompareSecond.Size = new System.Drawing.Size(270, 20);
            this.lblCompareSecond.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCompareSecond.DragEnter += new System.Windows.Forms.DragEventHandler(this.LblCompare_DragEnter);
            this.lblCompareSecond.DragDrop += new System.Windows.Forms.DragEventHandler(this.LblCompare_DragDrop);
            // 
            // btnCompare
            // 
            this.btnCompare.Enabled = false;
            this.btnCompare.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCompare.Location = new System.Drawing.Point(280, 21);
            this.btnCompare.Name = "btnCompare";
            this.btnCompare.Size = new System.Drawing.Size(80, 22);
            this.btnCompare.TabIndex = 0;
            this.btnCompare.Text = "Compare";
            this.btnCompare.UseVisualStyleBackColor = true;
            this.btnCompare.Click += new System.EventHandler(this.BtnCompare_Click);
            // 
            // btnClearCompare
            // 
            this.btnClearCompare.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearCompare.Location = new System.Drawing.Point(280, 45);
            this.btnClearCompare.Name = "btnClearCompare";
            this.btnClearCompare.Size = new System.Drawing.Size(80, 22);
            this.btnClearCompare.TabIndex = 1;
            this.btnClearCompare.Text = "Clear";
            this.btnClearCompare.UseVisualStyleBackColor = true;
            this.btnClearCompare.Click += new System.EventHandler(this.BtnClearCompare_Click);
            // 
            // pnlSynch
            // 
            this.pnlSynch.Controls.Add(this.chkSynchNavigation);
            this.pnlSynch.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSynch.Name = "pnlSynch";
            this.pnlSynch.Size = new System.Drawing.Size(370, 26);
            this.pnlSynch.TabIndex = 4;
            // 
            // chkSynchNavigation
            // 
            this.chkSynchNavigation.AutoSize = true;
            this.chkSynchNavigation.Location = new System.Drawing.Point(6, 4);
            this.chkSynchNavigation.Name = "chkSynchNavigation";
            this.chkSynchNavigation.TabIndex = 0;
            this.chkSynchNavigation.Text = "Synchronise navigation";
            this.chkSynchNavigation.UseVisualStyleBackColor = true;
            // 
            // pnlPolling
            // 
            this.pnlPolling.Controls.Add(this.lblPolling);
            this.pnlPolling.Controls.Add(this.nudPollingTime);
            this.pnlPolling.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPolling.Name = "pnlPolling";
            this.pnlPolling.Size = new System.Drawing.Size(370, 28);
            this.pnlPolling.TabIndex = 5;
            this.pnlPolling.Visible = false;
            // 
            // lblPolling
            // 
            this.lblPolling.AutoSize = true;
            this.lblPolling.Location = new System.Drawing.Point(4, 7);
            this.lblPolling.Name = "lblPolling";
            this.lblPolling.Text = "Polling time (ms)";
            // 
            // nudPollingTime
            // 
            this.nudPollingTime.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.nudPollingTime.Location = new System.Drawing.Point(120, 4);
            this.nudPollingTime.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nudPollingTime.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            this.nudPollingTime.Name = "nudPollingTime";
            this.nudPollingTime.Size = new System.Drawing.Size(80, 20);
            this.nudPollingTime.TabIndex = 0;
            this.nudPollingTime.Value = new decimal(new int[] { 100, 0, 0, 0 });
            this.nudPollingTime.ValueChanged += new System.EventHandler(this.NudPollingTime_ValueChanged);
            // 
            // timerLoading
            // 
            this.timerLoading.Interval = 100;
            this.timerLoading.Tick += new System.EventHandler(this.TimerLoading_Tick);
            // 
            // DevicesUsrControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.myListView);
            this.Controls.Add(this.pnlBottom);
            this.Name = "DevicesUsrControl";
            this.Size = new System.Drawing.Size(370, 537);
            this.pnlBottom.ResumeLayout(false);
            this.pnlRecording.ResumeLayout(false);
            this.pnlPlaying.ResumeLayout(false);
            this.pnlLoading.ResumeLayout(false);
            this.pnlCompare.ResumeLayout(false);
            this.pnlCompare.PerformLayout();
            this.pnlSynch.ResumeLayout(false);
            this.pnlSynch.PerformLayout();
            this.pnlPolling.ResumeLayout(false);
            this.pnlPolling.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPollingTime)).EndInit();
            this.ResumeLayout(false);
        }

        private CalveRix.MyListView myListView;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlRecording;
        private System.Windows.Forms.Label lblRecording;
        private System.Windows.Forms.Panel pnlPlaying;
        private System.Windows.Forms.Label lblPlaying;
        private System.Windows.Forms.Panel pnlLoading;
        private System.Windows.Forms.ProgressBar progressLoading;
        private System.Windows.Forms.Label lblLoading;
        private System.Windows.Forms.Panel pnlCompare;
        private System.Windows.Forms.Label lblCompareTitle;
        private System.Windows.Forms.Label lblCompareFirst;
        private System.Windows.Forms.Label lblCompareSecond;
        private System.Windows.Forms.Button btnCompare;
        private System.Windows.Forms.Button btnClearCompare;
        private System.Windows.Forms.Panel pnlSynch;
        private System.Windows.Forms.CheckBox chkSynchNavigation;
        private System.Windows.Forms.Panel pnlPolling;
        private System.Windows.Forms.Label lblPolling;
        private System.Windows.Forms.NumericUpDown nudPollingTime;
        private System.Windows.Forms.Timer timerLoading;
    }
}
