namespace CalveRix.UserControls
{
    partial class ParamTableUsrControl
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.lstAbout = new System.Windows.Forms.ListView();
            this.key = new System.Windows.Forms.ColumnHeader();
            this.value = new System.Windows.Forms.ColumnHeader();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.lblLine3 = new System.Windows.Forms.Label();
            this.treeParams = new System.Windows.Forms.TreeView();
            this.dgvParams = new System.Windows.Forms.DataGridView();
            this.rowNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.lblLine1 = new System.Windows.Forms.Label();
            this.lblLine = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.dgvParams)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstAbout
            // 
            this.lstAbout.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstAbout.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.key,
            this.value});
            this.lstAbout.Dock = System.Windows.Forms.DockStyle.Left;
            this.lstAbout.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstAbout.HideSelection = false;
            this.lstAbout.Location = new System.Drawing.Point(0, 0);
            this.lstAbout.Name = "lstAbout";
            this.lstAbout.Size = new System.Drawing.Size(267, 142);
            this.lstAbout.TabIndex = 14;
            this.lstAbout.UseCompatibleStateImageBehavior = false;
            this.lstAbout.View = System.Windows.Forms.View.Details;
            // 
            // key
            // 
            this.key.Text = "";
            this.key.Width = 91;
            // 
            // value
            // 
            this.value.Text = "";
            this.value.Width = 90;
            // 
            // txtDescription
            // 
            this.txtDescription.BackColor = System.Drawing.Color.White;
            this.txtDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.Location = new System.Drawing.Point(273, 0);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ReadOnly = true;
            this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDescription.Size = new System.Drawing.Size(636, 142);
            this.txtDescription.TabIndex = 8;
            this.txtDescription.Text = " ";
            // 
            // lblLine3
            // 
            this.lblLine3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblLine3.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblLine3.Location = new System.Drawing.Point(0, 0);
            this.lblLine3.Name = "lblLine3";
            this.lblLine3.Size = new System.Drawing.Size(1, 292);
            this.lblLine3.TabIndex = 14;
            // 
            // treeParams
            // 
            this.treeParams.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeParams.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeParams.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeParams.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeParams.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeParams.HideSelection = false;
            this.treeParams.Location = new System.Drawing.Point(0, 0);
            this.treeParams.Name = "treeParams";
            this.treeParams.Size = new System.Drawing.Size(264, 292);
            this.treeParams.TabIndex = 1;
            this.treeParams.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.TreeParams_DrawNode);
            this.treeParams.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeParams_AfterSelect);
            // 
            // dgvParams
            // 
            this.dgvParams.AllowUserToAddRows = false;
            this.dgvParams.AllowUserToDeleteRows = false;
            this.dgvParams.AllowUserToResizeColumns = false;
            this.dgvParams.AllowUserToResizeRows = false;
            this.dgvParams.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgvParams.BackgroundColor = System.Drawing.Color.White;
            this.dgvParams.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvParams.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvParams.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvParams.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvParams.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.rowNumber});
            this.dgvParams.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvParams.Location = new System.Drawing.Point(0, 0);
            this.dgvParams.MultiSelect = false;
            this.dgvParams.Name = "dgvParams";
            this.dgvParams.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvParams.RowHeadersVisible = false;
            this.dgvParams.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvParams.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvParams.ShowCellErrors = false;
            this.dgvParams.ShowEditingIcon = false;
            this.dgvParams.ShowRowErrors = false;
            this.dgvParams.Size = new System.Drawing.Size(640, 292);
            this.dgvParams.TabIndex = 0;
            this.dgvParams.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DgvParams_CellBeginEdit);
            this.dgvParams.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvParams_CellEndEdit);
            this.dgvParams.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvParams_CellEnter);
            this.dgvParams.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.DgvParams_DataError);
            // 
            // rowNumber
            // 
            this.rowNumber.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.rowNumber.HeaderText = "N°";
            this.rowNumber.Name = "rowNumber";
            this.rowNumber.ReadOnly = true;
            this.rowNumber.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.rowNumber.Width = 49;
            // 
            // splitContainer
            // 
            this.splitContainer.BackColor = System.Drawing.Color.LightGray;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.Location = new System.Drawing.Point(0, 26);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.BackColor = System.Drawing.Color.LightGray;
            this.splitContainer.Panel1.Controls.Add(this.splitContainer1);
            this.splitContainer.Panel1.Controls.Add(this.lblLine3);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.txtDescription);
            this.splitContainer.Panel2.Controls.Add(this.lblLine1);
            this.splitContainer.Panel2.Controls.Add(this.lblLine);
            this.splitContainer.Panel2.Controls.Add(this.lstAbout);
            this.splitContainer.Size = new System.Drawing.Size(909, 438);
            this.splitContainer.SplitterDistance = 292;
            this.splitContainer.TabIndex = 15;
            // 
            // lblLine1
            // 
            this.lblLine1.BackColor = System.Drawing.Color.White;
            this.lblLine1.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblLine1.Location = new System.Drawing.Point(268, 0);
            this.lblLine1.Name = "lblLine1";
            this.lblLine1.Size = new System.Drawing.Size(5, 142);
            this.lblLine1.TabIndex = 16;
            // 
            // lblLine
            // 
            this.lblLine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblLine.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblLine.Location = new System.Drawing.Point(267, 0);
            this.lblLine.Name = "lblLine";
            this.lblLine.Size = new System.Drawing.Size(1, 142);
            this.lblLine.TabIndex = 15;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(1, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeParams);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dgvParams);
            this.splitContainer1.Size = new System.Drawing.Size(908, 292);
            this.splitContainer1.SplitterDistance = 264;
            this.splitContainer1.TabIndex = 15;
            // 
            // ParamTableUsrControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.splitContainer);
            this.Name = "ParamTableUsrControl";
            this.Size = new System.Drawing.Size(909, 464);
            this.Controls.SetChildIndex(this.splitContainer, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dgvParams)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView lstAbout;
        private System.Windows.Forms.ColumnHeader key;
        private System.Windows.Forms.ColumnHeader value;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.Label lblLine3;
        private System.Windows.Forms.TreeView treeParams;
        private System.Windows.Forms.DataGridView dgvParams;
        private System.Windows.Forms.DataGridViewTextBoxColumn rowNumber;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Label lblLine;
        private System.Windows.Forms.Label lblLine1;
        private System.Windows.Forms.SplitContainer splitContainer1;
    }
}
