/*
 * Offers two radio buttons with live data preselected, so OK without a change yields 0; OK with
 * the advanced choice yields 1 and Cancel yields -1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalveRix.Dialog
{
    /// <summary>
    /// Asks the type of a trace file that carries no type marker. TraceType is 0 for a live data
    /// trace, 1 for an advanced live data trace (read with the .sym file beside it) and -1 when
    /// cancelled.
    /// </summary>
    public class TraceTypeDialog : Form
    {
        private Label lblQuestion;
        private RadioButton rbLiveData;
        private RadioButton rbAdvLiveData;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// Stays -1 when the form is closed without either button, for example through the window's
        /// close box.
        /// </summary>
        public int TraceType { get; private set; } = -1;

        public TraceTypeDialog()
        {
            InitializeComponent();
            rbLiveData.Checked = true;
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            TraceType = rbAdvLiveData.Checked ? 1 : 0;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            TraceType = -1;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void InitializeComponent()
        {
            this.lblQuestion = new Label();
            this.rbLiveData = new RadioButton();
            this.rbAdvLiveData = new RadioButton();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblQuestion
            // 
            this.lblQuestion.AutoSize = true;
            this.lblQuestion.Location = new Point(12, 12);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Text = "The trace type could not be detected. Select the type of the trace:";
            // 
            // rbLiveData
            // 
            this.rbLiveData.AutoSize = true;
            this.rbLiveData.Location = new Point(24, 40);
            this.rbLiveData.Name = "rbLiveData";
            this.rbLiveData.TabIndex = 0;
            this.rbLiveData.Text = "Live data trace";
            // 
            // rbAdvLiveData
            // 
            this.rbAdvLiveData.AutoSize = true;
            this.rbAdvLiveData.Location = new Point(24, 66);
            this.rbAdvLiveData.Name = "rbAdvLiveData";
            this.rbAdvLiveData.TabIndex = 1;
            this.rbAdvLiveData.Text = "Advanced live data trace (needs the .sym file beside the trace)";
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(246, 104);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.BtnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(327, 104);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.BtnCancel_Click);
            // 
            // TraceTypeDialog
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(414, 141);
            this.Controls.Add(this.lblQuestion);
            this.Controls.Add(this.rbLiveData);
            this.Controls.Add(this.rbAdvLiveData);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TraceTypeDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Trace type";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
