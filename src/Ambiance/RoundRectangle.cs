using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace Ambiance
{
    /// <summary>
    /// Curve is the corner radius, and each arc's bounding box is 2*Curve square. Checked
    /// arithmetic throws OverflowException instead of wrapping.
    /// </summary>
    static class RoundRectangle
    {
        public static GraphicsPath RoundRect(Rectangle Rectangle, int Curve)
        {
            GraphicsPath graphicsPath = new GraphicsPath();
            int x4 = checked(Curve * 2);
            // Arcs run clockwise from top-left and the path joins them with straight edges. With
            // (0,0,100,40) and Curve 5, the boxes are 10x10 at (0,0), (90,0), (90,30) and (0,30).
            graphicsPath.AddArc(new Rectangle(Rectangle.X, Rectangle.Y, x4, x4), -180f, 90f);
            graphicsPath.AddArc(new Rectangle(checked(Rectangle.Width - x4 + Rectangle.X), Rectangle.Y, x4, x4), -90f, 90f);
            graphicsPath.AddArc(checked(new Rectangle(Rectangle.Width - x4 + Rectangle.X, Rectangle.Height - x4 + Rectangle.Y, x4, x4)), 0f, 90f);
            graphicsPath.AddArc(new Rectangle(Rectangle.X, checked(Rectangle.Height - x4 + Rectangle.Y), x4, x4), checked((float)(90.0 - 0.0)), checked((float)(180.0 - 90.0)));
            checked
            {
                // Only the left edge needs an explicit line; the figure is left open.
                graphicsPath.AddLine(new Point(Rectangle.X, Rectangle.Height - x4 + Rectangle.Y), new Point(Rectangle.X, Curve + Rectangle.Y));
            }
            return graphicsPath;
        }
        public static GraphicsPath RoundRect(int X, int Y, int Width, int Height, int Curve)
        {
            Rectangle Rectangle = new Rectangle(X,Y,Width,Height);
            GraphicsPath graphicsPath = new GraphicsPath();
            int x4 = checked(Curve * 2);
            graphicsPath.AddArc(new Rectangle(Rectangle.X, Rectangle.Y, x4, x4), -180f, 90f);
            graphicsPath.AddArc(new Rectangle(checked(Rectangle.Width - x4 + Rectangle.X), Rectangle.Y, x4, x4), -90f, 90f);
            graphicsPath.AddArc(checked(new Rectangle(Rectangle.Width - x4 + Rectangle.X, Rectangle.Height - x4 + Rectangle.Y, x4, x4)), 0f, 90f);
            graphicsPath.AddArc(new Rectangle(Rectangle.X, checked(Rectangle.Height - x4 + Rectangle.Y), x4, x4), checked((float)(90.0 - 0.0)), checked((float)(180.0 - 90.0)));
            checked
            {
                graphicsPath.AddLine(new Point(Rectangle.X, Rectangle.Height - x4 + Rectangle.Y), new Point(Rectangle.X, Curve + Rectangle.Y));
            }
            return graphicsPath;
        }

        /// <summary>
        /// Only the top corners are rounded. The sides stop at Height - 1, so the bottom stays on
        /// the rectangle's last pixel row.
        /// </summary>
        public static GraphicsPath RoundedTopRect(Rectangle Rectangle, int Curve)
        {
            var graphicsPath = new GraphicsPath();
            int x4 = checked(Curve * 2);
            graphicsPath.AddArc(new Rectangle(Rectangle.X, Rectangle.Y, x4, x4), -180f, 90f);
            graphicsPath.AddArc(new Rectangle(checked(Rectangle.Width - x4 + Rectangle.X), Rectangle.Y, x4, x4), -90f, 90f);
            checked
            {
                graphicsPath.AddLine(new Point(Rectangle.X + Rectangle.Width, Rectangle.Y + x4), new Point(Rectangle.X + Rectangle.Width, (Rectangle.Y + Rectangle.Height) - 1));
                graphicsPath.AddLine(new Point(Rectangle.X, (Rectangle.Height - 1) + Rectangle.Y), new Point(Rectangle.X, Rectangle.Y + Curve));
            }
            return graphicsPath;
        }
    }
}
