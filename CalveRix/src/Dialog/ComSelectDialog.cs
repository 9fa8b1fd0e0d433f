/*
 * Shows the given dongle ports as "device - description" lines and, on OK, returns the port at the
 * chosen line's index. OK stays disabled while no line is selected, and double-clicking a line
 * acts as OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CalveRix.Dialog
{
    /// <summary>
    /// Lets the user choose one of several dongle ports. SelectedPort is the chosen port, or null
    /// when the dialog was cancelled.
    /// </summary>
    public class ComSelectDialog : Form
    {
        private Label lblQuestion;
        private ListBox lstPorts;
        private Button btnOk;
        private Button btnCancel;

        private readonly List<ComPort> ports;

        public ComPort SelectedPort { get; private set; }

        public ComSelectDialog(List<ComPort> ports)
        {
            InitializeComponent();
            // A null list becomes empty, so the fill loop and the index lookup in BtnOk_Click need
            // no null checks.
            this.ports = ports ?? new List<ComPort>();

            foreach (ComPort port in this.ports)
            {
                lstPorts.Items.Add(port.device + " - " + port.description);
            }
            // Preselects the first port so Enter works at once; with no ports OK stays disabled.
            if (lstPorts.Items.Count > 0)
                lstPorts.SelectedIndex = 0;
            btnOk.Enabled = lstPorts.SelectedIndex != -1;
        }

        private void LstPorts_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnOk.Enabled = lstPorts.SelectedIndex != -1;
        }

        private void LstPorts_DoubleClick(object sender, EventArgs e)
        {
            if (lstPorts.SelectedIndex != -1)
                BtnOk_Click(sender, e);
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            if (lstPorts.SelectedIndex == -1)
                return;
            // The index maps straight back to a port because lines were added in the same order as
            // the ports list.
            SelectedPort = ports[lstPorts.SelectedIndex];
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            SelectedPort = null;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void InitializeComponent()
        {
            this.lblQuestion = new Label();
            this.lstPorts = new ListBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblQuestion
            // 
            this.lblQuestion.AutoSize = true;
            this.lblQuestion.Location = new Point(12, 12);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Text = "Several dongles are connected. Select the port to use:";
            // 
            // lstPorts
            // 
            this.lstPorts.IntegralHeight = false;
            this.lstPorts.Location = new Point(12, 34);
            this.lstPorts.Name = "lstPorts";
            this.lstPorts.Size = new Size(310, 120);
            this.lstPorts.TabIndex = 0;
            this.lstPorts.SelectedIndexChanged += new EventHandler(this.LstPorts_SelectedIndexChanged);
            this.lstPorts.DoubleClick += new EventHandler(this.LstPorts_DoubleClick);
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(166, 166);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.BtnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(247, 166);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.BtnCancel_Click);
            // 
            // ComSelectDialog
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(334, 203);
            this.Controls.Add(this.lblQuestion);
            this.Controls.Add(this.lstPorts);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ComSelectDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select port";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
