/*
 * Draws small legend icons. LineImageFactory makes a 28-pixel-wide strip of height 3s+1, for a
 * line strength s, with two fill-colored lines at y = 1 and y = 2s+1 around a dashed line-colored
 * line at y = s+1; for s = 2 that gives height 7 and rows 1, 5 and 3. BoxImageFactory fills a 30×9
 * bitmap and outlines it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartLib.Elements
{ 
    class LineImageFactory:ILegendImageFactory
    {
        public Image drawLegendImage(Color lineColor, Color fillColor, DashStyle style, int lineStrength)
        {
                Bitmap bitmap = new Bitmap(28, lineStrength * 3 + 1);
                Graphics graphics = Graphics.FromImage(bitmap);
                Pen penG = new Pen(fillColor, lineStrength);
                graphics.DrawLine(penG, new Point(0, 1), new Point(bitmap.Width, 1));
                graphics.DrawLine(penG, new Point(0, lineStrength * 2 + 1), new Point(bitmap.Width,
                    lineStrength * 2 + 1));

                Pen penB = new Pen(lineColor, lineStrength);
                penB.DashStyle =style;
                graphics.DrawLine(penB, new PointF(0, lineStrength + 1), new Point(bitmap.Width, lineStrength + 1));
            
            return bitmap;
        }
    }
    class BoxImageFactory : ILegendImageFactory
    {
        public Image drawLegendImage(Color lineColor, Color fillColor, DashStyle style, int lineStrength)
        {
            Bitmap bitmap = new Bitmap(30, 9);
            Graphics graph = Graphics.FromImage(bitmap);
            graph.FillRectangle(new SolidBrush(fillColor), 0, 0, bitmap.Width, bitmap.Height);
            Pen linePen = new Pen(lineColor, lineStrength);
            linePen.DashStyle = style;
            int halfStrength = lineStrength / 2;
            // Insets the outline by half the pen width so the stroke stays inside the bitmap. For
            // example, a strength of 2 draws a 28×7 rectangle at (1,1).
            graph.DrawRectangle(linePen, halfStrength, halfStrength, bitmap.Width - lineStrength, bitmap.Height - lineStrength);

            return bitmap;
        }
    }
}
