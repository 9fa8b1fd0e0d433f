namespace CalveRix
{
    partial class MyListView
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
            this.lblOpenOffline = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.pnlOfflineHeader = new System.Windows.Forms.Panel();
            this.pnlOffline = new System.Windows.Forms.Panel();
            this.pnlOnlineHeader = new System.Windows.Forms.Panel();
            this.lblOpenOnline = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlOnline = new System.Windows.Forms.Panel();
            this.pnlOfflineHeader.SuspendLayout();
            this.pnlOnlineHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblOpenOffline
            // 
            this.lblOpenOffline.BackColor = System.Drawing.Color.Transparent;
            this.lblOpenOffline.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.lblOpenOffline.Location = new System.Drawing.Point(0, 0);
            this.lblOpenOffline.Name = "lblOpenOffline";
            this.lblOpenOffline.Size = new System.Drawing.Size(27, 30);
            this.lblOpenOffline.TabIndex = 1;
            this.lblOpenOffline.Text = "4";
            this.lblOpenOffline.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblOpenOffline.Click += new System.EventHandler(this.LblOpenOffline_Click);
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(115)))), ((int)(((byte)(181)))));
            this.lblDescription.Location = new System.Drawing.Point(24, 8);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(147, 16);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "OFFLINE (DCF files)";
            this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlOfflineHeader
            // 
            this.pnlOfflineHeader.Controls.Add(this.lblOpenOffline);
            this.pnlOfflineHeader.Controls.Add(this.lblDescription);
            this.pnlOfflineHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlOfflineHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlOfflineHeader.Name = "pnlOfflineHeader";
            this.pnlOfflineHeader.Size = new System.Drawing.Size(272, 32);
            this.pnlOfflineHeader.TabIndex = 3;
            // 
            // pnlOffline
            // 
            this.pnlOffline.AutoSize = true;
            this.pnlOffline.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlOffline.Location = new System.Drawing.Point(0, 32);
            this.pnlOffline.Name = "pnlOffline";
            this.pnlOffline.Size = new System.Drawing.Size(272, 0);
            this.pnlOffline.TabIndex = 4;
            // 
            // pnlOnlineHeader
            // 
            this.pnlOnlineHeader.Controls.Add(this.lblOpenOnline);
            this.pnlOnlineHeader.Controls.Add(this.label2);
            this.pnlOnlineHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlOnlineHeader.Location = new System.Drawing.Point(0, 32);
            this.pnlOnlineHeader.Name = "pnlOnlineHeader";
            this.pnlOnlineHeader.Size = new System.Drawing.Size(272, 32);
            this.pnlOnlineHeader.TabIndex = 5;
            // 
            // lblOpenOnline
            // 
            this.lblOpenOnline.BackColor = System.Drawing.Color.Transparent;
            this.lblOpenOnline.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.lblOpenOnline.Location = new System.Drawing.Point(0, 0);
            this.lblOpenOnline.Name = "lblOpenOnline";
            this.lblOpenOnline.Size = new System.Drawing.Size(27, 30);
            this.lblOpenOnline.TabIndex = 1;
            this.lblOpenOnline.Text = "4";
            this.lblOpenOnline.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblOpenOnline.Click += new System.EventHandler(this.LblOpenOnline_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.ForestGreen;
            this.label2.Location = new System.Drawing.Point(24, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(134, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "ONLINE (Devices)";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlOnline
            // 
            this.pnlOnline.AutoSize = true;
            this.pnlOnline.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlOnline.Location = new System.Drawing.Point(0, 64);
            this.pnlOnline.Name = "pnlOnline";
            this.pnlOnline.Size = new System.Drawing.Size(272, 0);
            this.pnlOnline.TabIndex = 6;
            // 
            // MyListView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlOnline);
            this.Controls.Add(this.pnlOnlineHeader);
            this.Controls.Add(this.pnlOffline);
            this.Controls.Add(this.pnlOfflineHeader);
            this.Name = "MyListView";
            this.Size = new System.Drawing.Size(272, 593);
            this.pnlOfflineHeader.ResumeLayout(false);
            this.pnlOfflineHeader.PerformLayout();
            this.pnlOnlineHeader.ResumeLayout(false);
            this.pnlOnlineHeader.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblOpenOffline;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Panel pnlOfflineHeader;
        private System.Windows.Forms.Panel pnlOffline;
        private System.Windows.Forms.Panel pnlOnlineHeader;
        private System.Windows.Forms.Label lblOpenOnline;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pnlOnline;
    }
}
