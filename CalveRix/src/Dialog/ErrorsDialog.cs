/*
 * Builds the error list once in the constructor: the column set is picked by version, then each
 * refused entry becomes one row whose last column is looked up in a global dictionary. Classic
 * rows match the dictionary by exact item id; other rows match index ignoring case and subindex by
 * hex value through SameSubindex and ParseHex. A missing dictionary or no match leaves that column
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace CalveRix.Dialog
{
    /// <summary>
    /// Lists the entries the device refused in the last write of a node. Version 0 rows show index,
    /// subindex and the object name; version 1 (classic) rows show the item id and its description.
    /// A null or empty list shows "No write errors".
    /// </summary>
    public class ErrorsDialog : Form
    {
        private Label lblTitle;
        private ListView lvErrors;
        private Button btnOk;

        public ErrorsDialog(string title, int version, List<ErrDataType> errors)
        {
            InitializeComponent();
            Text = "Write errors - " + title;
            lblTitle.Text = title;

            if (version == 1)
            {
                lvErrors.Columns.Add("Item", 80);
                lvErrors.Columns.Add("Description", 320);
            }
            else
            {
                lvErrors.Columns.Add("Index", 80);
                lvErrors.Columns.Add("Subindex", 70);
                lvErrors.Columns.Add("Name", 250);
            }

            if (errors == null || errors.Count == 0)
            {
                // The placeholder fills only the first column, and the return skips the row loop.
                lvErrors.Items.Add(new ListViewItem("No write errors"));
                return;
            }

            foreach (ErrDataType error in errors)
            {
                ListViewItem item = new ListViewItem(error.index);
                if (version == 1)
                {
                    // Exact, case-sensitive match on indexValue; a null dictionary gives an empty
                    // description.
                    ClassicDataDictionaryElement element = Globals.classicDataDictionary?.Find(x => x.indexValue == error.index);
                    item.SubItems.Add(element != null ? element.description : "");
                }
                else
                {
                    item.SubItems.Add(error.subindex);
                    // The index compare ignores case, so "0x2000" and "0X2000" match the same
                    // object.
                    ObjectDictionaryElement element = Globals.objectDictionary?.Find(x =>
                        string.Equals(x.indexValue, error.index, StringComparison.OrdinalIgnoreCase) && SameSubindex(x.subIndexValue, error.subindex));
                    item.SubItems.Add(element != null ? element.parameterName : "");
                }
                lvErrors.Items.Add(item);
            }
        }

        /// <summary>
        /// Subindexes come as "0x01", "01" or "1"; both sides are compared as hex numbers.
        /// </summary>
        private static bool SameSubindex(string a, string b)
        {
            // False when either side is empty or not hex, so two unreadable subindexes never
            // match. Example: "0x0A" and "a" both parse to 10 and match.
            return ParseHex(a) is int x && ParseHex(b) is int y && x == y;
        }

        private static int? ParseHex(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            // The prefix is cut off because the hex parse does not accept "0x"; the check ignores
            // case, so "0X" is cut too.
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                value = value.Substring(2);
            if (int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result))
                return result;
            return null;
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.lvErrors = new ListView();
            this.btnOk = new Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.Location = new Point(12, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(420, 18);
            // 
            // lvErrors
            // 
            this.lvErrors.FullRowSelect = true;
            this.lvErrors.GridLines = true;
            this.lvErrors.HideSelection = false;
            this.lvErrors.Location = new Point(12, 34);
            this.lvErrors.MultiSelect = false;
            this.lvErrors.Name = "lvErrors";
            this.lvErrors.Size = new Size(420, 260);
            this.lvErrors.TabIndex = 0;
            this.lvErrors.View = View.Details;
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(357, 306);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.BtnOk_Click);
            // 
            // ErrorsDialog
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(444, 343);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lvErrors);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorsDialog";
            this.ShowInTaskbar = false;
            this.Text = "Write errors";
            this.ResumeLayout(false);
        }
    }
}
