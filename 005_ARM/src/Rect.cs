/*
 * Draws a rotatable rectangle: Draw builds the box as a path, rotates it about its center, fills
 * or outlines it, and adds an orange triangle when a linked signal reports an error. Copy
 * duplicates style, group, condition and gradient settings through the constructor. CopyFrom pulls
 * the standard properties and the rotation from another Rect, and Select keeps a Copy in undoEle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ARM
{
    [Serializable]
    public class Rect : Ele
    {
        /// <summary>
        /// Leaves the corners at their defaults and only makes the shape unrotated and rotatable.
        /// </summary>
        public Rect()
        {
            Rotation = 0;
            rot = true;
        }

        /// <summary>
        /// Starts selected and unrotated; endMoveRedim runs after the corners are assigned.
        /// </summary>
        public Rect(int x, int y, int x1, int y1)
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
        [Category(" "), Description("Rectangle")]
        public string ObjectType
        {
            get
            {
                return "Rectangle";
            }
        }
        #endregion

        #region Доп свойства
        /// <summary>
        /// Stored as given, without normalization; Draw passes it straight to Matrix.RotateAt,
        /// which takes degrees.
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
        /// Besides style and group settings, condition and the gradient settings are carried over;
        /// the constructor marks the new element selected.
        /// </summary>
        public override Ele Copy()
        {
            Rect ret = new Rect(X, Y, X1, Y1);
            ret.penColor = this.penColor;
            ret.penWidth = this.penWidth;
            ret.fillColor = this.fillColor;
            ret.filled = this.filled;
            ret.dashStyle = this.dashStyle;
            ret.alpha = this.alpha;
            ret.sonoUnaLinea = this.sonoUnaLinea;
            ret.Rotation = this.Rotation;
            ret.showBorder = this.showBorder;
            ret.OnGrpXRes = OnGrpXRes;
            ret.OnGrpX1Res = OnGrpX1Res;
            ret.OnGrpYRes = OnGrpYRes;
            ret.OnGrpY1Res = OnGrpY1Res;
            ret.condition = condition;
            ret.copyGradprop(this);
            return ret;
        }

        /// <summary>
        /// ele must be a Rect; otherwise the cast throws InvalidCastException after the standard
        /// properties were copied.
        /// </summary>
        public override void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
            this.Rotation=((Rect)ele).Rotation;
        }

        public override void Select()
        {
            undoEle = Copy();
        }

        /// <summary>
        /// Adds the box without rotation, with the same dx,dy shift and zoom as Draw.
        /// </summary>
        public override void AddGp(GraphicsPath gp, int dx, int dy, float zoom)
        {
            gp.AddRectangle(new RectangleF((X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom));
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            Color color = penColor;
            Brush bgbrush = getBrush(dx, dy, zoom);
            // The pen uses penColor and the zoomed width; a selected element gets a translucent
            // red pen one unit wider.
            Pen ppen =new Pen(color, scaledPenWidth(zoom));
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
            // The pivot is the box center, with halves taken in integer arithmetic before zoom,
            // e.g. Y=0, Y1=9, dy=0, zoom=2 gives 8 rather than 9.
            mtrx.RotateAt(Rotation,new PointF((X+dx+(X1-X)/2)*zoom,(Y+dy+(Y1-Y)/2)*zoom));
            gp.Transform(mtrx);
            // Filled shapes draw their outline only with showBorder; unfilled shapes always draw
            // it.
            if (filled)
            {
                g.FillPath(bgbrush, gp);
                if (showBorder)g.DrawPath(ppen, gp);
            }
            else
                g.DrawPath(ppen, gp);
            // The main signal's error counts only while active with a positive id; TS and TI
            // errors count whenever their ids are positive. The triangle sits unrotated at the
            // top-left corner.
            if ((active && id > 0 && sigStatus == eSignalStatus.Error) || (idTS > 0 && sigTS_Status == eSignalStatus.Error) || (idTI > 0 && sigTI_Status == eSignalStatus.Error))
            {
                DrawTriangle(g, new Rectangle((int)((X + dx) * zoom), (int)((Y + dy) * zoom), (int)(10 * zoom), (int)(10 * zoom)), 0, Brushes.DarkOrange);
            }

            gp.Dispose();
            ppen.Dispose();
            if (bgbrush != null) bgbrush.Dispose();
        }
    }
}
