/*
 * Draws a picture element driven by a signal. On every Draw, Load_IMG picks the metafile whose
 * name matches denom and whose value matches the current value. The picture is scaled into the
 * X,Y–X1,Y1 box, rotated if an angle is set, and its pure black pixels are recolored to the pen
 * color. setupSize can then snap the box to the picture's aspect or native size, according to
 * CanResize and ResizeType. When no picture is found, an active element shows a red dotted frame
 * with the raw value instead. An error on a linked signal adds an orange triangle in the top-left
 * corner, and the gradient, fill and border style properties are hidden from the property grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace ARM
{
    [Serializable]
    public class ElectroList:Ele
    {
        /// <summary>
        /// Not serialized, so a loaded element starts with no picture; Draw rebuilds it through
        /// Load_IMG.
        /// </summary>
        [NonSerialized]
        Metafile img;
        /// <summary>
        /// Not serialized either; when it is null, Load_IMG falls back to the shared
        /// ScadaVar.MetafileList, which the parameterless constructor also relies on.
        /// </summary>
        [NonSerialized]
        List<ScadaVar.MetafileStruct> metafileList;

        /// <summary>
        /// Like the other gradient overrides below, this only forwards to the base property; the
        /// override lets Browsable(false) hide it from the property grid for this picture element.
        /// </summary>
        [Browsable(false)]
        public override bool UseGradientLineColor
        {
            get
            {
                return base.UseGradientLineColor;
            }
            set
            {
                base.UseGradientLineColor = value;
            }
        }

        /// <summary>
        /// Позиция цвета градиента для заливки (0-100)
        /// </summary>
        [Browsable(false)]
        public override float EndColorPosition
        {
            get
            {
                return base.EndColorPosition;
            }
            set
            {
                base.EndColorPosition = value;
            }
        }

        /// <summary>
        /// Цвет градиента для заливки
        /// </summary>
        [Browsable(false)]
        public override Color EndColor
        {
            get
            {
                return base.EndColor;
            }
            set
            {
                base.EndColor = value;
            }
        }

        /// <summary>
        /// Прозрачность конечного цвета градиента (0-непрозрачно, 255-абсолютно прозрачно)
        /// </summary>
        [Browsable(false)]
        public override int EndAlpha
        {
            get
            {
                return base.EndAlpha;
            }
            set
            {
                base.EndAlpha = value;
            }
        }

        /// <summary>
        /// Дальность градиента
        /// </summary>
        [Browsable(false)]
        public override int GradientLen
        {
            get
            {
                return base.GradientLen;
            }
            set
            {
                base.GradientLen = value;
            }
        }

        /// <summary>
        /// Угол градиента
        /// </summary>
        [Browsable(false)]
        public override int GradientAngle
        {
            get
            {
                return base.GradientAngle;
            }
            set
            {
                base.GradientAngle = value;
            }
        }

        #region Измененные свойства
        /// <summary>
        /// These auto-implemented overrides keep their values in their own backing fields, so the
        /// base accessors are not run when they are read or set here; they are also hidden from the
        /// property grid.
        /// </summary>
        [Browsable(false)]
        public override int alpha
        {
            get;
            set;
        }

        [Browsable(false)]
        public override Color fillColor
        {
            get;
            set;
        }

        [Browsable(false)]
        public override bool filled
        {
            get;
            set;
        }

        [Browsable(false)]
        public override float penWidth
        {
            get;
            set;
        }

        [Browsable(false)]
        public override DashStyle dashStyle
        {
            get;
            set;
        }

        [Browsable(false)]
        public override bool showBorder
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only constant that labels the element type under a blank category in the property
        /// grid; TSObject declares its own ObjectType with another label.
        /// </summary>
        [Category(" ")]
        [Description("ElectroList")]
        public string ObjectType
        {
            get
            {
                return "ElectroList";
            }
        }
        #endregion

        #region Доп свойства
        /// <summary>
        /// Reads go through the base getRotation, while writes are dropped unless CanRotate (rot)
        /// is true, so CanRotate must be set before Rotation.
        /// </summary>
        [CategoryAttribute("Загальний вигляд"), DescriptionAttribute("Кут повороту (0-не повертати)")]
        public Int32 Rotation
        {
            get
            {
                return getRotation();
            }
            set
            {
                if (rot == true)
                {
                    while (value < 0) value += 360;
                    _rotation = value;
                }
            }
        }

        /// <summary>
        /// When false, setupSize ignores ResizeType and snaps the box to the picture's native size.
        /// </summary>
        [CategoryAttribute("Загальний вигляд"), DescriptionAttribute("Можливість зміни розмірів")]
        public bool CanResize 
        {
            get
            {
                return canResize;
            }
            set
            {
                canResize = value;
            }
        }

        /// <summary>
        /// Chooses the branch setupSize takes; it has effect only while CanResize is true and a
        /// picture is loaded.
        /// </summary>
        [CategoryAttribute("Загальний вигляд"), DescriptionAttribute("Тип зміни розміру \nProportionally-пропорційно, NoProportionally-непропорційно, \nOnlyHeight-тільки висота, OnlyWidth-тільки ширина")]
        public eResizeType ResizeType
        {
            get
            {
                return resizeType;
            }
            set
            {
                resizeType = value;
            }
        }

        [CategoryAttribute("Загальний вигляд"), DescriptionAttribute("Можливість повороту")]
        public bool CanRotate
        {
            get
            {
                return rot;
            }
            set
            {
                rot = value;
            }
        }
        #endregion

        /// <summary>
        /// Sets defaults only; the box and metafile list stay unset, so Load_IMG later falls back
        /// to ScadaVar.MetafileList.
        /// </summary>
        public ElectroList()
        {
            canResize = true;
            rot = false;
            resizeType = eResizeType.Proportionally;
            showBorder = false;
        }

        /// <summary>
        /// Конструктор ElectroList
        /// </summary>
        /// <param name="x">Начальная координата x</param>
        /// <param name="y">Начальная координата y</param>
        /// <param name="x1">Конечная координата x</param>
        /// <param name="y1">Конечная координата y</param>
        /// <param name="mfl">Список метафайлов обьектов</param>
        /// <param name="_denom">Наименование сигнала для отображения</param>
        public ElectroList(int x, int y, int x1, int y1, List<ScadaVar.MetafileStruct> mfl, String _denom)
        {
            // The element starts selected, and endMoveRedim runs after the corners are set; a null
            // mfl is allowed because Load_IMG falls back to the shared list.
            canResize = true;
            X = x;
            Y = y;
            X1 = x1;
            Y1 = y1;
            Selected = true;
            endMoveRedim();
            rot = false;
            resizeType = eResizeType.Proportionally;
            showBorder = false;
            metafileList = mfl;
            denom=_denom;
        }

        /// <summary>
        /// Adds the unrotated box in screen space: corners are shifted by dx,dy and then scaled,
        /// e.g. X=10, dx=5, zoom=2 gives a left edge at 30.
        /// </summary>
        public override void AddGp(GraphicsPath gp, int dx, int dy, float zoom)
        {
            gp.AddRectangle(new RectangleF((X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom));
        }

        /// <summary>
        /// Builds the copy through the main constructor, which marks it selected, then copies style
        /// fields; the metafile list and current img are shared by reference, not cloned.
        /// </summary>
        public override Ele Copy()
        {
            ElectroList ret = new ElectroList(X, Y, X1, Y1, metafileList, denom);
            ret.penColor = this.penColor;
            ret.penWidth = this.penWidth;
            ret.fillColor = this.fillColor;
            ret.filled = this.filled;
            ret.sonoUnaLinea = this.sonoUnaLinea;
            ret.alpha = this.alpha;
            ret.dashStyle = this.dashStyle;
            ret.showBorder = this.showBorder;
            // rot must be copied before Rotation, because the Rotation setter ignores values while
            // rot is false.
            ret.rot = this.rot;
            ret.Rotation = this.Rotation;
            ret.canResize = this.canResize;
            ret.OnGrpXRes = OnGrpXRes;
            ret.OnGrpX1Res = OnGrpX1Res;
            ret.OnGrpYRes = OnGrpYRes;
            ret.OnGrpY1Res = OnGrpY1Res;
            ret.img = img;
            return ret;
        }

        public override void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
        }

        /// <summary>
        /// Snapshots the element into undoEle with Copy at selection time.
        /// </summary>
        public override void Select()
        {
            undoEle = Copy();
        }

        /// <summary>
        /// Устанавливает размер объекта
        /// </summary>
        public void setupSize()
        {
            // Does nothing until a picture is loaded, so Load_IMG or Draw has to run before this
            // is useful.
            if (img != null)
            {
                if (canResize == true)
                {
                    switch (resizeType)
                    {
                        case eResizeType.Proportionally:
                            // Compares the box ratio with the picture ratio as doubles and changes
                            // an edge only when they differ exactly; a box of zero height makes
                            // the left side infinite or NaN, which always counts as different.
                            if (((double)(X1 - X) / (double)(Y1 - Y)) != ((double)img.Width / (double)img.Height))
                            {
                                // A picture taller than it is wide keeps the box width and derives
                                // the height, e.g. box width 100 with a 40x80 picture gives Y1 = Y
                                // + 100/40*80 = Y + 200. Otherwise the height is kept and the
                                // width derived, so box height 100 with an 80x40 picture gives X1
                                // = X + 200; the int cast drops any fraction.
                                if (img.Width < img.Height)
                                    Y1 = Y + (int)((float)(X1 - X) / (float)img.Width * img.Height);
                                else
                                    X1 = X + (int)((float)(Y1 - Y) / (float)img.Height * img.Width);
                            }
                            break;
                        case eResizeType.NoProportionally:
                            break;
                        // Width is pinned to the picture's native width, so only the height stays
                        // free.
                        case eResizeType.OnlyHeight:
                            X1 = X + img.Width;
                            break;
                        // Height is pinned to the picture's native height, so only the width stays
                        // free.
                        case eResizeType.OnlyWidth:
                            Y1 = Y + img.Height;
                            break;
                        // Any other value snaps both edges to the native picture size, as a
                        // disabled CanResize does below.
                        default:
                            Y1 = Y + img.Height;
                            X1 = X + img.Width;
                            break;
                    }
                }
                else
                {
                    Y1 = Y + img.Height;
                    X1 = X + img.Width;
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the first entry whose denom equals this element's. While curval
        /// is NaN the value is not checked, so the first entry for that name wins; otherwise val
        /// must equal curval exactly. Returns null when nothing matches.
        /// </summary>
        private Metafile getImg()
        {
            foreach (ScadaVar.MetafileStruct ms in metafileList)
            {
                if (ms.denom == denom && (double.IsNaN(curval) || ms.val == curval))
                {                    
                    return ms.metafile;
                }
            }
            return null;
        }

        /// <summary>
        /// Загрузка картинки
        /// </summary>
        public void Load_IMG()
        {
            // While active and both the previous and current values are NaN, the last lookup is
            // kept and no scan is made; in every other case the list is scanned again on each
            // call.
            if (active && (double.IsNaN(oldval) && double.IsNaN(curval))) return;
            if (metafileList == null)
            {
                // Covers the null list left by the parameterless constructor or by
                // deserialization.
                metafileList = ScadaVar.MetafileList;
            }

            if (!string.IsNullOrEmpty(denom) && metafileList != null)
            {
                // Any exception from the lookup leaves no picture, which Draw then treats as the
                // missing-picture case; oldval is updated only after a lookup that did not throw.
                try
                {
                    img = getImg();
                    oldval = curval;
                }
                catch
                {
                    img = null;
                }
            }
            else
            {
                // Without a name or a list there is nothing to match, so the picture is cleared.
                img = null;
            }
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            // color holds penColor before the selection highlight, so the picture is recolored
            // with the element's own pen color even while the pen turns translucent red and one
            // unit wider.
            Color color = penColor;
            Pen ppen = new Pen(color, scaledPenWidth(zoom));
            ppen.DashStyle = dashStyle;
            if (Selected)
            {
                ppen.Color = Color.Red;
                ppen.Color = Trasparency(ppen.Color, 120);
                ppen.Width = ppen.Width + 1;
            }

            // Reloaded on every paint so the picture follows the current value.
            Load_IMG();

            if (img != null)
            {
                float width = (X1 - X) * zoom;
                float height = (Y1 - Y) * zoom;
                // The scratch bitmap is a square whose side is the box diagonal, so the picture
                // fits at any angle, e.g. a 30x40 zoomed box gives flen 50 and the picture is
                // drawn centered at offset (10, 5).
                int flen = (int)Math.Sqrt(width * width + height * height);
                Bitmap tmpBmp = new Bitmap(flen, flen);
                Graphics g2 = Graphics.FromImage(tmpBmp);
                // Only positive angles install a rotation about the bitmap's center; 0 draws
                // unrotated.
                if (this.Rotation > 0)
                {
                    Matrix mtrx = new Matrix();
                    mtrx.RotateAt(this.Rotation, new PointF((float)(tmpBmp.Width / 2), (float)(tmpBmp.Height / 2)));
                    g2.Transform = mtrx;
                    mtrx.Dispose();
                }
                g2.DrawImage(img, (flen - width) / 2, (flen - height) / 2, width, height);
                g2.Save();
                // Every exactly opaque black pixel (ARGB name ff000000) is replaced by the pen
                // color; the scan covers all flen by flen pixels and is skipped when the pen color
                // is Color.Black.
                if (color != Color.Black)
                {
                    for (int ii = 0; ii < tmpBmp.Width; ii++)
                    {
                        for (int jj = 0; jj < tmpBmp.Height; jj++)
                        {
                            if (tmpBmp.GetPixel(ii, jj).Name == "ff000000")
                            {
                                tmpBmp.SetPixel(ii, jj, color);
                            }
                        }
                    }
                }
                // Shifting back by the same padding puts the picture's center on the box center in
                // screen space.
                g.DrawImage(tmpBmp, (X + dx) * zoom - (flen - width) / 2, (Y + dy) * zoom - (flen - height) / 2, flen, flen);
                g2.Dispose();
                tmpBmp.Dispose();
            }
            else
            {
                // With no picture, an active element outside unState shows a red dotted frame and
                // curval as text in Arial of size 8 times zoom; this also leaves ppen red and
                // dotted for the showBorder frame at the end.
                if (active && !unState)
                {
                    ppen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    ppen.Color = Color.Red;
                    g.DrawRectangle(ppen, (X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom);
                    Font f = new Font("Arial", 8 * zoom, System.Drawing.FontStyle.Regular);
                    g.DrawString("       ", f, new SolidBrush(ppen.Color), new RectangleF((X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom), new StringFormat());
                    g.DrawString(curval.ToString(), f, new SolidBrush(ppen.Color), new RectangleF((X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom), new StringFormat());
                    f.Dispose();
                }
            }

            // The main signal's error counts only while active with a positive id, but TS and TI
            // errors mark the element whenever their ids are positive; the marker is a 10 by 10
            // unit triangle at the box's top-left corner.
            if ((active && id > 0 && sigStatus == eSignalStatus.Error) || (idTS > 0 && sigTS_Status == eSignalStatus.Error) || (idTI > 0 && sigTI_Status == eSignalStatus.Error))
            {
                DrawTriangle(g, new Rectangle((int)((X + dx) * zoom), (int)((Y + dy) * zoom), (int)(10 * zoom), (int)(10 * zoom)), 0, Brushes.DarkOrange);
            }

            // unState takes precedence over showBorder and draws a translucent red dotted frame
            // instead.
            if (active && unState)
            {
                ppen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                ppen.Color = Color.Red;
                ppen.Color = Trasparency(ppen.Color, 120);
                g.DrawRectangle(ppen, (X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom);
            }
            else if (showBorder) g.DrawRectangle(ppen, (X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom);

            ppen.Dispose();
        }
    }
}
