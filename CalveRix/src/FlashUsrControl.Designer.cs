namespace CalveRix
{
    partial class FlashUsrControl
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
            this.SuspendLayout();
            // 
            // FlashUsrControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "FlashUsrControl";
            this.Size = new System.Drawing.Size(1166, 624);
            this.ParentChanged += new System.EventHandler(this.FlashUsrControl_ParentChanged);
            this.ResumeLayout(false);

        }
    }
}
