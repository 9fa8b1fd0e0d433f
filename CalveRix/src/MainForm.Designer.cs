namespace CalveRix
{
    partial class MainForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.PnlLeft = new System.Windows.Forms.Panel();
            this.btnFlashing = new System.Windows.Forms.Button();
            this.btnGraph = new System.Windows.Forms.Button();
            this.btnLogViewer = new System.Windows.Forms.Button();
            this.btnNetworkTrace = new System.Windows.Forms.Button();
            this.btnAdvLiveData = new System.Windows.Forms.Button();
            this.btnLiveData = new System.Windows.Forms.Button();
            this.btnPdo = new System.Windows.Forms.Button();
            this.btnParameters = new System.Windows.Forms.Button();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.lblMessage = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblAuthLevel = new System.Windows.Forms.Label();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.menuUsrControl = new MenuUsrControl();
            this.PnlLeft.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // PnlLeft
            // 
            this.PnlLeft.BackColor = System.Drawing.SystemColors.Control;
            this.PnlLeft.Controls.Add(this.btnFlashing);
            this.PnlLeft.Controls.Add(this.btnGraph);
            this.PnlLeft.Controls.Add(this.btnLogViewer);
            this.PnlLeft.Controls.Add(this.btnNetworkTrace);
            this.PnlLeft.Controls.Add(this.btnAdvLiveData);
            this.PnlLeft.Controls.Add(this.btnLiveData);
            this.PnlLeft.Controls.Add(this.btnPdo);
            this.PnlLeft.Controls.Add(this.btnParameters);
            this.PnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.PnlLeft.Location = new System.Drawing.Point(0, 53);
            this.PnlLeft.Margin = new System.Windows.Forms.Padding(0);
            this.PnlLeft.Name = "PnlLeft";
            this.PnlLeft.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.PnlLeft.Size = new System.Drawing.Size(128, 839);
            this.PnlLeft.TabIndex = 3;
            // 
            // btnFlashing
            // 
            this.btnFlashing.BackColor = System.Drawing.Color.Transparent;
            this.btnFlashing.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnFlashing.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnFlashing.FlatAppearance.BorderSize = 0;
            this.btnFlashing.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFlashing.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFlashing.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnFlashing.Image = global::CalveRix.Properties.Resources.flashboard;
            this.btnFlashing.Location = new System.Drawing.Point(0, 682);
            this.btnFlashing.Name = "btnFlashing";
            this.btnFlashing.Size = new System.Drawing.Size(128, 92);
            this.btnFlashing.TabIndex = 10;
            this.btnFlashing.Text = "Flash Software";
            this.btnFlashing.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnFlashing.UseVisualStyleBackColor = false;
            this.btnFlashing.Click += new System.EventHandler(this.BtnFlash_Click);
            // 
            // btnGraph
            // 
            this.btnGraph.BackColor = System.Drawing.Color.Transparent;
            this.btnGraph.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnGraph.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnGraph.FlatAppearance.BorderSize = 0;
            this.btnGraph.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnGraph.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnGraph.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnGraph.Image = global::CalveRix.Properties.Resources.graph;
            this.btnGraph.Location = new System.Drawing.Point(0, 576);
            this.btnGraph.Name = "btnGraph";
            this.btnGraph.Size = new System.Drawing.Size(128, 106);
            this.btnGraph.TabIndex = 7;
            this.btnGraph.Text = "Graph";
            this.btnGraph.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnGraph.UseVisualStyleBackColor = false;
            this.btnGraph.Click += new System.EventHandler(this.BtnGraph_Click);
            // 
            // btnLogViewer
            // 
            this.btnLogViewer.BackColor = System.Drawing.Color.Transparent;
            this.btnLogViewer.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLogViewer.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnLogViewer.FlatAppearance.BorderSize = 0;
            this.btnLogViewer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLogViewer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLogViewer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnLogViewer.Image = global::CalveRix.Properties.Resources.faultlog;
            this.btnLogViewer.Location = new System.Drawing.Point(0, 484);
            this.btnLogViewer.Name = "btnLogViewer";
            this.btnLogViewer.Size = new System.Drawing.Size(128, 92);
            this.btnLogViewer.TabIndex = 6;
            this.btnLogViewer.Text = "Fault Log Viewer";
            this.btnLogViewer.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnLogViewer.UseVisualStyleBackColor = false;
            this.btnLogViewer.Click += new System.EventHandler(this.BtnLogViewer_Click);
            // 
            // btnNetworkTrace
            // 
            this.btnNetworkTrace.BackColor = System.Drawing.Color.Transparent;
            this.btnNetworkTrace.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnNetworkTrace.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnNetworkTrace.FlatAppearance.BorderSize = 0;
            this.btnNetworkTrace.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNetworkTrace.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNetworkTrace.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnNetworkTrace.Image = global::CalveRix.Properties.Resources.nettrace;
            this.btnNetworkTrace.Location = new System.Drawing.Point(0, 384);
            this.btnNetworkTrace.Name = "btnNetworkTrace";
            this.btnNetworkTrace.Size = new System.Drawing.Size(128, 100);
            this.btnNetworkTrace.TabIndex = 9;
            this.btnNetworkTrace.Text = "CAN Network Trace";
            this.btnNetworkTrace.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnNetworkTrace.UseVisualStyleBackColor = false;
            this.btnNetworkTrace.Click += new System.EventHandler(this.BtnNetworkTrace_Click);
            // 
            // btnAdvLiveData
            // 
            this.btnAdvLiveData.BackColor = System.Drawing.Color.Transparent;
            this.btnAdvLiveData.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAdvLiveData.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnAdvLiveData.FlatAppearance.BorderSize = 0;
            this.btnAdvLiveData.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAdvLiveData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAdvLiveData.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnAdvLiveData.Image = ((System.Drawing.Image)(resources.GetObject("btnAdvLiveData.Image")));
            this.btnAdvLiveData.Location = new System.Drawing.Point(0, 284);
            this.btnAdvLiveData.Name = "btnAdvLiveData";
            this.btnAdvLiveData.Size = new System.Drawing.Size(128, 100);
            this.btnAdvLiveData.TabIndex = 8;
            this.btnAdvLiveData.Text = "Advanced Live Data";
            this.btnAdvLiveData.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnAdvLiveData.UseVisualStyleBackColor = false;
            this.btnAdvLiveData.Click += new System.EventHandler(this.BtnAdvLiveData_Click);
            // 
            // btnLiveData
            // 
            this.btnLiveData.BackColor = System.Drawing.Color.Transparent;
            this.btnLiveData.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLiveData.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnLiveData.FlatAppearance.BorderSize = 0;
            this.btnLiveData.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLiveData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLiveData.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnLiveData.Image = global::CalveRix.Properties.Resources.livedata;
            this.btnLiveData.Location = new System.Drawing.Point(0, 184);
            this.btnLiveData.Name = "btnLiveData";
            this.btnLiveData.Size = new System.Drawing.Size(128, 100);
            this.btnLiveData.TabIndex = 5;
            this.btnLiveData.Text = "Live Data";
            this.btnLiveData.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnLiveData.UseVisualStyleBackColor = false;
            this.btnLiveData.Click += new System.EventHandler(this.BtnLiveData_Click);
            // 
            // btnPdo
            // 
            this.btnPdo.BackColor = System.Drawing.Color.Transparent;
            this.btnPdo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnPdo.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnPdo.FlatAppearance.BorderSize = 0;
            this.btnPdo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPdo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPdo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnPdo.Image = ((System.Drawing.Image)(resources.GetObject("btnPdo.Image")));
            this.btnPdo.Location = new System.Drawing.Point(0, 92);
            this.btnPdo.Name = "btnPdo";
            this.btnPdo.Size = new System.Drawing.Size(128, 92);
            this.btnPdo.TabIndex = 4;
            this.btnPdo.Text = "PDO Configurator";
            this.btnPdo.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnPdo.UseVisualStyleBackColor = false;
            this.btnPdo.Click += new System.EventHandler(this.BtnPdo_Click);
            // 
            // btnParameters
            // 
            this.btnParameters.BackColor = System.Drawing.Color.Transparent;
            this.btnParameters.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnParameters.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnParameters.FlatAppearance.BorderSize = 0;
            this.btnParameters.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnParameters.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnParameters.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnParameters.Image = ((System.Drawing.Image)(resources.GetObject("btnParameters.Image")));
            this.btnParameters.Location = new System.Drawing.Point(0, 0);
            this.btnParameters.Name = "btnParameters";
            this.btnParameters.Size = new System.Drawing.Size(128, 92);
            this.btnParameters.TabIndex = 4;
            this.btnParameters.Text = "Parameters";
            this.btnParameters.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnParameters.UseVisualStyleBackColor = false;
            this.btnParameters.Click += new System.EventHandler(this.BtnParameters_Click);
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.SystemColors.Control;
            this.pnlBottom.Controls.Add(this.lblMessage);
            this.pnlBottom.Controls.Add(this.label1);
            this.pnlBottom.Controls.Add(this.lblAuthLevel);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(128, 862);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(1140, 30);
            this.pnlBottom.TabIndex = 2;
            // 
            // lblMessage
            // 
            this.lblMessage.BackColor = System.Drawing.SystemColors.Control;
            this.lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(0, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.lblMessage.Size = new System.Drawing.Size(961, 30);
            this.lblMessage.TabIndex = 5;
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Right;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(961, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 30);
            this.label1.TabIndex = 4;
            this.label1.Text = "Authorization level :";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblAuthLevel
            // 
            this.lblAuthLevel.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblAuthLevel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAuthLevel.Location = new System.Drawing.Point(1105, 0);
            this.lblAuthLevel.Name = "lblAuthLevel";
            this.lblAuthLevel.Size = new System.Drawing.Size(35, 30);
            this.lblAuthLevel.TabIndex = 3;
            this.lblAuthLevel.Text = "0";
            this.lblAuthLevel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlMain
            // 
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(128, 53);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(1140, 809);
            this.pnlMain.TabIndex = 4;
            // 
            // menuUsrControl
            // 
            this.menuUsrControl.BackColor = System.Drawing.Color.White;
            this.menuUsrControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.menuUsrControl.Location = new System.Drawing.Point(0, 0);
            this.menuUsrControl.Name = "menuUsrControl";
            this.menuUsrControl.Size = new System.Drawing.Size(1268, 53);
            this.menuUsrControl.TabIndex = 5;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1268, 892);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.PnlLeft);
            this.Controls.Add(this.menuUsrControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RENVAREL Configurator";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.PnlLeft.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel PnlLeft;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Button btnParameters;
        private System.Windows.Forms.Button btnPdo;
        private MenuUsrControl menuUsrControl;
        private System.Windows.Forms.Button btnLiveData;
        private System.Windows.Forms.Button btnLogViewer;
        private System.Windows.Forms.Button btnGraph;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblAuthLevel;
        private System.Windows.Forms.Button btnAdvLiveData;
        private System.Windows.Forms.Button btnNetworkTrace;
        private System.Windows.Forms.Button btnFlashing;
    }
}
