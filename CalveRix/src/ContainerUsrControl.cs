/*
 * Lays out a two-level split view: an outer splitter with a fixed-width left panel, and an inner
 * splitter whose left panel holds CommonUsrControl views keyed by node id and whose right panel
 * can be collapsed. The constructor that takes a DevicesUsrControl subscribes to static events on
 * EventHandlers, and each handler acts only while isActiveSection is true. The tile and grid
 * methods size the visible views to fill the inner left panel, placing them in the reverse of
 * devicesUsrControl.GetNodeList() order. Selecting a node restyles every view's title, brings the
 * chosen one to the front, and passes the id on to devicesUsrControl.HighlightSelected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalveRix.UserControls;

namespace CalveRix
{
    public partial class ContainerUsrControl : UserControl
    {
        /// <summary>
        /// Every event handler and ShowTable check this flag first; this class reads it but never
        /// sets it.
        /// </summary>
        protected bool isActiveSection;
        /// <summary>
        /// The parameterless constructor leaves this null, and the layout methods and SelectNode
        /// dereference it.
        /// </summary>
        protected readonly DevicesUsrControl devicesUsrControl;
        /// <summary>
        /// SelectNode records the last selected id here; nothing in this class reads it back.
        /// </summary>
        protected int activeNode;

        /// <summary>
        /// The outer left panel keeps its width when the control is resized, because the outer
        /// splitter fixes Panel1.
        /// </summary>
        public Panel Panel1
        {
            get { return splitContainer.Panel1; }
        }

        /// <summary>
        /// Despite its name, this is the inner splitter's first panel, the one holding the detail
        /// views that the layout and selection methods work on.
        /// </summary>
        public Panel Panel2
        {
            get { return splitContainerSub.Panel1; }
        }

        /// <summary>
        /// The inner right panel, the one HidePanel3 and ShowPanel3 collapse and restore.
        /// </summary>
        public Panel Panel3
        {
            get { return splitContainerSub.Panel2; }
        }

        /// <summary>
        /// Builds the layout only: it subscribes to no events and leaves devicesUsrControl null.
        /// </summary>
        public ContainerUsrControl()
        {
            InitializeComponent();
        }

        public ContainerUsrControl(DevicesUsrControl devicesUsrControl)
        {
            InitializeComponent();
            this.devicesUsrControl = devicesUsrControl;

            #region EventHandlers

            EventHandlers.onBtnTileVerticalClick += (object sender, EventArgs e) =>
            {
                if (isActiveSection)
                    TileVertical();
            };

            EventHandlers.onBtnTileHorizontalClick += (object sender, EventArgs e) =>
            {
                if (isActiveSection)
                    TileHorizontal();
            };

            EventHandlers.onBtnGridClick += (object sender, EventArgs e) =>
            {
                if (isActiveSection)
                    DisposeGrid();
            };

            // The description and title events pass the node id as the sender, which is unboxed to
            // int here; a sender of any other type throws InvalidCastException.
            EventHandlers.onDescriptionClick += (object sender, EventArgs e) =>
            {
                if (isActiveSection)
                    SelectNode((int)sender);
            };

            EventHandlers.onDescriptionDoubleClick += (object sender, EventArgs e) =>
            {
                if (isActiveSection)
                    ShowTable((int)sender);
            };

            EventHandlers.onTitleClick += (object sender, EventArgs e) =>
            {
                if (isActiveSection)
                    SelectNode((int)sender);
            };

            #endregion
        }

        protected void HidePanel3()
        {
            splitContainerSub.Panel2Collapsed = true;
        }

        protected void ShowPanel3()
        {
            splitContainerSub.Panel2Collapsed = false;
        }

        /// <summary>
        /// Places the views side by side across the full panel height. For example, a panel 800
        /// wide with 3 visible views gives widths of 266 at lefts 0, 266 and 532. Integer division
        /// leaves the last 2 pixels empty.
        /// </summary>
        public void TileVertical()
        {
            int numVisible = 0;
            SplitterPanel splitterPanel = splitContainerSub.Panel1;

            foreach (Control item in splitterPanel.Controls)
            {
                if (item.Visible)
                    ++numVisible;
            }

            int i = 0;
            // Walking the node list in reverse decides the left-to-right order. A visible view
            // whose id is not in the list still counts toward numVisible, but it is never moved.
            foreach (var itemList in devicesUsrControl.GetNodeList().AsEnumerable().Reverse())
            {
                foreach (Control itemPanel in splitterPanel.Controls)
                {
                    var item = itemPanel as CommonUsrControl;

                    // With no visible controls this test never passes, so the division by
                    // numVisible is never reached.
                    if (item.IdNode == itemList.IdNode && item.Visible)
                    {
                        item.Width = splitterPanel.Width / numVisible;
                        item.Height = splitterPanel.Height;
                        item.Left = i * item.Width;
                        item.Top = 0;

                        ++i;
                    }
                }
            }
        }

        /// <summary>
        /// Stacks the views top to bottom at full width. For example, a height of 537 with 2
        /// visible views gives heights of 268 at tops 0 and 268.
        /// </summary>
        public void TileHorizontal()
        {
            int numVisible = 0;
            SplitterPanel splitterPanel = splitContainerSub.Panel1;

            foreach (Control item in splitterPanel.Controls)
            {
                if (item.Visible)
                    ++numVisible;
            }

            int i = 0;
            foreach (var itemList in devicesUsrControl.GetNodeList().AsEnumerable().Reverse())
            {
                foreach (Control itemPanel in splitterPanel.Controls)
                {
                    var item = itemPanel as CommonUsrControl;
                    if (item.IdNode == itemList.IdNode && item.Visible)
                    {
                        item.Height = splitterPanel.Height / numVisible;
                        item.Width = splitterPanel.Width;
                        item.Top = i * item.Height;
                        item.Left = 0;

                        ++i;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the number of columns whose columns-to-rows ratio comes closest to the panel's
        /// width-to-height ratio, then fills the grid row by row.
        /// </summary>
        public void DisposeGrid()
        {
            int numVisible = 0;
            SplitterPanel splitterPanel = splitContainerSub.Panel1;

            foreach (Control item in splitterPanel.Controls)
            {
                if (item.Visible)
                    ++numVisible;
            }

            if (numVisible > 0)
            {
                float refAspectRatio = (float)splitterPanel.Width / (float)splitterPanel.Height;
                float bestAspectRatio = 1000;
                int bestCol = 0;

                int j = 1;
                int rows;
                int bestRow = 0;
                do
                {
                    // rows holds the row count, ceil(numVisible / j) for j columns. For 5 views in
                    // 800x400 (ratio 2): j=1 gives 1x5 (0.2), j=3 gives 3 columns by 2 rows (1.5),
                    // and j=4 gives 4 by 2 (2.0), which wins. Every count up to numVisible is tried.
                    rows = (numVisible + j - 1) / j;
                    float aspectRatio = (float)j / (float)rows;

                    // The strict comparison keeps the smaller column count when two counts are
                    // equally close.
                    if (Math.Abs(aspectRatio - refAspectRatio) < Math.Abs(bestAspectRatio - refAspectRatio))
                    {
                        bestCol = j;
                        bestRow = rows;
                        bestAspectRatio = aspectRatio;
                    }

                    j++;
                }
                while (j <= numVisible);

                int i = 0;
                foreach (var itemList in devicesUsrControl.GetNodeList().AsEnumerable().Reverse())
                {
                    foreach (Control itemPanel in splitterPanel.Controls)
                    {
                        var item = itemPanel as CommonUsrControl;
                        if (item.IdNode == itemList.IdNode && item.Visible)
                        {
                            // The view index is split into a row (i / bestCol) and a column (i %
                            // bestCol). With 4 columns by 2 rows in 800x400, i = 4 falls at row 1,
                            // column 0, with top 200 and left 0.
                            item.Height = splitterPanel.Height / bestRow;
                            item.Width = splitterPanel.Width / bestCol;
                            item.Top = i / bestCol * item.Height;
                            item.Left = (i % bestCol) * item.Width;

                            ++i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restyles every view in the inner left panel, so exactly the views with the given id show
        /// the selected style and all others show the plain one.
        /// </summary>
        protected virtual void SelectNode(int idNode)
        {
            foreach (Control itemPanel in Panel2.Controls)
            {
                var item = itemPanel as CommonUsrControl;
                if (item.IdNode == idNode)
                {
                    item.PnlTitle.BackColor = Color.FromArgb(255, 0, 115, 181);
                    item.LblTitle.ForeColor = Color.White;
                    // The new Font is built from the old one before the old one is disposed,
                    // because the constructor reads its family and size.
                    Font font = item.LblTitle.Font;
                    item.LblTitle.Font = new Font(font, FontStyle.Bold);
                    font.Dispose();
                    item.BringToFront();
                }
                else
                {
                    item.PnlTitle.BackColor = Color.FromArgb(255, 176, 196, 222);
                    item.LblTitle.ForeColor = Color.Black;
                    Font font = item.LblTitle.Font;
                    item.LblTitle.Font = new Font(font, FontStyle.Regular);
                    font.Dispose();
                }
            }

            // Highlighting in the device list and storing activeNode happen after the loop, even
            // when no view matches the id.
            devicesUsrControl.HighlightSelected(idNode);
            this.activeNode = idNode;
        }

        /// <summary>
        /// OfType skips children that are not CommonUsrControl. The method returns the first match,
        /// or null when no view has the id.
        /// </summary>
        protected CommonUsrControl GetDetailsControl(int idNode)
        {
            return (from x in splitContainerSub.Panel1.Controls.OfType<CommonUsrControl>() where x.IdNode == idNode select x).FirstOrDefault();
        }

        private void ShowTable(int idNode)
        {
            DeviceNode node = GlobalFunctions.GetNode(idNode);

            // A node with neither dcfData nor renvarelData has no table to show.
            if (node.dcfData == null && node.renvarelData == null)
            {
                return;
            }

            if (!isActiveSection)
                return;

            // Only reveals a view that already exists; it creates none and does not re-tile the
            // panel.
            CommonUsrControl ucDetails = GetDetailsControl(idNode);
            if (ucDetails != null)
            {
                ucDetails.Visible = true;
            }
        }

        /// <summary>
        /// Hands the id to the matching view's own Remove, and does nothing when no view has that
        /// id.
        /// </summary>
        public virtual void RemoveTable(int idNode)
        {
            CommonUsrControl ucDetails = GetDetailsControl(idNode);

            if (ucDetails != null)
            {
                ucDetails.Remove(idNode);
            }
        }
    }
}
