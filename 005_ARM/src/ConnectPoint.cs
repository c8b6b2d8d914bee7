/*
 * Models a connection point: a small filled circle whose box is radius units wide and high, which
 * cannot be resized and whose colour shows whether it is connected. Its centre is exposed as
 * CenterX/CenterY, and their setters move the top-left corner so the box sits around the given
 * value. Draw picks green for Connected and red otherwise. It then squares the box and renders it
 * the same way as the circle element, with the same selected and active highlighting.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ARM
{
    [System.Serializable]
    public class ConnectPoint : Ele
    {
        const int radius = 7;

        [Category(" ")]
        [Description("Сполучна точка")]
        public string ObjectType { get { return "ConPoint"; } }

        [Category(" ")]
        [Description("Координата X")]
        public int CenterX
        {
            // The centre is the box midpoint, found with integer division. With PosX 97 and a
            // 7-wide box it returns 97 + 3 = 100.
            get { return PosX + (PosX1 - PosX) / 2; }
            // radius / 2 is 3 in integer arithmetic, so setting 100 puts PosX at 97, which the
            // getter reads back as 100 when the box is 7 wide.
            set { PosX = value - radius / 2; }
        }
        [Category(" ")]
        [Description("Координата Y")]
        public int CenterY
        {
            get { return PosY + (PosY1 - PosY) / 2; }
            set { PosY = value - radius / 2; }
        }

        [Browsable(false)]
        public bool Connected { get; set; }

        protected override List<string> GetVisibleProperties()
        {
            // Limits the properties returned by GetVisibleProperties to the two centre coordinates
            // and Caption.
            return new List<string>() { "CenterX", "CenterY", "Caption" };
        }
        public ConnectPoint()
        {
            this.rot = false;
            this.resizeType = eResizeType.Proportionally;
            this.filled = true;
            this.fillColor = Color.Black;
            this.canResize = false;
        }
        public ConnectPoint(int x, int y)
        {
            this.X = x;
            this.Y = y;
            // The coordinates given are the top-left corner, not the centre. The box spans radius
            // units right and down from them.
            this.X1 = x + radius;
            this.Y1 = y + radius;
            this.Selected = true;
            endMoveRedim();
            this.rot = false;
            this.resizeType = eResizeType.Proportionally;
            this.filled = true;
            this.fillColor = Color.Black;
            this.canResize = false;
        }

        public override Ele Copy()
        {
            ConnectPoint cp = new ConnectPoint(X, Y);
            cp.copyGradprop(this);
            copyStdProp(this, cp);
            return cp;
        }
        public override void Draw(System.Drawing.Graphics g, int dx, int dy, float zoom)
        {
            // fillColor is overwritten on every draw. The Black set by the constructors never
            // shows, and any fill colour set elsewhere is replaced by green or red.
            fillColor = Connected ? Color.Green : Color.Red;

            System.Drawing.Brush brush = getBrush(dx, dy, zoom);
            System.Drawing.Pen p = new System.Drawing.Pen(this.penColor, scaledPenWidth(zoom));
            p.DashStyle = this.dashStyle;

            if (this.Selected == true)
            {
                p.Color = Color.Red;
                p.Color = Trasparency(p.Color, 120);
                p.Width = p.Width + 1;
            }

            GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();

            int width = this.X1 - this.X;
            int height = this.Y1 - this.Y;

            if (width > height)
                width = height;

            X1 = X + width;
            Y1 = Y + width;

            gp.AddEllipse((float)(X + dx) * zoom, (float)(Y + dy) * zoom, (float)width * zoom, (float)width * zoom);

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
