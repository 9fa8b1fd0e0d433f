namespace CalveRix.UserControls
{
    partial class AdvLiveDataTableUsrControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.lblLine = new System.Windows.Forms.Label();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.pnlTransmit = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlReceive = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblLineHor3 = new System.Windows.Forms.Label();
            this.lblLineHor = new System.Windows.Forms.Label();
            this.lblLIneHor2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblLine
            // 
            this.lblLine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblLine.Location = new System.Drawing.Point(0, 343);
            this.lblLine.Name = "lblLine";
            this.lblLine.Size = new System.Drawing.Size(607, 1);
            this.lblLine.TabIndex = 12;
            // 
            // pnlMain
            // 
            this.pnlMain.AutoScroll = true;
            this.pnlMain.Controls.Add(this.splitContainer1);
            this.pnlMain.Controls.Add(this.lblLineHor3);
            this.pnlMain.Controls.Add(this.lblLineHor);
            this.pnlMain.Controls.Add(this.lblLIneHor2);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 26);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(607, 317);
            this.pnlMain.TabIndex = 27;
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.LightGray;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.Color.White;
            this.splitContainer1.Panel1.Controls.Add(this.pnlTransmit);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pnlReceive);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            this.splitContainer1.Size = new System.Drawing.Size(607, 314);
            this.splitContainer1.SplitterDistance = 156;
            this.splitContainer1.TabIndex = 24;
            // 
            // pnlTransmit
            // 
            this.pnlTransmit.AllowDrop = true;
            this.pnlTransmit.AutoScroll = true;
            this.pnlTransmit.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlTransmit.BackColor = System.Drawing.Color.White;
            this.pnlTransmit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTransmit.Location = new System.Drawing.Point(0, 24);
            this.pnlTransmit.Name = "pnlTransmit";
            this.pnlTransmit.Size = new System.Drawing.Size(607, 132);
            this.pnlTransmit.TabIndex = 1;
            this.pnlTransmit.DragDrop += new System.Windows.Forms.DragEventHandler(this.PnlTransmit_DragDrop);
            this.pnlTransmit.DragEnter += new System.Windows.Forms.DragEventHandler(this.PnlTransmit_DragEnter);
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(607, 24);
            this.label2.TabIndex = 2;
            this.label2.Text = "Transmit PDO";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlReceive
            // 
            this.pnlReceive.AllowDrop = true;
            this.pnlReceive.AutoScroll = true;
            this.pnlReceive.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlReceive.BackColor = System.Drawing.Color.White;
            this.pnlReceive.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlReceive.Location = new System.Drawing.Point(0, 24);
            this.pnlReceive.Name = "pnlReceive";
            this.pnlReceive.Size = new System.Drawing.Size(607, 130);
            this.pnlReceive.TabIndex = 0;
            this.pnlReceive.DragDrop += new System.Windows.Forms.DragEventHandler(this.PnlReceive_DragDrop);
            this.pnlReceive.DragEnter += new System.Windows.Forms.DragEventHandler(this.PnlReceive_DragEnter);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.White;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(607, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "Receive PDO";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblLineHor3
            // 
            this.lblLineHor3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblLineHor3.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblLineHor3.Location = new System.Drawing.Point(0, 2);
            this.lblLineHor3.Name = "lblLineHor3";
            this.lblLineHor3.Size = new System.Drawing.Size(607, 1);
            this.lblLineHor3.TabIndex = 23;
            // 
            // lblLineHor
            // 
            this.lblLineHor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblLineHor.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblLineHor.Location = new System.Drawing.Point(0, 1);
            this.lblLineHor.Name = "lblLineHor";
            this.lblLineHor.Size = new System.Drawing.Size(607, 1);
            this.lblLineHor.TabIndex = 21;
            // 
            // lblLIneHor2
            // 
            this.lblLIneHor2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblLIneHor2.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblLIneHor2.Location = new System.Drawing.Point(0, 0);
            this.lblLIneHor2.Name = "lblLIneHor2";
            this.lblLIneHor2.Size = new System.Drawing.Size(607, 1);
            this.lblLIneHor2.TabIndex = 22;
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(0, 344);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(607, 35);
            this.label4.TabIndex = 28;
            this.label4.Text = "To monitor a variable drag it from the list on the right and drop in the space above";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // AdvLiveDataTableUsrControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.lblLine);
            this.Controls.Add(this.label4);
            this.Name = "AdvLiveDataTableUsrControl";
            this.Size = new System.Drawing.Size(607, 379);
            this.Resize += new System.EventHandler(this.AdvLiveDataTableUsrControl_Resize);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.lblLine, 0);
            this.Controls.SetChildIndex(this.pnlMain, 0);
            this.pnlMain.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblLine;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel pnlTransmit;
        private System.Windows.Forms.Panel pnlReceive;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblLineHor;
        private System.Windows.Forms.Label lblLIneHor2;
        private System.Windows.Forms.Label lblLineHor3;
        private System.Windows.Forms.SplitContainer splitContainer1;
    }
}
