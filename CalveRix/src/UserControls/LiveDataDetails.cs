using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalveRix.UserControls
{
    /// <summary>
    /// One monitored variable of a live data table. Mode 3 (live data) shows index, name, value and
    /// unit; mode 4 (advanced live data) also shows the message id and a value editor, which is
    /// enabled for generated variables: TxtValue for "bits" units, NudValue otherwise (the table
    /// picks which one is visible). The remove button raises onDetailsRemoved and takes the row
    /// out; edits of a generated value raise onLiveDataValueChanged. The sender is the row.
    /// </summary>
    public class LiveDataDetails : UserControl
    {
        private readonly int mode;
        private bool generate;
        private int byteSize;

        private Label lblIndex;
        private Label lblMsgId;
        private Label lblDescription;
        private Label lblValue;
        private Label lblUnit;
        private Label lblLine;
        private Panel pnlEditor;
        private TextBox txtValue;
        private NumericUpDown nudValue;
        private Button btnRemove;

        public Label LblIndex
        {
            get { return lblIndex; }
        }
        public Label LblDescription
        {
            get { return lblDescription; }
        }
        public Label LblUnit
        {
            get { return lblUnit; }
        }
        public Label LblValue
        {
            get { return lblValue; }
        }
        public Label LblMsgId
        {
            get { return lblMsgId; }
        }
        public TextBox TxtValue
        {
            get { return txtValue; }
        }
        public NumericUpDown NudValue
        {
            get { return nudValue; }
        }

        public float Scaling { get; set; } = 1;
        public string DataType { get; set; }
        public float Offset { get; set; }
        public int BytePos { get; set; }
        public long? MinRaw { get; set; }
        public long? MaxRaw { get; set; }
        /// <summary>
        /// Full COB-ID as 8 hex digits with the flag bits, as the frames carry it.
        /// </summary>
        public string CobId { get; set; }

        public int ByteSize
        {
            get { return byteSize; }
            set
            {
                byteSize = value;
                if (value > 0)
                    txtValue.MaxLength = value * 8;
            }
        }

        /// <summary>
        /// Generated (sent) variables get an editable value; recorded ones only show it.
        /// </summary>
        public bool Generate
        {
            get { return generate; }
            set
            {
                generate = value;
                txtValue.Enabled = value;
                nudValue.Enabled = value;
            }
        }

        public LiveDataDetails(int mode)
        {
            InitializeComponent();
            this.mode = mode;

            lblMsgId.Visible = mode == 4;
            pnlEditor.Visible = mode == 4;
            Generate = false;

            nudValue.ValueChanged += NudValue_ValueChanged;
            txtValue.TextChanged += TxtValue_TextChanged;
            txtValue.KeyPress += TxtValue_KeyPress;
        }

        /// <summary>
        /// Takes the row out of its panel and releases it. Safe to call more than once.
        /// </summary>
        public void RemoveFromControl()
        {
            if (IsDisposed)
                return;
            nudValue.ValueChanged -= NudValue_ValueChanged;
            txtValue.TextChanged -= TxtValue_TextChanged;
            txtValue.KeyPress -= TxtValue_KeyPress;
            Parent?.Controls.Remove(this);
            Dispose();
        }

        private void BtnRemove_Click(object sender, EventArgs e)
        {
            // The tables look the row up with Contains, so they are told before it leaves its
            // panel.
            EventHandlers.onDetailsRemoved?.Invoke(this, null);
            RemoveFromControl();
        }

        private void NudValue_ValueChanged(object sender, EventArgs e)
        {
            if (mode == 4 && generate)
                EventHandlers.onLiveDataValueChanged?.Invoke(this, null);
        }

        private void TxtValue_TextChanged(object sender, EventArgs e)
        {
            // Only complete binary texts are handed on, the receiver converts them with base 2.
            if (mode == 4 && generate && IsBinary(txtValue.Text))
                EventHandlers.onLiveDataValueChanged?.Invoke(this, null);
        }

        private void TxtValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && e.KeyChar != '0' && e.KeyChar != '1')
                e.Handled = true;
        }

        private static bool IsBinary(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length > 32)
                return false;
            foreach (char c in text)
            {
                if (c != '0' && c != '1')
                    return false;
            }
            return true;
        }

        private void InitializeComponent()
        {
            this.lblIndex = new Label();
            this.lblMsgId = new Label();
            this.lblDescription = new Label();
            this.lblValue = new Label();
            this.lblUnit = new Label();
            this.lblLine = new Label();
            this.pnlEditor = new Panel();
            this.txtValue = new TextBox();
            this.nudValue = new NumericUpDown();
            this.btnRemove = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).BeginInit();
            this.pnlEditor.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblIndex
            // 
            this.lblIndex.Dock = DockStyle.Left;
            this.lblIndex.Name = "lblIndex";
            this.lblIndex.Size = new Size(60, 26);
            this.lblIndex.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblMsgId
            // 
            this.lblMsgId.Dock = DockStyle.Left;
            this.lblMsgId.Name = "lblMsgId";
            this.lblMsgId.Size = new Size(80, 26);
            this.lblMsgId.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoEllipsis = true;
            this.lblDescription.Dock = DockStyle.Fill;
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblValue
            // 
            this.lblValue.Dock = DockStyle.Right;
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new Size(110, 26);
            this.lblValue.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtValue
            // 
            this.txtValue.Dock = DockStyle.Fill;
            this.txtValue.Name = "txtValue";
            this.txtValue.TabIndex = 0;
            // 
            // nudValue
            // 
            this.nudValue.Dock = DockStyle.Fill;
            this.nudValue.Name = "nudValue";
            this.nudValue.TabIndex = 1;
            // 
            // pnlEditor
            // 
            this.pnlEditor.Controls.Add(this.txtValue);
            this.pnlEditor.Controls.Add(this.nudValue);
            this.pnlEditor.Dock = DockStyle.Right;
            this.pnlEditor.Name = "pnlEditor";
            this.pnlEditor.Padding = new Padding(6, 2, 2, 2);
            this.pnlEditor.Size = new Size(120, 26);
            // 
            // lblUnit
            // 
            this.lblUnit.Dock = DockStyle.Right;
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Padding = new Padding(4, 0, 0, 0);
            this.lblUnit.Size = new Size(60, 26);
            this.lblUnit.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnRemove
            // 
            this.btnRemove.Dock = DockStyle.Right;
            this.btnRemove.FlatStyle = FlatStyle.Flat;
            this.btnRemove.FlatAppearance.BorderSize = 0;
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new Size(26, 26);
            this.btnRemove.TabIndex = 2;
            this.btnRemove.Text = "X";
            this.btnRemove.Click += new EventHandler(this.BtnRemove_Click);
            // 
            // lblLine
            // 
            this.lblLine.BorderStyle = BorderStyle.FixedSingle;
            this.lblLine.Dock = DockStyle.Bottom;
            this.lblLine.Name = "lblLine";
            this.lblLine.Size = new Size(575, 1);
            // 
            // LiveDataDetails
            // 
            // Docking runs from the last added control to the first, so the fill label comes first.
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.pnlEditor);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.lblMsgId);
            this.Controls.Add(this.lblIndex);
            this.Controls.Add(this.lblLine);
            this.Name = "LiveDataDetails";
            this.Size = new Size(575, 27);
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).EndInit();
            this.pnlEditor.ResumeLayout(false);
            this.pnlEditor.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
