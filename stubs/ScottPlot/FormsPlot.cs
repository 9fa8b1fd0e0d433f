// Stand-in for ScottPlot 4 (the ScottPlot.WinForms FormsPlot control), written from the program's
// callers in GraphUsrControl.cs. It draws the plot with System.Drawing into a bitmap; mouse pan and
// zoom are not implemented.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ScottPlot.Control
{
    public class Configuration
    {
        /// <summary>
        /// A double click toggles the render time shown in the data area.
        /// </summary>
        public bool DoubleClickBenchmark { get; set; } = true;
    }
}

namespace ScottPlot
{
    public class FormsPlot : UserControl
    {
        private Bitmap bmp;
        private bool rendering;
        private bool showBenchmark;
        private double lastRenderMs;
        private readonly ContextMenuStrip rightClickMenu = new ContextMenuStrip();
        private System.Windows.Forms.Control paintedParent;

        public Plot Plot { get; } = new Plot();
        public ScottPlot.Control.Configuration Configuration { get; } = new ScottPlot.Control.Configuration();
        public event EventHandler RightClicked;

        public FormsPlot()
        {
            DoubleBuffered = true;
            BackColor = System.Drawing.Color.White;
            rightClickMenu.Items.Add("Copy image", null, (sender, e) => { if (bmp != null) Clipboard.SetImage(bmp); });
            RightClicked += DefaultRightClickEvent;
        }

        public void DefaultRightClickEvent(object sender, EventArgs e)
        {
            rightClickMenu.Show(this, PointToClient(Cursor.Position));
        }

        /// <summary>
        /// Draws the plot again. Throws when a visible series holds invalid data (e.g. no points);
        /// the last good image then stays on screen.
        /// </summary>
        public void Render(bool lowQuality = false, bool skipIfCurrentlyRendering = false)
        {
            if (rendering && skipIfCurrentlyRendering) return;
            rendering = true;
            var newBmp = new Bitmap(Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height));
            try
            {
                var sw = Stopwatch.StartNew();
                using (var g = Graphics.FromImage(newBmp))
                {
                    g.SmoothingMode = lowQuality ? SmoothingMode.HighSpeed : SmoothingMode.AntiAlias;
                    Plot.Render(g, newBmp.Size, showBenchmark ? "Rendered in " + lastRenderMs.ToString("0.0") + " ms" : null);
                }
                lastRenderMs = sw.Elapsed.TotalMilliseconds;
                bmp?.Dispose();
                bmp = newBmp;
                Invalidate();
            }
            catch
            {
                newBmp.Dispose();
                throw;
            }
            finally
            {
                rendering = false;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (ClientSize.Width > 0 && ClientSize.Height > 0) Render(true, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (bmp == null) Render();
            e.Graphics.DrawImage(bmp, 0, 0);
        }

        // Mono's DrawToBitmap of a container draws none of its child controls, so the plot also
        // paints its image in its parent's Paint event: a capture of the parent then shows it.
        protected override void OnParentChanged(EventArgs e)
        {
            if (paintedParent != null) paintedParent.Paint -= ParentPaint;
            paintedParent = Parent;
            if (paintedParent != null) paintedParent.Paint += ParentPaint;
            base.OnParentChanged(e);
        }

        private void ParentPaint(object sender, PaintEventArgs e)
        {
            if (bmp != null && Visible) e.Graphics.DrawImage(bmp, Left, Top);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right) RightClicked?.Invoke(this, e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (!Configuration.DoubleClickBenchmark) return;
            showBenchmark = !showBenchmark;
            Render();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (paintedParent != null) paintedParent.Paint -= ParentPaint;
                bmp?.Dispose();
                rightClickMenu.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
