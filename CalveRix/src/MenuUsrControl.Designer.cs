namespace CalveRix
{
    partial class MenuUsrControl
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
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsBtnOpen = new System.Windows.Forms.ToolStripButton();
            this.tsBtnSaveAll = new System.Windows.Forms.ToolStripButton();
            this.tsBtnTileVertical = new System.Windows.Forms.ToolStripButton();
            this.tsBtnTileHorizontal = new System.Windows.Forms.ToolStripButton();
            this.tsBtnGrid = new System.Windows.Forms.ToolStripButton();
            this.tsBtnConnect = new System.Windows.Forms.ToolStripButton();
            this.tsBtnScan = new System.Windows.Forms.ToolStripButton();
            this.tsCmbProtocol = new System.Windows.Forms.ToolStripComboBox();
            this.tsBtnRec = new System.Windows.Forms.ToolStripButton();
            this.tsBtnPause = new System.Windows.Forms.ToolStripButton();
            this.tsBtnStop = new System.Windows.Forms.ToolStripButton();
            this.tsBtnPlay = new System.Windows.Forms.ToolStripButton();
            this.tsBtnStopPlay = new System.Windows.Forms.ToolStripButton();
            this.tsBtnOperational = new System.Windows.Forms.ToolStripButton();
            this.tsBtnPreOperational = new System.Windows.Forms.ToolStripButton();
            this.tsBtnCsv = new System.Windows.Forms.ToolStripButton();
            this.tsBtnScreenShot = new System.Windows.Forms.ToolStripButton();
            this.tsBtnExportEds = new System.Windows.Forms.ToolStripButton();
            this.tsLblConnected = new System.Windows.Forms.ToolStripLabel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.AutoSize = false;
            this.toolStrip.BackColor = System.Drawing.Color.White;
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnOpen,
            this.tsBtnSaveAll,
            this.tsBtnTileVertical,
            this.tsBtnTileHorizontal,
            this.tsBtnGrid,
            this.tsBtnConnect,
            this.tsBtnScan,
            this.tsCmbProtocol,
            this.tsBtnRec,
            this.tsBtnPause,
            this.tsBtnStop,
            this.tsBtnPlay,
            this.tsBtnStopPlay,
            this.tsBtnOperational,
            this.tsBtnPreOperational,
            this.tsBtnCsv,
            this.tsBtnScreenShot,
            this.tsBtnExportEds,
            this.tsLblConnected});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.toolStrip.Size = new System.Drawing.Size(1268, 53);
            this.toolStrip.TabIndex = 0;
            // 
            // tsBtnOpen
            // 
            this.tsBtnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnOpen.Name = "tsBtnOpen";
            this.tsBtnOpen.Text = "Open";
            this.tsBtnOpen.Click += new System.EventHandler(this.TsBtnOpen_Click);
            // 
            // tsBtnSaveAll
            // 
            this.tsBtnSaveAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnSaveAll.Name = "tsBtnSaveAll";
            this.tsBtnSaveAll.Text = "Save all";
            this.tsBtnSaveAll.Click += new System.EventHandler(this.TsBtnSaveAll_Click);
            // 
            // tsBtnTileVertical
            // 
            this.tsBtnTileVertical.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnTileVertical.Name = "tsBtnTileVertical";
            this.tsBtnTileVertical.Text = "Tile vertical";
            this.tsBtnTileVertical.Click += new System.EventHandler(this.TsBtnTileVertical_Click);
            // 
            // tsBtnTileHorizontal
            // 
            this.tsBtnTileHorizontal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnTileHorizontal.Name = "tsBtnTileHorizontal";
            this.tsBtnTileHorizontal.Text = "Tile horizontal";
            this.tsBtnTileHorizontal.Click += new System.EventHandler(this.TsBtnTileHorizontal_Click);
            // 
            // tsBtnGrid
            // 
            this.tsBtnGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnGrid.Name = "tsBtnGrid";
            this.tsBtnGrid.Text = "Grid";
            this.tsBtnGrid.Click += new System.EventHandler(this.TsBtnGrid_Click);
            // 
            // tsBtnConnect
            // 
            this.tsBtnConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnConnect.Name = "tsBtnConnect";
            this.tsBtnConnect.Text = "Connect";
            this.tsBtnConnect.Click += new System.EventHandler(this.TsBtnConnect_Click);
            // 
            // tsBtnScan
            // 
            this.tsBtnScan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnScan.Name = "tsBtnScan";
            this.tsBtnScan.Text = "Scan";
            this.tsBtnScan.Click += new System.EventHandler(this.TsBtnScan_Click);
            // 
            // tsCmbProtocol
            // 
            this.tsCmbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tsCmbProtocol.Items.AddRange(new object[] {
            "Auto",
            "DCOM",
            "Classic"});
            this.tsCmbProtocol.Name = "tsCmbProtocol";
            this.tsCmbProtocol.Size = new System.Drawing.Size(90, 53);
            this.tsCmbProtocol.ToolTipText = "Scan protocol";
            this.tsCmbProtocol.SelectedIndexChanged += new System.EventHandler(this.TsCmbProtocol_SelectedIndexChanged);
            // 
            // tsBtnRec
            // 
            this.tsBtnRec.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnRec.Name = "tsBtnRec";
            this.tsBtnRec.Text = "Rec";
            this.tsBtnRec.Click += new System.EventHandler(this.TsBtnRec_Click);
            // 
            // tsBtnPause
            // 
            this.tsBtnPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnPause.Name = "tsBtnPause";
            this.tsBtnPause.Text = "Pause";
            this.tsBtnPause.Enabled = false;
            this.tsBtnPause.Click += new System.EventHandler(this.TsBtnPause_Click);
            // 
            // tsBtnStop
            // 
            this.tsBtnStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnStop.Name = "tsBtnStop";
            this.tsBtnStop.Text = "Stop";
            this.tsBtnStop.Enabled = false;
            this.tsBtnStop.Click += new System.EventHandler(this.TsBtnStop_Click);
            // 
            // tsBtnPlay
            // 
            this.tsBtnPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnPlay.Name = "tsBtnPlay";
            this.tsBtnPlay.Text = "Play";
            this.tsBtnPlay.Click += new System.EventHandler(this.TsBtnPlay_Click);
            // 
            // tsBtnStopPlay
            // 
            this.tsBtnStopPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnStopPlay.Name = "tsBtnStopPlay";
            this.tsBtnStopPlay.Text = "Stop play";
            this.tsBtnStopPlay.Enabled = false;
            this.tsBtnStopPlay.Click += new System.EventHandler(this.TsBtnStopPlay_Click);
            // 
            // tsBtnOperational
            // 
            this.tsBtnOperational.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnOperational.Name = "tsBtnOperational";
            this.tsBtnOperational.Text = "Operational";
            this.tsBtnOperational.Click += new System.EventHandler(this.TsBtnOperational_Click);
            // 
            // tsBtnPreOperational
            // 
            this.tsBtnPreOperational.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnPreOperational.Name = "tsBtnPreOperational";
            this.tsBtnPreOperational.Text = "Pre-operational";
            this.tsBtnPreOperational.Click += new System.EventHandler(this.TsBtnPreOperational_Click);
            // 
            // tsBtnCsv
            // 
            this.tsBtnCsv.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnCsv.Name = "tsBtnCsv";
            this.tsBtnCsv.Text = "CSV";
            this.tsBtnCsv.Click += new System.EventHandler(this.TsBtnCsv_Click);
            // 
            // tsBtnScreenShot
            // 
            this.tsBtnScreenShot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnScreenShot.Name = "tsBtnScreenShot";
            this.tsBtnScreenShot.Text = "Screenshot";
            this.tsBtnScreenShot.Click += new System.EventHandler(this.TsBtnScreenShot_Click);
            // 
            // tsBtnExportEds
            // 
            this.tsBtnExportEds.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnExportEds.Name = "tsBtnExportEds";
            this.tsBtnExportEds.Text = "Export EDS";
            this.tsBtnExportEds.Click += new System.EventHandler(this.TsBtnExportEds_Click);
            // 
            // tsLblConnected
            // 
            this.tsLblConnected.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsLblConnected.ForeColor = System.Drawing.Color.Red;
            this.tsLblConnected.Name = "tsLblConnected";
            this.tsLblConnected.Text = "Not connected";
            // 
            // MenuUsrControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.toolStrip);
            this.Name = "MenuUsrControl";
            this.Size = new System.Drawing.Size(1268, 53);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton tsBtnOpen;
        private System.Windows.Forms.ToolStripButton tsBtnSaveAll;
        private System.Windows.Forms.ToolStripButton tsBtnTileVertical;
        private System.Windows.Forms.ToolStripButton tsBtnTileHorizontal;
        private System.Windows.Forms.ToolStripButton tsBtnGrid;
        private System.Windows.Forms.ToolStripButton tsBtnConnect;
        private System.Windows.Forms.ToolStripButton tsBtnScan;
        private System.Windows.Forms.ToolStripComboBox tsCmbProtocol;
        private System.Windows.Forms.ToolStripButton tsBtnRec;
        private System.Windows.Forms.ToolStripButton tsBtnPause;
        private System.Windows.Forms.ToolStripButton tsBtnStop;
        private System.Windows.Forms.ToolStripButton tsBtnPlay;
        private System.Windows.Forms.ToolStripButton tsBtnStopPlay;
        private System.Windows.Forms.ToolStripButton tsBtnOperational;
        private System.Windows.Forms.ToolStripButton tsBtnPreOperational;
        private System.Windows.Forms.ToolStripButton tsBtnCsv;
        private System.Windows.Forms.ToolStripButton tsBtnScreenShot;
        private System.Windows.Forms.ToolStripButton tsBtnExportEds;
        private System.Windows.Forms.ToolStripLabel tsLblConnected;
    }
}
