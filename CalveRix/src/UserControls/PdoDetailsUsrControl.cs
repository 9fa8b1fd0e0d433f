/*
 * Shows and edits the PDO set of one CAN device node and sends it to a dcf file on disk or to the
 * device. BuildPdoElements decodes the communication and mapping objects from the node's dcf data
 * into CurrentDeviceNode.pdoElement. That list is shared with the rest of the program, and index i
 * in it is always tree node i. ShowPdo copies the selected element into the detail controls while
 * the loading flag is set. The event handlers change the element, recompute its mapping through
 * UpdateMappingParams and flag it through SetPdoModified. SaveDCF or WriteDeviceParamsAsync then
 * writes it out and clears the flags of what succeeded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CalveRix.providers;
using IniParser.Model;

namespace CalveRix.UserControls
{
    /// <summary>
    /// PDO table of one node: the 16 PDOs (list index 0-7 Rx 0x1400-0x1407, 8-15 Tx 0x1800-0x1807)
    /// with their communication parameters and the mapped variables. Mapping is edited only while
    /// the ID type (0x2A06) is above 0; the COB-ID only from 2 on, below that it follows the node
    /// number formula.
    /// </summary>
    public partial class PdoDetailsUsrControl : CommonUsrControl
    {
        /// <summary>
        /// Upper limit on the summed ByteSize of one PDO's mapping, which is the 8-byte data field
        /// of a classic CAN frame. AddMappingParam enforces it and lblBytes shows it.
        /// </summary>
        private const int MAX_PDO_BYTES = 8;
        /// <summary>
        /// Background colour of tree nodes whose PDO has unsaved or unwritten changes.
        /// </summary>
        private readonly Color modifiedColor = Color.FromArgb(255, 140, 255, 140);
        // Set while controls are filled from the data, so their change events are ignored.
        private bool loading;

        /// <summary>
        /// FillIdTypeCombo must run before ReloadPdoParams, because ShowPdo only sets
        /// cmbIdType.SelectedIndex when the combo already has items.
        /// </summary>
        public PdoDetailsUsrControl(int idNode) : base(idNode)
        {
            InitializeComponent();
            SetAsResizable();
            FillIdTypeCombo();
            ReloadPdoParams();
        }

        // save button: PDOs into the dcf data, then the whole file
        public int SaveDCF()
        {
            // If converting the mapping into dcf data throws, -1 is returned and nothing is
            // written to disk.
            try
            {
                GlobalFunctions.PdoMappingToDcf(CurrentDeviceNode);
            }
            catch (Exception)
            {
                return -1;
            }

            // A result of 0 means the save succeeded; only then are the modified flags cleared, so
            // a failed save keeps the green marks.
            int result = IOProvider.SaveFileToDisk(CurrentDeviceNode, CurrentDeviceNode.fileName);

            if (result == 0)
            {
                foreach (PdoElement pdo in CurrentDeviceNode.pdoElement) pdo.modified = false;
                RefreshTree();
            }

            return result;
        }

        // writes 0x2A03, 0x2A06 and the modified PDOs; runs off the UI thread (PdoUsrControl uses Task.Run)
        public async Task<int> WriteDeviceParamsAsync()
        {
            DeviceNode node = CurrentDeviceNode;
            // Snapshot taken before the write; only these PDOs are sent, and only their flags are
            // reconsidered afterwards.
            List<PdoElement> modifiedPdos = node.pdoElement.FindAll(x => x.modified);

            // A failure while building the object list returns -1 before anything is sent to the
            // device.
            if (PdoFunctions.BuildWritingList(modifiedPdos, node, false, out List<ComDataElement> comDataList) != 0) return -1;

            List<ErrDataType> errDataList = new List<ErrDataType>();
            int result = -1;

            // The device write runs on the thread pool; result is assigned inside the lambda, and
            // errDataList is filled through ref with the objects that failed.
            await Task.Run(() => { return result = ComProvider.WriteDevice(Globals.comPort.device, node.canNode, comDataList, ref errDataList); });

            // A result of -22 is handled like 0: the dcf data is updated, and each PDO keeps its
            // modified flag only if errDataList holds an entry for it.
            if (result == 0 || result == -22)
            {
                // Only a node that carries dcf data gets the written values copied back into it.
                if (node.dcfData != null) PdoFunctions.UpdateInifile(IdNode, comDataList, errDataList);

                foreach (PdoElement pdo in modifiedPdos) pdo.modified = HasError(pdo, errDataList);
            }

            // Stored even when the write failed, so the handler of onWriteErrors can read the
            // latest list from the node.
            node.pdoErrDatalist = errDataList;

            // The code after the await may not be on the UI thread, so the event and the tree
            // refresh are marshalled back.
            RunOnUi(() =>
            {
                EventHandlers.onWriteErrors?.Invoke(IdNode, null);
                RefreshTree();
            });

            return result;
        }

        /// <summary>
        /// RefreshTree first guarantees that the nodes exist; an out-of-range index keeps the
        /// current selection, and ShowPdo is called directly so the details refresh even when the
        /// selection did not change.
        /// </summary>
        public void SelectTreeNode(int index)
        {
            RefreshTree();
            if (index >= 0 && index < treePdo.Nodes.Count) treePdo.SelectedNode = treePdo.Nodes[index];
            ShowPdo();
        }

        // the parameter table changed 0x2A03 or an event timer (0x14xx/0x18xx sub 5)
        public void UpdateOnParamModified()
        {
            foreach (PdoElement pdo in CurrentDeviceNode.pdoElement)
            {
                // Timer rows are matched by index text and sub-index, e.g. PDO "1800" looks for
                // "0x1800" with "0x05".
                DeviceElement timer = CurrentDeviceNode.deviceElements.Find(x => x.IndexValue == "0x" + pdo.indexValue && x.SubIndexValue == "0x05");
                if (timer != null) pdo.timer = (int)timer.ParameterValue;
            }

            // Recomputes COB-IDs in case 0x2A03 changed; ApplyIdFormula does nothing for ID types
            // above 1.
            ApplyIdFormula();
            // Keeps the PDO that was shown, or the first one when nothing is selected.
            SelectTreeNode(treePdo.SelectedNode?.Index ?? 0);
        }

        // rebuilds the PDO list from the dcf data (load, or 0x2A06 changed in the parameter table)
        public void ReloadPdoParams()
        {
            // The rebuilt list always has 16 entries, so the same index reselects the same PDO.
            int selected = treePdo.SelectedNode?.Index ?? 0;
            BuildPdoElements();
            SelectTreeNode(selected);
        }

        #region PDO data

        private void BuildPdoElements()
        {
            List<PdoElement> pdoList = new List<PdoElement>();

            // Index i maps to its communication object, e.g. i = 2 gives "1402" and i = 9 gives
            // "1801".
            for (int i = 0; i < 16; i++)
            {
                uint comIndex = i < 8 ? 0x1400 + (uint)i : 0x1800 + (uint)(i - 8);
                string indexValue = comIndex.ToString("X4");
                // A missing COB-ID reads as a disabled PDO.
                uint cobId = ReadValue(indexValue + "sub1") ?? 0x80000000;

                // COB-ID bits: bit 31 set means disabled, bit 29 set means 29-bit frame, the low
                // 29 bits are the id; e.g. 0x80000182 gives a disabled 11-bit PDO with id 0x182.
                PdoElement pdo = new PdoElement
                {
                    indexValue = indexValue,
                    enabled = (cobId & 0x80000000) == 0,
                    frameType = (cobId & 0x20000000) != 0 ? 1 : 0,
                    id = cobId & 0x1FFFFFFF,
                    transmissionType = (int)(ReadValue(indexValue + "sub2") ?? 0),
                    timer = (int)(ReadValue(indexValue + "sub5") ?? 0),
                    // Rx PDOs are received by the device, so their variables are generated when playing.
                    generate = i < 8
                };

                // Mapping object 0x200 above: sub0 count, sub1..subN entries IIIISSLL.
                string mappingIndex = (comIndex + 0x200).ToString("X4");
                // A missing sub0 counts as 0 mapped entries.
                uint count = ReadValue(mappingIndex + "sub0") ?? 0;

                // At most 8 entries are read whatever sub0 says, and zero entries are skipped, so
                // the remaining variables close up without gaps.
                for (int sub = 1; sub <= count && sub <= 8; sub++)
                {
                    uint entry = ReadValue(mappingIndex + "sub" + sub) ?? 0;
                    if (entry != 0) pdo.pdoMappingParams.Add(NewMappingParam(entry));
                }

                // Sets byte positions, COB-ID text and play flag on the mapping just read.
                UpdateMappingParams(pdo);
                pdoList.Add(pdo);
            }

            // The whole list is replaced, so references to the old PdoElement objects no longer
            // reach the node.
            CurrentDeviceNode.pdoElement = pdoList;
        }

        /// <summary>
        /// Section names are the index plus "sub" and the sub-index, e.g. "1800sub1"; null is
        /// returned when there is no dcf data, no such section, or an empty ParameterValue.
        /// </summary>
        private uint? ReadValue(string sectionName)
        {
            IniData dcfData = CurrentDeviceNode.dcfData;
            if (dcfData == null || !dcfData.Sections.ContainsSection(sectionName)) return null;

            KeyData keyData = dcfData.Sections.GetSectionData(sectionName).Keys.GetKeyData("ParameterValue");
            if (keyData == null || string.IsNullOrWhiteSpace(keyData.Value)) return null;

            return UtilityFunctions.HexToUInt(keyData.Value.Trim());
        }

        /// <summary>
        /// Entry layout: the high 16 bits are the index, the low 8 bits the length in bits, and
        /// bits 8-15 are not used here. For example, 0x20000108 gives "0x2000", 8 bits, 1 byte,
        /// "u8".
        /// </summary>
        private static MappingParam NewMappingParam(uint entry)
        {
            string indexValue = "0x" + (entry >> 16).ToString("X4");
            // Integer division, so a length under 8 bits gives 0 bytes; that 0 is replaced below
            // by the dictionary size when the index is known.
            int byteSize = (int)(entry & 0xFF) / 8;
            ObjectDictionaryElement element = Globals.objectDictionary.Find(x => x.indexValue == indexValue);

            MappingParam mappingParam = new MappingParam
            {
                IndexValue = indexValue,
                ParameterName = element != null ? element.parameterName : "",
                DataType = "u" + byteSize * 8,
                ByteSize = byteSize
            };

            if (element != null)
            {
                UtilityFunctions.DataType dataType = UtilityFunctions.DataTypeDecode(element.dataType);
                // The dictionary's type name replaces the "uNN" default only when the decoder
                // reports a positive size.
                if (dataType.Size > 0) mappingParam.DataType = dataType.Name;
                if (byteSize == 0) mappingParam.ByteSize = dataType.Size;
                mappingParam.AccessType = element.accessType;
                mappingParam.Units = element.units;
                mappingParam.Scaling = element.scaling;
                mappingParam.Offset = element.offset;
            }

            return mappingParam;
        }

        // byte positions, owning COB-ID ("0x" + 3 hex digits for 11 bit, 7 for 29 bit) and play flag
        private void UpdateMappingParams(PdoElement pdo)
        {
            // For example, 11-bit id 0x182 gives "0x182", and 29-bit id 0x18FF gives "0x00018FF".
            string cobId = "0x" + (pdo.frameType == 0 ? pdo.id.ToString("X3") : pdo.id.ToString("X7"));
            // Positions follow list order with no padding: a u16 then a u8 get BytePos 0 and 2.
            int bytePos = 0;

            foreach (MappingParam mappingParam in pdo.pdoMappingParams)
            {
                mappingParam.BytePos = bytePos;
                mappingParam.CobId = cobId;
                mappingParam.IdNode = IdNode;
                mappingParam.Generate = pdo.generate;
                bytePos += mappingParam.ByteSize;
            }
        }

        /// <summary>
        /// Returns 0 when the node has no 0x2A06 row, which leaves the mapping read-only.
        /// </summary>
        private int GetIdType()
        {
            DeviceElement element = CurrentDeviceNode.deviceElements.Find(x => x.IndexValue == "0x2A06");
            return element != null ? (int)element.ParameterValue : 0;
        }

        // ID types 0 and 1 use the predefined COB-IDs: 0x200/0x180 + 0x100 per PDO + node number
        private void ApplyIdFormula()
        {
            // ID types 2 and above keep the COB-IDs set by hand.
            if (GetIdType() > 1) return;

            DeviceElement nodeElement = CurrentDeviceNode.deviceElements.Find(x => x.IndexValue == "0x2A03" && x.SubIndexValue == "0x00");
            // The node number comes from 0x2A03 sub 0 if present, else from the canNode text; a
            // failed parse leaves it 0.
            uint nodeNumber;
            if (nodeElement != null) nodeNumber = (uint)nodeElement.ParameterValue;
            else uint.TryParse(CurrentDeviceNode.canNode, out nodeNumber);

            foreach (PdoElement pdo in CurrentDeviceNode.pdoElement)
            {
                uint comIndex = UtilityFunctions.HexToUInt(pdo.indexValue);
                // For example, with node 5, "1401" gives 1 * 0x100 + 0x200 + 5 = 0x305, and "1802"
                // gives 2 * 0x100 + 0x180 + 5 = 0x385.
                if (pdo.indexValue.StartsWith("14")) pdo.id = (comIndex - 0x1400) * 0x100 + 0x200 + nodeNumber;
                else if (pdo.indexValue.StartsWith("18")) pdo.id = (comIndex - 0x1800) * 0x100 + 0x180 + nodeNumber;
                UpdateMappingParams(pdo);
            }
        }

        /// <summary>
        /// An error entry belongs to a PDO when its index text ends with the communication index or
        /// with the mapping index; e.g. "0x1A00" matches PDO "1800", ignoring case.
        /// </summary>
        private static bool HasError(PdoElement pdo, List<ErrDataType> errDataList)
        {
            string mappingIndex = (UtilityFunctions.HexToUInt(pdo.indexValue) + 0x200).ToString("X4");
            return errDataList.Exists(x => x.index != null &&
                                           (x.index.EndsWith(pdo.indexValue, StringComparison.OrdinalIgnoreCase) ||
                                            x.index.EndsWith(mappingIndex, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Marks both the PDO and the node, then repaints the tree in modifiedColor.
        /// </summary>
        private void SetPdoModified(PdoElement pdo)
        {
            pdo.modified = true;
            CurrentDeviceNode.modifiedPdo = true;
            RefreshTree();
            // shows the save icon of a file node, the upload icon of a device
            EventHandlers.onModifiedCell?.Invoke(IdNode, EventArgs.Empty);
            EventHandlers.onParamPdoModified?.Invoke(IdNode, EventArgs.Empty);
        }

        private void AddMappingParam(PdoElement pdo, MappingParam param)
        {
            // Variables with no byte size are dropped silently.
            if (param.ByteSize <= 0) return;

            // For example, with 4 + 2 bytes already mapped, adding a 4-byte variable gives 10 > 8,
            // so it is refused with an error message.
            if (pdo.pdoMappingParams.Sum(x => x.ByteSize) + param.ByteSize > MAX_PDO_BYTES)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = "PDO mapping cannot exceed " + MAX_PDO_BYTES + " bytes", errorLevel = Message.ErrorLevel.ERROR }, null);
                return;
            }

            // A new instance is added rather than the dropped object; BytePos, CobId, IdNode and
            // Generate are filled in by UpdateMappingParams.
            pdo.pdoMappingParams.Add(new MappingParam
            {
                IndexValue = param.IndexValue,
                ParameterName = param.ParameterName,
                DataType = param.DataType,
                ByteSize = param.ByteSize,
                AccessType = param.AccessType,
                Units = param.Units,
                Scaling = param.Scaling,
                Offset = param.Offset,
                MinRaw = param.MinRaw,
                MaxRaw = param.MaxRaw
            });
            UpdateMappingParams(pdo);
            SetPdoModified(pdo);
        }

        #endregion

        #region view

        /// <summary>
        /// Relies on tree node index equalling list index; null when nothing is selected or the
        /// index is past the end of the list.
        /// </summary>
        private PdoElement SelectedPdo
        {
            get
            {
                if (treePdo.SelectedNode == null || treePdo.SelectedNode.Index >= CurrentDeviceNode.pdoElement.Count) return null;
                return CurrentDeviceNode.pdoElement[treePdo.SelectedNode.Index];
            }
        }

        /// <summary>
        /// Needs an ID type above 0 and a node that is not marked corrupted.
        /// </summary>
        private bool MappingEditable
        {
            get { return GetIdType() > 0 && !CurrentDeviceNode.corrupted; }
        }

        /// <summary>
        /// Without enum options the entries "0" to "3" are used; in either case the combo index is
        /// taken as the 0x2A06 value.
        /// </summary>
        private void FillIdTypeCombo()
        {
            EnumDictionaryElement enumElement = Globals.enumDictionary.Find(x => x.indexValue == "0x2A06");
            if (enumElement != null && enumElement.options != null && enumElement.options.Count > 0)
                cmbIdType.Items.AddRange(enumElement.options.ToArray());
            else
                for (int i = 0; i < 4; i++) cmbIdType.Items.Add(i.ToString());
        }

        private void RefreshTree()
        {
            List<PdoElement> pdoList = CurrentDeviceNode.pdoElement;

            // Nodes are reused rather than cleared, which keeps the selection;
            // BeginUpdate/EndUpdate avoids a redraw for every change.
            treePdo.BeginUpdate();
            while (treePdo.Nodes.Count < pdoList.Count) treePdo.Nodes.Add("");
            while (treePdo.Nodes.Count > pdoList.Count) treePdo.Nodes.RemoveAt(treePdo.Nodes.Count - 1);

            for (int i = 0; i < pdoList.Count; i++)
            {
                PdoElement pdo = pdoList[i];
                // The label number is the low byte plus one, e.g. "1801" gives "TxPDO 2".
                string name = (pdo.indexValue.StartsWith("14") ? "RxPDO " : "TxPDO ") + ((UtilityFunctions.HexToUInt(pdo.indexValue) & 0xFF) + 1);
                treePdo.Nodes[i].Text = name + "  0x" + pdo.id.ToString("X3");
                treePdo.Nodes[i].ForeColor = pdo.enabled ? Color.Black : Color.Gray;
                treePdo.Nodes[i].BackColor = pdo.modified ? modifiedColor : Color.Empty;
            }
            treePdo.EndUpdate();
        }

        // fills the details area from the selected PDO
        private void ShowPdo()
        {
            // While loading is set, assigning the controls below does not come back through the
            // change handlers as user edits.
            loading = true;

            int idType = GetIdType();
            // The ID type is clamped to the combo's range, e.g. 5 with 4 items selects index 3.
            if (cmbIdType.Items.Count > 0) cmbIdType.SelectedIndex = Math.Max(0, Math.Min(idType, cmbIdType.Items.Count - 1));
            cmbIdType.Enabled = !CurrentDeviceNode.corrupted;

            PdoElement pdo = SelectedPdo;
            bool editable = pdo != null && MappingEditable;

            chkEnabled.Enabled = cmbFrameType.Enabled = nudTransmissionType.Enabled = nudTimer.Enabled = btnRemove.Enabled = editable;
            // A COB-ID can be typed only for an editable mapping and ID type 2 or higher; below
            // that the formula sets it.
            txtCobId.ReadOnly = !(editable && idType >= 2);
            dgvMapping.Rows.Clear();

            if (pdo != null)
            {
                chkEnabled.Checked = pdo.enabled;
                cmbFrameType.SelectedIndex = pdo.frameType == 0 ? 0 : 1;
                txtCobId.Text = "0x" + pdo.id.ToString("X3");
                // Values are clamped to 0-255 and 0-65535 before being assigned to the
                // NumericUpDown controls.
                nudTransmissionType.Value = Math.Max(0, Math.Min(pdo.transmissionType, 255));
                nudTimer.Value = Math.Max(0, Math.Min(pdo.timer, 65535));

                foreach (MappingParam mappingParam in pdo.pdoMappingParams)
                    dgvMapping.Rows.Add(mappingParam.IndexValue, mappingParam.ParameterName, mappingParam.DataType, mappingParam.ByteSize, mappingParam.BytePos);
            }

            lblBytes.Text = "Bytes used: " + (pdo != null ? pdo.pdoMappingParams.Sum(x => x.ByteSize) : 0) + " / " + MAX_PDO_BYTES;
            loading = false;
        }

        private void RunOnUi(Action action)
        {
            // Invoke waits until the action has finished on the UI thread.
            if (InvokeRequired) Invoke(action);
            else action();
        }

        #endregion

        #region events

        private void TreePdo_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowPdo();
        }

        private void CmbIdType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes made by ShowPdo are ignored.
            if (loading) return;

            DeviceElement idType = CurrentDeviceNode.deviceElements.Find(x => x.IndexValue == "0x2A06");
            // Nothing happens when the node has no 0x2A06 row or the value is the same.
            if (idType == null || (int)idType.ParameterValue == cmbIdType.SelectedIndex) return;

            idType.ParameterValue = cmbIdType.SelectedIndex;
            // The COB-IDs written depend on the ID type, so every PDO has to be written again.
            ApplyIdFormula();
            foreach (PdoElement pdo in CurrentDeviceNode.pdoElement) pdo.modified = true;
            CurrentDeviceNode.modifiedPdo = true;
            EventHandlers.onModifiedCell?.Invoke(IdNode, EventArgs.Empty);

            // The parameter table takes the new 0x2A06 value and locks/unlocks its PDO rows.
            EventHandlers.onFreeMappingEnabled?.Invoke(IdNode, null);
            EventHandlers.onParamPdoModified?.Invoke(IdNode, EventArgs.Empty);

            RefreshTree();
            ShowPdo();
        }

        private void ChkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            PdoElement pdo = SelectedPdo;
            if (loading || pdo == null) return;

            pdo.enabled = chkEnabled.Checked;
            SetPdoModified(pdo);
        }

        private void CmbFrameType_SelectedIndexChanged(object sender, EventArgs e)
        {
            PdoElement pdo = SelectedPdo;
            if (loading || pdo == null) return;

            // Switching to 11-bit keeps only the low 11 bits of the id, e.g. 0x1ABCDE becomes
            // 0x4DE.
            pdo.frameType = cmbFrameType.SelectedIndex == 1 ? 1 : 0;
            if (pdo.frameType == 0) pdo.id &= 0x7FF;
            UpdateMappingParams(pdo);
            SetPdoModified(pdo);
            ShowPdo();
        }

        private void NudTransmissionType_ValueChanged(object sender, EventArgs e)
        {
            PdoElement pdo = SelectedPdo;
            if (loading || pdo == null) return;

            pdo.transmissionType = (int)nudTransmissionType.Value;
            SetPdoModified(pdo);
        }

        private void NudTimer_ValueChanged(object sender, EventArgs e)
        {
            PdoElement pdo = SelectedPdo;
            if (loading || pdo == null) return;

            pdo.timer = (int)nudTimer.Value;
            SetPdoModified(pdo);
        }

        private void TxtCobId_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the COB-ID, and so does leaving the box.
            if (e.KeyCode == Keys.Enter) CommitCobId();
        }

        private void TxtCobId_Leave(object sender, EventArgs e)
        {
            CommitCobId();
        }

        private void CommitCobId()
        {
            PdoElement pdo = SelectedPdo;
            // A read-only box is never committed, so typed text cannot change an id that the
            // formula sets.
            if (loading || pdo == null || txtCobId.ReadOnly) return;

            string text = txtCobId.Text.Trim();
            // The "0x" prefix is removed because NumberStyles.AllowHexSpecifier does not accept
            // it.
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) text = text.Substring(2);

            // An invalid or too large id (0x7FF for 11 bit, 0x1FFFFFFF for 29 bit) puts back the old one.
            if (!uint.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint id) ||
                id > (pdo.frameType == 0 ? 0x7FFu : 0x1FFFFFFFu))
            {
                txtCobId.Text = "0x" + pdo.id.ToString("X3");
                return;
            }

            // Re-entering the same id leaves the PDO unmodified.
            if (id == pdo.id) return;

            pdo.id = id;
            UpdateMappingParams(pdo);
            SetPdoModified(pdo);
        }

        private void BtnRemove_Click(object sender, EventArgs e)
        {
            RemoveSelectedMappings();
        }

        private void DgvMapping_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete) RemoveSelectedMappings();
        }

        private void RemoveSelectedMappings()
        {
            PdoElement pdo = SelectedPdo;
            if (pdo == null || !MappingEditable || dgvMapping.SelectedRows.Count == 0) return;

            // Rows are removed from the highest index down so earlier removals do not shift later
            // ones; e.g. rows 3 then 1.
            List<int> rows = dgvMapping.SelectedRows.Cast<DataGridViewRow>().Select(x => x.Index).OrderByDescending(x => x).ToList();
            foreach (int row in rows)
                if (row < pdo.pdoMappingParams.Count) pdo.pdoMappingParams.RemoveAt(row);

            UpdateMappingParams(pdo);
            SetPdoModified(pdo);
            ShowPdo();
        }

        // drops of MappingParam from the variables list, onto the grid or a PDO of the tree
        private void Mapping_DragEnter(object sender, DragEventArgs e)
        {
            // Copy is offered only for a MappingParam payload while the mapping is editable.
            e.Effect = e.Data.GetDataPresent(typeof(MappingParam)) && MappingEditable ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void DgvMapping_DragDrop(object sender, DragEventArgs e)
        {
            PdoElement pdo = SelectedPdo;
            // The checks are repeated because the tree drop arrives here after changing the
            // selection.
            if (pdo == null || !MappingEditable || !e.Data.GetDataPresent(typeof(MappingParam))) return;

            AddMappingParam(pdo, (MappingParam)e.Data.GetData(typeof(MappingParam)));
            // AddMappingParam only refreshes the tree, so the grid and byte count are redrawn
            // here.
            ShowPdo();
        }

        private void TreePdo_DragDrop(object sender, DragEventArgs e)
        {
            // Drop coordinates are in screen space; the PDO under the pointer is selected first so
            // the grid handler's SelectedPdo targets it.
            TreeNode treeNode = treePdo.GetNodeAt(treePdo.PointToClient(new Point(e.X, e.Y)));
            if (treeNode == null) return;

            treePdo.SelectedNode = treeNode;
            DgvMapping_DragDrop(sender, e);
        }

        #endregion
    }
}
