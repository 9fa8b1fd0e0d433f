namespace CalveRix.UserControls
{
    partial class NetworkTraceUsrControl
    {
        /// <summary> 
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione componenti

        /// <summary> 
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare 
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer = new System.Windows.Forms.SplitContainer();
            txtTrace = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)splitContainer).BeginInit();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.BackColor = System.Drawing.Color.LightGray;
            splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            splitContainer.Location = new System.Drawing.Point(0, 0);
            splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            splitContainer.Panel1.BackColor = System.Drawing.Color.White;
            // 
            // splitContainer.Panel2
            // 
            splitContainer.Panel2.BackColor = System.Drawing.Color.White;
            splitContainer.Panel2.Controls.Add(txtTrace);
            splitContainer.Size = new System.Drawing.Size(1166, 624);
            splitContainer.SplitterDistance = 355;
            splitContainer.TabIndex = 2;
            // 
            // txtTrace
            // 
            txtTrace.BackColor = System.Drawing.Color.White;
            txtTrace.Dock = System.Windows.Forms.DockStyle.Fill;
            txtTrace.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            txtTrace.Location = new System.Drawing.Point(0, 0);
            txtTrace.MaxLength = 0;
            txtTrace.Multiline = true;
            txtTrace.Name = "txtTrace";
            txtTrace.ReadOnly = true;
            txtTrace.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            txtTrace.Size = new System.Drawing.Size(807, 624);
            txtTrace.TabIndex = 1;
            // 
            // NetworkTraceUsrControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(splitContainer);
            Name = "NetworkTraceUsrControl";
            Size = new System.Drawing.Size(1166, 624);
            ParentChanged += NetworkTraceUsrControl_ParentChanged;
            splitContainer.Panel2.ResumeLayout(false);
            splitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            ResumeLayout(false);
        }
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TextBox txtTrace;
        #endregion
    }
}
