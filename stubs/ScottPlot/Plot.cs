// Stand-in for ScottPlot 4 (Plot, MarkerShape, Plottable.ScatterPlot and the default palette),
// written from the program's callers in GraphUsrControl.cs. Plot.Render draws the visible series,
// each against the Y axis with its YAxisIndex, with limits fitted to the data.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ScottPlot.Plottable;
using ScottPlot.Renderable;

namespace ScottPlot.Drawing
{
    internal static class Palette
    {
        // The Category10 colours, used in turn for new series.
        private static readonly string[] colors = { "#1f77b4", "#ff7f0e", "#2ca02c", "#d62728", "#9467bd", "#8c564b", "#e377c2", "#7f7f7f", "#bcbd22", "#17becf" };

        public static System.Drawing.Color GetColor(int index)
        {
            return ColorTranslator.FromHtml(colors[index % colors.Length]);
        }
    }
}

namespace ScottPlot.Plottable
{
    public class ScatterPlot
    {
        internal readonly double[] Xs;
        internal readonly double[] Ys;
        internal readonly float LineWidth;
        internal readonly float MarkerSize;

        public bool IsVisible { get; set; } = true;
        public int YAxisIndex { get; set; }
        public System.Drawing.Color Color { get; set; }

        internal ScatterPlot(double[] xs, double[] ys, System.Drawing.Color color, float lineWidth, float markerSize)
        {
            Xs = xs;
            Ys = ys;
            Color = color;
            LineWidth = lineWidth;
            MarkerSize = markerSize;
        }

        internal void Validate()
        {
            if (Xs == null || Xs.Length == 0) throw new InvalidOperationException("xs must contain at least one element");
            if (Ys == null || Ys.Length != Xs.Length) throw new InvalidOperationException("xs and ys must have equal length");
        }

        internal void Render(Graphics g, Func<double, float> toX, Func<double, float> toY)
        {
            var points = new PointF[Xs.Length];
            for (int i = 0; i < Xs.Length; i++) points[i] = new PointF(toX(Xs[i]), toY(Ys[i]));
            if (LineWidth > 0 && points.Length > 1)
            {
                using (var pen = new Pen(Color, LineWidth)) g.DrawLines(pen, points);
            }
            if (MarkerSize > 0)
            {
                using (var brush = new SolidBrush(Color))
                {
                    foreach (var p in points) g.FillEllipse(brush, p.X - MarkerSize / 2, p.Y - MarkerSize / 2, MarkerSize, MarkerSize);
                }
            }
        }
    }
}

namespace ScottPlot
{
    public enum MarkerShape
    {
        filledCircle
    }

    public class Plot
    {
        private readonly List<ScatterPlot> plottables = new List<ScatterPlot>();
        private readonly List<Axis> axes = new List<Axis>();
        private readonly Axis xAxis = new Axis(Edge.Bottom, 0);
        private string title = "";
        private bool titleBold = true;

        public Axis YAxis { get; } = new Axis(Edge.Left, 0);

        public Plot()
        {
            axes.Add(YAxis);
        }

        public void Title(string label, bool? bold = null)
        {
            title = label ?? "";
            if (bold.HasValue) titleBold = bold.Value;
        }

        /// <summary>
        /// The label argument is ignored in this stub, unlike ScottPlot 4, which keeps it as the
        /// series' legend text. The marker shape is ignored too, and every marker is drawn as a
        /// filled circle.
        /// </summary>
        public ScatterPlot AddScatter(double[] xs, double[] ys, Color? color = null, float lineWidth = 1, float markerSize = 5, string label = null, MarkerShape markerShape = MarkerShape.filledCircle)
        {
            var scatter = new ScatterPlot(xs, ys, color ?? Drawing.Palette.GetColor(plottables.Count), lineWidth, markerSize);
            plottables.Add(scatter);
            return scatter;
        }

        public Axis AddAxis(Edge edge, int axisIndex)
        {
            var axis = new Axis(edge, axisIndex);
            axes.Add(axis);
            return axis;
        }

        /// <summary>
        /// Draws title, axes and visible series; the first left axis sits next to the data area,
        /// later ones further out. Throws if a visible series has invalid data.
        /// </summary>
        internal void Render(Graphics g, Size size, string benchmark)
        {
            var visible = plottables.Where(p => p.IsVisible).ToList();
            foreach (var p in visible) p.Validate();

            g.Clear(System.Drawing.Color.White);
            using (var font = new Font(FontFamily.GenericSansSerif, 9f))
            using (var titleFont = new Font(FontFamily.GenericSansSerif, 13f, titleBold ? FontStyle.Bold : FontStyle.Regular))
            {
                var top = title == "" ? 10f : titleFont.Height + 10f;
                var bottom = size.Height - xAxis.Size(g, font, new string[0]);
                var xLimits = Limits(visible.SelectMany(p => p.Xs), 0.05);

                // Each Y axis index gets the limits of the visible series drawn against it.
                var yLimits = new Dictionary<int, double[]>();
                foreach (var index in visible.Select(p => p.YAxisIndex).Distinct())
                {
                    yLimits[index] = Limits(visible.Where(p => p.YAxisIndex == index).SelectMany(p => p.Ys), 0.1);
                }
                Func<int, double[]> limitsOf = index => yLimits.TryGetValue(index, out var l) ? l : Limits(new double[0], 0);

                var leftAxes = axes.Where(a => a.IsVisible && a.Edge == Edge.Left).ToList();
                var yTicks = leftAxes.Select(a => a.TickPositions(limitsOf(a.AxisIndex), bottom - top, font.Height * 2)).ToList();
                var widths = leftAxes.Select((a, i) => a.Size(g, font, yTicks[i].Select(a.Format))).ToList();
                var data = RectangleF.FromLTRB(widths.Sum(), top, size.Width - 20f, bottom);
                if (data.Width < 1 || data.Height < 1) return;

                var xTicks = xAxis.TickPositions(xLimits, data.Width, 70);
                xAxis.Render(g, font, data, data.Bottom, xLimits, xTicks);
                var axisX = data.Left;
                for (int i = 0; i < leftAxes.Count; i++)
                {
                    leftAxes[i].Render(g, font, data, axisX, limitsOf(leftAxes[i].AxisIndex), yTicks[i]);
                    axisX -= widths[i];
                }
                g.DrawRectangle(Pens.Black, data.X, data.Y, data.Width, data.Height);
                if (title != "")
                {
                    var titleSize = g.MeasureString(title, titleFont);
                    g.DrawString(title, titleFont, Brushes.Black, data.Left + (data.Width - titleSize.Width) / 2, 5);
                }

                var clip = g.Clip;
                g.SetClip(data);
                foreach (var p in visible)
                {
                    var yl = limitsOf(p.YAxisIndex);
                    p.Render(g, x => data.Left + (float)((x - xLimits[0]) / (xLimits[1] - xLimits[0]) * data.Width),
                        y => data.Bottom - (float)((y - yl[0]) / (yl[1] - yl[0]) * data.Height));
                }
                if (benchmark != null) g.DrawString(benchmark, font, Brushes.Black, data.Left + 5, data.Bottom - font.Height - 5);
                g.Clip = clip;
            }
        }

        /// <summary>
        /// Min and max of the values widened by the margin fraction; -10..10 without values.
        /// </summary>
        private static double[] Limits(IEnumerable<double> values, double margin)
        {
            double min = double.MaxValue, max = double.MinValue;
            foreach (var v in values)
            {
                if (v < min) min = v;
                if (v > max) max = v;
            }
            if (min > max) return new[] { -10.0, 10.0 };
            if (min == max)
            {
                min -= 1;
                max += 1;
            }
            var pad = (max - min) * margin / 2;
            return new[] { min - pad, max + pad };
        }
    }
}
