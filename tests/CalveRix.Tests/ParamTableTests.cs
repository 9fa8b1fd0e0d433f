/*
 * Drives the parameter table of a device opened from a saved DCF through the main window and
 * checks the tree, the grid and the node state that result. Table finds the ParamTableUsrControl
 * in ParamUsrControl.Panel2 whose IdNode matches the node. Row finds a grid row by its IndexValue
 * cell. Edit commits a value with BeginEdit, the editing control's text and EndEdit, the same
 * steps a typed edit takes. Each test opens its own saved file, so a test depends on no state left
 * by another.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CalveRix.UserControls;
using Xunit;

namespace CalveRix.Tests
{
    /// <summary>The parameter section with the device panel, as MainForm joins them.</summary>
    public class ParamTableTests
    {
        static ParamTableUsrControl Table(int idNode)
        {
            return Ui.Get(() => TestEnv.App.ParamUsrControl.Panel2.Controls.OfType<ParamTableUsrControl>().Single(x => x.IdNode == idNode));
        }

        /// <summary>
        /// First throws when no row has that IndexValue, and the cell value is cast to string, so
        /// the column must hold strings.
        /// </summary>
        static DataGridViewRow Row(DataGridView grid, string index)
        {
            return grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["IndexValue"].Value == index);
        }

        static void Edit(DataGridView grid, string index, string text)
        {
            Ui.Run(() =>
            {
                DataGridViewRow row = Row(grid, index);
                TreeView tree = (TreeView)grid.Parent.Parent.Parent.Controls.Find("treeParams", true)[0];
                // Setting CurrentCell first decides which cell BeginEdit opens, and EndEdit then
                // commits the typed text through the grid's normal end-of-edit handling.
                grid.CurrentCell = row.Cells["ParameterValue"];
                grid.BeginEdit(false);
                grid.EditingControl.Text = text;
                grid.EndEdit();
            });
        }

        [Fact]
        public void DcfFileShowsItsMenuTreeAndParameters()
        {
            DeviceNode node = TestEnv.Open(TestEnv.SavedDcf("5", "tree.dcf"));
            ParamTableUsrControl table = Table(node.idNode);
            TreeView tree = Ui.Get(() => (TreeView)table.Controls.Find("treeParams", true)[0]);
            // tree.dcf is expected to give two top-level menu nodes, and the second has two
            // children.
            Assert.Equal(2, Ui.Get(() => tree.Nodes.Count));
            Assert.Equal(2, Ui.Get(() => tree.Nodes[1].Nodes.Count));
            DataGridView grid = Ui.Get(() => (DataGridView)table.Controls.Find("dgvParams", true)[0]);
            // The precision argument 3 compares the values after rounding both to three decimals,
            // so a grid value converted to float still matches 2.5.
            Assert.Equal(2.5f, Convert.ToSingle(Ui.Get(() => Row(grid, "0x2001").Cells["ParameterValue"].Value)), 3);
            // 0x2A06 is checked among the node's elements, not in the grid rows.
            Assert.Contains(node.deviceElements, x => x.IndexValue == "0x2A06");
        }

        [Fact]
        public void EditsAreClampedMarkTheNodeAndShowItsSaveIcon()
        {
            DeviceNode node = TestEnv.Open(TestEnv.SavedDcf("5", "edit.dcf"));
            DataGridView grid = Ui.Get(() => (DataGridView)Table(node.idNode).Controls.Find("dgvParams", true)[0]);
            Ui.Run(() => TestEnv.App.Controls.Find("btnParameters", true)[0].Focus());

            // Typing 75 leaves 70 in the element, so this entry in edit.dcf clamps the value it is
            // given.
            Edit(grid, "0x2000", "75");
            Assert.True(node.modifiedParam);
            Assert.Equal(70f, node.deviceElements.First(x => x.IndexValue == "0x2000").ParameterValue);
            // The node's row in the devices list shows picSave once the edit has set
            // modifiedParam.
            MyListNode row = Ui.Get(() => TestEnv.App.DevicesUsrControl.GetNodeList().Single(x => x.IdNode == node.idNode));
            Assert.True(Ui.Get(() => row.Controls.Find("picSave", true)[0].Visible));

            DeviceElement scaled = node.deviceElements.First(x => x.IndexValue == "0x2001");
            // A value far out of range ends at the element's own MaxValue, read from the element
            // that was taken before the edit.
            Edit(grid, "0x2001", "999999");
            Assert.Equal(scaled.MaxValue, scaled.ParameterValue);
        }

        [Fact]
        public void CellsAboveTheAuthorizationLevelStayLocked()
        {
            DeviceNode node = TestEnv.Open(TestEnv.SavedDcf("5", "locked.dcf"));
            DataGridView grid = Ui.Get(() => (DataGridView)Table(node.idNode).Controls.Find("dgvParams", true)[0]);
            // The level starts at 0, so the test expects 0x2002 to need a higher level and 0x2000
            // to need none.
            Assert.Equal(0, Globals.authLevel);
            Assert.True(Ui.Get(() => Row(grid, "0x2002").Cells["ParameterValue"].ReadOnly));
            Assert.False(Ui.Get(() => Row(grid, "0x2000").Cells["ParameterValue"].ReadOnly));
        }
    }
}
