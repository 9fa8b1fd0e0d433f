/*
 * Holds two collapsible lists of MyListNode controls, offline and online, each under a header with
 * a toggle label. Add routes a node by TypeNode, and Get, GetList and HighlightNode search both
 * panels, offline first. A toggle click flips its section's open flag, swaps the glyph, and sets
 * every node in that section to match. SetPanelsVisibility shows or hides only the offline header
 * and panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace CalveRix
{
    public partial class MyListView : UserControl
    {
        /// <summary>
        /// Both start true, as the nodes added to each list show; the constructor sets the open
        /// glyph "6" over the closed glyph "4" that the designer gives each toggle label.
        /// </summary>
        private bool offlineOpenStatus = true;
        private bool onlineOpenStatus = true;

        public MyListView()
        {
            InitializeComponent();
            lblOpenOffline.Text = lblOpenOnline.Text = "6";
        }

        /// <summary>
        /// Sections 1, 2 and 5 show the offline part, and 3, 4, 7 and 8 hide it. Section 6 and any
        /// unlisted value leave it unchanged, and the online part is never touched here.
        /// </summary>
        public void SetPanelsVisibility(int section)
        {
            switch (section)
            {
                case 1:
                    pnlOfflineHeader.Visible = true;
                    pnlOffline.Visible = true;
                    return;
                case 2:
                    pnlOfflineHeader.Visible = true;
                    pnlOffline.Visible = true;
                    return;
                case 3:
                    pnlOfflineHeader.Visible = false;
                    pnlOffline.Visible = false;
                    return;
                case 4:
                    pnlOfflineHeader.Visible = false;
                    pnlOffline.Visible = false;
                    return;
                case 5:
                    pnlOfflineHeader.Visible = true;
                    pnlOffline.Visible = true;
                    return;
                case 6:
                    return;
                case 7:
                    pnlOfflineHeader.Visible = false;
                    pnlOffline.Visible = false;
                    return;
                case 8:
                    pnlOfflineHeader.Visible = false;
                    pnlOffline.Visible = false;
                    return;
            }
        }

        public void Add(MyListNode myListNode)
        {
            myListNode.Dock = DockStyle.Top;
            // Every type other than ntOffline goes to the online panel.
            if (myListNode.TypeNode == DeviceNode.ENodeType.ntOffline)
            {
                pnlOffline.Controls.Add(myListNode);
            }
            else
            {
                pnlOnline.Controls.Add(myListNode);
            }

            // Docking is applied from the back of the z-order forward, so bringing the new node to
            // the front docks it last, directly below the nodes added before it. Add does not read
            // the open flags, so the node keeps its own Visible value.
            myListNode.BringToFront();
        }

        /// <summary>
        /// Returns null when no node has the id. If both panels hold the id, the offline node wins
        /// because it is searched first.
        /// </summary>
        public MyListNode Get(int idNode)
        {
            return (from x in pnlOffline.Controls.Cast<MyListNode>().Concat(pnlOnline.Controls.Cast<MyListNode>())
                    where x.IdNode == idNode
                    select x).FirstOrDefault();
        }

        /// <summary>
        /// Returns a new list, offline nodes first, each in Controls order; later changes to the
        /// panels do not change it.
        /// </summary>
        public List<MyListNode> GetList()
        {
            return pnlOffline.Controls.Cast<MyListNode>().Concat(pnlOnline.Controls.Cast<MyListNode>()).ToList();
        }

        /// <summary>
        /// Uses the same font swap as selection: the bold or regular copy is made before the old
        /// font is disposed.
        /// </summary>
        public void HighlightNode(int idNode)
        {            
            foreach (MyListNode item in pnlOffline.Controls.Cast<MyListNode>().Concat(pnlOnline.Controls.Cast<MyListNode>()))
            {
                if (item.IdNode == idNode)
                {
                    item.LblDescription.ForeColor = Color.FromArgb(255, 0, 115, 181);
                    Font font = item.LblDescription.Font;
                    item.LblDescription.Font = new Font(font, FontStyle.Bold);
                    font.Dispose();
                }
                else
                {
                    item.LblDescription.ForeColor = Color.Black;
                    Font font = item.LblDescription.Font;
                    item.LblDescription.Font = new Font(font, FontStyle.Regular);
                    font.Dispose();
                }
            }
        }

        /// <summary>
        /// Only the online panel is cleared; the offline nodes and both open flags stay as they
        /// are.
        /// </summary>
        public void RemoveOnlineNodes()
        {
            pnlOnline.Controls.Clear();
        }

        /// <summary>
        /// Clicking again reverses the change: the flag, the glyph and each node's visibility
        /// always move together.
        /// </summary>
        private void LblOpenOffline_Click(object sender, EventArgs e)
        {
            offlineOpenStatus = !offlineOpenStatus;
            if (offlineOpenStatus)
                lblOpenOffline.Text = "6";
            else
                lblOpenOffline.Text = "4";

            foreach (Control item in pnlOffline.Controls)
            {
                item.Visible = offlineOpenStatus;
            }
        }

        private void LblOpenOnline_Click(object sender, EventArgs e)
        {
            onlineOpenStatus = !onlineOpenStatus;
            if (onlineOpenStatus)
                lblOpenOnline.Text = "6";
            else
                lblOpenOnline.Text = "4";

            foreach (Control item in pnlOnline.Controls)
            {
                item.Visible = onlineOpenStatus;
            }
        }
    }
}
