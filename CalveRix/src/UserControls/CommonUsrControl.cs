/*
 * Builds a panel that shows one device node, looked up by its id, with a title bar you drag to
 * move it and a corner grip you drag to resize it. The int constructor fetches the node, picks the
 * version image and writes the title. A mouse press on the title or the grip records the panel's
 * location or size and the mouse's screen position. Each later move applies the mouse offset to
 * those values, clamped to the parent, until the button is released. The expand button swaps
 * between the saved bounds and the parent's full area. The protected Show and Set methods reveal
 * the hidden buttons, and Remove disposes the panel on its own thread.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using CalveRix.Properties;

namespace CalveRix.UserControls
{
    /// <summary>
    /// Base panel for one device node. It has a title bar for dragging, a corner grip for resizing,
    /// and buttons to expand, hide and reset. Subclasses opt in to the optional buttons.
    /// </summary>
    public class CommonUsrControl : UserControl
    {
        #region variables for rezising and relocating.

        /// <summary>
        /// _myWidth, _myHeight, _myTop and _myLeft hold the bounds saved by the last expand, which
        /// a second expand click restores.
        /// </summary>
        private int _myWidth;

        private int _myHeight;

        private int _myTop;

        private int _myLeft;

        private bool _expanded;

        /// <summary>
        /// startX and startY hold the panel's Left and Top at the moment the title is pressed.
        /// </summary>
        private int startX;
        private int startY;

        /// <summary>
        /// mouseX and mouseY hold the screen mouse position at the last press; dragging and
        /// resizing both overwrite and read them.
        /// </summary>
        private int mouseX;
        private int mouseY;

        private bool moving;

        /// <summary>
        /// startW and startH hold the size at the moment the grip is pressed. The resizing flag
        /// stays true until the grip's MouseUp.
        /// </summary>
        private int startW;
        private int startH;
        private bool resizing;

        #endregion

        #region Auto-Properties

        public int IdNode { get; set; }

        /// <summary>
        /// Returns the node loaded by the int constructor. After the parameterless constructor it
        /// is the default new DeviceNode.
        /// </summary>
        public DeviceNode CurrentDeviceNode
        {
            get
            {
                return _deviceNode;
            }
        }

        public Panel PnlTitle
        {
            get { return pnlTitle; }
        }

        public Label LblTitle
        {
            get { return lblTitle; }
        }

        #endregion

        #region private definitions

        /// <summary>
        /// readonly still lets the int constructor replace this default instance with the one
        /// fetched by id.
        /// </summary>
        private readonly DeviceNode _deviceNode = new DeviceNode();

        #endregion
        /// <summary>
        /// Leaves IdNode at 0, _deviceNode as the default instance and the title and image as
        /// InitializeComponent set them.
        /// </summary>
        public CommonUsrControl()
        {
            InitializeComponent();
        }

        public CommonUsrControl(int idNode)
        {
            this.InitializeComponent();
            this.IdNode = idNode;
            this._deviceNode = GlobalFunctions.GetNode(idNode);

            // We create a custom image for every kind of parameter file.
            // This way, the user can see if the parameter file structure is correct just by looking at this image.
            this.picVersion.Image = this._deviceNode.version == 1
                ? Resources.classicversion
                : Resources.canversion;

            // Only nodeType 1 gets a prefix, e.g. canNode 5 gives "Node 5 - ".
            string nodeNum = (this._deviceNode.nodeType == 1)
                ? "Node " + this._deviceNode.canNode + " - "
                : string.Empty;

            // The file name without its folder part: "C:\cfg\a.ini" becomes "a.ini".
            this.lblTitle.Text = nodeNum + System.IO.Path.GetFileName(this._deviceNode.fileName);

            // The suffix goes after the file name, for example "Node 5 - a.ini (corrupted)".
            if (this._deviceNode.corrupted)
            {
                this.lblTitle.Text += " (corrupted)";
            }

            // These are only the designer size and a Top/Left of 0, since the panel is not placed
            // yet. The first expand overwrites them before any restore reads them.
            this._myWidth = Width;
            this._myHeight = Height;
            this._myTop = Top;
            this._myLeft = Left;
        }

        /// <summary>
        /// Virtual, so a subclass can add its own cleanup. The idNode argument is only passed on
        /// when the call is re-run through Invoke.
        /// </summary>
        public virtual void Remove(int idNode)
        {
            // A control must be disposed on the thread that created it, so calls from other
            // threads are re-run through Invoke.
            if (InvokeRequired)
            {
                // The delegate has Remove's signature, so Invoke can call this same method again
                // on the control's thread.
                RemoveCallback rc = Remove;
                Invoke(rc, new object[] { idNode });

                // Returning here stops Dispose from also running on the calling thread.
                return;
            }

            Dispose();
        }

        /// <summary>
        /// Only hides the panel; Remove is what disposes it.
        /// </summary>
        private void LblHide_Click(object sender, EventArgs e)
        {
             this.Visible = false;
        }
        /// <summary>
        /// Sets the drag flag and records the start location and the screen mouse position, then
        /// raises onTitleClick with the node id.
        /// </summary>
        public void LblTitle_MouseDown(object sender, MouseEventArgs e)
        {
            this.moving = true;
            this.startX = this.Left;
            this.startY = this.Top;
            this.mouseX = MousePosition.X;
            this.mouseY = MousePosition.Y;

            // These casts assume the sender is a label inside a panel that sits directly in this
            // control. Any other nesting throws InvalidCastException.
            EventHandlers.onTitleClick?.Invoke((((CommonUsrControl)((Panel)((Label)sender).Parent).Parent)).IdNode, e);
        }


        public void LblTitle_MouseMove(object sender, MouseEventArgs e)
        {
            // moving is set only by the title's MouseDown, so mouse moves over the title without a
            // press do nothing.
            if (this.moving)
            {
                // MousePosition is in screen coordinates, so moving the panel does not shift the
                // offset. Start Left 50 with the mouse going from 200 to 230 gives 80.
                int newX = this.startX + MousePosition.X - this.mouseX;
                int newY = this.startY + MousePosition.Y - this.mouseY;

                // Each axis is clamped to the parent's client area. With a parent 1000 wide, Width
                // 300 and newX 750, the sum 1050 is too wide, so Left becomes 700.
                if (newX < 0)
                {
                    this.Left = 0;
                }
                else if ((newX + this.Width) > this.Parent.Width)
                {
                    this.Left = this.Parent.Width - this.Width;
                }
                else
                {
                    this.Left = newX;
                }

                if (newY < 0)
                {
                    this.Top = 0;
                }
                else if ((newY + this.Height) > this.Parent.Height)
                {
                    this.Top = this.Parent.Height - this.Height;
                }
                else
                {
                    this.Top = newY;
                }
            }
        }

        /// <summary>
        /// Ends the drag, so later moves over the title no longer move the panel.
        /// </summary>
        public void LblTitle_MouseUp(object sender, MouseEventArgs e)
        {
            this.moving = false;
        }

        /// <summary>
        /// Records the start size and reuses mouseX and mouseY, so the drag values from any earlier
        /// press are overwritten.
        /// </summary>
        public void PicResize_MouseDown(object sender, MouseEventArgs e)
        {
            this.resizing = true;
            this.startW = this.Width;
            this.startH = this.Height;
            this.mouseX = MousePosition.X;
            this.mouseY = MousePosition.Y;
        }

        public void PicResize_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.resizing)
            {
                // With startW 300 and the mouse moving from 500 to 460, newW is 260. If Left is
                // 800 in a parent 1000 wide, the edge check cuts newW 260 down to 200.
                int newW = this.startW + MousePosition.X - this.mouseX;
                int newH = this.startH + MousePosition.Y - this.mouseY;

                // Width and height never go below 100. Otherwise the panel is cut off at the
                // parent's right or bottom edge.
                if (newW < 100)
                {
                    this.Width = 100;
                }
                else if ((this.Left + newW) > this.Parent.Width)
                {
                    this.Width = this.Parent.Width - this.Left;
                }
                else
                {
                    this.Width = newW;
                }

                if (newH < 100)
                {
                    this.Height = 100;
                }
                else if ((this.Top + newH) > this.Parent.Height)
                {
                    this.Height = this.Parent.Height - this.Top;
                }
                else
                {
                    this.Height = newH;
                }
            }
        }

        public void PicResize_MouseUp(object sender, MouseEventArgs e)
        {
            this.resizing = false;
        }

        public void LblExpand_Click(object sender, EventArgs e)
        {
            // Dragging or resizing while expanded is still possible. Restore goes back to the
            // bounds saved before expanding either way.
            if (this._expanded)
            {
                //Return to the original size.
                this.Width = this._myWidth;
                this.Height = this._myHeight;
                this.Top = this._myTop;
                this.Left = this._myLeft;

                this.lblExpand.Image = Resources.max;
            }
            else
            {
                //Expand and fill the whole window.
                this._myWidth = this.Width;
                this._myHeight = this.Height;
                this._myTop = this.Top;
                this._myLeft = this.Left;

                this.Top = 0;
                this.Left = 0;
                this.Width = this.Parent.Width;
                this.Height = this.Parent.Height;

                this.lblExpand.Image = Resources.restore;
            }

            // The flag flips after either branch, so clicks alternate between expanding and
            // restoring.
            this._expanded = !this._expanded;
        }

        /// <summary>
        /// Subclasses call this to make the grip an angled shape in the bottom-right corner and to
        /// show the expand button.
        /// </summary>
        protected void SetAsResizable()
        {
            // Together with the corners, these points cut the 23x23 grip down to the part below
            // the diagonal from (0,19) to (19,0). The Region limits both painting and mouse hits
            // to that shape.
            Point[] points = 
            {
                new Point(19, 0), new Point(23, 0), new Point(23, 23),
                new Point(0, 23), new Point(0, 19)
            };

            // The path can be disposed once the Region is built, since the Region holds its own
            // copy of the shape.
            GraphicsPath gp = new GraphicsPath();

            gp.AddPolygon(points.ToArray());
            Region r = new Region(gp);
            gp.Dispose();

            this.picResize.Region = r;
            // This stops the title panel or a subclass's controls from covering the grip.
            this.picResize.BringToFront();

            // 25 is the 23 px grip plus room for the single border. At the designer size of
            // 828x462 this puts it at 803,437. The Bottom|Right anchor keeps it in the corner
            // afterwards.
            this.picResize.Top = this.Height - 25;
            this.picResize.Left = this.Width - 25;

            this.lblExpand.Visible = true;
        }

        /// <summary>
        /// Shows the Reset colors label, whose Click goes to the virtual LblResetColors_Click.
        /// </summary>
        protected void ShowResetColors()
        {
            this.lblResetColors.Visible = true;
        }

        /// <summary>
        /// Empty here; subclasses that call ShowResetColors override this.
        /// </summary>
        protected virtual void LblResetColors_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Shows the Reset errors label, whose Click goes to the virtual LblResetErrors_Click.
        /// </summary>
        protected void ShowResetErrors()
        {
            this.lblResetErrors.Visible = true;
        }

        /// <summary>
        /// Empty here, so the Reset errors button does nothing unless a subclass overrides this.
        /// </summary>
        protected virtual void LblResetErrors_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so the null check stops this from
            // throwing.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // base.Dispose also disposes the child controls created in InitializeComponent.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docking is laid out from the last control added back to the first. picVersion takes the
        /// left 30 px, lblHide and the other labels stack in from the right, and lblTitle, added
        /// first with Fill, gets the rest. Hidden labels take no space, so the title widens.
        /// Changing the order of the Add calls changes this layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.lblResetColors = new System.Windows.Forms.Label();
            this.lblResetErrors = new System.Windows.Forms.Label();
            this.lblExpand = new System.Windows.Forms.Label();
            this.lblHide = new System.Windows.Forms.Label();
            this.picVersion = new System.Windows.Forms.PictureBox();
            this.picResize = new System.Windows.Forms.PictureBox();
            this.pnlTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picVersion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picResize)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Location = new System.Drawing.Point(30, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(578, 26);
            this.lblTitle.TabIndex = 2;
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LblTitle_MouseDown);
            this.lblTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LblTitle_MouseMove);
            this.lblTitle.MouseUp += new System.Windows.Forms.MouseEventHandler(this.LblTitle_MouseUp);
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = System.Drawing.Color.LightSteelBlue;
            this.pnlTitle.Controls.Add(this.lblTitle);
            this.pnlTitle.Controls.Add(this.lblResetColors);
            this.pnlTitle.Controls.Add(this.lblResetErrors);
            this.pnlTitle.Controls.Add(this.lblExpand);
            this.pnlTitle.Controls.Add(this.lblHide);
            this.pnlTitle.Controls.Add(this.picVersion);
            this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new System.Drawing.Size(828, 26);
            this.pnlTitle.TabIndex = 5;
            // 
            // lblResetColors
            // 
            this.lblResetColors.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblResetColors.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblResetColors.ForeColor = System.Drawing.Color.White;
            this.lblResetColors.Location = new System.Drawing.Point(608, 0);
            this.lblResetColors.Name = "lblResetColors";
            this.lblResetColors.Size = new System.Drawing.Size(83, 26);
            this.lblResetColors.TabIndex = 18;
            this.lblResetColors.Text = "Reset colors";
            this.lblResetColors.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblResetColors.Visible = false;
            this.lblResetColors.Click += new System.EventHandler(this.LblResetColors_Click);
            // 
            // lblResetErrors
            // 
            this.lblResetErrors.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblResetErrors.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblResetErrors.ForeColor = System.Drawing.Color.White;
            this.lblResetErrors.Location = new System.Drawing.Point(691, 0);
            this.lblResetErrors.Name = "lblResetErrors";
            this.lblResetErrors.Size = new System.Drawing.Size(83, 26);
            this.lblResetErrors.TabIndex = 17;
            this.lblResetErrors.Text = "Reset errors";
            this.lblResetErrors.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblResetErrors.Visible = false;
            this.lblResetErrors.Click += new System.EventHandler(this.LblResetErrors_Click);
            // 
            // lblExpand
            // 
            this.lblExpand.BackColor = System.Drawing.Color.Transparent;
            this.lblExpand.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblExpand.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblExpand.ForeColor = System.Drawing.Color.White;
            this.lblExpand.Image = global::CalveRix.Properties.Resources.max;
            this.lblExpand.Location = new System.Drawing.Point(774, 0);
            this.lblExpand.Name = "lblExpand";
            this.lblExpand.Size = new System.Drawing.Size(27, 26);
            this.lblExpand.TabIndex = 11;
            this.lblExpand.Visible = false;
            this.lblExpand.Click += new System.EventHandler(this.LblExpand_Click);
            // 
            // lblHide
            // 
            this.lblHide.BackColor = System.Drawing.Color.Transparent;
            this.lblHide.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblHide.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblHide.ForeColor = System.Drawing.Color.White;
            this.lblHide.Image = global::CalveRix.Properties.Resources.close;
            this.lblHide.Location = new System.Drawing.Point(801, 0);
            this.lblHide.Name = "lblHide";
            this.lblHide.Size = new System.Drawing.Size(27, 26);
            this.lblHide.TabIndex = 3;
            this.lblHide.Click += new System.EventHandler(this.LblHide_Click);
            // 
            // picVersion
            // 
            this.picVersion.Dock = System.Windows.Forms.DockStyle.Left;
            this.picVersion.Image = global::CalveRix.Properties.Resources.canversion;
            this.picVersion.Location = new System.Drawing.Point(0, 0);
            this.picVersion.Name = "picVersion";
            this.picVersion.Size = new System.Drawing.Size(30, 26);
            this.picVersion.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picVersion.TabIndex = 12;
            this.picVersion.TabStop = false;
            // 
            // picResize
            // 
            this.picResize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.picResize.BackColor = System.Drawing.Color.Transparent;
            this.picResize.BackgroundImage = global::CalveRix.Properties.Resources.resize;
            this.picResize.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
            this.picResize.Location = new System.Drawing.Point(804, 438);
            this.picResize.Name = "picResize";
            this.picResize.Size = new System.Drawing.Size(23, 23);
            this.picResize.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picResize.TabIndex = 7;
            this.picResize.TabStop = false;
            this.picResize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PicResize_MouseDown);
            this.picResize.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PicResize_MouseMove);
            this.picResize.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PicResize_MouseUp);
            // 
            // CommonUsrControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.picResize);
            this.Controls.Add(this.pnlTitle);
            this.Name = "CommonUsrControl";
            this.Size = new System.Drawing.Size(828, 462);
            this.pnlTitle.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picVersion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picResize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblHide;
        private System.Windows.Forms.Panel pnlTitle;
        /// <summary>
        /// The corner grip. SetAsResizable shapes it and places it, and its anchor keeps it in the
        /// corner as the panel resizes.
        /// </summary>
        private System.Windows.Forms.PictureBox picResize;
        private System.Windows.Forms.Label lblExpand;
        private System.Windows.Forms.PictureBox picVersion;
        private System.Windows.Forms.Label lblResetErrors;
        private System.Windows.Forms.Label lblResetColors;

        /// <summary>
        /// Only used by Remove to call itself through Invoke.
        /// </summary>
        private delegate void RemoveCallback(int idNode);
    }
}
