/*
 * Shows one device node's parameters for viewing and editing: a menu tree, a grid of parameter
 * rows, an about list and a description box. The constructor picks one of two sources by
 * CurrentDeviceNode.version, either INI-style dcfData or RENVARELData, and turns it into tree
 * nodes and DeviceElement objects. PopulateGrid then turns those elements into rows grouped by
 * menu and submenu, and selecting a tree node shows only the rows of that group. Grid edits are
 * clamped and snapped, written back into the matching DeviceElement, flagged Modified and painted
 * green. The save, export and write methods push those flagged values to disk or to the device,
 * then repaint values and error colours. State is shared through CurrentDeviceNode from the base
 * class, the static EventHandlers events and the Globals dictionaries and auth level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClassicSwProvider;
using CalveRix.CustomComponents;
using CalveRix.providers;
using IniParser.Model;
using ListView = System.Windows.Forms.ListView;
using TreeView = System.Windows.Forms.TreeView;

namespace CalveRix.UserControls
{
    public partial class ParamTableUsrControl : CommonUsrControl
    {
        /// <summary>
        /// Flat list of every menu and submenu node, in creation order, holding the same node
        /// objects as the tree. It lets code find a node by (IdMenu, IdSubMenu) without walking the
        /// tree: PopulateGrid reads ItemCount from it to pad groups, and ExportToXls hands it to
        /// the Excel exporter. Classic nodes all carry IdSubMenu -1.
        /// </summary>
        readonly List<MyTreeNode> treeParamsTable = new List<MyTreeNode>();
        /// <summary>
        /// Cell value captured by DgvParams_CellBeginEdit. DgvParams_CellEndEdit compares against
        /// it and restores it when the edited text does not parse, so the field has to live across
        /// both events of a single edit.
        /// </summary>
        private float oldValue;
        /// <summary>
        /// Parsed result of an edit; DgvParams_CellEndEdit clamps and snaps it before storing it in
        /// the DeviceElement and the cell.
        /// </summary>
        private float newValue;

        public ParamTableUsrControl(int idNode) : base(idNode)
        {
            InitializeComponent();

            // All panels share this event. The sender carries the node id, so only the panel for
            // that node refreshes. A disposed panel takes its handler off the event.
            EventHandler gridUpdateModified = (object sender, EventArgs e) =>
                                                  {
                                                      // only rows selected on treeview have visible = true
                                                      // in that case showing is redundant as showing is building the row again.
                                                      if ((int) sender == idNode) UpdateGridModifiedValues();
                                                  };
            // The event is static, so without the Disposed handler below it would keep this
            // control reachable and keep calling it after disposal. The delegate is held in a
            // local so that exactly the same instance can be removed. Whoever raises the event
            // must pass a boxed int as sender, or the cast in the handler throws.
            EventHandlers.onGridUpdateModified += gridUpdateModified;
            Disposed += (object sender, EventArgs e) => EventHandlers.onGridUpdateModified -= gridUpdateModified;

            SetAsResizable();
            ShowResetColors();
            ShowResetErrors();
            
            txtDescription.Height = txtDescription.Parent.Height / 3;

            // differentiates between pre 5.2 and >5.2 models
            if (CurrentDeviceNode.version == 0)
            {
                // Order matters: FillMenutree builds the tree and treeParamsTable before
                // FillParams, which reads SubMenuCount from the tree nodes. PopulateGrid needs
                // both the elements and the ItemCounts, LockParams works on the finished rows, and
                // LockPdoParams runs last so that its lock on the PDO submenu overrides LockParams
                // there.
                FillMenutree(CurrentDeviceNode.dcfData);
                FillParams(CurrentDeviceNode.dcfData);
                PopulateGrid();
                LockParams();
                LockPdoParams();
                FillAbout(CurrentDeviceNode.dcfData);
            }
            else

            {
                // Same order as above, but LockPdoParams is not called on this path, so every row
                // keeps the lock LockParams gives it.
                FillMenutreeClassic(CurrentDeviceNode.renvarelData);
                FillParamsClassic(CurrentDeviceNode.renvarelData);
                PopulateGrid();
                LockParams();
                FillAboutClassic(CurrentDeviceNode.renvarelData);
            }

            // if corrupted then lock param table to editing
            if (CurrentDeviceNode.corrupted) dgvParams.ReadOnly = true;
        }

        // fill menu treeview for pre 5.2 models
        private void FillMenutree(IniData dcfData)
        {
            // BeginUpdate/EndUpdate hold back repainting while many nodes are added. lastMenuCode
            // and lastSubMenuCode remember the most recent headers, so the count rows that follow
            // attach to them. menuNo and subMenuNo are changed through ref by RowType only on
            // header rows and carry over to later count rows.
            treeParams.BeginUpdate();
            string lastMenuCode = "";
            string lastSubMenuCode = "";
            int menuNo = 0;
            int subMenuNo = -1;

            // Keys are read in file order, so every submenu-count or item-count row refers to the
            // last header read before it.
            foreach (KeyData key in dcfData["Comments"])
            {
                // 0 for main menu
                // 1 for submenu   
                // 2 for item with submenu
                // 3 for item count in menu
               
                int rowT = RowType(key.KeyName, ref menuNo, ref subMenuNo);

                if (rowT == 0 || rowT == 1)
                {
                    // An unknown menu code still gets a node, labelled "Unknown", so the grid rows
                    // of that menu can be selected. Quotes are stripped from the description
                    // before it becomes node text.
                    MenuDictionaryElement menuDictEl = Globals.menuDictionary.Find(x => x.menuCode == key.Value);

                    if (menuDictEl == null) menuDictEl = new MenuDictionaryElement
                    { description = "Unknown", menuCode = key.Value };

                    // SubMenuCount -1 means no count given yet; a later type-2 row overwrites it
                    // on the main menu node.
                    MyTreeNode MyTreeNode = new MyTreeNode
                                            {
                                                Text = menuDictEl.description.Replace("\"", ""),
                                                MenuCode = menuDictEl.menuCode,
                                                IdMenu = menuNo,
                                                IdSubMenu = subMenuNo,
                                                SubMenuCount = -1
                                            };

                    // A new main menu clears lastSubMenuCode, so a count row that follows goes to
                    // the menu itself and not to a submenu of the previous menu.
                    if (rowT == 0)
                    {
                        treeParams.Nodes.Add(MyTreeNode);
                        lastMenuCode = menuDictEl.menuCode;
                        lastSubMenuCode = "";

                        // for error coloring purposes
                        treeParamsTable.Add(MyTreeNode);
                    }
                    else
                    {
                        (treeParams.Nodes.Cast<MyTreeNode>().Where(x => x.MenuCode == lastMenuCode)
                                   .FirstOrDefault()).Nodes.Add(MyTreeNode);
                        // The submenu node was added under the first top-level node whose code
                        // equals lastMenuCode. A submenu header therefore has to come after its
                        // main menu header; with no matching parent, FirstOrDefault yields null
                        // and the Nodes access throws.
                        lastSubMenuCode = menuDictEl.menuCode;

                        // for error coloring purposes
                        treeParamsTable.Add(MyTreeNode);
                    }
                }

                // A key containing "submenu" sets the submenu count of the current main menu.
                // int.Parse reads decimal, so the value must be a plain decimal number.
                if (rowT == 2)
                    (treeParams.Nodes.Cast<MyTreeNode>().Where(x => x.MenuCode == lastMenuCode)
                               .FirstOrDefault()).SubMenuCount = int.Parse(key.Value);

                // Item count: it is stored on the current submenu node if one is set, otherwise on
                // the menu node. It is also stored on the treeParamsTable entry matched by
                // menuNo/subMenuNo, which is the same object whenever codes and numbers agree.
                if (rowT == 3)
                {
                    MyTreeNode myTreeNode = (treeParams.Nodes.Cast<MyTreeNode>().Where(x => x.MenuCode == lastMenuCode)
                                                       .FirstOrDefault());

                    if (lastSubMenuCode == "") myTreeNode.ItemCount = int.Parse(key.Value);
                    else
                    {
                        myTreeNode.Nodes.Cast<MyTreeNode>().Where(x => x.MenuCode == lastSubMenuCode)
                                  .FirstOrDefault().ItemCount = int.Parse(key.Value);
                    }

                    // for error coloring purposes
                    treeParamsTable.Find(x => x.IdMenu == menuNo && x.IdSubMenu == subMenuNo).ItemCount =
                        int.Parse(key.Value);
                }
            }

            treeParams.EndUpdate();
        }

        /// <summary>
        /// Classifies a Comments key and, for header keys, parses the numbers out of it. Checks run
        /// in order: "submenu" gives 2, and since IndexOf is case-sensitive the "SubMenu" in header
        /// keys does not match it; "ItemNo" gives 3. Any other key must start with the 15-character
        /// prefix "DMCxyz MainMenu", otherwise it returns -1 and FillMenutree ignores it. A key
        /// shorter than 15 characters that reaches that check makes Substring throw.
        /// </summary>
        private int RowType(string dcfMenuDefinition, ref int menuNo, ref int subMenuNo)
        {
            if (dcfMenuDefinition.IndexOf("submenu") != -1) return 2;
            if (dcfMenuDefinition.IndexOf("ItemNo") != -1) return 3;
            if (dcfMenuDefinition.Substring(0, 15) != "DMCxyz MainMenu") return -1;

            // Worked example: for "DMCxyz MainMenu3ID", SubMenu is absent and ID sits at 16, so
            // the digits between 15 and 16 give menuNo 3, subMenuNo -1, and the result is 0. For
            // "DMCxyz MainMenu3SubMenu2ID", SubMenu is at 16 and ID at 24, so menuNo is 3, the
            // digits from 23 to 24 give subMenuNo 2, and the result is 1.
            int subMenuPos = dcfMenuDefinition.IndexOf("SubMenu");
            int idPos = dcfMenuDefinition.IndexOf("ID");

            if (subMenuPos == -1 && idPos != -1)
            {
                menuNo = int.Parse(dcfMenuDefinition.Substring(15, idPos - 15));
                subMenuNo = -1;
                return 0;
            }

            if (subMenuPos != -1 && idPos != -1)
            {
                menuNo = int.Parse(dcfMenuDefinition.Substring(15, subMenuPos - 15));
                subMenuNo = int.Parse(dcfMenuDefinition.Substring(subMenuPos + 7, idPos - subMenuPos - 7));
                return 1;
            }

            // A key with the prefix but no "ID" returns -1 and leaves menuNo and subMenuNo
            // unchanged.
            return -1;
        }

        // fill menu treeview for >5.2 models
        private void FillMenutreeClassic(RENVARELData renvarelData)
        {
            // Builds one top-level node per run of consecutive elements sharing a menuId; there
            // are no submenus here. Node text is the menu number, a space and the description, for
            // example menuNo 3 with description Motor gives "3 Motor". SelectMenuNode matches on
            // the text after that first space.
            treeParams.BeginUpdate();
            string lastMenuId = "";
          
            foreach (RENVARELElement renvarelElement in renvarelData.RENVARELElements)
            {
                // Only a change of menuId starts a new node, so elements must come grouped by
                // menu: a menuId that reappears after a different one creates a second node.
                if (renvarelElement.menuId != lastMenuId)
                {
                    ClassicMenuDictionaryElement menuDictEl = Globals.classicMenuDictionary.Find(x => x.menuCode == renvarelElement.menuId);

                    // this shouldnt happen, maybe renvarel corrupted
                    if (menuDictEl == null)
                        menuDictEl = new ClassicMenuDictionaryElement
                        {
                            description = renvarelElement.menuNo + " Unknown",
                            menuCode = renvarelElement.menuId
                        };

                    MyTreeNode MyTreeNode = new MyTreeNode
                    {
                        Text = renvarelElement.menuNo + " " + menuDictEl.description.Replace("\"", ""),
                        MenuCode = menuDictEl.menuCode,
                        IdMenu = renvarelElement.menuNo,
                        IdSubMenu = -1,
                        SubMenuCount = -1
                    };

                    treeParams.Nodes.Add(MyTreeNode);
                    // In both branches the dictionary element's menuCode equals
                    // renvarelElement.menuId, so lastMenuId tracks the raw id. The node's
                    // ItemCount is taken from nOfItems of the first element in the run.
                    lastMenuId = menuDictEl.menuCode;

                    // for error coloring purposes
                    treeParamsTable.Add(MyTreeNode);

                    (treeParams.Nodes.Cast<MyTreeNode>().Where(x => x.MenuCode == lastMenuId)
                               .FirstOrDefault()).ItemCount = renvarelElement.nOfItems;
                }
            }

            treeParams.EndUpdate();
        }

        // fill pararameter valaues for pre 5.2 models
        public void FillParams(IniData dcfData)
        {
            // Creates one DeviceElement for each section that has a "DMCxyz MenuNo" key; other
            // sections, such as the 45xx about pages, are skipped. Index and subindex are derived
            // from the section name.
            foreach (SectionData section in dcfData.Sections)
            {
                if (section.Keys["DMCxyz MenuNo"] != null)
                {
                    DeviceElement deviceElement = new DeviceElement
                    {
                        IndexValue = UtilityFunctions.GetIndex(section.SectionName),
                        SubIndexValue = UtilityFunctions.GetSubindex(section.SectionName)
                    };

                    // These "0" defaults make missing value, min or max keys parse to zero.
                    string parameterVal = "0";
                    string minVal = "0";
                    string maxVal = "0";

                    // StepSize, Format and Authcode are read as hexadecimal; menu, submenu and
                    // item numbers are read as decimal.
                    foreach (KeyData key in section.Keys)
                        if (key.KeyName == "ParameterValue") parameterVal = key.Value;
                        else if (key.KeyName == "DMCxyz Min") minVal = key.Value;
                        else if (key.KeyName == "DMCxyz Max") maxVal = key.Value;
                        else if (key.KeyName == "DMCxyz StepSize") deviceElement.StepSize = Convert.ToInt32(key.Value, 16);
                        else if (key.KeyName == "DMCxyz Format") deviceElement.ParameterFormat = (int)UtilityFunctions.HexToUInt(key.Value);
                        else if (key.KeyName == "DMCxyz MenuNo") deviceElement.IdMenu = int.Parse(key.Value);
                        else if (key.KeyName == "DMCxyz SubMenuNo") deviceElement.IdSubMenu = int.Parse(key.Value);
                        else if (key.KeyName == "DMCxyz ItemNo") deviceElement.ItemNumber = int.Parse(key.Value);
                        else if (key.KeyName == "DMCxyz Authcode") deviceElement.AuthCode = Convert.ToInt32(key.Value, 16);

                    // Name, units and converted values are set only when the object dictionary has
                    // this index and subindex. Otherwise ParameterName is never assigned, and
                    // PopulateGrid turns an element with a null name into a placeholder row.
                    ObjectDictionaryElement objDictEl = Globals.objectDictionary.Find(x => x.indexValue == deviceElement.IndexValue && x.subIndexValue == deviceElement.SubIndexValue);

                    if (objDictEl != null)
                    {
                        deviceElement.ParameterName = objDictEl.parameterName;
                        deviceElement.Units = objDictEl.units;
                        deviceElement.Modified = false;

                        if (deviceElement.ParameterFormat != null)
                        {
                            // Bit 0x40 selects a signed reading, so "FFFFFFFF" becomes -1 here but
                            // 4294967295 through ToUInt32.
                            if ((deviceElement.ParameterFormat & 0x40) == 0x40)
                            {
                                deviceElement.ParameterValue = Convert.ToInt32(parameterVal, 16);
                                deviceElement.MinValue = Convert.ToInt32(minVal, 16);
                                deviceElement.MaxValue = Convert.ToInt32(maxVal, 16);
                            }
                            else
                            {
                                deviceElement.ParameterValue = Convert.ToUInt32(parameterVal, 16);
                                deviceElement.MinValue = Convert.ToUInt32(minVal, 16);
                                deviceElement.MaxValue = Convert.ToUInt32(maxVal, 16);
                            }
                            

                            // Raw integers are divided by the format's scaling factor into display
                            // units, and WriteDeviceParamsAsync multiplies by the same factor when
                            // writing back. With a factor of 10, raw 1234 becomes 123.4. StepSize
                            // is divided too, so CellEndEdit snaps in the same units as the value.
                            int scaleFactor = UtilityFunctions.GetScalingFactor(deviceElement.ParameterFormat);

                            deviceElement.ParameterValue /= scaleFactor;
                            deviceElement.MinValue /= scaleFactor;
                            deviceElement.MaxValue /= scaleFactor;
                            deviceElement.StepSize /= scaleFactor;
                        }
                    }

                    // if submenu count = 0, forcing submenu value to -1
                    // added to match invalid data in dcf file
                    if (treeParams.Nodes.Cast<MyTreeNode>().Where(x => x.IdMenu == deviceElement.IdMenu)
                                  .FirstOrDefault()
                                  .SubMenuCount == 0) deviceElement.IdSubMenu = -1;

                    // Elements are appended in section order; PopulateGrid sorts them into groups.
                    CurrentDeviceNode.deviceElements.Add(deviceElement);
                }
            }
        }

        // fill parameter valaues for >5.2 models
        private void FillParamsClassic(RENVARELData renvarelData)
        {
            // Classic elements take their values straight from the RENVAREL data, without the
            // scaling division done in FillParams. IdSubMenu is -1 to match the classic tree
            // nodes.
            foreach (RENVARELElement renvarelElement in renvarelData.RENVARELElements)
            {
                DeviceElement deviceElement = new DeviceElement
                {
                    IndexValue = renvarelElement.indexValue,
                    SubIndexValue = renvarelElement.subindexValue,
                    StepSize = renvarelElement.stepSize,
                    ParameterFormat = renvarelElement.parameterFormat,
                    IdMenu = renvarelElement.menuNo,
                    IdSubMenu = -1,
                    ItemNumber = renvarelElement.itemNumber,
                    AuthCode = renvarelElement.authCode,
                    ParameterValue = renvarelElement.parameterValue,
                    MinValue = renvarelElement.minValue,
                    MaxValue = renvarelElement.maxValue
                };

                // Matches on index only; subindex is not compared. With no match, ParameterName
                // stays null and the element shows as a placeholder row.
                ClassicDataDictionaryElement dataDictEl = Globals.classicDataDictionary.Find(x => x.indexValue == renvarelElement.indexValue);

                if (dataDictEl != null)
                {
                    deviceElement.ParameterName = dataDictEl.description;
                    deviceElement.Units = dataDictEl.unit;
                    deviceElement.Modified = false;
                }

                CurrentDeviceNode.deviceElements.Add(deviceElement);
            }
        }

        // fill general data for pre 5.2 models
        private void FillAbout(IniData dcfData)
        {
            // general data pages indexes are 45XX where XX = 00, 01, 02
            foreach (SectionData section in dcfData.Sections)
            {
                // Picks sections whose name starts with "45", so every section name must be at
                // least 2 characters long. The display key is the dictionary name for "0x" plus
                // the section name, or else the first 6 characters of ParameterValue. In both
                // cases the value shown is the text after those 6 characters, so ParameterValue
                // must be at least 6 characters long.
                if (section.SectionName.Substring(0, 2) == "45")
                {
                    string key =
                        Globals.objectDictionary.Find(x => x.indexValue == "0x" + section.SectionName)?.parameterName;

                    if (key == null) key = section.Keys["ParameterValue"].Substring(0, 6);

                    AboutElement aboutElement = new AboutElement
                    {
                        Key = key,
                        Value = section.Keys["ParameterValue"].Substring(6)
                    };

                    // Each entry is kept on the node and shown in lstAbout as a "key:" column and
                    // a value column.
                    CurrentDeviceNode.aboutElement.Add(aboutElement);

                    ListViewItem listElement = new ListViewItem(new[] {aboutElement.Key + ":", aboutElement.Value});
                    lstAbout.Items.Add(listElement);
                }

                // Column auto-sizing and header hiding run on every section iteration, not only
                // for 45xx sections, so the final call fits the complete list.
                lstAbout.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                lstAbout.HeaderStyle = ColumnHeaderStyle.None;
            }
        }

        // fill general data for >5.2 models
        private void FillAboutClassic(RENVARELData renvarelData)
        {
            // Classic about entries are copied in order and shown the same way as in FillAbout.
            foreach (RENVARELAbout renvarelAbout in renvarelData.RENVARELAbouts)
            {
                AboutElement aboutElement = new AboutElement
                {
                    Key = renvarelAbout.@key,
                    Value = renvarelAbout.value
                };

                CurrentDeviceNode.aboutElement.Add(aboutElement);

                ListViewItem listElement = new ListViewItem(new[] {aboutElement.Key + ":", aboutElement.Value});
                lstAbout.Items.Add(listElement);
                lstAbout.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                lstAbout.HeaderStyle = ColumnHeaderStyle.None;
            }
        }

        // populate grid with parameter values
        private void PopulateGrid()
        {
            // Adds columns, then one row per item position. After the designer's rowNumber column
            // the order is ParameterName 1, ParameterValue 2, Units 3, IndexValue 4, SubIndexValue
            // 5, then hidden IdMenu 6, IdSubMenu 7 and AuthCode 8. Other methods address cells 1,
            // 2, 4 and 5 by number, so this order must stay fixed.
            dgvParams.DefaultCellStyle.Font = new Font("Verdana", 8.25f, FontStyle.Regular);

            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn
            {
                Name = "ParameterName",
                HeaderText = "Parameter",
                Visible = true,
                MinimumWidth = 240,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                ReadOnly = true,
                Resizable = DataGridViewTriState.True
            };

            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dgvParams.Columns.Add(column);
            column.Dispose();

            column = new DataGridViewTextBoxColumn
            {
                Name = "ParameterValue",
                HeaderText = "Value",
                Visible = true,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            column.DataPropertyName = "Value";
            column.MinimumWidth = 100;
            dgvParams.Columns.Add(column);
            column.Dispose();

            column = new DataGridViewTextBoxColumn
            {
                Name = "Units",
                HeaderText = "Unit",
                Visible = true,
                Width = 50,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                ReadOnly = true
            };

            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dgvParams.Columns.Add(column);
            column.Dispose();

            column = new DataGridViewTextBoxColumn
            {
                Name = "IndexValue",
                HeaderText = "Index",
                Visible = true,
                Width = 100,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                ReadOnly = true
            };

            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dgvParams.Columns.Add(column);
            column.Dispose();

            column = new DataGridViewTextBoxColumn
            {
                Name = "SubIndexValue",
                HeaderText = "Subindex",
                Visible = true,
                Width = 80,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                ReadOnly = true
            };

            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dgvParams.Columns.Add(column);
            column.Dispose();

            // These hidden columns carry each row's group and auth code for AfterSelect filtering,
            // LockParams, PDO locking and tree colouring.
            dgvParams.Columns.Add("IdMenu", "IdMenu");
            dgvParams.Columns["IdMenu"].Visible = false;

            dgvParams.Columns.Add("IdSubMenu", "IdSubMenu");
            dgvParams.Columns["IdSubMenu"].Visible = false;

            dgvParams.Columns.Add("AuthCode", "AuthCode");
            dgvParams.Columns["AuthCode"].Visible = false;

            // to fill rowNumceolumn
            List<DeviceElement> sortedElements = CurrentDeviceNode.deviceElements.OrderBy(m => m.IdMenu)
                                                                        .ThenBy(s => s.IdSubMenu)
                                                                        .ThenBy(i => i.ItemNumber)
                                                                        .ToList();

            // The sort makes each menu/submenu group contiguous and in item order. idMenu,
            // idSubmenu and rowno remember the previous element; rowno is the last item number
            // written to the grid.
            int idMenu = -1;
            int idSubmenu = -1;
            int rowno = -1;

            foreach (DeviceElement element in sortedElements)
            {
                // When the group changes, the previous group is padded with str00081 rows until
                // its tree node's ItemCount is reached.
                if (element.IdMenu != idMenu || element.IdSubMenu != idSubmenu)
                {
                    MyTreeNode previousGroupNode = treeParamsTable.Find(x => x.IdMenu == idMenu && x.IdSubMenu == idSubmenu);

                    if (previousGroupNode != null && previousGroupNode.ItemCount > rowno + 1)
                    {
                        // Worked example: a group with ItemCount 5 whose elements have ItemNumber
                        // 0 and 2. Item 0 is written (rowno 0), a str00080 row fills item 1, item
                        // 2 is written (rowno 2). When the next group starts, 5 > 3 adds a row for
                        // 3, and 5 > 4 adds a row for 4.
                        while (previousGroupNode.ItemCount > rowno + 1)
                        {
                            //empty row
                            int rowIndex = dgvParams.Rows.Add("", Properties.Resources.str00081, "", "", "", "", idMenu,
                                                       idSubmenu, "-1");
                            dgvParams.Rows[rowIndex].Cells[2].ReadOnly = true;

                            dgvParams.Rows[rowIndex].Cells[1].Style.Font =
                                new Font("Verdana", 8.25f, FontStyle.Italic);

                            rowno++;
                        }
                    }
                }

                // Inside one group, each missing item number before this element gets a str00080
                // row. Placeholder rows have empty index and subindex, AuthCode "-1", italic text
                // and a read-only value cell.
                while (element.IdMenu == idMenu && element.IdSubMenu == idSubmenu &&
                       element.ItemNumber > rowno + 1)
                {
                    //empty row
                    int rowIndex = dgvParams.Rows.Add("", Properties.Resources.str00080, "", "", "", "", element.IdMenu,
                                               element.IdSubMenu, "-1");
                    dgvParams.Rows[rowIndex].Cells[2].ReadOnly = true;

                    dgvParams.Rows[rowIndex].Cells[1].Style.Font = new Font("Verdana", 8.25f, FontStyle.Italic);
                    rowno++;
                }

                // An element without a dictionary name also becomes a str00080 row; its item
                // number still updates rowno below.
                if (element.ParameterName == null)
                {
                    int rowIndex = dgvParams.Rows.Add("", Properties.Resources.str00080, "", "", "", "", element.IdMenu,
                                               element.IdSubMenu, "-1");
                    dgvParams.Rows[rowIndex].Cells[2].ReadOnly = true;

                    dgvParams.Rows[rowIndex].Cells[1].Style.Font = new Font("Verdana", 8.25f, FontStyle.Italic);
                }
                else
                {
                    int rowIndex = dgvParams.Rows.Add("", element.ParameterName, element.ParameterValue, element.Units,
                                               element.IndexValue, element.SubIndexValue, element.IdMenu,
                                               element.IdSubMenu, element.AuthCode);

                    if (element.ParameterFormat != null)
                    {
                        // Decimal places come from the format bits: 0x10 gives N1, 0x20 or 0x04
                        // give N2, and later checks win, so 0x14 gives N2. A null format gives N0.
                        string format = "0";

                        if ((element.ParameterFormat & 0x10) == 0x10) format = "1";
                        if ((element.ParameterFormat & 0x20) == 0x20) format = "2";
                        if ((element.ParameterFormat & 0x4) == 0x4) format = "2";

                        dgvParams.Rows[rowIndex].Cells["ParameterValue"].Style.Format = "N" + format;
                    }
                    else dgvParams.Rows[rowIndex].Cells["ParameterValue"].Style.Format = "N0";

                    // Enumerated parameters get a combo box in the value cell, bound to the option
                    // list's Name and Value. The text value is cleared first, and the combo's
                    // Value is the numeric parameter value, which has to be one of the ValueMember
                    // entries.
                    EnumDictionaryElement enumDicEl = Globals.enumDictionary.Find(x => x.indexValue == element.IndexValue && x.subIndexValue == element.SubIndexValue);

                    if (enumDicEl != null)
                    {
                        dgvParams.Rows[rowIndex].Cells[2].Value = null;

                        DGVComboOptions comboOptions = new DGVComboOptions(enumDicEl.options);
                        DataGridViewComboBoxCell combobox = new DGVComboBoxCell
                        {
                            DataSource = comboOptions.GetOptions(),
                            DisplayMember = "Name",
                            ValueMember = "Value",
                            FlatStyle = FlatStyle.Flat,
                            Value = element.ParameterValue
                        };

                        dgvParams.Rows[rowIndex].Cells[2] = combobox;
                        // Mono's cell setter inserts instead of replacing; drop the displaced text cell.
                        if (dgvParams.Rows[rowIndex].Cells.Count > dgvParams.Columns.Count) dgvParams.Rows[rowIndex].Cells.RemoveAt(3);
                    }
                }

                // These become the previous-element state for the next pass: group ids and the
                // last item number written.
                idMenu = element.IdMenu;
                idSubmenu = element.IdSubMenu;
                rowno = element.ItemNumber;
            }

            // Selecting the first node raises AfterSelect, which hides the rows of other groups
            // and numbers the visible ones. This needs at least one tree node.
            treeParams.SelectedNode = treeParams.Nodes[0];
        }

        // lock params depending on the device auth code in renvarel file and current user level
        public void LockParams()
        {
            // Editable value cells are drawn black and locked ones blue. Placeholder rows are
            // tested first, so CanModify only ever sees real auth codes.
            foreach (DataGridViewRow dataGridViewRow in dgvParams.Rows)
                // Placeholder rows (AuthCode -1) have no parameter and stay locked.
                if (dataGridViewRow.Cells["AuthCode"].Value.ToString() != "-1" && CanModify(int.Parse(dataGridViewRow.Cells["AuthCode"].Value.ToString())))
                {
                    dataGridViewRow.Cells["ParameterValue"].ReadOnly = false;
                    dataGridViewRow.Cells["ParameterValue"].Style.ForeColor = Color.Black;
                }
                else
                {
                    dataGridViewRow.Cells["ParameterValue"].ReadOnly = true;
                    dataGridViewRow.Cells["ParameterValue"].Style.ForeColor = Color.Blue;
                }

            // Repaints so that the new colours and lock states show at once.
            dgvParams.Invalidate();
        }

        // auth data:
        // 0 = guest
        // 1 = user
        // 2 = installer
        // 255 = oem
        // 254 = technical support

        // oems can change every parameter

        private bool CanModify(int authCode)
        {
            // Worked cases: level 255 can edit anything, and level 254 anything except code 255.
            // Codes 100–250 need an exact level match, so level 2 with code 120 is false. Code 0
            // is open to all. Otherwise the level must be at most 7 and at least the code: level 2
            // with code 1 is true, level 1 with code 2 is false. Level 254 with code 255 falls
            // through to the last line and is false, because 254 > 7.
            if (Globals.authLevel == 255) return true;
            if (Globals.authLevel == 254 && authCode != 255) return true;

            if (authCode >= 100 && authCode <= 250) return Globals.authLevel == authCode;
            if (authCode == 0) return true;

            return Globals.authLevel <= 7 && !(Globals.authLevel < authCode);
        }

        // handles save button on main form
        public int SaveDCF()
        {
            // Saves under the node's own file name. Only a result of 0 counts as success: it
            // clears the green value backgrounds and every Modified flag. Any other result is
            // returned unchanged and leaves the pending edits marked.
            int result = IOProvider.SaveFileToDisk(CurrentDeviceNode, CurrentDeviceNode.fileName);

            if (result == 0)
            {
                foreach (DataGridViewRow dataGridViewRow in dgvParams.Rows)
                    dataGridViewRow.Cells["ParameterValue"].Style.BackColor = Color.Empty;

                foreach (DeviceElement deviceElement in CurrentDeviceNode.deviceElements) deviceElement.Modified = false;
            }

            return result;
        }

        // exports grid to excel
        public void ExportToXls()
        {          
            // Version 1 goes to the classic exporter and anything else to the dcf exporter; both
            // take the flat node list.
            if (CurrentDeviceNode.version == 1) ExcelProvider.FillXlsClassic(CurrentDeviceNode, treeParamsTable);
            else ExcelProvider.FillXls(CurrentDeviceNode, treeParamsTable);
        }

        // exports to disk but not update in memory
        public int ExportToDisk()
        {
            // filename for export to disk
            string fileName = "Node " + CurrentDeviceNode.canNode + " - " + CurrentDeviceNode.fileName;
            // The file type is 1 for version 0 nodes and 2 otherwise, and the suggested name is
            // "Node <canNode> - <fileName>". Returns 1 when SetSaveFileName returns 1, -1 after
            // showing an error if the write fails, and 0 on success. Modified flags and grid
            // colours stay as they are.
            int fileType = CurrentDeviceNode.version == 0 ? 1 : 2;

            if (IOProvider.SetSaveFileName(ref fileName, fileType) == 1) return 1;

            if (IOProvider.SaveFileToDisk(CurrentDeviceNode, fileName) != 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message
                {
                    text = Properties.Resources.str00004 + " " + fileName,
                    errorLevel = Message.ErrorLevel.ERROR
                }, null);

                return -1;
            }

            return 0;
        }

        // function to write all modified params from grid parameter table
        // used to differentiate prev 5.2 and after 
        public async Task<int> WriteDeviceParamsAsync()
        {
            // Each modified element produces two entries: comDataList holds the raw value for the
            // device, and modifiedParamList holds the display value, which is stored once the
            // write is done.
            List<ComDataElement> comDataList = new List<ComDataElement>();
            List<ComDataElement> modifiedParamList = new List<ComDataElement>();

            ResetErrors();

            foreach (DeviceElement element in CurrentDeviceNode.deviceElements)
            {
                if (element.Modified)
                {
                    // Display value times scaling factor, rounded, as uppercase hex with "0x".
                    // With factor 10, 12.5 becomes 125, sent as "0x7D". A negative result is
                    // written in two's complement, so -1 becomes "0xFFFFFFFF".
                    string strValue = "0x" + ((int)Math.Round((element.ParameterValue *
                                UtilityFunctions.GetScalingFactor(element.ParameterFormat)))).ToString("X");

                    ComDataElement comDataElement = new ComDataElement
                    {
                        index = element.IndexValue,
                        subIndex = element.SubIndexValue,
                        value = strValue
                    };

                    comDataList.Add(comDataElement);

                    ComDataElement modifiedParamElement = new ComDataElement
                    {
                        index = element.IndexValue,
                        subIndex = element.SubIndexValue,
                        value = element.ParameterValue.ToString()
                    };

                    modifiedParamList.Add(modifiedParamElement);
                }
            }

            try
            {
                comDataList.Count();
            }

            catch (NullReferenceException)
            {
                return 0;
            }

            // if pdo param is set as read only, it won't be written on the device, accordingly to security policy.
            // to handle this, will check if param 0x2a06, subindex 0 is set to 0. if true, will add cobids modification list to param list
            // to be written on device
            
            if (CurrentDeviceNode.deviceElements.Find(x => x.IndexValue.Equals("0x2A06")).ParameterValue <= 1)
            {
                // Runs only when the 0x2A06 element exists and its value is 1 or less. In that
                // case, if 0x2A03 is among the changes, COB-ID entries are appended after the
                // parameter entries, their count read from the hex value being written to 0x2A03.
                if (comDataList.Any(x => x.index.Equals("0x2A03")))
                {
                    uint numCobs =
                        UtilityFunctions.HexToUInt(comDataList.Find(x => x.index.Equals("0x2A03")).value);
                    comDataList.AddRange(PdoFunctions.BuildCobidsWritingList(CurrentDeviceNode.pdoElement, numCobs));
                }
            }

            List<ErrDataType> errDataList = new List<ErrDataType>();
            int result = -1;

            // Task.Run keeps the UI thread free during the device write. result and errDataList
            // are captured locals set on the worker thread and read only after the await.
            await Task.Run(() => { return result = ComProvider.WriteDevice(Globals.comPort.device, CurrentDeviceNode.canNode, comDataList, ref errDataList); });

            ParamFunctions.RemoveErrorList(ref comDataList, errDataList);
            
            // number / order of rows match device results, can loop to keep error list
            if (result == 0 || result == -22)
            {
                // Rejected entries are not stored; errors with no modified parameter (COB-IDs) are
                // skipped.
                ParamFunctions.FilterModifiedParamList(ref modifiedParamList, errDataList);

                // Accepted display values go into the in-memory INI data. The grid then takes them
                // over and turns green, and rows named in the error list turn red.
                ParamFunctions.UpdateInifile(IdNode, modifiedParamList);
                UpdateGridModifiedValues();
                SetErrorColor(errDataList);
            }
                
            // Any non-zero result, including -22, stores the error list on the node and raises
            // onWriteErrors; -22 therefore both updates the grid and reports errors.
            if (result != 0)
            {
                CurrentDeviceNode.dcfErrDatalist = errDataList;
                EventHandlers.onWriteErrors?.Invoke(IdNode, null);
            }
            
            return result;
        }

        // function to write all modified params from grid parameter table
        public async Task<int> WriteDeviceParamsClassicAsync()
        {
            List<RenvarelComDataElement> comDataList = new List<RenvarelComDataElement>();
            List<ComDataElement> modifiedParamList = new List<ComDataElement>();

            ResetErrors();

            foreach (DeviceElement element in CurrentDeviceNode.deviceElements)
            {
                if (element.Modified)
                {
                    // Classic encoding is a decimal string rather than hex, so 12.5 with factor 10
                    // becomes "125". The menu number is sent as IdMenu - 1 (menu 3 becomes "2"),
                    // and the index value serves as item id.
                    string strValue = ((int)Math.Round((element.ParameterValue *
                                                   UtilityFunctions.GetScalingFactor(element.ParameterFormat))))
                        .ToString();

                    RenvarelComDataElement comDataElement = new RenvarelComDataElement
                    {
                        menuNo = (element.IdMenu - 1).ToString(),
                        itemID = element.IndexValue,
                        itemNo = element.ItemNumber.ToString(),
                        value = strValue
                    };

                    comDataList.Add(comDataElement);

                    ComDataElement modifiedParamElement = new ComDataElement
                    {
                        index = element.IndexValue,
                        subIndex = element.SubIndexValue,
                        value = element.ParameterValue.ToString()
                    };

                    modifiedParamList.Add(modifiedParamElement);
                }
            }

            try
            {
                comDataList.Count();
            }

            catch (NullReferenceException)
            {
                return 0;
            }

            List<ErrDataType> errDataList = new List<ErrDataType>();

            int result = -1;
            await Task.Run(() => { return result = ComProvider.WriteDeviceClassic(Globals.comPort.device, CurrentDeviceNode.canNode, comDataList, ref errDataList); });

            // Unlike the dcf path, stored values and the grid are updated whatever the result;
            // only results 0 and -22 paint error colours.
            ParamFunctions.FilterModifiedParamList(ref modifiedParamList, errDataList);
            ParamFunctions.UpdateRenvarelData(IdNode, modifiedParamList);

            UpdateGridModifiedValues();

            if (result == 0 || result == -22) SetErrorColor(errDataList);

            if (result != 0)
            {
                CurrentDeviceNode.dcfErrDatalist = errDataList;
                EventHandlers.onWriteErrors?.Invoke(IdNode, null);
            }

            return result;
        }

        // update grid view values with modified param values from inimemoery
        public void UpdateGridModifiedValues()
        {
            // Clears every value background, then paints each modified element's row green and
            // copies the in-memory value into its cell. Elements with no matching row are skipped.
            // The constructor's event handler calls this for this node only.
            foreach (DataGridViewRow row in dgvParams.Rows) row.Cells["ParameterValue"].Style.BackColor = Color.Empty;

            foreach (DeviceElement element in CurrentDeviceNode.deviceElements)
                if (element.Modified)
                {
                    // Rows are matched on index and subindex; placeholder rows hold empty strings
                    // and never match a real element.
                    DataGridViewRow row = dgvParams.Rows.Cast<DataGridViewRow>()
                                                   .Where(r => r.Cells["indexValue"].Value.ToString() ==
                                                               element.IndexValue && (string) r.Cells["subindexValue"].Value == element.SubIndexValue)
                                                   .FirstOrDefault();

                    if (row != null)
                    {
                        row.Cells["ParameterValue"].Style.BackColor = Color.FromArgb(255, 140, 255, 140);
                        row.Cells["ParameterValue"].Value = element.ParameterValue;
                    }
                }
        }

        // changes grid view row when tree view node is selected
        public void SelectMenuNode(EventArgs e)
        {
            // e must be a TreeViewEventArgs. The text after the first space is trimmed, so "3
            // Motor" gives "Motor". Each top-level node is checked before its submenus, and the
            // first whose text contains the target is selected, which raises AfterSelect here.
            // Text with no space, or with a space at position 0, changes nothing. Because matching
            // is by containment, an earlier "2 Motor limits" would also match.
            TreeNode currentTreeNode = ((TreeViewEventArgs)e).Node;
            string targetNode = "";

            if (currentTreeNode.Text.IndexOf(" ") > 0)
            {
                targetNode = currentTreeNode.Text.Substring(currentTreeNode.Text.IndexOf(" ")).Trim();

                foreach (TreeNode treeNode in treeParams.Nodes)
                {
                    if (treeNode.Text.Contains(targetNode))
                    {
                        treeParams.SelectedNode = treeNode;
                        return;
                    }

                    foreach (TreeNode subMenuNode in treeNode.Nodes)
                        if (subMenuNode.Text.Contains(targetNode))
                        {
                            treeParams.SelectedNode = subMenuNode;
                            return;
                        }
                }
            }
        }

        // colors data grid row in case of comparison between nodes
        // 1 in red -> menu not equal
        // 2 in orange -> param must not be changed
        // 4 in yellow -> param max value != from priv versions
        // 8 in blue -> param min value != from priv versions
        public void SetComparisonColor(string indexValue, string subIndexValue, int compare)
        {
            // Colours only the name cell, and later bits overwrite earlier ones on the same
            // property: 0x03 ends orange, 0x0C ends PaleTurquoise. If any of the low four bits is
            // set, the menu node with the row's IdMenu turns orange, and so does its submenu node
            // with the same ids.
            DataGridViewRow row = dgvParams.Rows.Cast<DataGridViewRow>()
                                           .Where(r => r.Cells["indexValue"].Value.ToString() ==
                                                       indexValue && (string) r.Cells["subindexValue"].Value == subIndexValue)
                                           .FirstOrDefault();

            if (row != null)
            {
                if ((compare & 0x01) != 0) row.Cells[1].Style.ForeColor = Color.Red;
                if ((compare & 0x02) != 0) row.Cells[1].Style.ForeColor = Color.Orange;
                if ((compare & 0x04) != 0) row.Cells[1].Style.BackColor = Color.LemonChiffon;
                if ((compare & 0x08) != 0) row.Cells[1].Style.BackColor = Color.PaleTurquoise;
                if ((compare & 0x0F) != 0)
                {
                    TreeNode tn = treeParams.Nodes.Cast<MyTreeNode>().Where(x =>
                                                                                x.IdMenu ==
                                                                                (int) row.Cells["IdMenu"].Value)
                                            .FirstOrDefault();
                    if (tn != null)
                    {
                        tn.ForeColor = Color.Orange;

                        TreeNode tn1 = tn.Nodes.Cast<MyTreeNode>().Where(x =>
                                                                             x.IdMenu ==
                                                                             (int) row.Cells["IdMenu"].Value &&
                                                                             x.IdSubMenu ==
                                                                             (int) row.Cells["IdSubMenu"].Value)
                                         .FirstOrDefault();

                        if (tn1 != null) tn1.ForeColor = Color.Orange;
                    }
                }
            }
        }

        // colors data grid row in case of param error
        public void SetErrorColor(List<ErrDataType> errDataList)
        {
            // ResetColor clears name-cell colours and tree colours first. Red index and subindex
            // cells from earlier errors stay until ResetErrors.
            ResetColor();

            foreach (DataGridViewRow row in dgvParams.Rows)
            {
                // Index must match exactly. Subindex matches either as it stands or after
                // prefixing "0x" to the grid value.
                if (errDataList.Any(x => x.index == row.Cells["IndexValue"].Value.ToString() &&
                                         (x.subindex == row.Cells["SubIndexValue"].Value.ToString() ||
                                          x.subindex == "0x" + row.Cells["SubIndexValue"].Value.ToString())))
                {
                    row.Cells["IndexValue"].Style.BackColor = Color.Red;
                    row.Cells["SubIndexValue"].Style.BackColor = Color.Red;

                    // The menu node with the row's IdMenu turns red, and then a submenu node with
                    // the row's IdSubMenu.
                    TreeNode tn = treeParams.Nodes.Cast<MyTreeNode>().Where(x =>
                                                                                x.IdMenu ==
                                                                                (int) row.Cells["IdMenu"].Value)
                                            .FirstOrDefault();
                    if (tn != null)
                    {
                        tn.ForeColor = Color.Red;

                        TreeNode tn1 = tn.Nodes.Cast<MyTreeNode>().Where(x =>
                                                                             x.IdSubMenu ==
                                                                             (int) row.Cells["IdSubMenu"].Value &&
                                                                             x.IdSubMenu ==
                                                                             (int) row.Cells["IdSubMenu"].Value)
                                         .FirstOrDefault();

                        if (tn1 != null) tn1.ForeColor = Color.Red;
                    }
                }
            }
        }

        // reset colors
        public void ResetColor()
        {
            // Resets only the name cell (column 1) and the tree. Value backgrounds and red
            // index/subindex cells are left alone.
            foreach (DataGridViewRow row in dgvParams.Rows)
            {
                row.Cells[1].Style.ForeColor = Color.Black;
                row.Cells[1].Style.BackColor = Color.White;
            }

            foreach (TreeNode treeNode in treeParams.Nodes)
            {
                treeNode.ForeColor = Color.Black;
                foreach (TreeNode node in treeNode.Nodes) node.ForeColor = Color.Black;
            }
        }

        // reset errors comparisons highlights
        public void ResetErrors()
        {
            // Clears the red index and subindex cells and the node's stored error list, and
            // blackens the tree. It then raises onWriteErrors with IdNode, so listeners see the
            // empty list, and onClearMessage. Both write methods call this first, so old errors
            // are gone before a new attempt.
            foreach (DataGridViewRow row in dgvParams.Rows) row.Cells["IndexValue"].Style.BackColor = Color.White;

            foreach (DataGridViewRow row in dgvParams.Rows) row.Cells["SubIndexValue"].Style.BackColor = Color.White;

            if (CurrentDeviceNode.dcfErrDatalist != null) CurrentDeviceNode.dcfErrDatalist.Clear();

            foreach (TreeNode treeNode in treeParams.Nodes)
            {
                treeNode.ForeColor = Color.Black;
                foreach (TreeNode node in treeNode.Nodes) node.ForeColor = Color.Black;
            }

            EventHandlers.onWriteErrors?.Invoke(IdNode, null);

            EventHandlers.onClearMessage?.Invoke(null, null);
        }

        // only relevant for pre 5.2 models, reload params from inimemory pdo cobids or mappings in the grid
        public void ReloadPdoParams()
        {
            // Acts on rows in the 0x2A06 element's menu and submenu, except 0x2A06 itself and
            // placeholders, and rereads each value from the in-memory dcf sections. The 0x2A06
            // element has to exist.
            IniData dcfData = CurrentDeviceNode.dcfData;
            string sectionRow;
            string strVal;
            int factor;

            // looking for PdoMappingRow in grid view
            // when found, loops through grid view looking objects in the same submenu with indexvalue different from pdomappingrow
            // (placeholder rows have no object and are skipped)
            // when found, sets value to corresponding row and updates in memory param values

            DeviceElement pdoMappingRow = CurrentDeviceNode.deviceElements.Find(x => x.IndexValue == "0x2A06");

            foreach (DataGridViewRow row in dgvParams.Rows)
                if ((int) row.Cells["IdMenu"].Value == pdoMappingRow.IdMenu &&
                    (int) row.Cells["IdSubMenu"].Value == pdoMappingRow.IdSubMenu &&
                    row.Cells["IndexValue"].Value.ToString() != pdoMappingRow.IndexValue &&
                    row.Cells["AuthCode"].Value.ToString() != "-1")
                {
                    // Section name from grid cells: subindex "0x05" gives "05", its leading zero
                    // is dropped to "5", and index "0x1800" gives "1800sub5". Only one zero is
                    // removed, so "0x10" stays "10" and "0x00" becomes "0".
                    sectionRow = row.Cells["SubIndexValue"].Value.ToString().Substring(2);

                    if (sectionRow.Substring(0, 1) == "0") sectionRow = sectionRow.Substring(1);

                    string sectionName =
                        row.Cells["IndexValue"].Value.ToString().Substring(2) + "sub" + sectionRow;

                    // to handle pdo state 2
                    if (dcfData[sectionName].GetKeyData("ParameterValue") == null) sectionName = sectionName.Substring(0, 4);

                    // sectionName is now either the sub section or, when that has no
                    // ParameterValue key, its first four characters, such as "1800".
                    strVal = dcfData[sectionName].GetKeyData("ParameterValue").Value;

                    DeviceElement deviceElement;

                    deviceElement = CurrentDeviceNode.deviceElements.Find(x =>
                                                                              x.IndexValue ==
                                                                              row.Cells["IndexValue"].Value.ToString() &&
                                                                              x.SubIndexValue ==
                                                                              row.Cells["SubIndexValue"].Value
                                                                                 .ToString());


                    // A local factor stands in for the scaling lookup: 0x10 gives 10, 0x20 gives
                    // 100, and the later check wins; 0x40 again selects a signed reading. Raw
                    // "0x1F4" with format 0x20 gives 500 / 100 = 5.
                    if (deviceElement.ParameterFormat != null)
                    {
                        factor = 1;
                        if ((deviceElement.ParameterFormat & 0x10) == 0x10) factor = 10;
                        if ((deviceElement.ParameterFormat & 0x20) == 0x20) factor = 100;

                        if ((deviceElement.ParameterFormat & 0x40) == 0x40)
                            deviceElement.ParameterValue = Convert.ToInt32(strVal, 16);
                        else deviceElement.ParameterValue = Convert.ToUInt32(strVal, 16);

                        deviceElement.ParameterValue = deviceElement.ParameterValue / factor;
                    }

                    // The cell gets the reloaded value and a white background, and Modified is
                    // cleared, so pending edits in this group are dropped.
                    row.Cells["ParameterValue"].Value = deviceElement.ParameterValue;
                    row.Cells["ParameterValue"].Style.BackColor = Color.White;

                    deviceElement.Modified = false;
                }

            // Lock state is reapplied from the current 0x2A06 value.
            LockPdoParams();
        }

        // set pdo mapping value from pdogrid
        public void SetPdoMappingCell(float parameterValue)
        {
            // First throws if no row has index 0x2A06.
            DataGridViewRow row = dgvParams.Rows.Cast<DataGridViewRow>().Where(r => r.Cells["IndexValue"].Value.ToString().Equals("0x2A06"))
                                           .First();

            if (row != null)
            {
                // The cell is written and painted green, and both the node and the 0x2A06 element
                // are flagged modified. ReloadPdoParams then resets the other rows of the group
                // from the stored dcf data and relocks them.
                row.Cells["ParameterValue"].Value = parameterValue;
                row.Cells["ParameterValue"].Style.BackColor = Color.FromArgb(255, 140, 255, 140);

                CurrentDeviceNode.modifiedParam = true;
                CurrentDeviceNode.deviceElements.Find(r => r.IndexValue.Equals("0x2A06")).Modified = true;

                ReloadPdoParams();
            }
        }

        // update pdo number of cobids and modified state in memory
        public void UpdateOnPdoSaved(int idNode)
        {
            // Works on the node given by idNode, looked up globally, which need not be
            // CurrentDeviceNode. It clears 0x2A06's Modified flag, then sets the node's
            // modifiedParam to whether any element is still Modified.
            DeviceNode deviceNode = GlobalFunctions.GetNode(idNode);

            deviceNode.deviceElements.Find(x => x.IndexValue.Equals("0x2A06")).Modified = false;

            bool modifiedParam = false;

            foreach (DeviceElement deviceElement in deviceNode.deviceElements)
                if (deviceElement.Modified)
                {
                    modifiedParam = true;
                    break;
                }

            deviceNode.modifiedParam = modifiedParam;

            DataGridViewRow row = dgvParams.Rows.Cast<DataGridViewRow>().Where(r => r.Cells["IndexValue"].Value.ToString().Equals("0x2A06")).First();

            // Only the background of this control's 0x2A06 row is reset; its value stays.
            if (row != null) row.Cells["ParameterValue"].Style.BackColor = Color.White;
        }

        public void UpdateOnPdoModified()
        {
            // For PDO entries whose index starts with "14" or "18", the timer is copied into
            // subindex 0x05 of the matching element and grid row; "1800" maps to "0x1800"/"0x05".
            // Modified flags and colours are not changed.
            foreach (PdoElement pdoEl in CurrentDeviceNode.pdoElement)
                if (pdoEl.indexValue.Substring(0, 2) == "14" || pdoEl.indexValue.Substring(0, 2) == "18")
                {
                    DeviceElement deviceElement =
                        CurrentDeviceNode.deviceElements.Find(x => x.IndexValue == "0x" + pdoEl.indexValue && x.SubIndexValue == "0x05");

                    if (deviceElement != null)
                    {
                        deviceElement.ParameterValue = pdoEl.timer;

                        DataGridViewRow row = dgvParams.Rows.Cast<DataGridViewRow>()
                                                       .Where(r => r.Cells["indexValue"].Value.ToString() ==
                                                                   deviceElement.IndexValue && (string) r.Cells["subindexValue"].Value == deviceElement.SubIndexValue)
                                                       .FirstOrDefault();

                        if (row != null) row.Cells["ParameterValue"].Value = deviceElement.ParameterValue;
                    }
                }
        }

        // lock params accordingly to unchecked boxes on grid pdo
        // other params are blocked signalling that only checked pdo objects will be used
        private void LockPdoParams()
        {
            // Rows are matched against the 0x2A06 element by the hidden IdMenu and IdSubMenu
            // cells; the element must exist.
            DeviceElement pdoMappingRow = CurrentDeviceNode.deviceElements.Find(x => x.IndexValue == "0x2A06");
            // A 0x2A06 value above 0 makes the other rows of its submenu read-only and discards
            // their pending changes. PDO values are then edited from the PDO grid. Placeholder
            // rows keep the lock LockParams gave them.
            bool pdoFree = pdoMappingRow.ParameterValue > 0;

            foreach (DataGridViewRow row in dgvParams.Rows)
                if ((int) row.Cells["IdMenu"].Value == pdoMappingRow.IdMenu &&
                    (int) row.Cells["IdSubMenu"].Value == pdoMappingRow.IdSubMenu &&
                    row.Cells["IndexValue"].Value.ToString() != pdoMappingRow.IndexValue &&
                    row.Cells["AuthCode"].Value.ToString() != "-1")
                {
                    row.Cells["ParameterValue"].ReadOnly = pdoFree;

                    if (pdoFree)
                    {
                        row.Cells["ParameterValue"].Style.BackColor = Color.White;

                        DeviceElement deviceElement;

                        deviceElement = CurrentDeviceNode.deviceElements.Find(x =>
                                                                                  x.IndexValue ==
                                                                                  row.Cells["IndexValue"].Value.ToString() &&
                                                                                  x.SubIndexValue ==
                                                                                  row.Cells["SubIndexValue"].Value
                                                                                     .ToString());

                        if (deviceElement != null) deviceElement.Modified = false;
                    }
                }
        }

        #region events

        // events

        private void TreeParams_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The current cell is cleared first because DataGridView refuses to hide the row that
            // holds it. The description box is emptied too, since no cell is entered now.
            dgvParams.CurrentCell = null;
            txtDescription.Text = "";

            int i = 1;

            // A row is shown only when both hidden ids equal the node's. Visible rows,
            // placeholders included, are numbered 1, 2, 3 in grid order. onMenuSelected then
            // passes the selection on to other listeners.
            foreach (DataGridViewRow row in dgvParams.Rows)
                if ((row.Cells["idMenu"].Value as int?) == ((MyTreeNode) e.Node).IdMenu
                    && (row.Cells["idSubMenu"].Value as int?) == ((MyTreeNode) e.Node).IdSubMenu)
                {
                    row.Cells["rowNumber"].Value = i.ToString();
                    i++;
                    row.Visible = true;
                }
                else row.Visible = false;

            EventHandlers.onMenuSelected?.Invoke(sender, e);
        }

        // colors menu tree
        private void TreeParams_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // The tree uses OwnerDrawText. A selected node in an unfocused tree is painted by hand
            // in highlight colours so the selection stays visible; every other node is drawn by
            // default.
            if (e.Node == null) return;

            bool nodeSelected = (e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected;
            bool treeUnfocused = !e.Node.TreeView.Focused;

            if (nodeSelected && treeUnfocused)
            {
                Font nodeFont = e.Node.NodeFont ?? e.Node.TreeView.Font;

                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, nodeFont, e.Bounds,
                                      SystemColors.HighlightText);
            }
            else e.DrawDefault = true;
        }

        private void DgvParams_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Stores the value before editing. If the text does not parse, TryParse leaves
            // oldValue at 0.
            float.TryParse(dgvParams.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString(),
                           out oldValue);
        }

        private void DgvParams_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Null or unparsable input puts oldValue back. An unchanged value is written back as a
            // number. A changed value is clamped, snapped, stored, painted and announced.
            if (dgvParams.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null || !float.TryParse(
                    dgvParams.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString(), out newValue))
                dgvParams.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = oldValue;

            else
            {
                if (oldValue != newValue)
                {
                    DeviceElement deviceElement = CurrentDeviceNode.deviceElements.Find(
                                                                x =>
                                                                    x.IndexValue ==
                                                                    dgvParams.Rows[e.RowIndex]
                                                                             .Cells["IndexValue"].Value.ToString() &&
                                                                    x.SubIndexValue ==
                                                                    dgvParams.Rows[e.RowIndex]
                                                                             .Cells["SubIndexValue"].Value.ToString());

                    // Clamp first, then snap down onto the step grid from MinValue. With Min 0,
                    // Max 100, Step 5: 23 becomes 20 and 150 becomes 100. With Min 1, 23 becomes
                    // 21.
                    if (newValue > deviceElement.MaxValue) newValue = deviceElement.MaxValue;
                    if (newValue < deviceElement.MinValue) newValue = deviceElement.MinValue;

                    // The remainder is taken in decimal so that steps such as 0.1 divide exactly,
                    // which float remainders do not.
                    if (deviceElement.StepSize != 0)
                        newValue -= (float)((decimal)(newValue - deviceElement.MinValue)
                                 % (decimal)deviceElement.StepSize);

                    deviceElement.ParameterValue = newValue;
                    dgvParams.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = newValue;

                    // color modified cell green
                    dgvParams.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor =
                        Color.FromArgb(255, 140, 255, 140);

                    CurrentDeviceNode.modifiedParam = true;
                    deviceElement.Modified = true;

                    // onModifiedCell always fires. The more specific events follow for the
                    // free-mapping parameter 0x2A06 sub 0 and for PDO-related parameters.
                    EventHandlers.onModifiedCell?.Invoke(IdNode, e);

                    //if parameter was 0x2a06 sub 0, handle block on other params
                    if (deviceElement.IndexValue.Equals("0x2A06") && deviceElement.SubIndexValue.Equals("0x00")) EventHandlers.onFreeMappingChanged?.Invoke(IdNode, null);

                    // if parameter was 0x2a03 pdo objects changed and screen has to be refreshed
                    // if was 0x18XXs05 or 0x14XXs05 screen may be refreshed to show new timers
                    if ((deviceElement.IndexValue.Equals("0x2A03") && deviceElement.SubIndexValue.Equals("0x00")) ||
                        (deviceElement.IndexValue.Substring(0, 4).Equals("0x18") &&
                         deviceElement.SubIndexValue.Equals("0x05")) ||
                        (deviceElement.IndexValue.Substring(0, 4).Equals("0x14") &&
                         deviceElement.SubIndexValue.Equals("0x05")))
                        EventHandlers.onParamPdoModified.Invoke(IdNode, e);
                }
                else dgvParams.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = newValue;
            }
        }

        /// <summary>
        /// Header cells (negative indices) stop after clearing the box. Cells 4 and 5 hold index
        /// and subindex, which are looked up in the description dictionary; placeholder rows hold
        /// empty strings and find nothing.
        /// </summary>
        private void DgvParams_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            txtDescription.Text = "";

            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            
            string indexValue = dgvParams.Rows[e.RowIndex].Cells[4].Value.ToString();
            string subIndexValue = dgvParams.Rows[e.RowIndex].Cells[5].Value.ToString();

            ParamDictionaryElement paramDictEl = Globals.descDictionary.Find(x => x.indexValue == indexValue && x.subIndexValue == subIndexValue);

            if (paramDictEl != null) txtDescription.Text = paramDictEl.description;
        }

        /// <summary>
        /// Clears name-cell and tree colours only; error cells stay red.
        /// </summary>
        protected override void LblResetColors_Click(object sender, EventArgs e)
        {
            ResetColor();
        }

        /// <summary>
        /// Clears error highlights and the node's stored error list.
        /// </summary>
        protected override void LblResetErrors_Click(object sender, EventArgs e)
        {
            ResetErrors();
        }

        /// <summary>
        /// Having any DataError handler stops the grid from showing its default error dialog, so
        /// data errors raised by the grid, for example a combo value missing from its list, are
        /// ignored.
        /// </summary>
        private void DgvParams_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        #endregion
    }
}
