/*
 * Draw renders a string twice onto one new bitmap: first as a white polyline through its 12pt
 * glyph outline points, and then as red 10pt text over it. The bitmap is sized by measuring the
 * string on a throwaway graphics surface. The caller owns the returned image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Phosphor.Global4.GraphicsExtend
{
    public class Stroke : ExtendBase
    {
        public Stroke(string SourceImagePath) : base(SourceImagePath) { }

        public static Image Draw(string Str)
        {
            var gp = new GraphicsPath();
            gp.AddString(Str, new FontFamily("宋体"), Convert.ToInt32(FontStyle.Regular),
                12f, new Point(0, 0), new StringFormat());
            var pf = gp.PathPoints;
            gp.Dispose();
            var len = pf.Length;
            var pa = new PointF[len];
            for (var i = 0; i < len; i++)
            {
                pa[i].X = pf[i].X;
                pa[i].Y = pf[i].Y;
            }
            var np = new GraphicsPath();
            // AddLines joins every point in order, so separate glyph contours are linked by
            // straight segments.
            np.AddLines(pa);
            // This 1x1 bitmap only provides a Graphics to measure with.
            var map = new Bitmap(1, 1);
            var g = Graphics.FromImage(map);
            var f = g.MeasureString(Str, new Font("宋体", 12f));
            g.Dispose();
            map.Dispose();
            // The measured float size is rounded, so a width of 36.6 becomes 37 pixels.
            map = new Bitmap(Convert.ToInt32(f.Width), Convert.ToInt32(f.Height));
            g = Graphics.FromImage(map);
            g.DrawPath(new Pen(Color.White), np);
            g.DrawString(Str, new Font("宋体", 10f), new SolidBrush(Color.Red), 0f, 0f);
            g.Dispose();
            np.Dispose();
            return map;
        }
    }
}
