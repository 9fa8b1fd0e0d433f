/*
 * Reads one node's error history from its DCF data and fills a read-only grid with one row per
 * entry. The constructor calls FillLog once with the node's dcfData. FillLog takes the entry count
 * from section "1003sub0", then reads each numbered sub-index section and splits its 32-bit value
 * into a low error code and a high info word. ReadValue finds a section and parses its hex value.
 * Describe turns a code into text, using the enum dictionary first and the error class in the top
 * four bits as a fallback. A label under the grid reports how many entries were shown.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using IniParser.Model;

namespace CalveRix.UserControls
{
    /// <summary>
    /// Fault log table of one node: the error history object 0x1003 as it stands in the node's DCF
    /// data (sub0 = number of entries, sub1 = most recent entry). Each entry shows the 16-bit error
    /// code, the manufacturer-specific upper 16 bits and a description.
    /// </summary>
    public class LogViewerTableUsrControl : CommonUsrControl
    {
        private DataGridView dgvLog;
        private DataGridViewTextBoxColumn colNumber;
        private DataGridViewTextBoxColumn colCode;
        private DataGridViewTextBoxColumn colInfo;
        private DataGridViewTextBoxColumn colDescription;
        private Label lblInfo;

        public LogViewerTableUsrControl(int idNode) : base(idNode)
        {
            InitializeComponent();
            SetAsResizable();
            // FillLog is called only here, so the table shows the DCF data as it stood when the
            // control was built.
            FillLog(CurrentDeviceNode.dcfData);
        }

        private void FillLog(IniData dcfData)
        {
            dgvLog.Rows.Clear();
            if (dcfData == null)
            {
                lblInfo.Text = "No fault log data for this node";
                return;
            }

            // A missing or unparsable count becomes 0, so no rows are added and the label reports
            // no entries.
            uint count = ReadValue(dcfData, "1003sub0") ?? 0;
            int shown = 0;
            // The loop reads at most 254 sections even if the count is larger. Entries that fail
            // to read are skipped and not counted in shown.
            for (uint i = 1; i <= count && i <= 0xFE; i++)
            {
                // Section names carry the sub-index in unpadded hex, so entry 10 is read from
                // "1003subA".
                uint? value = ReadValue(dcfData, "1003sub" + i.ToString("X"));
                if (value == null)
                    continue;
                // For example, 0x00015432 gives code 0x5432 and info 0x0001.
                ushort code = (ushort)(value.Value & 0xFFFF);
                ushort info = (ushort)(value.Value >> 16);
                dgvLog.Rows.Add(i.ToString(), "0x" + code.ToString("X4"), "0x" + info.ToString("X4"), Describe(code));
                shown++;
            }
            lblInfo.Text = shown == 0 ? "No entries in the error history (0x1003)" : shown + " entries, No. 1 is the most recent";
        }

        /// <summary>
        /// ParameterValue of a section as a hex number (with or without "0x"), null when the
        /// section or the value is missing or not a number. Section names are compared without case.
        /// </summary>
        private static uint? ReadValue(IniData dcfData, string sectionName)
        {
            // The first section whose name matches decides the result, so any later duplicate is
            // never read.
            foreach (SectionData section in dcfData.Sections)
            {
                if (!string.Equals(section.SectionName, sectionName, StringComparison.OrdinalIgnoreCase))
                    continue;
                string text = section.Keys["ParameterValue"];
                if (text == null)
                    return null;
                text = text.Trim();
                // "0x1A" and "1A" both parse to 0x1A. A text longer than eight hex digits fails
                // TryParse and gives null.
                if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    text = text.Substring(2);
                if (uint.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
                    return value;
                return null;
            }
            return null;
        }

        /// <summary>
        /// Text of an enum dictionary entry for 0x1003 whose option number is the code, otherwise
        /// the error class of the code as CANopen defines it.
        /// </summary>
        private static string Describe(ushort code)
        {
            // Options have the form "number: text", where the number is hex with "0x" or decimal.
            // Options with no colon or an unparsable number are skipped.
            EnumDictionaryElement errorEnum = Globals.enumDictionary?.Find(x => x.indexValue == "0x1003");
            if (errorEnum != null && errorEnum.options != null)
            {
                foreach (string option in errorEnum.options)
                {
                    int colon = option.IndexOf(':');
                    if (colon < 0)
                        continue;
                    string number = option.Substring(0, colon).Trim();
                    bool parsed = number.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                        ? uint.TryParse(number.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint optionValue)
                        : uint.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out optionValue);
                    if (parsed && optionValue == code)
                        return option.Substring(colon + 1).Trim();
                }
            }

            // Code 0 is checked before the switch, because class 0 would otherwise fall to
            // "Unknown".
            if (code == 0)
                return "No error / error reset";
            // The top four bits pick the class. For example, 0x3210 >> 12 = 3 gives "Voltage", and
            // inside class 0xF any code from 0xFF00 up counts as device specific.
            switch (code >> 12)
            {
                case 0x1: return "Generic error";
                case 0x2: return "Current";
                case 0x3: return "Voltage";
                case 0x4: return "Temperature";
                case 0x5: return "Device hardware";
                case 0x6: return "Device software";
                case 0x7: return "Additional modules";
                case 0x8: return "Monitoring / communication";
                case 0x9: return "External error";
                case 0xF: return code >= 0xFF00 ? "Device specific" : "Additional functions";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// The grid fills the space above the 30-pixel info label. Each is moved to child index 0
        /// in turn, so the grid ends up first and the label docks to the bottom before the grid
        /// fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            this.dgvLog = new DataGridView();
            this.colNumber = new DataGridViewTextBoxColumn();
            this.colCode = new DataGridViewTextBoxColumn();
            this.colInfo = new DataGridViewTextBoxColumn();
            this.colDescription = new DataGridViewTextBoxColumn();
            this.lblInfo = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLog)).BeginInit();
            this.SuspendLayout();
            // 
            // colNumber
            // 
            this.colNumber.HeaderText = "No.";
            this.colNumber.Name = "colNumber";
            this.colNumber.Width = 50;
            // 
            // colCode
            // 
            this.colCode.HeaderText = "Error code";
            this.colCode.Name = "colCode";
            this.colCode.Width = 90;
            // 
            // colInfo
            // 
            this.colInfo.HeaderText = "Info";
            this.colInfo.Name = "colInfo";
            this.colInfo.Width = 70;
            // 
            // colDescription
            // 
            this.colDescription.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colDescription.HeaderText = "Description";
            this.colDescription.Name = "colDescription";
            // 
            // dgvLog
            // 
            headerStyle.BackColor = Color.LightSteelBlue;
            headerStyle.ForeColor = Color.White;
            this.dgvLog.AllowUserToAddRows = false;
            this.dgvLog.AllowUserToDeleteRows = false;
            this.dgvLog.AllowUserToResizeRows = false;
            this.dgvLog.BackgroundColor = Color.White;
            this.dgvLog.BorderStyle = BorderStyle.None;
            this.dgvLog.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dgvLog.Columns.AddRange(new DataGridViewColumn[] {
            this.colNumber,
            this.colCode,
            this.colInfo,
            this.colDescription});
            this.dgvLog.Dock = DockStyle.Fill;
            this.dgvLog.EnableHeadersVisualStyles = false;
            this.dgvLog.Name = "dgvLog";
            this.dgvLog.ReadOnly = true;
            this.dgvLog.RowHeadersVisible = false;
            this.dgvLog.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvLog.TabIndex = 0;
            // 
            // lblInfo
            // 
            this.lblInfo.BackColor = Color.White;
            this.lblInfo.Dock = DockStyle.Bottom;
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(575, 30);
            this.lblInfo.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // LogViewerTableUsrControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.dgvLog);
            this.Controls.Add(this.lblInfo);
            this.Name = "LogViewerTableUsrControl";
            this.Size = new Size(575, 379);
            this.Controls.SetChildIndex(this.lblInfo, 0);
            this.Controls.SetChildIndex(this.dgvLog, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dgvLog)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
