namespace CalveRix.UserControls
{
    partial class PdoDetailsUsrControl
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
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.treePdo = new System.Windows.Forms.TreeView();
            this.cmbIdType = new System.Windows.Forms.ComboBox();
            this.lblIdType = new System.Windows.Forms.Label();
            this.dgvMapping = new System.Windows.Forms.DataGridView();
            this.colIndex = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colBytes = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colBytePos = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnRemove = new System.Windows.Forms.Button();
            this.lblBytes = new System.Windows.Forms.Label();
            this.pnlDetails = new System.Windows.Forms.Panel();
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.lblFrameType = new System.Windows.Forms.Label();
            this.cmbFrameType = new System.Windows.Forms.ComboBox();
            this.lblCobId = new System.Windows.Forms.Label();
            this.txtCobId = new System.Windows.Forms.TextBox();
            this.lblTransmissionType = new System.Windows.Forms.Label();
            this.nudTransmissionType = new System.Windows.Forms.NumericUpDown();
            this.lblTimer = new System.Windows.Forms.Label();
            this.nudTimer = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMapping)).BeginInit();
            this.pnlBottom.SuspendLayout();
            this.pnlDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTransmissionType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTimer)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.BackColor = System.Drawing.Color.LightGray;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 26);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.BackColor = System.Drawing.Color.White;
            this.splitContainer.Panel1.Controls.Add(this.treePdo);
            this.splitContainer.Panel1.Controls.Add(this.cmbIdType);
            this.splitContainer.Panel1.Controls.Add(this.lblIdType);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.BackColor = System.Drawing.Color.White;
            this.splitContainer.Panel2.Controls.Add(this.dgvMapping);
            this.splitContainer.Panel2.Controls.Add(this.pnlBottom);
            this.splitContainer.Panel2.Controls.Add(this.pnlDetails);
            this.splitContainer.Size = new System.Drawing.Size(640, 394);
            this.splitContainer.SplitterDistance = 180;
            this.splitContainer.TabIndex = 15;
            // 
            // treePdo
            // 
            this.treePdo.AllowDrop = true;
            this.treePdo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treePdo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treePdo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treePdo.FullRowSelect = true;
            this.treePdo.HideSelection = false;
            this.treePdo.Location = new System.Drawing.Point(0, 44);
            this.treePdo.Name = "treePdo";
            this.treePdo.ShowLines = false;
            this.treePdo.ShowPlusMinus = false;
            this.treePdo.ShowRootLines = false;
            this.treePdo.Size = new System.Drawing.Size(180, 350);
            this.treePdo.TabIndex = 2;
            this.treePdo.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreePdo_AfterSelect);
            this.treePdo.DragDrop += new System.Windows.Forms.DragEventHandler(this.TreePdo_DragDrop);
            this.treePdo.DragEnter += new System.Windows.Forms.DragEventHandler(this.Mapping_DragEnter);
            this.treePdo.DragOver += new System.Windows.Forms.DragEventHandler(this.Mapping_DragEnter);
            // 
            // cmbIdType
            // 
            this.cmbIdType.Dock = System.Windows.Forms.DockStyle.Top;
            this.cmbIdType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbIdType.Location = new System.Drawing.Point(0, 20);
            this.cmbIdType.Name = "cmbIdType";
            this.cmbIdType.Size = new System.Drawing.Size(180, 21);
            this.cmbIdType.TabIndex = 1;
            this.cmbIdType.SelectedIndexChanged += new System.EventHandler(this.CmbIdType_SelectedIndexChanged);
            // 
            // lblIdType
            // 
            this.lblIdType.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblIdType.Location = new System.Drawing.Point(0, 0);
            this.lblIdType.Name = "lblIdType";
            this.lblIdType.Size = new System.Drawing.Size(180, 20);
            this.lblIdType.TabIndex = 0;
            this.lblIdType.Text = "ID type (0x2A06)";
            this.lblIdType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dgvMapping
            // 
            this.dgvMapping.AllowDrop = true;
            this.dgvMapping.AllowUserToAddRows = false;
            this.dgvMapping.AllowUserToDeleteRows = false;
            this.dgvMapping.AllowUserToResizeRows = false;
            this.dgvMapping.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvMapping.BackgroundColor = System.Drawing.Color.White;
            this.dgvMapping.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvMapping.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMapping.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colIndex,
            this.colName,
            this.colType,
            this.colBytes,
            this.colBytePos});
            this.dgvMapping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvMapping.Location = new System.Drawing.Point(0, 96);
            this.dgvMapping.Name = "dgvMapping";
            this.dgvMapping.ReadOnly = true;
            this.dgvMapping.RowHeadersVisible = false;
            this.dgvMapping.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvMapping.Size = new System.Drawing.Size(456, 268);
            this.dgvMapping.TabIndex = 3;
            this.dgvMapping.DragDrop += new System.Windows.Forms.DragEventHandler(this.DgvMapping_DragDrop);
            this.dgvMapping.DragEnter += new System.Windows.Forms.DragEventHandler(this.Mapping_DragEnter);
            this.dgvMapping.DragOver += new System.Windows.Forms.DragEventHandler(this.Mapping_DragEnter);
            this.dgvMapping.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DgvMapping_KeyDown);
            // 
            // colIndex
            // 
            this.colIndex.FillWeight = 20F;
            this.colIndex.HeaderText = "Index";
            this.colIndex.Name = "colIndex";
            this.colIndex.ReadOnly = true;
            // 
            // colName
            // 
            this.colName.FillWeight = 50F;
            this.colName.HeaderText = "Name";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            // 
            // colType
            // 
            this.colType.FillWeight = 10F;
            this.colType.HeaderText = "Type";
            this.colType.Name = "colType";
            this.colType.ReadOnly = true;
            // 
            // colBytes
            // 
            this.colBytes.FillWeight = 10F;
            this.colBytes.HeaderText = "Bytes";
            this.colBytes.Name = "colBytes";
            this.colBytes.ReadOnly = true;
            // 
            // colBytePos
            // 
            this.colBytePos.FillWeight = 10F;
            this.colBytePos.HeaderText = "Pos";
            this.colBytePos.Name = "colBytePos";
            this.colBytePos.ReadOnly = true;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnRemove);
            this.pnlBottom.Controls.Add(this.lblBytes);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 364);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(456, 30);
            this.pnlBottom.TabIndex = 4;
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(6, 3);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(90, 24);
            this.btnRemove.TabIndex = 0;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.BtnRemove_Click);
            // 
            // lblBytes
            // 
            this.lblBytes.Location = new System.Drawing.Point(110, 3);
            this.lblBytes.Name = "lblBytes";
            this.lblBytes.Size = new System.Drawing.Size(200, 24);
            this.lblBytes.TabIndex = 1;
            this.lblBytes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlDetails
            // 
            this.pnlDetails.Controls.Add(this.chkEnabled);
            this.pnlDetails.Controls.Add(this.lblFrameType);
            this.pnlDetails.Controls.Add(this.cmbFrameType);
            this.pnlDetails.Controls.Add(this.lblCobId);
            this.pnlDetails.Controls.Add(this.txtCobId);
            this.pnlDetails.Controls.Add(this.lblTransmissionType);
            this.pnlDetails.Controls.Add(this.nudTransmissionType);
            this.pnlDetails.Controls.Add(this.lblTimer);
            this.pnlDetails.Controls.Add(this.nudTimer);
            this.pnlDetails.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDetails.Location = new System.Drawing.Point(0, 0);
            this.pnlDetails.Name = "pnlDetails";
            this.pnlDetails.Size = new System.Drawing.Size(456, 146);
            this.pnlDetails.TabIndex = 0;
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(8, 6);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Size = new System.Drawing.Size(180, 22);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.Text = "Enabled";
            this.chkEnabled.UseVisualStyleBackColor = true;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.ChkEnabled_CheckedChanged);
            // 
            // lblFrameType
            // 
            this.lblFrameType.Location = new System.Drawing.Point(8, 90);
            this.lblFrameType.Name = "lblFrameType";
            this.lblFrameType.Size = new System.Drawing.Size(110, 22);
            this.lblFrameType.TabIndex = 1;
            this.lblFrameType.Text = "Frame type";
            this.lblFrameType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbFrameType
            // 
            this.cmbFrameType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFrameType.Items.AddRange(new object[] {
            "11 bit CAN-ID",
            "29 bit CAN-ID"});
            this.cmbFrameType.Location = new System.Drawing.Point(120, 90);
            this.cmbFrameType.Name = "cmbFrameType";
            this.cmbFrameType.Size = new System.Drawing.Size(100, 21);
            this.cmbFrameType.TabIndex = 2;
            this.cmbFrameType.SelectedIndexChanged += new System.EventHandler(this.CmbFrameType_SelectedIndexChanged);
            // 
            // lblCobId
            // 
            this.lblCobId.Location = new System.Drawing.Point(8, 34);
            this.lblCobId.Name = "lblCobId";
            this.lblCobId.Size = new System.Drawing.Size(110, 22);
            this.lblCobId.TabIndex = 3;
            this.lblCobId.Text = "COB-ID (hex)";
            this.lblCobId.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtCobId
            // 
            this.txtCobId.Location = new System.Drawing.Point(120, 34);
            this.txtCobId.Name = "txtCobId";
            this.txtCobId.Size = new System.Drawing.Size(100, 20);
            this.txtCobId.TabIndex = 4;
            this.txtCobId.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtCobId_KeyDown);
            this.txtCobId.Leave += new System.EventHandler(this.TxtCobId_Leave);
            // 
            // lblTransmissionType
            // 
            this.lblTransmissionType.Location = new System.Drawing.Point(8, 118);
            this.lblTransmissionType.Name = "lblTransmissionType";
            this.lblTransmissionType.Size = new System.Drawing.Size(110, 22);
            this.lblTransmissionType.TabIndex = 5;
            this.lblTransmissionType.Text = "Transmission type";
            this.lblTransmissionType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nudTransmissionType
            // 
            this.nudTransmissionType.Location = new System.Drawing.Point(120, 118);
            this.nudTransmissionType.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nudTransmissionType.Name = "nudTransmissionType";
            this.nudTransmissionType.Size = new System.Drawing.Size(100, 20);
            this.nudTransmissionType.TabIndex = 6;
            this.nudTransmissionType.ValueChanged += new System.EventHandler(this.NudTransmissionType_ValueChanged);
            // 
            // lblTimer
            // 
            this.lblTimer.Location = new System.Drawing.Point(8, 62);
            this.lblTimer.Name = "lblTimer";
            this.lblTimer.Size = new System.Drawing.Size(110, 22);
            this.lblTimer.TabIndex = 7;
            this.lblTimer.Text = "Event timer (ms)";
            this.lblTimer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nudTimer
            // 
            this.nudTimer.Location = new System.Drawing.Point(120, 62);
            this.nudTimer.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nudTimer.Name = "nudTimer";
            this.nudTimer.Size = new System.Drawing.Size(100, 20);
            this.nudTimer.TabIndex = 8;
            this.nudTimer.ValueChanged += new System.EventHandler(this.NudTimer_ValueChanged);
            // 
            // PdoDetailsUsrControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Name = "PdoDetailsUsrControl";
            this.Size = new System.Drawing.Size(640, 420);
            this.Controls.SetChildIndex(this.splitContainer, 0);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvMapping)).EndInit();
            this.pnlBottom.ResumeLayout(false);
            this.pnlDetails.ResumeLayout(false);
            this.pnlDetails.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTransmissionType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTimer)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TreeView treePdo;
        private System.Windows.Forms.ComboBox cmbIdType;
        private System.Windows.Forms.Label lblIdType;
        private System.Windows.Forms.DataGridView dgvMapping;
        private System.Windows.Forms.DataGridViewTextBoxColumn colIndex;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colBytes;
        private System.Windows.Forms.DataGridViewTextBoxColumn colBytePos;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Label lblBytes;
        private System.Windows.Forms.Panel pnlDetails;
        private System.Windows.Forms.CheckBox chkEnabled;
        private System.Windows.Forms.Label lblFrameType;
        private System.Windows.Forms.ComboBox cmbFrameType;
        private System.Windows.Forms.Label lblCobId;
        private System.Windows.Forms.TextBox txtCobId;
        private System.Windows.Forms.Label lblTransmissionType;
        private System.Windows.Forms.NumericUpDown nudTransmissionType;
        private System.Windows.Forms.Label lblTimer;
        private System.Windows.Forms.NumericUpDown nudTimer;
    }
}
