/*
 * Shows a live table of device variables for one node. Rows come from a MappingParam dropped on
 * the panel or from indexes passed to AddVariables, and both paths go through AddMappingParam,
 * which adds a LiveDataDetails row and a matching ComDataElement to comDataList. FillParamArray
 * copies that list into ComDataArray, and RefreshValues writes incoming LiveData values into the
 * rows whose index label matches. Rows leave comDataList when the shared details-removed event
 * fires for one of this control's children, and rows and list entries are linked only by the index
 * text.
 */
using CalveRix.UserControls;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;

namespace CalveRix.UserControls
{
    public class LiveDataTableUsrControl : CommonUsrControl
    {
        private IContainer components;
        private Label lblLine;
        private Panel pnlMain;
        private Label label4;

        /// <summary>
        /// Hides the base member of the same name and reads canNode from CurrentDeviceNode.
        /// </summary>
        public new string CanNode
        {
            get
            {
                return CurrentDeviceNode.canNode;
            }
        }
        private readonly List<ComDataElement> comDataList = new List<ComDataElement>();
        /// <summary>
        /// A snapshot of comDataList that only FillParamArray refreshes, so it can lag behind adds
        /// and removes.
        /// </summary>
        private ComDataElement[] comDataArray;
        private readonly EventHandler detailsRemoved;
        public ComDataElement[] ComDataArray
        {
            get { return comDataArray; }
        }
        public List<ComDataElement> ComDataList
        {
            get { return comDataList; }
        }
        public LiveDataTableUsrControl(int idNode) : base(idNode)
        {
            InitializeComponent();
            // The handler is kept so that Dispose can detach it from the shared event.
            detailsRemoved = new EventHandler((sender, e) =>
            {
                // Every table receives this shared event, so RemoveDetails ignores rows that
                // belong to another control; a sender that is not a LiveDataDetails makes the cast
                // throw.
                RemoveDetails((LiveDataDetails)sender);
            });
            EventHandlers.onDetailsRemoved += detailsRemoved;
            SetAsResizable();
        }
        /// <summary>
        /// Rebuilds the array in list order and returns its length: three listed elements give a
        /// three-element array and 3, and an empty list gives a zero-length array and 0.
        /// </summary>
        public int FillParamArray()
        {
            int paramCount = comDataList.Count;
            comDataArray = null;
            comDataArray = new ComDataElement[paramCount];
            int elementIndex = 0;
            foreach (var comDataElement in comDataList)
            {
                comDataArray[elementIndex] = comDataElement;
                elementIndex++;
            }
            return paramCount;
        }

        /// <summary>
        /// Each row takes the first LiveData with the same index text, converts its hex value by
        /// the row's data type, stores the result back into that LiveData and shows it scaled and
        /// offset. A null list or an unmatched row keeps its old text, and every child of pnlMain
        /// must be a LiveDataDetails for the foreach cast.
        /// </summary>
        public void RefreshValues(List<LiveData> subList)
        {
            foreach (LiveDataDetails liveDataDetails in pnlMain.Controls)
            {                
                if(subList != null)
                {
                    LiveData livedata = subList.Find(x => x.index == liveDataDetails.LblIndex.Text);
                    if (livedata != null)
                    {
                        livedata.value = UtilityFunctions.ConvertSigned(livedata.hexValue, liveDataDetails.DataType);
                        // Example: raw 200 with Scaling 0.5 and Offset 10 gives 110.
                        float val = (livedata.value * liveDataDetails.Scaling) + liveDataDetails.Offset;
                        switch (liveDataDetails.LblUnit.Text)
                        {
                            case "bits":
                                // The integer part in binary, left-padded to the row's bit width:
                                // 5 in a one-byte row shows "00000101".
                                liveDataDetails.LblValue.Text = Convert.ToString((int)val, 2).PadLeft(liveDataDetails.ByteSize * 8, '0');
                                break;
                            case "enum":
                                // With no enum entry for this index the label keeps its previous
                                // text.
                                EnumDictionaryElement foundEnum = Globals.enumDictionary.Find(x => x.indexValue == livedata.index);
                                if (foundEnum != null)
                                {
                                    // The raw value, not the scaled one, picks the enum option. A
                                    // value outside the option list shows "Unknown".
                                    liveDataDetails.LblValue.Text = livedata.value >= 0 && livedata.value < foundEnum.options.Count ? foundEnum.options[(int)livedata.value] : "Unknown";
                                }
                                break;
                            default:
                                string decimalPlace;
                                // Scaling times 100 picks the decimals: a scaling of 1 gives 100
                                // and none, while an unlisted product such as 50 from 0.5 falls to
                                // two, so the example above shows "110.00".
                                switch (liveDataDetails.Scaling * 100)
                                {
                                    case 1:
                                        decimalPlace = "0.00";
                                        break;
                                    case 10:
                                        decimalPlace = "0.0";
                                        break;
                                    case 100:
                                        decimalPlace = "0";
                                        break;
                                    default:
                                        decimalPlace = "0.00";
                                        break;
                                }
                                liveDataDetails.LblValue.Text = val.ToString(decimalPlace, CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Control.Contains is true only for a descendant of this control. Only the comDataList
        /// entry is dropped; ComDataArray keeps it until FillParamArray runs again.
        /// </summary>
        private void RemoveDetails(LiveDataDetails liveDataDetails)
        {
            if (this.Contains(liveDataDetails))
            {                
                ComDataElement foundInComDataList = comDataList.Find(x => x.index == liveDataDetails.LblIndex.Text);
                comDataList.Remove(foundInComDataList);
            }            
        }
        /// <summary>
        /// An index is used only if the object dictionary has it with pdoMapping 1, and others are
        /// skipped without a message. The first match supplies name, units, scaling, offset and
        /// decoded type.
        /// </summary>
        public void AddVariables(List<string> indexes)
        {
            foreach(var index in indexes)
            {
                var objectDictionaryElement = Globals.objectDictionary.Find(x => x.indexValue == index && x.pdoMapping == 1);
                if(objectDictionaryElement != null)
                {
                    UtilityFunctions.DataType dataType = UtilityFunctions.DataTypeDecode(objectDictionaryElement.dataType);
                    MappingParam mappingParam = new MappingParam
                    {
                        IndexValue = objectDictionaryElement.indexValue,
                        ParameterName = objectDictionaryElement.parameterName,
                        DataType = dataType.Name,
                        ByteSize = dataType.Size,
                        AccessType = objectDictionaryElement.accessType,
                        Units = objectDictionaryElement.units,
                        Scaling = objectDictionaryElement.scaling,
                        Offset = objectDictionaryElement.offset
                    };
                    AddMappingParam(mappingParam);
                }
            }
        }        

        //Drag & Drop functions
        private void PnlMain_DragEnter(object sender, DragEventArgs e)
        {
            // Starting from None means other payloads, or a MappingParam from another node, cannot
            // be dropped.
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(typeof(MappingParam)))
            {
                MappingParam param = (MappingParam)e.Data.GetData(typeof(MappingParam));
                if ((param).IdNode == IdNode)
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }
        private void Pnlmain_DragDrop(object sender, DragEventArgs e)
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            // Rows cannot be added while a read is in progress, so the drop is refused with a
            // message.
            if (Globals.readingStatus != ReadingStatus.Idle)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = CalveRix.Properties.Resources.str00052, errorLevel = 2 }, null);
                return;
            }
            MappingParam mappingParam = (MappingParam)e.Data.GetData(typeof(MappingParam));
            AddMappingParam(mappingParam);
        }
        private void AddMappingParam(MappingParam mappingParam)
        {
            // Write-only parameters are refused, and the loop below refuses an index already
            // shown, so each index appears at most once.
            if(mappingParam.AccessType == "wo")
            {
                EventHandlers.onShowMessage?.Invoke(
                    new Message { text = CalveRix.Properties.Resources.str00050, errorLevel = Message.ErrorLevel.ERROR },
                    null
                );
                return;
            }

            foreach (LiveDataDetails livedata in pnlMain.Controls)
            {
                if(livedata.LblIndex.Text == mappingParam.IndexValue)
                {
                    EventHandlers.onShowMessage?.Invoke(
                        new Message{ text=CalveRix.Properties.Resources.str00051,errorLevel=Message.ErrorLevel.ERROR }, 
                        null
                    );
                    return;
                }
            }

            // Missing scaling and offset become 1 and 0, which show the converted value unchanged.
            LiveDataDetails liveDataDetails = new LiveDataDetails(3)
            {
                Dock = DockStyle.Top,
                LblIndex = { Text = mappingParam.IndexValue },
                LblDescription = { Text = mappingParam.ParameterName },
                LblUnit = { Text = mappingParam.Units },
                Scaling = (float)(mappingParam.Scaling.HasValue ? mappingParam.Scaling:1),
                DataType = mappingParam.DataType,
                Offset = (float)(mappingParam.Offset.HasValue ? mappingParam.Offset:0),
                ByteSize = mappingParam.ByteSize,
                Generate = false
            };
            
            this.pnlMain.Controls.Add(liveDataDetails);
            // The list entry carries the row's index with subindex "0x00" and value "0x00".
            ComDataElement comDataElement = new ComDataElement
            {
                index = mappingParam.IndexValue,
                subIndex = "0x00",
                value = "0x00"
            };
            comDataList.Add(comDataElement);
        }

        /// <summary>
        /// Detaching the handler stops the shared event from reaching, and keeping a reference to,
        /// a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                EventHandlers.onDetailsRemoved -= detailsRemoved;
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The final SetChildIndex calls leave pnlMain at index 0, lblLine at 1 and label4 at 2.
        /// Docking is laid out from the highest index, so the hint label takes the bottom, the
        /// one-pixel line sits above it and the Fill panel gets the rest, while AllowDrop lets its
        /// drag handlers fire.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblLine = new Label();
            this.pnlMain = new Panel();
            this.label4 = new Label();
            this.SuspendLayout();
            // 
            // lblLine
            // 
            this.lblLine.BorderStyle = BorderStyle.FixedSingle;
            this.lblLine.Dock = DockStyle.Bottom;
            this.lblLine.Location = new Point(0, 343);
            this.lblLine.Name = "lblLine";
            this.lblLine.Size = new Size(575, 1);
            this.lblLine.TabIndex = 12;
            // 
            // pnlMain
            // 
            this.pnlMain.AllowDrop = true;
            this.pnlMain.AutoScroll = true;
            this.pnlMain.Dock = DockStyle.Fill;
            this.pnlMain.Location = new Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new Size(575, 343);
            this.pnlMain.TabIndex = 27;
            this.pnlMain.DragDrop += new DragEventHandler(this.Pnlmain_DragDrop);
            this.pnlMain.DragEnter += new DragEventHandler(this.PnlMain_DragEnter);
            // 
            // label4
            // 
            this.label4.BackColor = Color.White;
            this.label4.Dock = DockStyle.Bottom;
            this.label4.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new Point(0, 344);
            this.label4.Name = "label4";
            this.label4.Size = new Size(575, 35);
            this.label4.TabIndex = 28;
            this.label4.Text = "To monitor a variable drag it from the list on the right and drop in the space above";
            this.label4.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // LiveDataTableUsrControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.lblLine);
            this.Controls.Add(this.label4);
            this.Name = "LiveDataTableUsrControl";
            this.Size = new Size(575, 379);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.lblLine, 0);
            this.Controls.SetChildIndex(this.pnlMain, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
