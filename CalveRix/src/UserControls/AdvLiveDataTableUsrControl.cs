/*
 * Shows live values of PDO-mapped parameters for one device node as rows in a receive panel and a
 * transmit panel, and keeps two lists that pair each row's COB-ID with its index, one for
 * recording and one for value generation. Rows come from a drag onto either panel or from
 * AddVariables, and both paths end in AddMappingParam. That method picks the panel by PDO number,
 * builds the row, sets its input limits and registers it in one list. RefreshValues rebuilds every
 * row's text from raw frame values. A shared details-removed event drives RemoveDetails until the
 * control is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using CalveRix.Properties;

namespace CalveRix.UserControls
{
    public partial class AdvLiveDataTableUsrControl : CommonUsrControl
    {
        #region PROPERTIES
        public string CanNode
        {
            // Read from the base class's current device node on every access, so it always follows
            // that node.
            get { return CurrentDeviceNode.canNode; }
        }

        /// <summary>
        /// Holds rows that are not generated, or whose index is in the generation exclusion list.
        /// The getter hands out this same list instance, so callers see and can change the live
        /// contents.
        /// </summary>
        private readonly List<CobIdDataRec> comDataList = new List<CobIdDataRec>();
        public List<CobIdDataRec> ComDataList
        {
            get { return comDataList; }
        }
        /// <summary>
        /// Holds rows flagged for generation, each starting with the value "0"; a row lands here or
        /// in comDataList, never both.
        /// </summary>
        private readonly List<CobIdDataPlay> comDataListPlay = new List<CobIdDataPlay>();
        public List<CobIdDataPlay> ComDataListPlay
        {
            get { return comDataListPlay; }
        }

        public Control ReceiveControl
        {
            get { return pnlReceive; }
        }

        #endregion

        public AdvLiveDataTableUsrControl(int idNode) : base(idNode)
        {
            InitializeComponent();
            // The handler is kept in a local so the identical delegate can be unsubscribed on
            // Disposed. Every instance of this control receives every removal, and the sender must
            // be a LiveDataDetails or the cast throws.
            EventHandler detailsRemoved = (sender, e) => { RemoveDetails((LiveDataDetails)sender); };
            EventHandlers.onDetailsRemoved += detailsRemoved;
            Disposed += (sender, e) => { EventHandlers.onDetailsRemoved -= detailsRemoved; };
            IdNode = idNode;
            SetAsResizable();
        }

        #region EVENT HANDLING
        /// <summary>
        /// Every child of both panels is cast to LiveDataDetails, so the panels must hold only
        /// rows. A null subList, or no entry with a row's COB-ID, leaves that row's text as it was;
        /// only the first matching entry is used.
        /// </summary>
        public void RefreshValues(List<AdvLiveData> subList)
        {
            foreach (LiveDataDetails liveDataDetails in pnlTransmit.Controls.Cast<Control>().Union(pnlReceive.Controls.Cast<Control>()))
            {
                if (subList != null)
                {
                    AdvLiveData advLiveData = subList.Find(x => x.cobId == liveDataDetails.CobId);
                    if (advLiveData != null)
                    {
                        string strValue = string.Empty;
                        int i;
                        // Each later byte is put in front of the earlier ones, so values[BytePos]
                        // ends up least significant: ByteSize 2 with values "34" then "12" gives
                        // "1234".
                        for (i = 0; i < liveDataDetails.ByteSize; i++)
                        {
                            strValue = advLiveData.values[liveDataDetails.BytePos + i] + strValue;
                        }
                        long decValue = UtilityFunctions.ConvertSigned(strValue, liveDataDetails.DataType);
                        // Scaled value is raw * Scaling + Offset; raw 250 with Scaling 0.1 and
                        // Offset -40 gives -15.
                        float value = (decValue * liveDataDetails.Scaling) + liveDataDetails.Offset;
                        string strFormat;
                        switch (liveDataDetails.LblUnit.Text)
                        {
                            case "bits":
                                // A bit field shows the raw value in binary, as ByteSize * 8
                                // digits. For example, ByteSize 1 and value 5 give "00000101".
                                liveDataDetails.LblValue.Text = UtilityFunctions.Right(Convert.ToString(decValue, 2).PadLeft(liveDataDetails.ByteSize * 8, '0'), liveDataDetails.ByteSize * 8);
                                continue;
                            case "enum":
                                EnumDictionaryElement enumDictionaryElement = Globals.enumDictionary.Find(x => x.indexValue == liveDataDetails.LblIndex.Text);
                                // The raw value, not the scaled one, selects the option. A raw
                                // value outside the options list, or a missing dictionary entry,
                                // shows "Unknown".
                                if ((enumDictionaryElement != null) && (decValue >= 0) && (decValue < enumDictionaryElement.options.Count))
                                {
                                    liveDataDetails.LblValue.Text = enumDictionaryElement.options[(int)decValue];
                                }
                                else
                                {
                                    liveDataDetails.LblValue.Text = "Unknown";
                                }

                                break;
                            default:
                                // An exact float comparison on Scaling * 100: 0.01 gives two
                                // decimals, 0.1 one and 1 none; any product not exactly 1, 10 or
                                // 100 falls back to two decimals. SetMask uses the same mapping
                                // for the input's decimal places.
                                switch (liveDataDetails.Scaling * 100f)
                                {
                                    case 1f: strFormat = "0.00"; break;
                                    case 10f: strFormat = "0.0"; break;
                                    case 100f: strFormat = "0"; break;
                                    default: strFormat = "0.00"; break;
                                }
                                liveDataDetails.LblValue.Text = value.ToString(strFormat, CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A row is unregistered from both the recording list and the generation list by its index
        /// and COB-ID, then removed from its panel whether or not Contains found it.
        /// </summary>
        public void RemoveDetails(LiveDataDetails liveDataDetails)
        {
            if (Contains(liveDataDetails))
            {
                // Only the first entry matching both index and COB-ID is removed from each list.
                CobIdDataRec cobIdDataRec = comDataList.Find(x => x.indexValue == liveDataDetails.LblIndex.Text && x.cobId == liveDataDetails.CobId);
                if (cobIdDataRec != null)
                {
                    comDataList.Remove(cobIdDataRec);
                }
                CobIdDataPlay cobIdDataPlay = comDataListPlay.Find(x => x.indexValue == liveDataDetails.LblIndex.Text && x.cobId == liveDataDetails.CobId);
                if (cobIdDataPlay != null)
                {
                    comDataListPlay.Remove(cobIdDataPlay);
                }
            }
            liveDataDetails.RemoveFromControl();
        }

        /// <summary>
        /// Each entry is a hex id string and an index value. Returns -1 if any PDO that was found
        /// lacks a matching mapping parameter, else 0; ids with no PDO on the node are skipped
        /// without affecting the result, and later entries are still processed after a miss.
        /// </summary>
        public int AddVariables(List<string[]> indexes)
        {
            bool notFound = false;
            foreach (string[] index in indexes)
            {
                // Convert.ToInt32 with base 16 accepts values up to FFFFFFFF as negative ints, and
                // the mask keeps the low 29 bits: "80000181" gives 0x181.
                decimal id = Convert.ToInt32(index[0], 16) & 0x1FFFFFFF;
                PdoElement pdo = CurrentDeviceNode.pdoElement.Find(x => x.id == id);
                if (pdo != null)
                {
                    // The COB-ID is rebuilt by dropping leading characters, 5 for frame type 0 and
                    // 1 otherwise: "80000181" with frame type 0 gives "0x181".
                    int start = pdo.frameType == 0 ? 5 : 1;
                    string cobId = "0x" + index[0].Substring(start);
                    MappingParam mappingParam = pdo.pdoMappingParams.Find(x => x.IndexValue == index[1] && x.CobId == cobId);
                    if (mappingParam != null)
                    {
                        AddMappingParam(mappingParam);
                    }
                    else
                    {
                        notFound = true;
                    }
                }
            }
            return notFound ? -1 : 0;
        }
        #endregion

        #region DRAG / DROP
        private void PnlReceive_DragEnter(object sender, DragEventArgs e)
        {
            EnterDrag(sender, e);
        }
        private void PnlTransmit_DragEnter(object sender, DragEventArgs e)
        {
            EnterDrag(sender, e);
        }
        private void EnterDrag(object sender, DragEventArgs e)
        {
            // The drop is refused unless some PDO of the current node maps the dragged COB-ID;
            // which panel is under the cursor is not checked here.
            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(MappingParam)))
            {
                MappingParam mappingParam = (MappingParam)e.Data.GetData(typeof(MappingParam));
                foreach (PdoElement pdo in CurrentDeviceNode.pdoElement)
                {
                    if (pdo.pdoMappingParams.Find(x => x.CobId == mappingParam.CobId) != null)
                    {
                        e.Effect = DragDropEffects.Copy;
                        break;
                    }
                }
            }
        }
        private void PnlReceive_DragDrop(object sender, DragEventArgs e)
        {
            DropDrag(sender, e);
        }
        private void PnlTransmit_DragDrop(object sender, DragEventArgs e)
        {
            DropDrag(sender, e);
        }
        private void DropDrag(object sender, DragEventArgs e)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            // Drops are rejected while reading is not idle; AddVariables makes no such check.
            if (Globals.readingStatus != Globals.status.IDLE)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00052, errorLevel = 2 }, null);
                return;
            }
            MappingParam mappingParam = (MappingParam)e.Data.GetData(typeof(MappingParam));
            AddMappingParam(mappingParam);
        }

        private void AddMappingParam(MappingParam mappingParam)
        {
            Control ctl;

            // The panel comes from the PDO number, not from where the item was dropped: numbers
            // below 8 go to the receive panel, the rest to transmit.
            int pdoNumber = GlobalFunctions.GetPdoFromCobId(IdNode, mappingParam.CobId);
            if (pdoNumber == -1)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00118, errorLevel = Message.ErrorLevel.ERROR }, null);
                return;
            }
            if (pdoNumber < 8)
            {
                ctl = pnlReceive;
            }
            else
            {
                ctl = pnlTransmit;
            }
            // Duplicates are found by index text only and only within the chosen panel, so the
            // same index may still appear once in each panel.
            foreach (LiveDataDetails liveDataDetails in ctl.Controls)
            {
                if (liveDataDetails.LblIndex.Text == mappingParam.IndexValue)
                {
                    EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00051, errorLevel = Message.ErrorLevel.ERROR }, null);
                    return;
                }
            }
            LiveDataDetails newLiveDataDetails = new LiveDataDetails(4)
            {
                Dock = DockStyle.Top
            };
            newLiveDataDetails.LblIndex.Text = mappingParam.IndexValue;
            newLiveDataDetails.LblDescription.Text = mappingParam.ParameterName;
            newLiveDataDetails.LblUnit.Text = mappingParam.Units;
            newLiveDataDetails.LblMsgId.Text = mappingParam.CobId;
            // A missing Scaling becomes 1 and a missing Offset 0, so the scaled value equals the
            // raw one.
            newLiveDataDetails.Scaling = mappingParam.Scaling == null ? 1 : (float)mappingParam.Scaling;
            newLiveDataDetails.DataType = mappingParam.DataType;
            newLiveDataDetails.Offset = mappingParam.Offset == null ? 0 : (float)mappingParam.Offset;
            newLiveDataDetails.ByteSize = mappingParam.ByteSize;
            newLiveDataDetails.BytePos = mappingParam.BytePos;
            newLiveDataDetails.Generate = mappingParam.Generate;
            newLiveDataDetails.MinRaw = mappingParam.MinRaw;
            newLiveDataDetails.MaxRaw = mappingParam.MaxRaw;
            // The hex digits after "0x" get a high prefix: a 5-character ID like "0x181" becomes
            // "80000181", any other length adds 0xA0000000, e.g. "0x18FF0001" becomes "B8FF0001".
            // RefreshValues matches rows to data by this string.
            uint newCobId = uint.Parse(mappingParam.CobId.Substring(2), System.Globalization.NumberStyles.HexNumber);
            if (mappingParam.CobId.Length == 5)
            {
                newLiveDataDetails.CobId = (newCobId + 0x80000000).ToString("X8");
            }
            else
            {
                newLiveDataDetails.CobId = (newCobId + 0xA0000000).ToString("X8");
            }
            // Input limits are set before the row joins the panel, so it never shows with default
            // bounds.
            SetMask(ref newLiveDataDetails);
            ctl.Controls.Add(newLiveDataDetails);
            if ((mappingParam.Generate) && !Constants.EXCLUDE_FROM_GENERATION.Contains(newLiveDataDetails.LblIndex.Text))
            {
                comDataListPlay.Add(new CobIdDataPlay(IdNode, newLiveDataDetails.CobId, newLiveDataDetails.ByteSize, newLiveDataDetails.BytePos, newLiveDataDetails.Scaling,
                                                        newLiveDataDetails.DataType, newLiveDataDetails.Offset, "0", newLiveDataDetails.LblIndex.Text));
            }
            else
            {
                comDataList.Add(new CobIdDataRec(IdNode, newLiveDataDetails.CobId, mappingParam.IndexValue));
            }
        }

        /// <summary>
        /// A bit field gets a text box prefilled with ByteSize * 8 zeros and the numeric box
        /// hidden. Any other unit gets the numeric box with decimal places from Scaling and bounds
        /// from GetMinFromDataType and GetMaxFromDataType.
        /// </summary>
        private void SetMask(ref LiveDataDetails liveDataDetails)
        {
            if (liveDataDetails.LblUnit.Text == "bits")
            {
                liveDataDetails.TxtValue.Text = "".PadRight(liveDataDetails.ByteSize * 8, '0');
                liveDataDetails.NudValue.Visible = false;
            }
            else
            {
                liveDataDetails.TxtValue.Visible = false;
                liveDataDetails.NudValue.Visible = true;

                switch (liveDataDetails.Scaling * 100f)
                {
                    case 1f:
                        liveDataDetails.NudValue.DecimalPlaces = 2;
                        break;
                    case 10f:
                        liveDataDetails.NudValue.DecimalPlaces = 1;
                        break;
                    case 100f:
                        liveDataDetails.NudValue.DecimalPlaces = 0;
                        break;
                    default:
                        liveDataDetails.NudValue.DecimalPlaces = 2;
                        break;
                }
                UtilityFunctions.DataTypeDecode(liveDataDetails.DataType);
                liveDataDetails.NudValue.Minimum = GetMinFromDataType(liveDataDetails);
                liveDataDetails.NudValue.Maximum = GetMaxFromDataType(liveDataDetails);
            }
        }


        /// <summary>
        /// The data-type floor is the type's raw minimum scaled and offset. For example s16 with
        /// Scaling 0.1 and Offset 0 gives -3276.8; a MinRaw of -100 gives -10, which is higher and
        /// so wins. A "%" unit never goes below -100.
        /// </summary>
        public static decimal GetMinFromDataType(LiveDataDetails liveDataDetails)
        {
            decimal result = 0;
            // With no MinRaw the floor is -2147483000. A MinRaw always tightens the data-type
            // bound and never widens it. Unsigned types start at the offset, unknown types at 0.
            decimal minRaw = liveDataDetails.MinRaw is null ? -2147483000 : (decimal)((liveDataDetails.MinRaw * liveDataDetails.Scaling) + liveDataDetails.Offset);
            switch (liveDataDetails.DataType)
            {
                case "s8":
                    result = (decimal)(-128 * liveDataDetails.Scaling + liveDataDetails.Offset);
                    break;

                case "s16":
                    result = (decimal)(-32768 * liveDataDetails.Scaling + liveDataDetails.Offset);
                    break;

                case "s32":
                    result = (decimal)(-2147483000 * liveDataDetails.Scaling + liveDataDetails.Offset);
                    break;

                case "u8":
                case "u16":
                case "u32":
                    result = (decimal)liveDataDetails.Offset;
                    break;
            }
            if (minRaw > result)
            {
                result = minRaw;
            }
            if ((liveDataDetails.LblUnit.Text == "%") && (result < -100))
            {
                return -100;
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetMinFromDataType: the type's raw maximum is scaled and offset, a lower scaled
        /// MaxRaw replaces it, and a missing MaxRaw leaves a ceiling of 4294967000. For example u8
        /// with Scaling 0.5 and Offset 10 gives 137.5. An unknown type gives 0 unless MaxRaw is
        /// lower, and "%" caps at 100.
        /// </summary>
        public static decimal GetMaxFromDataType(LiveDataDetails liveDataDetails)
        {
            decimal result = 0;
            decimal maxRaw = liveDataDetails.MaxRaw is null ? 4294967000 : (decimal)((liveDataDetails.MaxRaw * liveDataDetails.Scaling) + liveDataDetails.Offset);
            switch (liveDataDetails.DataType)
            {
                case "s8":
                    result = (decimal)(127 * liveDataDetails.Scaling + liveDataDetails.Offset);
                    break;

                case "s16":
                    result = (decimal)(32767 * liveDataDetails.Scaling + liveDataDetails.Offset);
                    break;

                case "s32":
                    result = (decimal)(2147483000 * liveDataDetails.Scaling + liveDataDetails.Offset);
                    break;

                case "u8":
                    result = (decimal)(255 * liveDataDetails.Scaling + liveDataDetails.Offset);
                    break;

                case "u16":
                    result = (decimal)(65535 * liveDataDetails.Scaling + liveDataDetails.Offset);
                    break;

                case "u32":
                    result = (decimal)(4294967000 * liveDataDetails.Scaling + liveDataDetails.Offset);
                    break;
            }
            if (maxRaw < result)
            {
                result = maxRaw;
            }
            if ((liveDataDetails.LblUnit.Text == "%") && (result > 100))
            {
                return 100;
            }
            return result;

        }
        #endregion
        #region OTHER EVENTS
        /// <summary>
        /// Both panels get the same height, half of pnlMain less 54: a pnlMain of 317 gives 131
        /// each. The changes sit between SuspendRefresh and ResumeRefresh on this control.
        /// </summary>
        private void AdvLiveDataTableUsrControl_Resize(object sender, EventArgs e)
        {
            UtilityFunctions.SuspendRefresh(this);
            pnlReceive.Height = (pnlMain.Height - 54) / 2;
            pnlTransmit.Height = pnlReceive.Height;
            UtilityFunctions.ResumeRefresh(this);
        }
        #endregion
    }
}
