/*
 * Builds GraphicsPath outlines of rectangles with rounded corners, for drawing or filling. Both
 * RoundRect overloads produce the same shape, one from a Rectangle and one from coordinates.
 * RoundedTopRect rounds only the top two corners and leaves the bottom square. Corner arithmetic
 * runs in checked contexts, so an int overflow throws OverflowException instead of wrapping.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Ambiance
{
    static class RoundRectangle
    {
        public static GraphicsPath RoundRect(Rectangle Rectangle, int Curve)
        {
            GraphicsPath graphicsPath = new GraphicsPath();
            // Each corner is a quarter circle drawn inside a square diameter wide; for
            // Rectangle(0,0,100,50) with Curve 5 the squares are 10 by 10, and the top-right one
            // starts at x=90.
            int diameter = checked(Curve * 2);
            // Arcs go clockwise from the top-left corner, and the path joins each new arc to the
            // end of the previous one with a straight edge.
            graphicsPath.AddArc(new Rectangle(Rectangle.X, Rectangle.Y, diameter, diameter), -180f, 90f);
            graphicsPath.AddArc(new Rectangle(checked(Rectangle.Width - diameter + Rectangle.X), Rectangle.Y, diameter, diameter), -90f, 90f);
            graphicsPath.AddArc(checked(new Rectangle(Rectangle.Width - diameter + Rectangle.X, Rectangle.Height - diameter + Rectangle.Y, diameter, diameter)), 0f, 90f);
            graphicsPath.AddArc(new Rectangle(Rectangle.X, checked(Rectangle.Height - diameter + Rectangle.Y), diameter, diameter), 90f, 90f);
            checked
            {
                // The closing line runs up the left edge to the start of the top-left arc at
                // Y+Curve.
                graphicsPath.AddLine(new Point(Rectangle.X, Rectangle.Height - diameter + Rectangle.Y), new Point(Rectangle.X, Curve + Rectangle.Y));
            }
            return graphicsPath;
        }
        public static GraphicsPath RoundRect(int X, int Y, int Width, int Height, int Curve)
        {
            Rectangle Rectangle = new Rectangle(X,Y,Width,Height);
            GraphicsPath graphicsPath = new GraphicsPath();
            int diameter = checked(Curve * 2);
            graphicsPath.AddArc(new Rectangle(Rectangle.X, Rectangle.Y, diameter, diameter), -180f, 90f);
            graphicsPath.AddArc(new Rectangle(checked(Rectangle.Width - diameter + Rectangle.X), Rectangle.Y, diameter, diameter), -90f, 90f);
            graphicsPath.AddArc(checked(new Rectangle(Rectangle.Width - diameter + Rectangle.X, Rectangle.Height - diameter + Rectangle.Y, diameter, diameter)), 0f, 90f);
            graphicsPath.AddArc(new Rectangle(Rectangle.X, checked(Rectangle.Height - diameter + Rectangle.Y), diameter, diameter), 90f, 90f);
            checked
            {
                graphicsPath.AddLine(new Point(Rectangle.X, Rectangle.Height - diameter + Rectangle.Y), new Point(Rectangle.X, Curve + Rectangle.Y));
            }
            return graphicsPath;
        }

        public static GraphicsPath RoundedTopRect(Rectangle Rectangle, int Curve)
        {
            var graphicsPath = new GraphicsPath();
            int diameter = checked(Curve * 2);
            graphicsPath.AddArc(new Rectangle(Rectangle.X, Rectangle.Y, diameter, diameter), -180f, 90f);
            graphicsPath.AddArc(new Rectangle(checked(Rectangle.Width - diameter + Rectangle.X), Rectangle.Y, diameter, diameter), -90f, 90f);
            checked
            {
                // The bottom corners are square: the right edge runs down to the last pixel row
                // (Height minus 1), and the path joins it to the start of the left edge to form
                // the bottom.
                graphicsPath.AddLine(new Point(Rectangle.X + Rectangle.Width, Rectangle.Y + diameter), new Point(Rectangle.X + Rectangle.Width, (Rectangle.Y + Rectangle.Height) - 1));
                graphicsPath.AddLine(new Point(Rectangle.X, (Rectangle.Height - 1) + Rectangle.Y), new Point(Rectangle.X, Rectangle.Y + Curve));
            }
            return graphicsPath;
        }
    }
}
