/*
 * Draws a circle element, a variant of the ellipse element whose bounding box is forced to a
 * square each time it is drawn, with rotation turned off and proportional resizing. Draw reads the
 * box corners, shrinks the longer side to the shorter one and writes the squared corners back into
 * X1/Y1. It then fills and/or outlines the circle, and adds a dotted red frame when the element is
 * active and unState is set. Copy rebuilds a Circ from the corners and copies gradient and
 * standard properties onto it.
 */
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;

namespace ARM
{
    [System.Serializable]
    public class Circ : Ell
    {
        public Circ()
        {
            this.Rotation = 0;
            this.rot = false;
            this.resizeType = eResizeType.Proportionally;
        }
        /// <summary>
        /// Sets the corners, marks the new element as selected and calls endMoveRedim, then fixes
        /// rotation at 0 so the inherited Rotation never applies.
        /// </summary>
        public Circ(int x, int y, int x1, int y1)
        {
            this.X = x;
            this.Y = y;
            this.X1 = x1;
            this.Y1 = y1;
            this.Selected = true;
            endMoveRedim();
            this.Rotation = 0;
            this.rot = false;
            this.resizeType = eResizeType.Proportionally;
        }

        public override Ele Copy()
        {
            Circ circ = new Circ(X, Y, X1, Y1);
            circ.copyGradprop(this);
            copyStdProp(this, circ);
            return circ;
        }

        [Category(" ")]
        [Description("Круг")]
        public new string ObjectType { get { return "Circle"; } }

        public override void Draw(System.Drawing.Graphics g, int dx, int dy, float zoom)
        {
            System.Drawing.Brush brush = getBrush(dx, dy, zoom);
            System.Drawing.Pen p = new System.Drawing.Pen(this.penColor, scaledPenWidth(zoom));
            p.DashStyle = this.dashStyle;

            if (this.Selected == true)
            {
                p.Color = Color.Red;
                p.Color = Trasparency(p.Color, 120);
                p.Width = p.Width + 1;
            }

            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();

            int width = this.X1 - this.X;
            int height = this.Y1 - this.Y;

            // The side is the smaller of width and height. X=10, Y=20, X1=50, Y1=35 gives width 40
            // and height 15, so the side is 15.
            if (width > height)
                width = height;

            // Writing the square back changes the stored geometry, so the dotted frame below and
            // anything reading X1/Y1 later see the squared box. In the example above, X1 becomes
            // 25 and Y1 stays 35.
            X1 = X + width;
            Y1 = Y + width;

            gp.AddEllipse((float)(this.X + dx) * zoom, (float)(this.Y + dy) * zoom, (float)width * zoom, (float)width * zoom);

            if (filled)
            {
                g.FillPath(brush, gp);
                if (showBorder)
                    g.DrawPath(p, gp);
            }
            else
                g.DrawPath(p, gp);

            if (active && unState == true)
            {
                p.DashStyle = DashStyle.Dot;
                p.Color = Color.Red;
                p.Color = Trasparency(p.Color, 120);
                g.DrawRectangle(p, (float)(this.X + dx) * zoom, (float)(this.Y + dy) * zoom, (float)(this.X1 - this.X) * zoom, (float)(this.Y1 - this.Y) * zoom);
            }

            gp.Dispose();
            p.Dispose();
            if (brush != null) brush.Dispose();
        }
    }

}
