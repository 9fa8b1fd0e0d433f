namespace CalveRix.UserControls
{
    partial class GraphUsrControl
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphUsrControl));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dgvObjects = new System.Windows.Forms.DataGridView();
            this.idgraph = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CanNode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.parameterName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Plot = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.IndexValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CobId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblTime = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.txtHelp = new System.Windows.Forms.TextBox();
            this.pnlTop = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvObjects)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.LightGray;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.Color.White;
            this.splitContainer1.Panel1.Controls.Add(this.dgvObjects);
            this.splitContainer1.Panel1.Controls.Add(this.lblTime);
            this.splitContainer1.Panel1.Controls.Add(this.lblTitle);
            this.splitContainer1.Panel1.Controls.Add(this.txtHelp);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.Color.White;
            this.splitContainer1.Panel2.Controls.Add(this.pnlTop);
            this.splitContainer1.Size = new System.Drawing.Size(1205, 571);
            this.splitContainer1.SplitterDistance = 355;
            this.splitContainer1.TabIndex = 1;
            // 
            // dgvObjects
            // 
            this.dgvObjects.AllowUserToAddRows = false;
            this.dgvObjects.AllowUserToDeleteRows = false;
            this.dgvObjects.AllowUserToResizeColumns = false;
            this.dgvObjects.AllowUserToResizeRows = false;
            this.dgvObjects.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgvObjects.BackgroundColor = System.Drawing.Color.White;
            this.dgvObjects.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvObjects.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvObjects.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvObjects.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvObjects.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.idgraph,
            this.CanNode,
            this.parameterName,
            this.Plot,
            this.IndexValue,
            this.CobId});
            this.dgvObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvObjects.Location = new System.Drawing.Point(0, 46);
            this.dgvObjects.Margin = new System.Windows.Forms.Padding(0);
            this.dgvObjects.MultiSelect = false;
            this.dgvObjects.Name = "dgvObjects";
            this.dgvObjects.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvObjects.RowHeadersVisible = false;
            this.dgvObjects.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvObjects.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvObjects.ShowCellErrors = false;
            this.dgvObjects.ShowEditingIcon = false;
            this.dgvObjects.ShowRowErrors = false;
            this.dgvObjects.Size = new System.Drawing.Size(355, 406);
            this.dgvObjects.TabIndex = 3;
            this.dgvObjects.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvObjects_CellContentClick);
            // 
            // idgraph
            // 
            this.idgraph.HeaderText = "IdGraph";
            this.idgraph.Name = "idgraph";
            this.idgraph.ReadOnly = true;
            this.idgraph.Visible = false;
            this.idgraph.Width = 20;
            // 
            // CanNode
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.CanNode.DefaultCellStyle = dataGridViewCellStyle2;
            this.CanNode.HeaderText = "Node";
            this.CanNode.Name = "CanNode";
            this.CanNode.ReadOnly = true;
            this.CanNode.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.CanNode.Width = 60;
            // 
            // parameterName
            // 
            this.parameterName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.parameterName.HeaderText = "Variable";
            this.parameterName.Name = "parameterName";
            this.parameterName.ReadOnly = true;
            // 
            // Plot
            // 
            this.Plot.HeaderText = "Plot";
            this.Plot.Name = "Plot";
            this.Plot.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Plot.Width = 53;
            // 
            // IndexValue
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.IndexValue.DefaultCellStyle = dataGridViewCellStyle3;
            this.IndexValue.HeaderText = "Index";
            this.IndexValue.Name = "IndexValue";
            this.IndexValue.ReadOnly = true;
            this.IndexValue.Width = 70;
            // 
            // CobId
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.CobId.DefaultCellStyle = dataGridViewCellStyle4;
            this.CobId.HeaderText = "Id";
            this.CobId.Name = "CobId";
            this.CobId.ReadOnly = true;
            this.CobId.Visible = false;
            this.CobId.Width = 80;
            // 
            // lblTime
            // 
            this.lblTime.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblTime.Location = new System.Drawing.Point(0, 23);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(355, 23);
            this.lblTime.TabIndex = 5;
            this.lblTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTitle
            // 
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(355, 23);
            this.lblTitle.TabIndex = 2;
            this.lblTitle.Text = "No file loaded";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtHelp
            // 
            this.txtHelp.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtHelp.Location = new System.Drawing.Point(0, 452);
            this.txtHelp.Multiline = true;
            this.txtHelp.Name = "txtHelp";
            this.txtHelp.Size = new System.Drawing.Size(355, 119);
            this.txtHelp.TabIndex = 4;
            this.txtHelp.Text = resources.GetString("txtHelp.Text");
            // 
            // pnlTop
            // 
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.pnlTop.Size = new System.Drawing.Size(846, 31);
            this.pnlTop.TabIndex = 1;
            // 
            // GraphUsrControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.splitContainer1);
            this.Name = "GraphUsrControl";
            this.Size = new System.Drawing.Size(1205, 571);
            this.ParentChanged += new System.EventHandler(this.GraphUsrControl_ParentChanged);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvObjects)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.DataGridView dgvObjects;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.TextBox txtHelp;
        private System.Windows.Forms.Label lblTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn idgraph;
        private System.Windows.Forms.DataGridViewTextBoxColumn CanNode;
        private System.Windows.Forms.DataGridViewTextBoxColumn parameterName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Plot;
        private System.Windows.Forms.DataGridViewTextBoxColumn IndexValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn CobId;
    }
}
