/*
 * Hosts a nested scheme inside a rectangular element of the parent scheme, backed by a separate
 * SchemeControl placed on the parent's control. The Scheme setter, OnStart and AfterLoad create
 * that control lazily through InitSchemeControl, which needs owner to be set, and then load the
 * scheme description into it. Draw keeps the control's location, size and zoom in step with the
 * element's zoomed rectangle and asks it to redraw. Property setters pass display options on to
 * the child control when it exists, OnStop deactivates it, and ReplaceToMainScheme moves its
 * elements into the parent scheme's list.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using SharpZip = ICSharpCode.SharpZipLib;
using System.Drawing.Design;
using System.Collections.Generic;


namespace ARM
{
    [Serializable, TypeConverter(typeof(SchemeContainerTypeConverter))]
    public class SchemeContainer : Ele
    {
        /// <summary>
        /// Created on demand and kept out of serialization and XML. It stays null until
        /// InitSchemeControl runs with an owner set, and it is set back to null when Scheme
        /// receives a description with no name.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private SchemeControl schemeControl;
        /// <summary>
        /// The nested scheme's description. Its shName decides whether a child control is built and
        /// loaded.
        /// </summary>
        private SchemeDescr embedded_scheme;
        private bool showTransparant = true;

        public SchemeContainer()
        {
            signType = SignalType.None;
            showBorder = true;
            dashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
            penColor = System.Drawing.Color.DarkGray;
            rot = false;
        }

        public SchemeContainer(int x, int y, int x1, int y1)
        {
            X = x;
            Y = y;
            X1 = x1;
            Y1 = y1;
            endMoveRedim();
            signType = SignalType.None;
            showBorder = true;
            dashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
            penColor = System.Drawing.Color.DarkGray;
            rot = false;
        }

        [Category(" ")]
        [Description("Контейнер для розміщення вкладеної схеми")]
        public new string ObjectType { get { return "Scheme Container"; } }

        [Category(" ")]
        [Description("Назва об'єкта схеми (контейнера)")]
        public override string Caption { get => base.Caption; set => base.Caption = value; }

        /// <summary>
        /// Kept in a field so the value is held until the child control exists. InitSchemeControl
        /// copies it over, and later changes go straight to the control.
        /// </summary>
        [Category("Вкладена схема")]
        [Description("Показувати чи ні транспаранти всередині контейнера")]
        public bool ShowTransparant { get => showTransparant; set { showTransparant = value; if (schemeControl != null) schemeControl.ShowTransparant = value; } }

        /// <summary>
        /// ShowBorder and BorderColor reuse the inherited showBorder and penColor, which Draw uses
        /// for the frame. Changing either one forces a redraw of the child control.
        /// </summary>
        [Category("Вкладена схема")]
        [Description("Рамка навколо вкладеної схеми")]
        public bool ShowBorder { get => showBorder; set { showBorder = value; if (schemeControl != null) schemeControl.redraw(true); } }

        [Category("Вкладена схема")]
        [Description("Колір рамки навколо вкладеної схеми")]
        public Color BorderColor { get => penColor; set { penColor = value; if (schemeControl != null) schemeControl.redraw(true); } }

        [Description("Cхема, до якої відбудеться перехід по натисканню кнопки 'гіперлінка'")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(typeof(linkEditor), typeof(UITypeEditor)),
        Category("Вкладена схема")]
        public override SchemeDescr LinkScheme
        {
            get { return linkScheme; }
            set { linkScheme = value; }
        }

        [Category("Розміщення")]
        [Description("Положение по оси X(левый верхний)")]
        public override int PosX { get => base.PosX; set => base.PosX = value; }

        [Category("Розміщення")]
        [Description("Положення по осі Y(лівий верхній)")]
        public override int PosY { get => base.PosY; set => base.PosY = value; }

        [Category("Розміщення")]
        [Description("Ширина")]
        [XmlIgnore]
        public override int Width { get => base.Width; set => base.Width = value; }

        [Category("Розміщення")]
        [Description("Висота")]
        [XmlIgnore]
        public override int Height { get => base.Height; set => base.Height = value; }

        [XmlIgnore]
        [Browsable(false)]
        public SchemeControl SchemeControl { get => schemeControl; }

        /// <summary>
        /// Sets Visible only when the value changes, and does nothing without a child control.
        /// InitSchemeControl creates the control hidden.
        /// </summary>
        public void SetVisible(bool vis)
        {
            if (schemeControl != null && schemeControl.Visible != vis)
                schemeControl.Visible = vis;
        }

        public void Redraw()
        {
            if (schemeControl != null)
                schemeControl.redraw(true);
        }

        [DefaultValue(typeof(SchemeDescr), null)]
        [Category("Вкладена схема")]
        [Description("Вкладена схема з бази даних")]
        [Editor(typeof(linkEditor), typeof(UITypeEditor))]
        public SchemeDescr Scheme
        {
            get { return embedded_scheme; }
            set
            {
                embedded_scheme = value;
                // A description without a name disposes the child control and drops it. A named
                // one builds the control if possible, loads the scheme, resizes the element to the
                // loaded scheme's mainControlSize and calls endMoveRedim. If no control can be
                // built because owner is null, only the description is stored.
                if (value.shName == null)
                {
                    if (schemeControl != null)
                        schemeControl.Dispose();
                    schemeControl = null;
                }
                else
                {
                    InitSchemeControl();
                    if (schemeControl != null)
                    {
                        schemeControl.LoaderFromBd(value);
                        Width = schemeControl.s.mainControlSize.Width;
                        Height = schemeControl.s.mainControlSize.Height;
                        endMoveRedim();
                    }
                }
            }
        }

        public bool CopyToImage(Image image, SchemeControl parent)
        {
            if (schemeControl == null)
                return false;
            // The child's location is scaled by the image-to-parent ratio on each axis, but the
            // drawing uses the smaller ratio. A 2000x1000 image over a 1000x1000 parent gives x_sc
            // 2 and y_sc 1, moves a child at (50,40) to (100,40) and draws at scale 1.
            float x_sc = (float)image.Width / (float)parent.Width;
            float y_sc = (float)image.Height / (float)parent.Height;
            int new_x = (int)(schemeControl.Location.X * x_sc);
            int new_y = (int)(schemeControl.Location.Y * y_sc);
            return schemeControl.CopyToImage(image, new_x, new_y, Math.Min(x_sc, y_sc));
        }

        public override void OnStart(DM datamodule)
        {
            base.OnStart(datamodule);
            if (!String.IsNullOrEmpty(embedded_scheme.shName))
            {
                InitSchemeControl();
                if (schemeControl.LoaderFromBd(embedded_scheme))
                {
                    // The control is sized straight from the element's box only at zoom 1. At
                    // other zooms the size comes from Draw, which scales it.
                    if (schemeControl.Zoom == 1)
                        schemeControl.Size = new Size(X1 - X, Y1 - Y);
                    // The child is marked active only if DoStart reports success for the given
                    // data module.
                    schemeControl.Active = schemeControl.DoStart(datamodule);
                    endMoveRedim();
                }
            }
        }

        public override void OnStop()
        {
            // The child is deactivated before the base stop logic runs.
            if (schemeControl != null)
                schemeControl.Active = false;
            base.OnStop();
        }


        public void Clean()
        {
            if (schemeControl != null)
                schemeControl.Dispose();
        }

        /// <summary>
        /// Does nothing if a control already exists or owner is null. Settings are taken from
        /// owner.Owner, which the casts require to be a SchemeControl. The child gets no grid, no
        /// A4 page and a white borderless background, is marked embedded, is linked back to this
        /// container and starts hidden.
        /// </summary>
        private void InitSchemeControl()
        {
            if (schemeControl == null)
                if (owner != null)
                {
                    schemeControl = new SchemeControl();
                    schemeControl.RefreshInterval = ((SchemeControl)owner.Owner).RefreshInterval;
                    schemeControl.dm = ((SchemeControl)owner.Owner).dm;
                    schemeControl.metafileList = ScadaVar.MetafileList;
                    schemeControl.Location = new Point(X, Y);
                    schemeControl.A4 = false;
                    schemeControl.gridSize = 0;
                    schemeControl.BackColor = Color.White;
                    schemeControl.BorderStyle = BorderStyle.None;
                    schemeControl.IsEmbedded = true;
                    schemeControl.SchemeContainer = this;
                    schemeControl.Zoom = ((SchemeControl)owner.Owner).Zoom;
                    schemeControl.Parent = owner.Owner as SchemeControl;
                    endMoveRedim();
                    schemeControl.ShowTransparant = showTransparant;
                    schemeControl.Visible = false;
                }
        }

        public void ReplaceToMainScheme()
        {
            // Requires a child control to exist. Nothing moves unless that control's Parent is a
            // SchemeControl.
            SchemeControl controll = schemeControl.Parent as SchemeControl;
            if (controll != null)
            {
                // Child elements are shifted by PosX/PosY, then moved into the parent list. A
                // child at (5,5) in a container at (100,40) lands at (105,45). Clearing
                // afterwards keeps each element in one list only.
                foreach(Ele el in schemeControl.s.List)
                {
                    el.move(PosX,PosY);
                    controll.s.List.Add(el);
                }
                schemeControl.s.Clear();
                   
            }
        }

        public override void AfterLoad()
        {
            if (!String.IsNullOrEmpty(embedded_scheme.shName))
            {
                InitSchemeControl();
                schemeControl.IsEmbedded = true;
                // Loads with a second argument of false, unlike the Scheme setter and OnStart,
                // which call the one-argument overload.
                schemeControl.LoaderFromBd(embedded_scheme, false);
                endMoveRedim();
            }
        }

        public override void Draw(System.Drawing.Graphics g, int dx, int dy, float zoom)
        {
            System.Drawing.Color dp = this.penColor;
            System.Drawing.Brush brush = getBrush(dx, dy, zoom);
            System.Drawing.Pen p = new System.Drawing.Pen(dp, scaledPenWidth(zoom));

            // The red selection highlight is skipped while the element is active, so a running
            // scheme shows only its border colour.
            if (!active && this.Selected == true)
            {
                p.Color = Color.Red;
                p.Color = Trasparency(p.Color, 120);
                p.Width = p.Width + 1;
            }
            if (schemeControl != null)
            {
                // Zeroing dx and dy makes the child draw its scheme from its own origin. The
                // parent's offset goes into the control's Location instead.
                schemeControl.dx = 0;
                schemeControl.dy = 0;
                // Zoomed size, truncated to int. X=10 and X1=110 at zoom 1.5 give w = 150.
                int w = ((int)((X1 - X) * zoom));
                int h = ((int)((Y1 - Y) * zoom));
                // Location is set only when it differs. Size is likewise set only when it differs.
                if (schemeControl.Location.X != (int)((X + dx) * zoom) || schemeControl.Location.Y != (int)((Y + dy) * zoom))
                {
                    schemeControl.Location = new Point((int)((X + dx) * zoom), (int)((Y + dy) * zoom));
                }
                if (schemeControl.Width != w || schemeControl.Height != h)
                    schemeControl.Size = new Size(w, h);
                if (schemeControl.Zoom != zoom)
                    schemeControl.Zoom = zoom;
                schemeControl.redraw(g, true);
            }
            // The rectangle starts one pixel up and left of the zoomed box, and its width and
            // height each grow by one, so its right and bottom edges fall on the box edge.
            if (showBorder)
                g.DrawRectangle(p, (X + dx) * zoom - 1, (Y + dy) * zoom - 1, (X1 - X) * zoom + 1, (Y1 - Y) * zoom + 1);


            p.Dispose();
            if (brush != null) brush.Dispose();
        }

        public override Ele Copy()
        {
            // Copies position and style fields one by one. The embedded scheme, the link and the
            // child control are not carried over, so a copy shows nothing nested until Scheme is
            // assigned.
            SchemeContainer con = new SchemeContainer(X, Y, X1, Y1);
            con.penColor = penColor;
            con.penWidth = penWidth;
            con.fillColor = fillColor;
            con.filled = filled;
            con.dashStyle = dashStyle;
            con.alpha = alpha;
            con.sonoUnaLinea = sonoUnaLinea;
            con.showBorder = showBorder;
            con.OnGrpXRes = OnGrpXRes;
            con.OnGrpX1Res = OnGrpX1Res;
            con.OnGrpYRes = OnGrpYRes;
            con.OnGrpY1Res = OnGrpY1Res;
            con.condition = condition;
            con.copyGradprop(this);
            return con;
        }

        public override void CopyFrom(Ele ele)
        {
            // Only the standard properties are taken from ele. The embedded scheme and the child
            // control stay as they are.
            copyStdProp(ele, this);
        }

        public override void move(int x, int y)
        {
            base.move(x, y);
        }
    }
}
