using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IniParser.Model;

namespace CalveRix.UserControls
{
    /// <summary>
    /// Right-hand list of variables that are dragged into the tables as a MappingParam payload.
    /// Modes 2 (PDO mapping) and 3 (live data) list the PDO-mappable objects of the object
    /// dictionary that the node has; mode 4 (advanced live data) lists the variables mapped in the
    /// PDOs handed to LoadPdoList, with their COB-ID and byte position.
    /// </summary>
    public class VariablesListUsrControl : UserControl
    {
        private readonly int mode;

        private Label lblTitle;
        private ListView lvVariables;
        private ColumnHeader colIndex;
        private ColumnHeader colName;
        private ColumnHeader colType;

        public VariablesListUsrControl(int mode)
        {
            InitializeComponent();
            this.mode = mode;

            if (mode == 4)
            {
                lvVariables.Columns.Add("COB-ID", 80);
                lvVariables.Columns.Add("Pos", 40);
                lblTitle.Text = "PDO variables";
            }
            else if (mode == 2)
            {
                lblTitle.Text = "Mappable objects";
            }
        }

        public void ClearList()
        {
            lvVariables.Items.Clear();
        }

        /// <summary>
        /// Lists the PDO-mappable objects (subindex 0, the only one the mapping and the SDO polling
        /// address) of a CANopen node. A node with DCF data lists only the objects present in it;
        /// an online node not yet read lists all of them. Classic nodes list nothing.
        /// </summary>
        public void LoadList(int idNode)
        {
            ClearList();
            DeviceNode node = GlobalFunctions.GetNode(idNode);
            if (node == null || node.version != 0 || Globals.objectDictionary == null)
                return;

            HashSet<string> sections = null;
            if (node.dcfData != null)
            {
                sections = new HashSet<string>();
                foreach (SectionData section in node.dcfData.Sections)
                    sections.Add(section.SectionName.ToUpperInvariant());
            }

            HashSet<string> listed = new HashSet<string>();
            lvVariables.BeginUpdate();
            foreach (ObjectDictionaryElement element in Globals.objectDictionary)
            {
                if (element.pdoMapping != 1 || element.subIndexValue != "0x00" || listed.Contains(element.indexValue))
                    continue;
                if (sections != null)
                {
                    string key = element.indexValue.Substring(2).ToUpperInvariant();
                    if (!sections.Contains(key) && !sections.Contains(key + "SUB0"))
                        continue;
                }

                UtilityFunctions.DataType dataType = UtilityFunctions.DataTypeDecode(element.dataType);
                MappingParam mappingParam = new MappingParam
                {
                    IndexValue = element.indexValue,
                    ParameterName = element.parameterName,
                    DataType = dataType?.Name,
                    ByteSize = dataType != null ? dataType.Size : 0,
                    AccessType = element.accessType,
                    Units = element.units,
                    Scaling = element.scaling,
                    Offset = element.offset,
                    IdNode = idNode
                };
                listed.Add(element.indexValue);
                AddItem(mappingParam);
            }
            lvVariables.EndUpdate();
        }

        /// <summary>
        /// Lists the variables mapped in the given PDOs. Each mapped variable gets the PDO's
        /// COB-ID ("0x" + 3 hex digits for 11-bit frames, 7 for 29-bit frames, the form the
        /// advanced live data table and its templates compare), its byte position in the PDO data
        /// and the PDO's generate flag. These are set on the PDO's own MappingParam objects, which
        /// the table looks up by COB-ID.
        /// </summary>
        public void LoadPdoList(List<PdoElement> pdoList)
        {
            ClearList();
            if (pdoList == null)
                return;

            lvVariables.BeginUpdate();
            foreach (PdoElement pdo in pdoList)
            {
                string cobId = "0x" + (pdo.frameType == 0 ? pdo.id.ToString("X3") : pdo.id.ToString("X7"));
                int bytePos = 0;
                foreach (MappingParam mappingParam in pdo.pdoMappingParams)
                {
                    mappingParam.CobId = cobId;
                    mappingParam.BytePos = bytePos;
                    mappingParam.Generate = pdo.generate;
                    bytePos += mappingParam.ByteSize;
                    AddItem(mappingParam);
                }
            }
            lvVariables.EndUpdate();
        }

        private void AddItem(MappingParam mappingParam)
        {
            ListViewItem item = new ListViewItem(mappingParam.IndexValue) { Tag = mappingParam };
            item.SubItems.Add(mappingParam.ParameterName);
            item.SubItems.Add(mappingParam.DataType);
            if (mode == 4)
            {
                item.SubItems.Add(mappingParam.CobId);
                item.SubItems.Add(mappingParam.BytePos.ToString());
            }
            lvVariables.Items.Add(item);
        }

        private void LvVariables_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Item is ListViewItem item && item.Tag is MappingParam mappingParam)
            {
                lvVariables.DoDragDrop(mappingParam, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.lvVariables = new ListView();
            this.colIndex = new ColumnHeader();
            this.colName = new ColumnHeader();
            this.colType = new ColumnHeader();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = Color.LightSteelBlue;
            this.lblTitle.Dock = DockStyle.Top;
            this.lblTitle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = Color.White;
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Padding = new Padding(4, 0, 0, 0);
            this.lblTitle.Size = new Size(300, 26);
            this.lblTitle.Text = "Variables";
            this.lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // colIndex
            // 
            this.colIndex.Text = "Index";
            this.colIndex.Width = 60;
            // 
            // colName
            // 
            this.colName.Text = "Name";
            this.colName.Width = 180;
            // 
            // colType
            // 
            this.colType.Text = "Type";
            this.colType.Width = 45;
            // 
            // lvVariables
            // 
            this.lvVariables.Columns.AddRange(new ColumnHeader[] {
            this.colIndex,
            this.colName,
            this.colType});
            this.lvVariables.Dock = DockStyle.Fill;
            this.lvVariables.FullRowSelect = true;
            this.lvVariables.HideSelection = false;
            this.lvVariables.MultiSelect = false;
            this.lvVariables.Name = "lvVariables";
            this.lvVariables.TabIndex = 0;
            this.lvVariables.View = View.Details;
            this.lvVariables.ItemDrag += new ItemDragEventHandler(this.LvVariables_ItemDrag);
            // 
            // VariablesListUsrControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.lvVariables);
            this.Controls.Add(this.lblTitle);
            this.Name = "VariablesListUsrControl";
            this.Size = new Size(300, 500);
            this.ResumeLayout(false);
        }
    }
}
