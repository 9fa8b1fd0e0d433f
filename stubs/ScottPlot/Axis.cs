// Stand-in for ScottPlot 4 (Renderable.Axis and Renderable.Edge), written from the program's callers
// in GraphUsrControl.cs. An axis draws its line, ticks, tick labels and label; LockLimits is kept
// but has no effect since the stand-in has no mouse pan or zoom.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace ScottPlot.Renderable
{
    /// <summary>
    /// Only the left and bottom edges exist in this stub, unlike ScottPlot 4, whose Edge also has
    /// Right and Top.
    /// </summary>
    public enum Edge
    {
        Left,
        Bottom
    }

    public class Axis
    {
        private const float TickLength = 5f;
        private string label = "";
        private System.Drawing.Color color = System.Drawing.Color.Black;
        private bool majorTicks = true;
        private bool minorTicks = true;
        private bool majorLabels = true;
        private double minimumTickSpacing;
        private Func<double, string> tickFormatter;
        private bool limitsLocked;

        internal readonly Edge Edge;
        internal readonly int AxisIndex;

        public bool IsVisible { get; set; } = true;

        internal Axis(Edge edge, int axisIndex)
        {
            Edge = edge;
            AxisIndex = axisIndex;
        }

        public void Label(string label)
        {
            this.label = label ?? "";
        }

        public void Color(System.Drawing.Color color)
        {
            this.color = color;
        }

        public void LockLimits(bool locked = true)
        {
            limitsLocked = locked;
        }

        public void Ticks(bool enable)
        {
            Ticks(enable, enable, enable);
        }

        public void Ticks(bool major, bool minor, bool majorLabels)
        {
            majorTicks = major;
            minorTicks = minor;
            this.majorLabels = majorLabels;
        }

        public void MinimumTickSpacing(double spacing)
        {
            minimumTickSpacing = spacing;
        }

        public void TickLabelFormat(Func<double, string> tickFormatter)
        {
            this.tickFormatter = tickFormatter;
        }

        internal string Format(double position)
        {
            return tickFormatter != null ? tickFormatter(position) : position.ToString("G6", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Major tick positions: a 1, 2 or 5 step that keeps ticks at least minPixelSpacing apart
        /// and not closer than the minimum tick spacing.
        /// </summary>
        internal double[] TickPositions(double[] limits, float pixels, float minPixelSpacing)
        {
            var raw = (limits[1] - limits[0]) / Math.Max(1, pixels / minPixelSpacing);
            var magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            var step = new[] { 1.0, 2.0, 5.0, 10.0 }.Select(m => m * magnitude).First(s => s >= raw);
            if (step < minimumTickSpacing) step = minimumTickSpacing;
            var ticks = new List<double>();
            for (var i = Math.Ceiling(limits[0] / step); i * step <= limits[1]; i++) ticks.Add(i * step);
            return ticks.ToArray();
        }

        /// <summary>
        /// Width (left axis) or height (bottom axis) the axis needs.
        /// </summary>
        internal float Size(Graphics g, Font font, IEnumerable<string> tickLabels)
        {
            var size = 4f + (majorTicks ? TickLength : 0f) + (label != "" ? font.Height + 4f : 0f);
            if (!majorLabels) return size;
            if (Edge == Edge.Bottom) return size + font.Height + 3f;
            return size + tickLabels.Select(t => g.MeasureString(t, font).Width).DefaultIfEmpty(0f).Max() + 3f;
        }

        /// <summary>
        /// Draws the axis at position (x of a left axis, y of a bottom axis) for the data area.
        /// </summary>
        internal void Render(Graphics g, Font font, RectangleF data, float position, double[] limits, double[] ticks)
        {
            var left = Edge == Edge.Left;
            Func<double, float> toPixel = v => left
                ? data.Bottom - (float)((v - limits[0]) / (limits[1] - limits[0]) * data.Height)
                : data.Left + (float)((v - limits[0]) / (limits[1] - limits[0]) * data.Width);
            using (var pen = new Pen(color))
            using (var brush = new SolidBrush(color))
            {
                if (left) g.DrawLine(pen, position, data.Top, position, data.Bottom);
                var labelsSize = 0f;
                if (minorTicks && ticks.Length > 1)
                {
                    var minor = (ticks[1] - ticks[0]) / 5;
                    for (var i = Math.Ceiling(limits[0] / minor); i * minor <= limits[1]; i++)
                    {
                        var p = toPixel(i * minor);
                        if (left) g.DrawLine(pen, position - 2, p, position, p);
                        else g.DrawLine(pen, p, position, p, position + 2);
                    }
                }
                foreach (var tick in ticks)
                {
                    var p = toPixel(tick);
                    if (majorTicks)
                    {
                        if (left) g.DrawLine(pen, position - TickLength, p, position, p);
                        else g.DrawLine(pen, p, position, p, position + TickLength);
                    }
                    if (!majorLabels) continue;
                    var text = Format(tick);
                    var textSize = g.MeasureString(text, font);
                    if (left)
                    {
                        g.DrawString(text, font, brush, position - TickLength - 3 - textSize.Width, p - textSize.Height / 2);
                        labelsSize = Math.Max(labelsSize, textSize.Width);
                    }
                    else
                    {
                        g.DrawString(text, font, brush, p - textSize.Width / 2, position + TickLength + 3);
                        labelsSize = font.Height;
                    }
                }
                if (label == "") return;
                var labelSize = g.MeasureString(label, font);
                var offset = (majorTicks ? TickLength : 0f) + 3f + labelsSize + 4f;
                if (left)
                {
                    var state = g.Save();
                    g.TranslateTransform(position - offset - labelSize.Height, data.Top + (data.Height + labelSize.Width) / 2);
                    g.RotateTransform(-90);
                    g.DrawString(label, font, brush, 0, 0);
                    g.Restore(state);
                }
                else g.DrawString(label, font, brush, data.Left + (data.Width - labelSize.Width) / 2, position + offset);
            }
        }
    }
}
