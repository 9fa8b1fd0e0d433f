using System.Windows.Forms;

namespace CalveRix.CustomComponents
{
    /// <summary>
    /// Menu tree node of the parameter table.
    /// </summary>
    public class MyTreeNode : TreeNode
    {
        public string MenuCode { get; set; }
        public int IdMenu { get; set; }
        /// <summary>
        /// Submenu number, -1 = main menu.
        /// </summary>
        public int IdSubMenu { get; set; }
        /// <summary>
        /// Number of submenus, -1 unknown, 0 none.
        /// </summary>
        public int SubMenuCount { get; set; }
        /// <summary>
        /// Number of items (rows) in the menu.
        /// </summary>
        public int ItemCount { get; set; }
    }
}
