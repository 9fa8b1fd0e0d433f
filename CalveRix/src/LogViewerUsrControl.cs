/*
 * Shows the log viewer section and adds per-node log tables to it. When the control gains a
 * parent, it marks the log viewer as the active section and hides the third panel. It then moves
 * the shared devices control into Panel1, clears every device node's icon and upload indicator,
 * and reselects the last active node if that node still exists. AddTable staggers each new table
 * inside Panel2 by its node id and selects that node.
 */
using System;
using System.Windows.Forms;

using CalveRix.UserControls;

namespace CalveRix
{
    public partial class LogViewerUsrControl : ContainerUsrControl
    {
        public LogViewerUsrControl(DevicesUsrControl devicesUsrControl) : base(devicesUsrControl)
        {
            InitializeComponent();
        }

        private void LogViewerUsrControl_ParentChanged(object sender, EventArgs e)
        {
            // ParentChanged also fires when the control is removed (Parent becomes null), and then
            // nothing else runs.
            this.isActiveSection = this.Parent != null;

            if (isActiveSection)
            {
                Globals.activeSection = (int)Globals.SECTION.LOGVIEWER;

                HidePanel3();
                devicesUsrControl.SetDevicePanels(Globals.activeSection);

                // Adding the shared devicesUsrControl here takes it out of whichever section held
                // it before.
                Panel1.Controls.Add(devicesUsrControl);

                //initial node selection
                foreach (DeviceNode item in Globals.globalDeviceList)
                {
                    devicesUsrControl.SetNodeIcons(item.idNode, (int)ContainerUsrControl.NODEICON.NONE);
                    devicesUsrControl.SetUploadIconVisible(item.idNode, false);
                }
                // The previous node is reselected only if it still matches a device in the global
                // list.
                if (Globals.globalDeviceList.Find(x => x.idNode == activeNode) != null)
                {
                    SelectNode(activeNode);
                }
                
            }
        }

        /// <summary>
        /// Add table in main panel
        /// </summary>
        /// <param name="idNode"></param>
        /// <param name="title"></param>
        public void AddTable(int idNode, string title = null)
        {
            // The offset grows with the node id, for example idNode 4 gives Top and Left of 120.
            LogViewerTableUsrControl logViewerTable = new LogViewerTableUsrControl(idNode)
            {
                Top = idNode * 30,
                Left = idNode * 30
            };

            // Each axis is checked on its own, so a table that would overflow only vertically goes
            // back to Top 0 but keeps its Left.
            if(logViewerTable.Top + logViewerTable.Height > Panel2.Height)
            {
                logViewerTable.Top = 0;
            }

            if (logViewerTable.Left + logViewerTable.Width > Panel2.Width)
            {
                logViewerTable.Left = 0;
            }

            if(title != null)
            {
                logViewerTable.LblTitle.Text = title;
            }

            Panel2.Controls.Add(logViewerTable);

            SelectNode(idNode);

        }
    }
}
