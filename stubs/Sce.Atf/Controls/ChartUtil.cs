// Stand-in for Sce.Atf.Controls.ChartUtil of the Authoring Tools Framework (outside code that no
// registry serves); written from its callers: grids, scales and labels of a chart drawn in client
// space for a graph-to-client matrix that only scales and moves, and snapping to a grid.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Sce.Atf.Controls
{
    public static class ChartUtil
    {
        /// <summary>Moves the point to the nearest grid point.</summary>
        public static Point SnapToGrid(Point p, int xSpacing, int ySpacing)
        {
            return new Point(
                (int)Math.Round((double)p.X / xSpacing) * xSpacing,
                (int)Math.Round((double)p.Y / ySpacing) * ySpacing);
        }

        /// <summary>Horizontal lines every step graph units across the graph rectangle.</summary>
        public static void DrawHorizontalGrid(Matrix transform, RectangleF graphRect, float step, Color color, Graphics g)
        {
            using (var pen = new Pen(color))
                DrawHorizontalLines(transform, graphRect, step, pen, g);
        }

        /// <summary>Vertical lines every step graph units across the graph rectangle.</summary>
        public static void DrawVerticalGrid(Matrix transform, RectangleF graphRect, float step, Color color, Graphics g)
        {
            using (var pen = new Pen(color))
                DrawVerticalLines(transform, graphRect, step, pen, g);
        }

        /// <summary>Horizontal lines at the scale's ticks, about majorSpacing pixels apart.</summary>
        public static void DrawHorizontalScaleGrid(Matrix transform, RectangleF graphRect, int majorSpacing, Pen pen, Graphics g)
        {
            DrawHorizontalLines(transform, graphRect, GetStep(majorSpacing, transform.Elements[3], 0), pen, g);
        }

        /// <summary>Vertical lines at the scale's ticks, about majorSpacing pixels apart.</summary>
        public static void DrawVerticalScaleGrid(Matrix transform, RectangleF graphRect, int majorSpacing, Pen pen, Graphics g)
        {
            DrawVerticalLines(transform, graphRect, GetStep(majorSpacing, transform.Elements[0], 0), pen, g);
        }

        /// <summary>Ticks and values of the y axis along the left (or right) side of the graph rectangle.</summary>
        public static void DrawVerticalScale(Matrix transform, RectangleF graphRect, bool left, int majorSpacing,
            float minimumGraphStep, Pen pen, Font font, Brush textBrush, Graphics g)
        {
            float step = GetStep(majorSpacing, transform.Elements[3], minimumGraphStep);
            RectangleF client = GdiUtil.Transform(transform, graphRect);
            float x = left ? client.Left : client.Right;
            float tick = left ? 6 : -6;
            for (double y = Math.Ceiling(graphRect.Top / step) * step; y <= graphRect.Bottom; y += step)
            {
                PointF p = GdiUtil.Transform(transform, new PointF(graphRect.Left, (float)y));
                g.DrawLine(pen, x, p.Y, x + tick, p.Y);
                string text = Label(y, step);
                float textX = left ? x + 8 : x - 8 - g.MeasureString(text, font).Width;
                g.DrawString(text, font, textBrush, textX, p.Y - font.Height / 2f);
            }
        }

        /// <summary>Ticks and values of the x axis along the bottom (or top) side of the graph rectangle.</summary>
        public static void DrawHorizontalScale(Matrix transform, RectangleF graphRect, bool top, int majorSpacing,
            float minimumGraphStep, Pen pen, Font font, Brush textBrush, Graphics g)
        {
            float step = GetStep(majorSpacing, transform.Elements[0], minimumGraphStep);
            RectangleF client = GdiUtil.Transform(transform, graphRect);
            float y = top ? client.Top : client.Bottom;
            float tick = top ? 6 : -6;
            for (double x = Math.Ceiling(graphRect.Left / step) * step; x <= graphRect.Right; x += step)
            {
                PointF p = GdiUtil.Transform(transform, new PointF((float)x, graphRect.Top));
                g.DrawLine(pen, p.X, y, p.X, y + tick);
                float textY = top ? y + 8 : y - 8 - font.Height;
                g.DrawString(Label(x, step), font, textBrush, p.X + 2, textY);
            }
        }

        /// <summary>A boxed "x, y" label at the client point.</summary>
        public static void DrawXYLabel(float x, float y, Point p, Brush backBrush, Pen borderPen, Font font, Brush textBrush, Graphics g)
        {
            string text = x.ToString("0.###") + ", " + y.ToString("0.###");
            SizeF size = g.MeasureString(text, font);
            var box = new RectangleF(p.X + 4, p.Y - size.Height - 4, size.Width + 4, size.Height + 2);
            g.FillRectangle(backBrush, box);
            g.DrawRectangle(borderPen, box.X, box.Y, box.Width, box.Height);
            g.DrawString(text, font, textBrush, box.X + 2, box.Y + 1);
        }

        private static void DrawHorizontalLines(Matrix transform, RectangleF graphRect, float step, Pen pen, Graphics g)
        {
            if (step <= 0)
                return;
            RectangleF client = GdiUtil.Transform(transform, graphRect);
            for (double y = Math.Ceiling(graphRect.Top / step) * step; y <= graphRect.Bottom; y += step)
            {
                PointF p = GdiUtil.Transform(transform, new PointF(graphRect.Left, (float)y));
                g.DrawLine(pen, client.Left, p.Y, client.Right, p.Y);
            }
        }

        private static void DrawVerticalLines(Matrix transform, RectangleF graphRect, float step, Pen pen, Graphics g)
        {
            if (step <= 0)
                return;
            RectangleF client = GdiUtil.Transform(transform, graphRect);
            for (double x = Math.Ceiling(graphRect.Left / step) * step; x <= graphRect.Right; x += step)
            {
                PointF p = GdiUtil.Transform(transform, new PointF((float)x, graphRect.Top));
                g.DrawLine(pen, p.X, client.Top, p.X, client.Bottom);
            }
        }

        /// <summary>The smallest step of 1, 2 or 5 times a power of ten that is at least majorSpacing pixels long.</summary>
        private static float GetStep(int majorSpacing, float pixelsPerUnit, float minimumGraphStep)
        {
            pixelsPerUnit = Math.Abs(pixelsPerUnit);
            if (pixelsPerUnit == 0)
                return 0;
            double raw = majorSpacing / pixelsPerUnit;
            double power = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double step = power * 10;
            foreach (double factor in new[] { 1.0, 2.0, 5.0 })
                if (power * factor >= raw)
                {
                    step = power * factor;
                    break;
                }
            return (float)Math.Max(step, minimumGraphStep);
        }

        private static string Label(double value, float step)
        {
            if (Math.Abs(value) < step / 1000)
                value = 0;
            return value.ToString("0.####");
        }
    }
}
