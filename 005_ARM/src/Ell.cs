/*
 * Represents an ellipse element defined by its bounding-box corners X, Y, X1, Y1, with an integer
 * rotation angle that is applied only when drawing. Draw builds the ellipse as a path in zoomed
 * screen coordinates, rotates it about the box centre, then fills and/or outlines it. AddGp
 * appends the same ellipse to a caller's path without rotation. Copy, CopyFrom and Select
 * reproduce an element's state, and Select keeps such a copy in undoEle.
 */
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace ARM
{
    [System.Serializable]
    public class Ell : Ele
    {
        public Ell()
        {
        }

        public Ell(int x, int y, int x1, int y1)
        {
            X = x;
            Y = y;
            X1 = x1;
            Y1 = y1;
            Selected = true;
            endMoveRedim();
            Rotation = 0;
            // The corner constructor turns rotation on. The parameterless constructor leaves rot
            // untouched.
            rot = true;
        }

        public override Ele Copy()
        {
            Ell ell = new Ell(X, Y, X1, Y1);
            ell.copyGradprop(this);
            copyStdProp(this, ell);
            // Also carries resizeType over to the copy.
            ell.resizeType = this.resizeType;
            return ell;
        }

        public override void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
            // ele must be an Ell or a subclass such as Circ, otherwise the cast throws
            // InvalidCastException.
            Rotation = ((Ell)ele).Rotation;
        }

        [Category("Загальний вигляд")]
        [Description("Кут повороту")]
        public int Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        [Category(" ")]
        [Description("Еліпс")]
        public string ObjectType { get { return "Ellipse"; } }

        public override void Select()
        {
            // Snapshots the current state into undoEle when the element is selected. Going through
            // Copy means a subclass's override is used.
            undoEle = Copy();
        }

        public override void AddGp(System.Drawing.Drawing2D.GraphicsPath gp, int dx, int dy, float zoom)
        {
            // Unlike Draw, this applies no rotation matrix, so the path holds the unrotated
            // ellipse of the box.
            gp.AddEllipse((float)(this.X + dx) * zoom, (float)(this.Y + dy) * zoom, (float)(this.X1 - this.X) * zoom, (float)(this.Y1 - this.Y) * zoom);
        }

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
            gp.AddEllipse((float)(this.X + dx) * zoom, (float)(this.Y + dy) * zoom, (float)(this.X1 - this.X) * zoom, (float)(this.Y1 - this.Y) * zoom);

            Matrix m = new Matrix();
            // The pivot is the box centre in zoomed coordinates, and the half sizes use integer
            // division before zoom. With X=10, X1=21, dx=0 and zoom 2, the pivot x is (10+5)*2 =
            // 30. Rotation is in degrees, as Matrix.RotateAt takes it.
            m.RotateAt(Rotation, new PointF((float)((this.X + dx + (this.X1 - this.X) / 2) * zoom), (float)((this.Y + dy + (this.Y1 - this.Y) / 2) * zoom)));
            gp.Transform(m);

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
                // This dotted frame is the unrotated bounding box, so for a non-zero Rotation it
                // does not follow the drawn ellipse.
                g.DrawRectangle(p, (float)(this.X + dx) * zoom, (float)(this.Y + dy) * zoom, (float)(this.X1 - this.X) * zoom, (float)(this.Y1 - this.Y) * zoom);
            }

            gp.Dispose();
            p.Dispose();
            if (brush != null)
                brush.Dispose();
        }
    }

}
