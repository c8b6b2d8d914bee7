using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ARM
{
    /// <summary>
    /// A straight line from (X,Y) to (X1,Y1); hit within a few units of the segment.
    /// </summary>
    [Serializable]
    public class Linea : Ele
    {
        public Linea()
        {
            sonoUnaLinea = true;
            rot = false;
            filled = false;
        }

        public Linea(int x, int y, int x1, int y1)
            : this()
        {
            X = x;
            Y = y;
            X1 = x1;
            Y1 = y1;
            Selected = true;
            endMoveRedim();
        }

        [Category(" "), Description("Лінія")]
        public string ObjectType { get { return "Line"; } }

        [Category("Загальний вигляд"), Description("Стрілка на кінці лінії")]
        public bool EndArrow { get; set; }

        public override void AddGp(GraphicsPath gp, int dx, int dy, float zoom)
        {
            gp.AddLine((X + dx) * zoom, (Y + dy) * zoom, (X1 + dx) * zoom, (Y1 + dy) * zoom);
        }

        /// <summary>
        /// The end dragged is the one nearer to the handle, so a line can be turned as well as
        /// stretched.
        /// </summary>
        public override void redim(int dx, int dy, int side)
        {
            if (!canResize) return;
            if (side == 1 || side == 2 || side == 8 || side == 7) { X = startX + dx; Y = startY + dy; }
            else { X1 = startX1 + dx; Y1 = startY1 + dy; }
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            using (Pen p = new Pen(penColor, scaledPenWidth(zoom)))
            {
                p.DashStyle = dashStyle;
                if (Selected)
                {
                    p.Color = Trasparency(Color.Red, 120);
                    p.Width = p.Width + 1;
                }
                if (EndArrow) p.CustomEndCap = new AdjustableArrowCap(4, 4);
                g.DrawLine(p, (X + dx) * zoom, (Y + dy) * zoom, (X1 + dx) * zoom, (Y1 + dy) * zoom);
            }
        }
    }

    /// <summary>
    /// A horizontal line at Y from X to X1: only its length changes.
    /// </summary>
    [Serializable]
    public class LineHor : Linea
    {
        public LineHor() { resizeType = eResizeType.OnlyWidth; }

        public LineHor(int x, int y, int x1, int y1)
            : base(x, y, x1, y)
        {
            resizeType = eResizeType.OnlyWidth;
        }

        public override void redim(int dx, int dy, int side)
        {
            base.redim(dx, 0, side);
            Y = startY; Y1 = startY;
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            Y1 = Y;
            base.Draw(g, dx, dy, zoom);
        }
    }

    /// <summary>
    /// A vertical line at X from Y to Y1: only its length changes.
    /// </summary>
    [Serializable]
    public class LineVert : Linea
    {
        public LineVert() { resizeType = eResizeType.OnlyHeight; }

        public LineVert(int x, int y, int x1, int y1)
            : base(x, y, x, y1)
        {
            resizeType = eResizeType.OnlyHeight;
        }

        public override void redim(int dx, int dy, int side)
        {
            base.redim(0, dy, side);
            X = startX; X1 = startX;
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            X1 = X;
            base.Draw(g, dx, dy, zoom);
        }
    }
}
