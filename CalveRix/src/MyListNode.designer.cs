namespace CalveRix {
    partial class MyListNode {
        /// <summary> 
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de componentes

        /// <summary> 
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyListNode));
            this.lblDescription = new System.Windows.Forms.Label();
            this.picSave = new System.Windows.Forms.PictureBox();
            this.picClose = new System.Windows.Forms.PictureBox();
            this.picClone = new System.Windows.Forms.PictureBox();
            this.picCorrupted = new System.Windows.Forms.PictureBox();
            this.picExport = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.picDownload = new System.Windows.Forms.PictureBox();
            this.picUpload = new System.Windows.Forms.PictureBox();
            this.picWriteSection = new System.Windows.Forms.PictureBox();
            this.picSaveDcf = new System.Windows.Forms.PictureBox();
            this.picWriteError = new System.Windows.Forms.PictureBox();
            this.picConvert = new System.Windows.Forms.PictureBox();
            this.picFlash = new System.Windows.Forms.PictureBox();
            this.picOperational = new System.Windows.Forms.PictureBox();
            this.picNoOperation = new System.Windows.Forms.PictureBox();
            this.picWritePdo = new System.Windows.Forms.PictureBox();
            this.picWriteBms = new System.Windows.Forms.PictureBox();
            this.lblSavePlaceHolder = new System.Windows.Forms.Label();
            this.picVersion = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picClone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCorrupted)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picExport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDownload)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUpload)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picWriteSection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSaveDcf)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picWriteError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picConvert)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFlash)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picOperational)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNoOperation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picWritePdo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picWriteBms)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picVersion)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            this.lblDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Location = new System.Drawing.Point(586, 0);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Padding = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.lblDescription.Size = new System.Drawing.Size(336, 40);
            this.lblDescription.TabIndex = 1;
            this.lblDescription.Text = "Node description";
            this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblDescription.DoubleClick += new System.EventHandler(this.LblDescription_DoubleClick);
            this.lblDescription.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LblDescription_MouseDown);
            // 
            // picSave
            // 
            this.picSave.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picSave.Dock = System.Windows.Forms.DockStyle.Left;
            this.picSave.Image = ((System.Drawing.Image)(resources.GetObject("picSave.Image")));
            this.picSave.Location = new System.Drawing.Point(102, 0);
            this.picSave.Name = "picSave";
            this.picSave.Size = new System.Drawing.Size(36, 40);
            this.picSave.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picSave.TabIndex = 2;
            this.picSave.TabStop = false;
            this.toolTip1.SetToolTip(this.picSave, "Save file");
            this.picSave.Visible = false;
            this.picSave.Click += new System.EventHandler(this.PicSave_Click);
            // 
            // picClose
            // 
            this.picClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picClose.Dock = System.Windows.Forms.DockStyle.Left;
            this.picClose.Image = ((System.Drawing.Image)(resources.GetObject("picClose.Image")));
            this.picClose.Location = new System.Drawing.Point(174, 0);
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(28, 40);
            this.picClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picClose.TabIndex = 3;
            this.picClose.TabStop = false;
            this.toolTip1.SetToolTip(this.picClose, "Close");
            this.picClose.Click += new System.EventHandler(this.PicClose_Click);
            // 
            // picClone
            // 
            this.picClone.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picClone.Dock = System.Windows.Forms.DockStyle.Left;
            this.picClone.Image = global::CalveRix.Properties.Resources.saveas;
            this.picClone.Location = new System.Drawing.Point(478, 0);
            this.picClone.Name = "picClone";
            this.picClone.Size = new System.Drawing.Size(36, 40);
            this.picClone.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picClone.TabIndex = 5;
            this.picClone.TabStop = false;
            this.toolTip1.SetToolTip(this.picClone, "Save as...");
            this.picClone.Visible = false;
            this.picClone.Click += new System.EventHandler(this.PicClone_Click);
            // 
            // picCorrupted
            // 
            this.picCorrupted.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picCorrupted.Dock = System.Windows.Forms.DockStyle.Left;
            this.picCorrupted.Image = ((System.Drawing.Image)(resources.GetObject("picCorrupted.Image")));
            this.picCorrupted.Location = new System.Drawing.Point(30, 0);
            this.picCorrupted.Name = "picCorrupted";
            this.picCorrupted.Size = new System.Drawing.Size(36, 40);
            this.picCorrupted.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picCorrupted.TabIndex = 6;
            this.picCorrupted.TabStop = false;
            this.toolTip1.SetToolTip(this.picCorrupted, "Corrupted");
            this.picCorrupted.Visible = false;
            // 
            // picExport
            // 
            this.picExport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picExport.Dock = System.Windows.Forms.DockStyle.Left;
            this.picExport.Image = global::CalveRix.Properties.Resources.export;
            this.picExport.Location = new System.Drawing.Point(514, 0);
            this.picExport.Name = "picExport";
            this.picExport.Size = new System.Drawing.Size(36, 40);
            this.picExport.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picExport.TabIndex = 7;
            this.picExport.TabStop = false;
            this.toolTip1.SetToolTip(this.picExport, "Export file");
            this.picExport.Visible = false;
            this.picExport.Click += new System.EventHandler(this.PicExport_Click);
            // 
            // picDownload
            // 
            this.picDownload.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picDownload.Dock = System.Windows.Forms.DockStyle.Left;
            this.picDownload.Image = global::CalveRix.Properties.Resources.download;
            this.picDownload.Location = new System.Drawing.Point(406, 0);
            this.picDownload.Name = "picDownload";
            this.picDownload.Size = new System.Drawing.Size(36, 40);
            this.picDownload.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picDownload.TabIndex = 9;
            this.picDownload.TabStop = false;
            this.toolTip1.SetToolTip(this.picDownload, "Read from device");
            this.picDownload.Visible = false;
            this.picDownload.Click += new System.EventHandler(this.PicDownload_Click);
            // 
            // picUpload
            // 
            this.picUpload.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picUpload.Dock = System.Windows.Forms.DockStyle.Left;
            this.picUpload.Image = ((System.Drawing.Image)(resources.GetObject("picUpload.Image")));
            this.picUpload.Location = new System.Drawing.Point(66, 0);
            this.picUpload.Name = "picUpload";
            this.picUpload.Size = new System.Drawing.Size(36, 40);
            this.picUpload.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picUpload.TabIndex = 10;
            this.picUpload.TabStop = false;
            this.toolTip1.SetToolTip(this.picUpload, "Write changes to device");
            this.picUpload.Visible = false;
            this.picUpload.Click += new System.EventHandler(this.PicUpload_Click);
            // 
            // picWriteSection
            // 
            this.picWriteSection.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picWriteSection.Dock = System.Windows.Forms.DockStyle.Left;
            this.picWriteSection.Image = global::CalveRix.Properties.Resources.uploadplus;
            this.picWriteSection.Location = new System.Drawing.Point(334, 0);
            this.picWriteSection.Name = "picWriteSection";
            this.picWriteSection.Size = new System.Drawing.Size(36, 40);
            this.picWriteSection.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picWriteSection.TabIndex = 11;
            this.picWriteSection.TabStop = false;
            this.toolTip1.SetToolTip(this.picWriteSection, "Write section to device");
            this.picWriteSection.Visible = false;
            this.picWriteSection.Click += new System.EventHandler(this.PicWriteSection_Click);
            // 
            // picSaveDcf
            // 
            this.picSaveDcf.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picSaveDcf.Dock = System.Windows.Forms.DockStyle.Left;
            this.picSaveDcf.Image = global::CalveRix.Properties.Resources.save;
            this.picSaveDcf.Location = new System.Drawing.Point(442, 0);
            this.picSaveDcf.Name = "picSaveDcf";
            this.picSaveDcf.Size = new System.Drawing.Size(36, 40);
            this.picSaveDcf.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picSaveDcf.TabIndex = 13;
            this.picSaveDcf.TabStop = false;
            this.toolTip1.SetToolTip(this.picSaveDcf, "Save file");
            this.picSaveDcf.Visible = false;
            this.picSaveDcf.Click += new System.EventHandler(this.PicSaveDcf_Click);
            // 
            // picWriteError
            // 
            this.picWriteError.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picWriteError.Dock = System.Windows.Forms.DockStyle.Left;
            this.picWriteError.Image = global::CalveRix.Properties.Resources.writeerror;
            this.picWriteError.Location = new System.Drawing.Point(550, 0);
            this.picWriteError.Name = "picWriteError";
            this.picWriteError.Size = new System.Drawing.Size(36, 40);
            this.picWriteError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picWriteError.TabIndex = 14;
            this.picWriteError.TabStop = false;
            this.toolTip1.SetToolTip(this.picWriteError, "Export file");
            this.picWriteError.Visible = false;
            this.picWriteError.Click += new System.EventHandler(this.PicWriteError_Click);
            // 
            // picConvert
            // 
            this.picConvert.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picConvert.Dock = System.Windows.Forms.DockStyle.Left;
            this.picConvert.Image = global::CalveRix.Properties.Resources.uploaddcf;
            this.picConvert.Location = new System.Drawing.Point(370, 0);
            this.picConvert.Name = "picConvert";
            this.picConvert.Size = new System.Drawing.Size(36, 40);
            this.picConvert.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picConvert.TabIndex = 16;
            this.picConvert.TabStop = false;
            this.toolTip1.SetToolTip(this.picConvert, "Convert and write to device");
            this.picConvert.Click += new System.EventHandler(this.PicConvert_Click);
            // 
            // picFlash
            // 
            this.picFlash.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picFlash.Dock = System.Windows.Forms.DockStyle.Left;
            this.picFlash.Image = global::CalveRix.Properties.Resources.uploadflash;
            this.picFlash.Location = new System.Drawing.Point(262, 0);
            this.picFlash.Name = "picFlash";
            this.picFlash.Size = new System.Drawing.Size(36, 40);
            this.picFlash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picFlash.TabIndex = 17;
            this.picFlash.TabStop = false;
            this.toolTip1.SetToolTip(this.picFlash, "Flash software on device");
            this.picFlash.Visible = false;
            this.picFlash.Click += new System.EventHandler(this.PicFlash_Click);
            // 
            // picOperational
            // 
            this.picOperational.Cursor = System.Windows.Forms.Cursors.Default;
            this.picOperational.Dock = System.Windows.Forms.DockStyle.Left;
            this.picOperational.Image = ((System.Drawing.Image)(resources.GetObject("picOperational.Image")));
            this.picOperational.Location = new System.Drawing.Point(238, 0);
            this.picOperational.Name = "picOperational";
            this.picOperational.Size = new System.Drawing.Size(24, 40);
            this.picOperational.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picOperational.TabIndex = 18;
            this.picOperational.TabStop = false;
            this.toolTip1.SetToolTip(this.picOperational, "Operational");
            this.picOperational.Visible = false;
            // 
            // picNoOperation
            // 
            this.picNoOperation.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picNoOperation.Dock = System.Windows.Forms.DockStyle.Left;
            this.picNoOperation.Image = global::CalveRix.Properties.Resources.forbidden;
            this.picNoOperation.Location = new System.Drawing.Point(202, 0);
            this.picNoOperation.Name = "picNoOperation";
            this.picNoOperation.Size = new System.Drawing.Size(36, 40);
            this.picNoOperation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picNoOperation.TabIndex = 19;
            this.picNoOperation.TabStop = false;
            this.toolTip1.SetToolTip(this.picNoOperation, "Node number duplicated");
            this.picNoOperation.Visible = false;
            this.picNoOperation.Click += new System.EventHandler(this.PicNoOperation_Click);
            // 
            // picWritePdo
            // 
            this.picWritePdo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picWritePdo.Dock = System.Windows.Forms.DockStyle.Left;
            this.picWritePdo.Image = ((System.Drawing.Image)(resources.GetObject("picWritePdo.Image")));
            this.picWritePdo.Location = new System.Drawing.Point(298, 0);
            this.picWritePdo.Name = "picWritePdo";
            this.picWritePdo.Size = new System.Drawing.Size(36, 40);
            this.picWritePdo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picWritePdo.TabIndex = 19;
            this.picWritePdo.TabStop = false;
            this.toolTip1.SetToolTip(this.picWritePdo, "Write section to device");
            this.picWritePdo.Visible = false;
            this.picWritePdo.Click += new System.EventHandler(this.PicWritePdo_Click);
            // 
            // picWriteBms
            // 
            this.picWriteBms.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picWriteBms.Dock = System.Windows.Forms.DockStyle.Left;
            this.picWriteBms.Image = global::CalveRix.Properties.Resources.uploadbmf;
            this.picWriteBms.Location = new System.Drawing.Point(262, 0);
            this.picWriteBms.Name = "picWriteBms";
            this.picWriteBms.Size = new System.Drawing.Size(36, 40);
            this.picWriteBms.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picWriteBms.TabIndex = 20;
            this.picWriteBms.TabStop = false;
            this.toolTip1.SetToolTip(this.picWriteBms, "Write section to device");
            this.picWriteBms.Visible = false;
            this.picWriteBms.Click += new System.EventHandler(this.PicWriteBms_Click);
            // 
            // lblSavePlaceHolder
            // 
            this.lblSavePlaceHolder.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblSavePlaceHolder.Location = new System.Drawing.Point(138, 0);
            this.lblSavePlaceHolder.Name = "lblSavePlaceHolder";
            this.lblSavePlaceHolder.Size = new System.Drawing.Size(36, 40);
            this.lblSavePlaceHolder.TabIndex = 8;
            // 
            // picVersion
            // 
            this.picVersion.Dock = System.Windows.Forms.DockStyle.Left;
            this.picVersion.Image = ((System.Drawing.Image)(resources.GetObject("picVersion.Image")));
            this.picVersion.Location = new System.Drawing.Point(0, 0);
            this.picVersion.Name = "picVersion";
            this.picVersion.Size = new System.Drawing.Size(30, 40);
            this.picVersion.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picVersion.TabIndex = 15;
            this.picVersion.TabStop = false;
            // 
            // MyListNode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.picWriteError);
            this.Controls.Add(this.picExport);
            this.Controls.Add(this.picClone);
            this.Controls.Add(this.picSaveDcf);
            this.Controls.Add(this.picDownload);
            this.Controls.Add(this.picConvert);
            this.Controls.Add(this.picWriteSection);
            this.Controls.Add(this.picWritePdo);
            this.Controls.Add(this.picWriteBms);
            this.Controls.Add(this.picFlash);
            this.Controls.Add(this.picOperational);
            this.Controls.Add(this.picNoOperation);
            this.Controls.Add(this.picClose);
            this.Controls.Add(this.lblSavePlaceHolder);
            this.Controls.Add(this.picSave);
            this.Controls.Add(this.picUpload);
            this.Controls.Add(this.picCorrupted);
            this.Controls.Add(this.picVersion);
            this.Name = "MyListNode";
            this.Size = new System.Drawing.Size(922, 40);
            ((System.ComponentModel.ISupportInitialize)(this.picSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picClone)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCorrupted)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picExport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDownload)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUpload)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picWriteSection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSaveDcf)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picWriteError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picConvert)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFlash)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picOperational)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNoOperation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picWritePdo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picWriteBms)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picVersion)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.PictureBox picSave;
        private System.Windows.Forms.PictureBox picClose;
        private System.Windows.Forms.PictureBox picClone;
        private System.Windows.Forms.PictureBox picCorrupted;
        private System.Windows.Forms.PictureBox picExport;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label lblSavePlaceHolder;
        private System.Windows.Forms.PictureBox picDownload;
        private System.Windows.Forms.PictureBox picUpload;
        private System.Windows.Forms.PictureBox picWriteSection;
        private System.Windows.Forms.PictureBox picSaveDcf;
        private System.Windows.Forms.PictureBox picWriteError;
        private System.Windows.Forms.PictureBox picVersion;
        private System.Windows.Forms.PictureBox picConvert;
        private System.Windows.Forms.PictureBox picFlash;
        private System.Windows.Forms.PictureBox picOperational;
        private System.Windows.Forms.PictureBox picNoOperation;
        private System.Windows.Forms.PictureBox picWritePdo;
        private System.Windows.Forms.PictureBox picWriteBms;
    }
}
