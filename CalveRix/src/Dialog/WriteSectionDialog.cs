/*
 * A small modal choice form: the constructor checks one of three radio buttons based on mode, and
 * the OK or Cancel handler turns that choice into SelectedSection, sets DialogResult and closes.
 * The caller reads SelectedSection after the dialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalveRix.Dialog
{
    /// <summary>
    /// Asks which parameter section is written to the device. SelectedSection is 0 (menus 3 and 4,
    /// classic menus 4, 5, 6 and 12), 1 (every other menu), 2 (everything plus the PDOs) or -1 when
    /// cancelled. The mode is the section checked when the dialog opens.
    /// </summary>
    public class WriteSectionDialog : Form
    {
        private RadioButton rbSection0;
        private RadioButton rbSection1;
        private RadioButton rbSection2;
        private Label lblQuestion;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// Starts at -1, so closing the form from the title bar, which runs neither handler, still
        /// reports "cancelled".
        /// </summary>
        public int SelectedSection { get; private set; } = -1;

        public WriteSectionDialog(int mode)
        {
            InitializeComponent();

            // Only 0 and 2 are matched; any other mode, for example 1, 7 or -1, falls back to the
            // middle option.
            switch (mode)
            {
                case 0:
                    rbSection0.Checked = true;
                    break;
                case 2:
                    rbSection2.Checked = true;
                    break;
                default:
                    rbSection1.Checked = true;
                    break;
            }
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // The constructor always checks one button, so the final else stands for rbSection2.
            if (rbSection0.Checked)
                SelectedSection = 0;
            else if (rbSection1.Checked)
                SelectedSection = 1;
            else
                SelectedSection = 2;
            // Setting DialogResult before Close is what makes ShowDialog return OK rather than
            // Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            SelectedSection = -1;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// AcceptButton and CancelButton route Enter and Esc through the same click handlers, so
        /// the keyboard gives the same SelectedSection values as the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblQuestion = new Label();
            this.rbSection0 = new RadioButton();
            this.rbSection1 = new RadioButton();
            this.rbSection2 = new RadioButton();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblQuestion
            // 
            this.lblQuestion.AutoSize = true;
            this.lblQuestion.Location = new Point(12, 12);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Text = "Select the parameter section to write to the device:";
            // 
            // rbSection0
            // 
            this.rbSection0.AutoSize = true;
            this.rbSection0.Location = new Point(24, 40);
            this.rbSection0.Name = "rbSection0";
            this.rbSection0.TabIndex = 0;
            this.rbSection0.Text = "Menus 3 and 4 (classic devices: menus 4, 5, 6 and 12)";
            // 
            // rbSection1
            // 
            this.rbSection1.AutoSize = true;
            this.rbSection1.Location = new Point(24, 66);
            this.rbSection1.Name = "rbSection1";
            this.rbSection1.TabIndex = 1;
            this.rbSection1.Text = "All other menus";
            // 
            // rbSection2
            // 
            this.rbSection2.AutoSize = true;
            this.rbSection2.Location = new Point(24, 92);
            this.rbSection2.Name = "rbSection2";
            this.rbSection2.TabIndex = 2;
            this.rbSection2.Text = "All parameters and PDO configuration";
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(206, 130);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.BtnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(287, 130);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.BtnCancel_Click);
            // 
            // WriteSectionDialog
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(374, 167);
            this.Controls.Add(this.lblQuestion);
            this.Controls.Add(this.rbSection0);
            this.Controls.Add(this.rbSection1);
            this.Controls.Add(this.rbSection2);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WriteSectionDialog";
            this.ShowInTaskbar = false;
            this.Text = "Write section";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
