/*
 * Loads a recorded CAN trace, turns each node and variable pair into a hidden scatter series with
 * its own left-hand Y axis, and lists the pairs in dgvObjects, where the Plot checkbox shows or
 * hides them. LoadTrace resets the plot, the selector bar and the three slot arrays, reads the
 * start time, then passes the trace to BuildLivedataGraph (mode 0, values looked up by object
 * index in Globals.objectDictionary) or BuildAdvLivedataGraph (mode 1, variables described by a
 * second text with {ENUMS} and {RECEIVE} sections). Both builders fill Globals.graphDataList with
 * decoded samples. They give each series a slot number, starting at 2, that is kept in the grid's
 * hidden first column and indexes plots, axis and axisSelect alike. The radio buttons in pnlTop
 * choose which axis stays free for panning and zooming. ExportToCSV and ScreenShot run from shared
 * EventHandlers events and write the samples or the plot panel out through IOProvider.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ScottPlot.Drawing;
using System.Globalization;
using CalveRix.Properties;
using ScottPlot.Plottable;
using ScottPlot;

namespace CalveRix.UserControls
{
    public partial class GraphUsrControl : UserControl
    {
        /// <summary>
        /// Next free slot; after a load it is one past the last filled slot, so loops over filled
        /// series run from 2 to numPlots - 1. Slots 0 and 1 stay empty, which keeps every slot
        /// number, reused as YAxisIndex, clear of the plot's default left and right Y axes at
        /// indices 0 and 1.
        /// </summary>
        private int numPlots = 0;
        /// <summary>
        /// The three arrays share one slot number: for slot n, plots[n] is drawn against axis[n],
        /// and axisSelect[n] picks that axis in the top bar.
        /// </summary>
        private readonly ScottPlot.Renderable.Axis[] axis = new ScottPlot.Renderable.Axis[226];
        private readonly ScottPlot.Plottable.ScatterPlot[] plots = new ScatterPlot[226];
        private readonly RadioButton[] axisSelect = new RadioButton[226];
        private ScottPlot.FormsPlot formsPlot;
        /// <summary>
        /// Shares pnlTop with every axis selector, so WinForms groups them and checking one
        /// unchecks the rest; checked means no axis is locked.
        /// </summary>
        private RadioButton rdbUnlockAll;

        public GraphUsrControl()
        {
            InitializeComponent();
            // Export and screenshot are started through the shared EventHandlers events, not by
            // controls on this control, and act on whatever trace was loaded last.
            EventHandlers.onBtnCsvClick += (sender, e) => ExportToCSV();
            EventHandlers.onBtnScreenShot += (sender, e) => ScreenShot();
        }

        /// <summary>
        /// Stores 6 in Globals.activeSection whenever the control is placed into a parent; taking
        /// it out of its parent leaves the value as it is.
        /// </summary>
        private void GraphUsrControl_ParentChanged(object sender, EventArgs e)
        {
            if (Parent != null)
            {
                Globals.activeSection = 6;
            }
        }

        /// <summary>
        /// IOProvider.LoadTraceFile fills the four locals through ref parameters; livedata holds
        /// the trace text and, in mode 1, advlivedata holds the variable description that is passed
        /// on as symFile.
        /// </summary>
        public void LoadTrace()
        {
            var traceFile = string.Empty;
            var mode = -1;
            var livedata = string.Empty;
            var advlivedata = string.Empty;
            var returnValue = IOProvider.LoadTraceFile(ref mode, ref traceFile, ref livedata, ref advlivedata);
            // Return code 1 ends quietly, and any other non-zero code reports str00005; in both
            // cases this happens before anything is reset, so the previous graph stays in place.
            if (returnValue == 1) return;
            if (returnValue != 0)
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00005, errorLevel = Message.ErrorLevel.ERROR }, null);
                return;
            }
            dgvObjects.Rows.Clear();
            // Disposing the old FormsPlot also removes it from Panel2, so each load starts from a
            // plot with no earlier series or added axes.
            if (formsPlot != null) formsPlot.Dispose();
            formsPlot = new FormsPlot()
            {
                Dock = DockStyle.Fill
            };
            // Drops the library's default right-click handler and double-click benchmark, then
            // hides the title and the default Y axis ticks, since every series is drawn against an
            // axis of its own.
            formsPlot.RightClicked -= formsPlot.DefaultRightClickEvent;
            formsPlot.Configuration.DoubleClickBenchmark = false;
            formsPlot.Plot.Title("", false);
            formsPlot.Plot.YAxis.Ticks(false);
            splitContainer1.Panel2.Controls.Add(formsPlot);
            // Docking lays controls out from the back of the z-order to the front, so bringing the
            // Fill-docked plot forward makes it take only the space left below pnlTop.
            formsPlot.BringToFront();
            // The selectors of the previous trace are released, not only taken off the panel.
            foreach (var control in pnlTop.Controls.Cast<Control>().ToArray()) control.Dispose();
            pnlTop.Controls.Clear();
            // Added first and never brought forward, so with Left docking it stays leftmost and
            // the selectors created later line up to its right.
            rdbUnlockAll = new System.Windows.Forms.RadioButton()
            {
                Text = "Unlock all",
                Dock = DockStyle.Left,
                Checked = true,
                Visible = true
            };
            pnlTop.Controls.Add(rdbUnlockAll);
            // The arrays are wiped together with numPlots, so neither the grid nor the selector
            // handler can reach a slot from the previous trace.
            Array.Clear(plots, 0, 226);
            Array.Clear(axis, 0, 226);
            Array.Clear(axisSelect, 0, 226);
            numPlots = 2;

            lblTitle.Text = traceFile;
            // The start time follows the 12-character marker ;$STARTTIME= up to the next newline
            // and is read as an OLE Automation date, a day count whose fraction is the time of
            // day. A comma is turned into a dot first, so 0,5 and 0.5 both parse. lblTime stays
            // empty when the marker is missing or the number fails to parse, and an empty lblTime
            // later blocks ExportToCSV.
            var time = livedata.IndexOf(";$STARTTIME=");
            if (time != -1)
            {
                time += 12;
                var timeEol = livedata.IndexOf("\n", time);
                if (double.TryParse(livedata.Substring(time, timeEol - time).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var excelDate))
                {
                    lblTime.Text = DateTime.FromOADate(excelDate).ToString();
                }
                else lblTime.Text = string.Empty;
            }
            else lblTime.Text = string.Empty;
            // A mode other than 0 or 1 leaves the grid and the plot empty.
            switch (mode)
            {
                case 0: BuildLivedataGraph(livedata); break;
                case 1: BuildAdvLivedataGraph(livedata, advlivedata); break;
            }
        }

        /// <summary>
        /// Decodes a fixed-column trace, then builds one series for each distinct node and index
        /// pair found in Globals.objectDictionary, up to 25 of them.
        /// </summary>
        private void BuildLivedataGraph(string traceFile)
        {
            try
            {
                dgvObjects.Columns["CobId"].Visible = false;
                dgvObjects.Columns["IndexValue"].Visible = true;
                Globals.graphDataList.Clear();
                // Lines that are empty or start with ';' carry headers and markers such as the
                // start time, not frames.
                foreach (var line in traceFile.Split('\n'))
                {
                    if (line != "" && line[0] != ';')
                    {
                        // The identifier in columns 31 to 38 minus 0x580 gives the node: 581 hex
                        // gives 1, padded to 001.
                        var node = UtilityFunctions.HexToUInt(line.Substring(31, 8).Trim()) - 0x580;
                        // The frame's data bytes sit three characters apart. The index is read
                        // with its two bytes swapped, so 00 and 20 at columns 51 and 54 give
                        // 0x2000. The four value bytes at columns 60 to 69 are reversed, so 01 02
                        // 03 04 gives 04030201. Every comma and dot is stripped from the time
                        // field before the division, which treats it as a count of thousandths:
                        // 1,234.567 becomes 1234567 and then 1234.567.
                        var graphData = new GraphData
                        {
                            canNode = UtilityFunctions.Right("000" + node.ToString(), 3),
                            index = "0x" + line.Substring(54, 2) + line.Substring(51, 2),
                            hexValue = line.Substring(69, 2) + line.Substring(66, 2) + line.Substring(63, 2) + line.Substring(60, 2),
                            timeSpan = double.Parse(line.Substring(8, 13).Trim().Replace(",", "").Replace(".", "")) / 1000
                        };
                        Globals.graphDataList.Add(graphData);
                    }
                }
                foreach (var graphData in Globals.graphDataList) //only get unique node,index combinations
                {
                    // A pair counts as new when no grid row yet has the same node and index, so
                    // the grid itself is the set of pairs seen so far. Cell names are matched
                    // without regard to case, so canNode and indexValue find the CanNode and
                    // IndexValue columns.
                    if (dgvObjects.Rows.Cast<DataGridViewRow>().Where(r => r.Cells["canNode"].Value.ToString().Equals(graphData.canNode) && r.Cells["indexValue"].Value.ToString().Equals(graphData.index)).FirstOrDefault() == null)
                    {
                        var od = Globals.objectDictionary.Find(x => x.indexValue == graphData.index);
                        if (od != null)
                        {
                            // The number of decimals follows the scaling factor: 0.01 gives 2, 0.1
                            // gives 1, 1 gives 0, and any other factor gives 2.
                            var decimals = (od.scaling * 100) switch { 1 => 2, 10 => 1, 100 => 0, _ => 2 };
                            // The slot number goes into the hidden IdGraph column, where
                            // DgvObjects_CellContentClick reads it back to find the series.
                            dgvObjects.Rows.Add(numPlots, graphData.canNode, od.parameterName, false, graphData.index, string.Empty);
                            EnumDictionaryElement enumElement = null;
                            if (od.units == "enum") enumElement = Globals.enumDictionary.Find(x => x.indexValue == graphData.index);
                            var timelist = new List<double>();
                            var numlist = new List<double>();

                            foreach (var searchData in Globals.graphDataList)
                            {
                                if (searchData.canNode == graphData.canNode && searchData.index == graphData.index)
                                {
                                    // The name is stored on each sample because ExportToCSV
                                    // matches samples to rows by name and node.
                                    searchData.parameterName = od.parameterName;
                                    // The converted integer is multiplied by scaling, offset is
                                    // added and the sum is rounded: 250 with scaling 0.1 and
                                    // offset -40 gives -15.
                                    searchData.numValue = Math.Round(UtilityFunctions.ConvertSigned(searchData.hexValue, od.dataType) * od.scaling.Value + od.offset.Value, decimals);
                                    timelist.Add(searchData.timeSpan);
                                    numlist.Add(searchData.numValue);
                                }
                            }
                            var timearray = new double[timelist.Count()];
                            var numarray = new double[numlist.Count()];
                            timelist.CopyTo(timearray);
                            numlist.CopyTo(numarray);

                            // Each series starts hidden, on a new left axis whose index equals the
                            // slot. The axis takes the series' automatic colour, so the label, the
                            // ticks and the selector text all match the line.
                            plots[numPlots] = formsPlot.Plot.AddScatter(timearray, numarray, lineWidth: 1, markerSize: 5, markerShape: MarkerShape.filledCircle);
                            plots[numPlots].IsVisible = false;
                            plots[numPlots].YAxisIndex = numPlots;
                            axis[numPlots] = formsPlot.Plot.AddAxis(ScottPlot.Renderable.Edge.Left, numPlots);
                            axis[numPlots].Label(graphData.canNode + " - " + od.parameterName + " (" + od.units + ")");
                            axis[numPlots].Color(plots[numPlots].Color);
                            axis[numPlots].IsVisible = false;
                            axis[numPlots].LockLimits(false);
                            if (enumElement != null)
                            {
                                // Each tick position is truncated to an option index, and
                                // positions outside the list stay blank, so with two options the
                                // tick at 1 shows the second one. Ticks at least one unit apart
                                // never truncate to the same index, so no label is repeated.
                                Func<double, string> labelFormatter = (position)
                                  => (position >= 0 && position < enumElement.options.Count()) ? enumElement.options[(int)position] : "";
                                axis[numPlots].Ticks(true, false, true);
                                axis[numPlots].MinimumTickSpacing(1);
                                axis[numPlots].TickLabelFormat(labelFormatter);
                            }
                            axisSelect[numPlots] = new RadioButton() { Text = graphData.canNode + " - " + od.parameterName, ForeColor = plots[numPlots].Color, Dock = DockStyle.Left, Visible = false };
                            axisSelect[numPlots].CheckedChanged += AxisSelect_CheckedChanged;
                            pnlTop.Controls.Add(axisSelect[numPlots]);
                            // Bringing each new selector to the front docks it after the earlier
                            // ones, so the selectors run left to right in grid order.
                            axisSelect[numPlots].BringToFront();
                            // The test after the increment ends the whole build once slot 26 is
                            // filled, so at most 25 pairs get a row and a series, and later pairs
                            // are not listed.
                            if (++numPlots > 26) return;
                        }
                        else EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00057, errorLevel = 2 }, null);
                    }
                }
            }
            catch
            {
                // Any parsing or conversion error ends the build with str00005; rows and series
                // made before the error remain.
                EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00005, errorLevel = Message.ErrorLevel.ERROR }, null);
            }
        }

        /// <summary>
        /// Works in three passes. The description text gives option lists from {ENUMS} and one
        /// SymGraphData, with a grid row, for each Var= line under {RECEIVE}. Trace frames whose
        /// identifier matches a variable's COB-ID are then cut into samples, and a series is
        /// finally built for every variable in the same order.
        /// </summary>
        private void BuildAdvLivedataGraph(string traceFile, string symFile)
        {
            var symGraphList = new List<SymGraphData>();
            var symGraph = new SymGraphData();
            var nodeId = "";
            var cobId = "";
            dgvObjects.Columns["CobId"].Visible = true;
            dgvObjects.Columns["IndexValue"].Visible = false;
            var enumList = new List<EnumDictionaryElement>();

            #region Parse symataic file

            try
            {
                // Both section markers must be present: a missing one makes IndexOf return -1,
                // Substring throws and the catch reports str00075. The enum pass reads from
                // {ENUMS} to the end of the text.
                var enumStartIndex = symFile.IndexOf("{ENUMS}");
                var enumLines = symFile.Substring(enumStartIndex).Split('\n', '\r');
                foreach (var line in enumLines)
                {
                    var enumName = "";
                    string[] arrValues = new string[0];
                    if (line.Length > 0 && line.Substring(0, 4) == "enum")
                    {
                        enumName = line.Substring(5, line.IndexOf("(") - 5).Trim();
                        arrValues = line.Substring(line.IndexOf(enumName) + enumName.Length).Split(',');
                        // Each comma-separated piece loses its first character, = becomes ': ' and
                        // double quotes are dropped, so the piece (0="Off" becomes 0: Off.
                        for (int i = 0; i < arrValues.Length; i++) arrValues[i] = arrValues[i].Substring(1).Replace("=", ": ").Replace("\"", string.Empty);
                    }
                    // Lines that are not enum definitions still add an entry, with an empty name
                    // and no options.
                    var enumElement = new EnumDictionaryElement
                    {
                        enumName = enumName,
                        options = arrValues.ToList()
                    };
                    enumList.Add(enumElement);
                }
                var startIndex = symFile.IndexOf("{RECEIVE}");
                // Splitting on both \n and \r turns each CRLF into an extra empty line, which the
                // length test skips.
                var lines = symFile.Substring(startIndex).Split('\n', '\r');
                foreach (var line in lines)
                {
                    if (line.Length > 0)
                    {
                        if (line[0] == '[' && line.Contains("Node")) //new CAN node
                        {
                            var ni = line.IndexOf("Node") + 4;
                            // The text between Node and ] is the node number padded to three
                            // digits, so [Node5] gives 005; it applies to each Var= line up to the
                            // next node header.
                            nodeId = UtilityFunctions.Right("000" + line.Substring(ni, line.IndexOf("]") - ni), 3);
                        }
                        // ID=181h gives 0x0181, the text before the first h padded to four digits;
                        // it applies to the Var= lines that follow.
                        if (line.Substring(0, 3) == "ID=") cobId = "0x" + line.Substring(3, line.IndexOf("h") - 3).PadLeft(4, '0');
                        if (line.Substring(0, 4) == "Var=") //variable
                        {
                            symGraph = new SymGraphData { canNode = nodeId, cobId = cobId };
                            // Five characters are skipped and a space is appended, so a tag at the
                            // very end of the line still has a space to end its value.
                            var linePosition = line.Substring(5) + " ";

                            var s = linePosition.IndexOf('"');
                            symGraph.parameterName = linePosition.Substring(0, s);
                            linePosition = linePosition.Substring(s + 1);

                            var dType = "u";
                            // The word signed anywhere after the name makes the type prefix s
                            // instead of u.
                            if (linePosition.Contains(" signed")) dType = "s";

                            s = linePosition.IndexOf(' ', 1);
                            // The token after the name is kept as enumName; for a variable without
                            // /u: units it names the option list used for the axis labels.
                            symGraph.enumName = linePosition.Substring(1, s - 1);
                            linePosition = linePosition.Substring(linePosition.IndexOf(' ', 1) + 1);

                            s = linePosition.IndexOf(',', 1);
                            // Start bit and bit length become bytes by integer division: a
                            // remainder beginning 16,16 gives position 2, dataType u16 (or s16)
                            // and dataSize 2.
                            symGraph.position = int.Parse(linePosition.Substring(0, s)) / 8;
                            linePosition = linePosition.Substring(s + 1);

                            s = linePosition.IndexOf(' ', 1);
                            symGraph.dataType = dType + linePosition.Substring(0, s);
                            symGraph.dataSize = int.Parse(linePosition.Substring(0, s)) / 8;

                            // Each tag value runs to the next space. IndexOf gives -1 for an
                            // absent tag, so a result of 2 after adding 3 marks it missing: units
                            // then stay null, offset falls back to 0 and factor to 1. Numbers are
                            // read with the invariant culture, so a dot is the decimal separator.
                            var unitPos = linePosition.IndexOf("/u:") + 3;
                            if (unitPos != 2) symGraph.units = linePosition.Substring(unitPos, linePosition.IndexOf(' ', unitPos) - unitPos);

                            var offsetPos = linePosition.IndexOf("/o:") + 3;
                            if (offsetPos != 2) symGraph.offset = float.Parse(linePosition.Substring(offsetPos, linePosition.IndexOf(' ', offsetPos) - offsetPos), CultureInfo.InvariantCulture);
                            else symGraph.offset = 0;

                            var scalePos = linePosition.IndexOf("/f:") + 3;
                            if (scalePos != 2) symGraph.scaling = float.Parse(linePosition.Substring(scalePos, linePosition.IndexOf(' ', scalePos) - scalePos), CultureInfo.InvariantCulture);
                            else symGraph.scaling = 1;

                            symGraphList.Add(symGraph);

                            // Rows take slots counting up from the 2 that LoadTrace set. The
                            // series loop below resets numPlots to 2 and walks symGraphList in the
                            // same order, which keeps each row's IdGraph equal to its series slot.
                            dgvObjects.Rows.Add(numPlots, symGraph.canNode, symGraph.parameterName, false, string.Empty, symGraph.cobId);
                            numPlots++;
                        }
                    }
                }
                Globals.graphDataList.Clear();
                foreach (var line in traceFile.Split('\n'))
                {
                    if (line != "" && line[0] != ';')
                    {
                        // The identifier field is trimmed, padded to at least three digits and
                        // upper-cased after the 0x prefix; the comparison upper-cases both sides,
                        // so the case of the prefix does not matter. One frame can feed several
                        // variables that share a COB-ID.
                        var id = "0x" + line.Substring(31, 8).Trim().PadLeft(3, '0').ToUpper();
                        foreach (var sg in symGraphList)
                        {
                            if (id.ToUpper() == sg.cobId.ToUpper())
                            {
                                var value = "";
                                for (int i = 0; i < sg.dataSize; i++)
                                {
                                    // Data bytes start at column 48, three characters apart, and
                                    // each is put in front of the last, so little-endian bytes
                                    // become a big-endian hex string: position 2 and size 2, with
                                    // 34 at column 54 and 12 at column 57, gives 1234.
                                    value = line.Substring(48 + (sg.position + i) * 3, 2) + value;
                                }
                                var graphData = new GraphData
                                {
                                    canNode = sg.canNode,
                                    hexValue = value,
                                    timeSpan = double.Parse(line.Substring(8, 13).Trim().Replace(",", "").Replace(".", "")) / 1000,
                                    cobId = id,
                                    parameterName = sg.parameterName
                                };
                                Globals.graphDataList.Add(graphData);
                            }
                        }
                    }
                }

                numPlots = 2;
                foreach (var sg in symGraphList)
                {
                    {
                        var timelist = new List<double>();
                        var numlist = new List<double>();
                        var decimals = (sg.scaling * 100) switch { 1 => 2, 10 => 1, 100 => 0, _ => 2 };
                        foreach (var data in Globals.graphDataList)
                        {
                            // Samples are matched on node, name and COB-ID, so variables with the
                            // same name in different frames stay separate series.
                            if (sg.canNode == data.canNode && sg.parameterName == data.parameterName && data.cobId.ToUpper() == sg.cobId.ToUpper())
                            {
                                data.numValue = Math.Round(UtilityFunctions.ConvertSigned(data.hexValue, sg.dataType) * sg.scaling.Value + sg.offset.Value, decimals);
                                timelist.Add(data.timeSpan);
                                numlist.Add(data.numValue);
                            }
                        }

                        var timearray = new double[timelist.Count()];
                        var numarray = new double[numlist.Count()];
                        timelist.CopyTo(timearray);
                        numlist.CopyTo(numarray);

                        plots[numPlots] = formsPlot.Plot.AddScatter(timearray, numarray, lineWidth: 1, markerSize: 5, markerShape: MarkerShape.filledCircle);
                        plots[numPlots].IsVisible = false;
                        plots[numPlots].YAxisIndex = numPlots;
                        axis[numPlots] = formsPlot.Plot.AddAxis(ScottPlot.Renderable.Edge.Left, numPlots);
                        axis[numPlots].Label(sg.canNode + " - " + sg.parameterName + " (" + sg.units + ")");
                        axis[numPlots].Color(plots[numPlots].Color);
                        axis[numPlots].IsVisible = false;
                        axis[numPlots].LockLimits(false);
                        EnumDictionaryElement enumElement = null;
                        // Option labels are used only for variables without units, and they are
                        // looked up by the token saved as enumName.
                        if (sg.units == null) enumElement = enumList.Find(x => x.enumName == sg.enumName);
                        if (enumElement != null)
                        {
                            Func<double, string> labelFormatter = (position)
                              => (position >= 0 && position < enumElement.options.Count()) ? enumElement.options[(int)position] : "";
                            axis[numPlots].Ticks(true, false, true);
                            axis[numPlots].MinimumTickSpacing(1);
                            axis[numPlots].TickLabelFormat(labelFormatter);
                        }
                    }

                    axisSelect[numPlots] = new RadioButton() { Text = sg.canNode + " - " + sg.parameterName, ForeColor = plots[numPlots].Color, Dock = DockStyle.Left, Visible = false };
                    axisSelect[numPlots].CheckedChanged += AxisSelect_CheckedChanged;
                    pnlTop.Controls.Add(axisSelect[numPlots]);
                    axisSelect[numPlots].BringToFront();
                    numPlots++;
                }

                #endregion
            }
            catch
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00075, errorLevel = Message.ErrorLevel.ERROR }, null);
            }
        }

        /// <summary>
        /// With Unlock all checked, every axis may change its limits. Otherwise every axis except
        /// the checked selector's is locked, so panning and zooming move only that series. Unlock
        /// all has no handler of its own: checking it unchecks a selector, and that selector's
        /// event runs this method.
        /// </summary>
        private void AxisSelect_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbUnlockAll.Checked)
            {
                for (int i = 2; i < numPlots; i++) axis[i].LockLimits(false);
            }
            else
            {
                for (int i = 2; i < numPlots; i++) axis[i].LockLimits(!axisSelect[i].Checked);
            }
        }

        private void DgvObjects_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 3 is the Plot checkbox; row index -1 is the header.
            if (e.ColumnIndex == 3 && e.RowIndex >= 0)
            {
                // A checkbox click is still an uncommitted edit when this event fires, so
                // committing first makes the cell hold the new state; the slot number in column 0
                // then selects the plot, axis and selector to change together.
                dgvObjects.CommitEdit(DataGridViewDataErrorContexts.Commit);
                //Show/Hide corresponding graph
                plots[int.Parse(dgvObjects.Rows[e.RowIndex].Cells[0].Value.ToString())].IsVisible = (bool)dgvObjects.CurrentCell.Value;
                axis[int.Parse(dgvObjects.Rows[e.RowIndex].Cells[0].Value.ToString())].IsVisible = (bool)dgvObjects.CurrentCell.Value;
                axisSelect[int.Parse(dgvObjects.Rows[e.RowIndex].Cells[0].Value.ToString())].Visible = (bool)dgvObjects.CurrentCell.Value;

                // When no visible selector is checked, for example because the checked one has
                // just been hidden, Unlock all is checked so that the remaining axes are freed.
                var anyAxisSelected = false;
                for (int i = 2; i < numPlots; i++)
                {
                    if (axisSelect[i].Visible && axisSelect[i].Checked)
                    {
                        anyAxisSelected = true;
                        break;
                    }
                }
                if (!anyAxisSelected) rdbUnlockAll.Checked = true;
                try
                {
                    formsPlot.Render(false, false);
                }
                catch (Exception ex) //some known calculus errors
                {
                    // A failed render hides the series again. A pair with no samples fails with
                    // the message xs must contain at least one element, which is not reported; any
                    // other error reports str00102.
                    plots[int.Parse(dgvObjects.Rows[e.RowIndex].Cells[0].Value.ToString())].IsVisible = false;
                    axis[int.Parse(dgvObjects.Rows[e.RowIndex].Cells[0].Value.ToString())].IsVisible = false;
                    axisSelect[int.Parse(dgvObjects.Rows[e.RowIndex].Cells[0].Value.ToString())].Visible = false;
                    if (ex.Message != "xs must contain at least one element") EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00102, errorLevel = Message.ErrorLevel.ERROR }, null);
                }
            }
        }

        /// <summary>
        /// Writes every grid row, checked or not, as two columns: X is the sample time as an OLE
        /// Automation date (start time plus timeSpan in milliseconds) and Y is the scaled value.
        /// Without a parsable start time in lblTime nothing is written and str00077 is shown.
        /// </summary>
        private void ExportToCSV()
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            if (!DateTime.TryParse(lblTime.Text, out var timeZero))
            {
                EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00077, errorLevel = Message.ErrorLevel.ERROR }, null);
                return;
            }
            var text = new StringBuilder();
            var outList = new List<string>[dgvObjects.Rows.Count]; //row's list: list of objects and values over time for each object
            var rowId = 0;
            foreach (DataGridViewRow row in dgvObjects.Rows)
            {
                text.Append(row.Cells["parameterName"].Value.ToString() + " " + row.Cells["canNode"].Value.ToString() + "(X);");
                text.Append(row.Cells["parameterName"].Value.ToString() + " " + row.Cells["canNode"].Value.ToString() + "(Y);");
                outList[rowId] = new List<string>();
                foreach (var searchData in Globals.graphDataList)
                {
                    // Samples are matched to a row by name and node only.
                    if (searchData.parameterName == row.Cells["parameterName"].Value.ToString() && searchData.canNode == row.Cells["canNode"].Value.ToString())
                    {
                        outList[rowId].Add(timeZero.AddMilliseconds(searchData.timeSpan).ToOADate().ToString() + ";" + searchData.numValue.ToString() + ";");
                    }
                }
                rowId++;
            }
            text.Append("\n");
            // The output has as many lines as the longest series has samples, and a shorter series
            // writes ;; into its two columns: with series of 3 and 1 samples, lines two and three
            // hold ;; for the second series.
            var maxLevel = 0;
            for (int i = 0; i < rowId; i++)
            {
                if (maxLevel < outList[i].Count()) maxLevel = outList[i].Count();
            }
            for (int i = 0; i < maxLevel; i++)
            {
                for (int j = 0; j < rowId; j++)
                {
                    if (outList[j].Count() > i) text.Append(outList[j][i]);
                    else text.Append(";;");
                }
                text.Append("\n");
            }
            // Return code 0 reports success with str00076, 1 ends quietly, and any other code
            // reports str00077.
            switch (IOProvider.SaveCSVFile(text.ToString()))
            {
                case 0: EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00076, errorLevel = Message.ErrorLevel.OK }, null); break;
                case 1: break;
                default: EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00077, errorLevel = Message.ErrorLevel.ERROR }, null); break;
            }
        }

        /// <summary>
        /// Captures Panel2, the plot with the selector bar above it, at its current size and saves
        /// it through IOProvider.SaveJPGFile. Code 0 reports str00078, 1 ends quietly, and other
        /// codes report str00079.
        /// </summary>
        private void ScreenShot()
        {
            EventHandlers.onClearMessage?.Invoke(null, null);
            var bmp = new Bitmap(splitContainer1.Panel2.Width, splitContainer1.Panel2.Height);
            splitContainer1.Panel2.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
            switch (IOProvider.SaveJPGFile(bmp))
            {
                case 0: EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00078, errorLevel = Message.ErrorLevel.OK }, null); break;
                case 1: break;
                default: EventHandlers.onShowMessage?.Invoke(new Message { text = Resources.str00079, errorLevel = Message.ErrorLevel.ERROR }, null); break;
            }
            bmp.Dispose();
        }
    }
}
