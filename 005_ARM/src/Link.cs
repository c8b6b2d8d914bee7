/*
 * Draws a plain rectangle that can be rotated about its center: Draw builds the box as a path,
 * rotates it by Rotation, then fills it with the base brush or outlines it with the pen. Copy and
 * CopyFrom carry style, group and gradient settings, and Select keeps a Copy in undoEle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ARM
{
    [Serializable]
    public class Link : Ele
    {
        /// <summary>
        /// New links start selected, unrotated and rotatable; the Rotation setter here has no rot
        /// guard, so the order of the last two lines does not matter.
        /// </summary>
        public Link(int x, int y, int x1, int y1)
        {
            X = x;
            Y = y;
            X1 = x1;
            Y1 = y1;
            Selected = true;
            endMoveRedim();
            Rotation = 0;
            rot = true;
        }

        #region Измененные свойства
        [Category(" ")]
        [Description("Link")]
        public string ObjectType
        {
            get
            {
                return "Link";
            }
        }
        #endregion

        #region Доп свойства
        /// <summary>
        /// Stores the angle as given, with no normalization, so negative values stay negative.
        /// </summary>
        [CategoryAttribute("Загальний вигляд"), DescriptionAttribute("Кут повороту")]
        public Int32 Rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                _rotation = value;
            }
        }
        #endregion

        /// <summary>
        /// The constructor resets rotation and selection, so every style field, rotation and the
        /// gradient settings are copied afterwards.
        /// </summary>
        public override Ele Copy()
        {
            Link ret = new Link(X, Y, X1, Y1);
            ret.penColor = this.penColor;
            ret.penWidth = this.penWidth;
            ret.fillColor = this.fillColor;
            ret.filled = this.filled;
            ret.dashStyle = this.dashStyle;           
            ret.alpha = this.alpha;
            ret.sonoUnaLinea = this.sonoUnaLinea;
            ret.Rotation = this.Rotation;
            ret.canResize = this.canResize;
            ret.showBorder = this.showBorder;
            ret.OnGrpXRes = OnGrpXRes;
            ret.OnGrpX1Res = OnGrpX1Res;
            ret.OnGrpYRes = OnGrpYRes;
            ret.OnGrpY1Res = OnGrpY1Res;
            ret.copyGradprop(this);
            return ret;
        }

        /// <summary>
        /// ele must be a Link; any other type throws InvalidCastException at the cast, after the
        /// standard properties were already copied.
        /// </summary>
        public override void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
            this.Rotation = ((Link)ele).Rotation;
        }

        public override void Select()
        {
            undoEle = Copy();
        }

        /// <summary>
        /// Adds the box with the same dx,dy shift and zoom as Draw, but without applying Rotation.
        /// </summary>
        public override void AddGp(GraphicsPath gp, int dx, int dy, float zoom)
        {
            gp.AddRectangle(new RectangleF((X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom));
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            Brush bgbrush = getBrush(dx, dy, zoom);
            Pen ppen = new Pen(penColor, scaledPenWidth(zoom));
            ppen.DashStyle = dashStyle;
            if (Selected)
            {
                ppen.Color = Color.Red;
                ppen.Color = Trasparency(ppen.Color, 120);
                ppen.Width = ppen.Width + 1;                
            }
            GraphicsPath gp = new GraphicsPath();
            gp.AddRectangle(new RectangleF((X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom));

            Matrix mtrx = new Matrix();
            // The pivot uses integer halving before zoom, e.g. X=0, X1=5, dx=0, zoom=2 puts it at
            // x=4 rather than 5.
            mtrx.RotateAt(Rotation, new PointF((X + dx + (X1 - X) / 2) * zoom, (Y + dy + (Y1 - Y) / 2) * zoom));
            gp.Transform(mtrx);
            // A filled link draws its outline only when showBorder is set; an unfilled one always
            // draws it.
            if (filled)
            {
                g.FillPath(bgbrush, gp);
                if (showBorder) g.DrawPath(ppen, gp);
            }
            else
                g.DrawPath(ppen, gp);

            gp.Dispose();
            ppen.Dispose();
            if (bgbrush != null) bgbrush.Dispose();
        }

    }
}
