/*
 * Fills a list from Globals.globalDeviceList with only the nodes whose nodeType is 1, shown as
 * "canNode - fileName", and reports the idNode of the chosen entry. Each entry is a NodeItem that
 * carries the idNode and returns its display text from ToString, so the list shows the text while
 * the id stays attached.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalveRix.Dialog
{
    /// <summary>
    /// Lets the user pick the destination among the online nodes (nodeType 1). SelectedNode is the
    /// idNode of the chosen node, or -1 when nothing was chosen.
    /// </summary>
    public class NodeSelectDialog : Form
    {
        private Label lblQuestion;
        private ListBox lstNodes;
        private Button btnOk;
        private Button btnCancel;

        public int SelectedNode { get; private set; } = -1;

        public NodeSelectDialog()
        {
            InitializeComponent();

            foreach (DeviceNode deviceNode in Globals.globalDeviceList)
            {
                if (deviceNode.nodeType == 1)
                {
                    // Keeping idNode in the item, rather than using list position, keeps the
                    // mapping right even though nodes of other types are skipped.
                    lstNodes.Items.Add(new NodeItem(deviceNode.idNode, deviceNode.canNode + " - " + deviceNode.fileName));
                }
            }
            // Preselects the first node; with no online nodes the list is empty and OK stays
            // disabled.
            if (lstNodes.Items.Count > 0)
                lstNodes.SelectedIndex = 0;
            btnOk.Enabled = lstNodes.SelectedIndex != -1;
        }

        private void LstNodes_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnOk.Enabled = lstNodes.SelectedIndex != -1;
        }

        private void LstNodes_DoubleClick(object sender, EventArgs e)
        {
            if (lstNodes.SelectedIndex != -1)
                BtnOk_Click(sender, e);
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // The type check makes OK do nothing when no item is selected.
            if (lstNodes.SelectedItem is NodeItem item)
            {
                SelectedNode = item.IdNode;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            SelectedNode = -1;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private class NodeItem
        {
            public int IdNode { get; }
            private readonly string text;

            public NodeItem(int idNode, string text)
            {
                IdNode = idNode;
                this.text = text;
            }

            /// <summary>
            /// The ListBox shows each item through ToString.
            /// </summary>
            public override string ToString()
            {
                return text;
            }
        }

        private void InitializeComponent()
        {
            this.lblQuestion = new Label();
            this.lstNodes = new ListBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblQuestion
            // 
            this.lblQuestion.AutoSize = true;
            this.lblQuestion.Location = new Point(12, 12);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Text = "Select the destination node:";
            // 
            // lstNodes
            // 
            this.lstNodes.IntegralHeight = false;
            this.lstNodes.Location = new Point(12, 34);
            this.lstNodes.Name = "lstNodes";
            this.lstNodes.Size = new Size(310, 160);
            this.lstNodes.TabIndex = 0;
            this.lstNodes.SelectedIndexChanged += new EventHandler(this.LstNodes_SelectedIndexChanged);
            this.lstNodes.DoubleClick += new EventHandler(this.LstNodes_DoubleClick);
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(166, 206);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.BtnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(247, 206);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.BtnCancel_Click);
            // 
            // NodeSelectDialog
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(334, 243);
            this.Controls.Add(this.lblQuestion);
            this.Controls.Add(this.lstNodes);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NodeSelectDialog";
            this.ShowInTaskbar = false;
            this.Text = "Select node";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
