/*
 * Defines the base scheme element, with its editable look, box geometry, group-resize flags and
 * signal binding, together with the signal status codes and a type converter that filters the
 * property grid. In the editor a drag calls move or redim with the total offset, then endMoveRedim
 * to fix the new start box; the PosX, PosY, Width and Height setters call endMoveRedim themselves.
 * At run time OnStart resets the value state, SetSignalInfo fills the signal description from
 * v_signal rows, and SetData passes each value through UpdateValue, the value-change script and
 * the display condition. OnStop ends the run. Derived shapes override Draw, UpdateValue and
 * GetVisibleProperties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ARM
{
    /// <summary>
    /// Codes of v_signal.status, as GetSignMode lists them. Error is the channel fault that the
    /// shapes mark with a triangle.
    /// </summary>
    public static class eSignalStatus
    {
        public const int Normal = 0;
        public const int BlockProg = 1;
        public const int BlockOper = 2;
        public const int ImitProg = 3;
        public const int ImitOper = 4;
        public const int Telesignal = 5;
        public const int Unfix = 6;
        public const int AckViolation = 7;
        public const int Error = 8;
    }

    /// <summary>
    /// Base of every scheme element. The box is (X,Y)-(X1,Y1) in scheme units; start* keep the box
    /// as it was at the last endMoveRedim, and move/resize work from it, so a drag gives the total
    /// offset from where it began. The signal part (Id, values, status) is filled while the scheme
    /// runs (OnStart .. OnStop).
    /// </summary>
    [Serializable, TypeConverter(typeof(EleTypeConverter))]
    public class Ele
    {
        public static float dpix = 96f;
        public static float dpiy = 96f;

        /// <summary>
        /// Box corners. X1 may be less than X and Y1 less than Y, so code that needs the left or
        /// top edge uses Math.Min, and Width and Height use Math.Abs.
        /// </summary>
        public int X, Y, X1, Y1;
        [Browsable(false)]
        public int startX, startY, startX1, startY1;
        public bool Selected;
        /// <summary>
        /// When set, Rotate90 only changes _rotation (kept in 0..359) and leaves the box alone.
        /// </summary>
        public bool rot;
        public bool canResize = true;
        public eResizeType resizeType = eResizeType.NoProportionally;
        public int _rotation;
        /// <summary>
        /// Marks a line: contains measures the distance to the segment (X,Y)-(X1,Y1), and redim
        /// skips the 1-unit minimum size, so the box may collapse or flip.
        /// </summary>
        public bool sonoUnaLinea;
        public string denom;
        public ArrayList Parents;

        /// <summary>
        /// Not serialized. getDM and SetValueManual reach the SchemeControl through owner.Owner;
        /// with no owner they fall back to other sources.
        /// </summary>
        [NonSerialized, XmlIgnore]
        public Shapes owner;
        [NonSerialized, XmlIgnore]
        public Ele undoEle;

        private Color pColor = Color.Black;
        private float pWidth = 1f;
        private Color fColor = Color.White;
        private bool fill;
        private DashStyle dStyle = DashStyle.Solid;
        /// <summary>
        /// Holds transparency, not opacity: 0 is opaque and 255 fully transparent. getBrush draws
        /// with opacity 255 - alpha.
        /// </summary>
        private int alph;
        private bool border = true;
        private bool useGradient;
        private float endColorPos = 100f;
        private Color endColor = Color.White;
        private int endAlpha;
        private int gradientLen = 100;
        private int gradientAngle;
        private string capt = "";
        private string name = "";
        protected SchemeDescr linkScheme;
        private OnGroupResize grpX = OnGroupResize.Resize, grpX1 = OnGroupResize.Resize, grpY = OnGroupResize.Resize, grpY1 = OnGroupResize.Resize;

        // signal binding
        private string sId = "0";
        /// <summary>
        /// id and idCh come from parsing Id. idTI and idTS name separate signals. OnStart treats an
        /// element with any of id, idTI or idTS above 0 as bound.
        /// </summary>
        public int id, idCh, idTI, idTS;
        private MainVar.eTYPE etype;
        /// <summary>
        /// SetSignalInfo fills this only while it is None, so a value that is already set is kept.
        /// </summary>
        protected SignalType signType = SignalType.None;
        private string onValueChange = "", onDblClick = "", cond = "";
        private bool visible = true;
        private ElmType elType = ElmType.etNone;

        // run-time state
        [NonSerialized] public bool active;
        /// <summary>
        /// NaN means no value yet. SetData treats two NaN values as equal, because NaN == NaN is
        /// false.
        /// </summary>
        [NonSerialized] public double curval = double.NaN;
        [NonSerialized] public double oldval = double.NaN;
        /// <summary>
        /// Value unknown: set by OnStart for a bound element, by SetData while the value is NaN,
        /// and cleared by OnStop.
        /// </summary>
        [NonSerialized] public bool unState;
        /// <summary>
        /// Forces the next SetData to call UpdateValue even when the value has not changed. OnStart
        /// and SetSignalInfo set it.
        /// </summary>
        [NonSerialized] public bool needRefresh;
        [NonSerialized] public DateTime lastDt = DateTime.MinValue;
        [NonSerialized] public int rcode;
        /// <summary>
        /// eSignalStatus codes read from v_signal for the element's own signal, its TI signal and
        /// its TS signal.
        /// </summary>
        [NonSerialized] public int sigStatus, sigTI_Status, sigTS_Status;
        [NonSerialized] public int stateRef, stateRefTS;
        [NonSerialized] public string signalName = "", unitName = "";
        /// <summary>
        /// Composite format with the value as {0} and the unit name as {1}. It is serialized, and
        /// AfterLoad restores this default when it comes back null.
        /// </summary>
        public string valFormat = "{0:0.##} {1}";
        [NonSerialized] public double unitKoef = 1;
        /// <summary>
        /// SetSignalInfo keeps these two values different from each other, and so does AfterLoad
        /// when both are zero.
        /// </summary>
        [NonSerialized] public double tsBaseVal = 1, tsAlarmVal = 0;
        /// <summary>
        /// Set by OnStart. While it is null, getDM looks further.
        /// </summary>
        [NonSerialized] private DM dm;

        public Ele()
        {
        }

        #region Загальний вигляд
        [Category(" "), Description("Назва об'єкта схеми")]
        public virtual string Caption { get { return capt; } set { capt = value; } }

        [Browsable(false), XmlIgnore]
        public virtual string Name { get { return name; } set { name = value; } }

        [Category("Загальний вигляд"), Description("Колір лінії")]
        public Color penColor { get { return pColor; } set { pColor = value; } }

        [Category("Загальний вигляд"), Description("Товщина лінії")]
        public virtual float penWidth { get { return pWidth; } set { pWidth = value; } }

        [Category("Загальний вигляд"), Description("Колір заливки")]
        public virtual Color fillColor { get { return fColor; } set { fColor = value; } }

        [Category("Загальний вигляд"), Description("Заливка")]
        public virtual bool filled { get { return fill; } set { fill = value; } }

        [Category("Загальний вигляд"), Description("Стиль лінії")]
        public virtual DashStyle dashStyle { get { return dStyle; } set { dStyle = value; } }

        [Category("Загальний вигляд"), Description("Прозорість заливки (0-непрозоро, 255-абсолютно прозоро)")]
        public virtual int alpha { get { return alph; } set { alph = Math.Max(0, Math.Min(255, value)); } }

        [Category("Загальний вигляд"), Description("Показувати рамку")]
        public virtual bool showBorder { get { return border; } set { border = value; } }

        [Category("Градієнт"), Description("Заливка градієнтом")]
        public virtual bool UseGradientLineColor { get { return useGradient; } set { useGradient = value; } }

        [Category("Градієнт"), Description("Позиція кольору градієнта для заливки (0-100)")]
        public virtual float EndColorPosition { get { return endColorPos; } set { endColorPos = Math.Max(0, Math.Min(100, value)); } }

        [Category("Градієнт"), Description("Колір градієнта для заливки")]
        public virtual Color EndColor { get { return endColor; } set { endColor = value; } }

        [Category("Градієнт"), Description("Прозорість кінцевого кольору градієнта (0-непрозоро, 255-абсолютно прозоро)")]
        public virtual int EndAlpha { get { return endAlpha; } set { endAlpha = Math.Max(0, Math.Min(255, value)); } }

        [Category("Градієнт"), Description("Довжина градієнта (відсотки)")]
        public virtual int GradientLen { get { return gradientLen; } set { gradientLen = value; } }

        [Category("Градієнт"), Description("Кут градієнта")]
        public virtual int GradientAngle { get { return gradientAngle; } set { gradientAngle = value; } }

        [Browsable(false)]
        public bool Visible { get { return visible; } set { visible = value; } }

        [Browsable(false)]
        public ElmType Type { get { return elType; } set { elType = value; } }
        #endregion

        #region Розміщення
        [Category("Розміщення"), Description("Положення по осі X (лівий верхній)")]
        public virtual int PosX
        {
            get { return X; }
            // Shifts both edges by the same amount, which keeps the width. With X=10, X1=50 and
            // PosX=30: d=20, X=30, X1=70. endMoveRedim then makes the next drag start from there.
            set { int d = value - X; X += d; X1 += d; endMoveRedim(); }
        }

        [Category("Розміщення"), Description("Положення по осі Y (лівий верхній)")]
        public virtual int PosY
        {
            get { return Y; }
            set { int d = value - Y; Y += d; Y1 += d; endMoveRedim(); }
        }

        [Browsable(false), XmlIgnore]
        public int PosX1 { get { return X1; } }
        [Browsable(false), XmlIgnore]
        public int PosY1 { get { return Y1; } }

        [Category("Розміщення"), Description("Ширина"), XmlIgnore]
        public virtual int Width
        {
            get { return Math.Abs(X1 - X); }
            // Keeps the box's direction. With X=50, X1=10 and Width=60, X1 becomes -10 because X1
            // lies left of X.
            set { if (X1 >= X) X1 = X + value; else X1 = X - value; endMoveRedim(); }
        }

        [Category("Розміщення"), Description("Висота"), XmlIgnore]
        public virtual int Height
        {
            get { return Math.Abs(Y1 - Y); }
            set { if (Y1 >= Y) Y1 = Y + value; else Y1 = Y - value; endMoveRedim(); }
        }

        [Category("Група"), Description("Поведінка лівого краю при зміні розміру групи")]
        public OnGroupResize OnGrpXRes { get { return grpX; } set { grpX = value; } }
        [Category("Група"), Description("Поведінка правого краю при зміні розміру групи")]
        public OnGroupResize OnGrpX1Res { get { return grpX1; } set { grpX1 = value; } }
        [Category("Група"), Description("Поведінка верхнього краю при зміні розміру групи")]
        public OnGroupResize OnGrpYRes { get { return grpY; } set { grpY = value; } }
        [Category("Група"), Description("Поведінка нижнього краю при зміні розміру групи")]
        public OnGroupResize OnGrpY1Res { get { return grpY1; } set { grpY1 = value; } }
        #endregion

        #region Сигнал
        [Category("Сигнал"), Description("Код сигналу в базі даних (код.канал)")]
        public string Id
        {
            get { return sId; }
            set
            {
                // A null or empty value is stored as "0". ScadaVar.ParseSignalId returns the code
                // into id and puts the channel into idCh.
                sId = string.IsNullOrEmpty(value) ? "0" : value;
                id = ScadaVar.ParseSignalId(sId, out idCh);
            }
        }

        /// <summary>
        /// The signal's plain code, edited with the signal picker: the picker sets Id with the chosen
        /// channel and hands back the plain code, which leaves that Id as it is.
        /// </summary>
        [Category("Сигнал"), Description("Код сигналу в базі даних")]
        [Editor(typeof(IdEditor), typeof(UITypeEditor))]
        public string SignalCode { get { return id.ToString(); } set { if (value != id.ToString()) Id = value; } }

        [Browsable(false)]
        public int IdCh { get { return idCh; } }

        [Browsable(false)]
        public int RealId { get { return id; } }

        [Category("Сигнал"), Description("Код ТІ, стан якого показує елемент")]
        public int IdTI { get { return idTI; } set { idTI = value; } }

        [Category("Сигнал"), Description("Код ТС, стан якого показує елемент")]
        public int IdTS { get { return idTS; } set { idTS = value; } }

        [Browsable(false)]
        public MainVar.eTYPE eType { get { return etype; } set { etype = value; } }

        [Browsable(false)]
        public SignalType SignType { get { return signType; } }

        [Browsable(false)]
        public string SignalName { get { return signalName; } }

        [Category("Сигнал"), Description("Назва каналу")]
        public string ChannelName { get; set; }

        [Browsable(false)]
        public double CurVal { get { return curval; } }

        [Browsable(false)]
        public double UnitKoef { get { return unitKoef; } }

        [Browsable(false)]
        public string UnitName { get { return unitName; } }

        [Browsable(false)]
        public DateTime LastDt { get { return lastDt; } }

        [Category("Скрипти (поведінка)"), Description("Скрипт, що виконується при зміні значення сигналу")]
        [Editor(typeof(ScriptEditor), typeof(UITypeEditor))]
        public string OnValueChange { get { return onValueChange; } set { onValueChange = value; } }

        [Category("Скрипти (поведінка)"), Description("Скрипт, що виконується при подвійному натисканні")]
        [Editor(typeof(ScriptEditor), typeof(UITypeEditor))]
        public string OnDblClick { get { return onDblClick; } set { onDblClick = value; } }

        [Category("Скрипти (поведінка)"), Description("Умова відображення елемента")]
        [Editor(typeof(ScriptEditor), typeof(UITypeEditor))]
        public string condition { get { return cond; } set { cond = value; } }

        [Description("Cхема, до якої відбудеться перехід по подвійному натисканню")]
        [Editor(typeof(linkEditor), typeof(UITypeEditor)), Category("Сигнал")]
        public virtual SchemeDescr LinkScheme { get { return linkScheme; } set { linkScheme = value; } }
        #endregion

        /// <summary>
        /// The caption under the name scripts use.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public string caption { get { return Caption; } }

        /// <summary>
        /// Names of the properties the property grid shows; null shows all browsable ones.
        /// </summary>
        protected virtual List<string> GetVisibleProperties()
        {
            return null;
        }

        /// <summary>
        /// The list EleTypeConverter uses to filter the grid.
        /// </summary>
        internal List<string> VisibleProperties { get { return GetVisibleProperties(); } }

        #region Геометрія
        public virtual int getX() { return X; }
        public virtual int getY() { return Y; }
        public virtual int getX1() { return X1; }
        public virtual int getY1() { return Y1; }
        public int getRotation() { return _rotation; }

        public virtual bool AmIaGroup() { return false; }

        /// <summary>
        /// Children of a group, or null for any other element.
        /// </summary>
        public virtual ArrayList deGroup() { return null; }

        /// <summary>
        /// Fixes the current box as the start of the next move or resize.
        /// </summary>
        public virtual void endMoveRedim()
        {
            // Call this when a drag ends; otherwise the next move or redim starts from the old
            // box.
            startX = X;
            startY = Y;
            startX1 = X1;
            startY1 = Y1;
        }

        /// <summary>
        /// Shifts the box by (dx,dy) from where it stood at the last endMoveRedim.
        /// </summary>
        public virtual void move(int dx, int dy)
        {
            // Offsets are taken from the start box. With start (10,10)-(50,30), move(5,-2) gives
            // (15,8)-(55,28) however many times it is called.
            X = startX + dx;
            Y = startY + dy;
            X1 = startX1 + dx;
            Y1 = startY1 + dy;
        }

        /// <summary>
        /// Moves one side of the start box by (dx,dy). side: 1 left-top, 2 top, 3 right-top, 4 right,
        /// 5 right-bottom, 6 bottom, 7 left-bottom, 8 left. Keeps the proportions when resizeType
        /// asks for it, and does nothing for an element that cannot be resized.
        /// </summary>
        public virtual void redim(int dx, int dy, int side)
        {
            if (!canResize) return;
            // Works on a copy of the start box and commits it only at the end.
            int nx = startX, ny = startY, nx1 = startX1, ny1 = startY1;
            // Sides 1, 7 and 8 move the left edge, 3, 4 and 5 the right, 1, 2 and 3 the top, and
            // 5, 6 and 7 the bottom. Sides 2 and 6 leave x alone; 4 and 8 leave y alone.
            if (side == 1 || side == 7 || side == 8) nx += dx;
            if (side == 3 || side == 4 || side == 5) nx1 += dx;
            if (side == 1 || side == 2 || side == 3) ny += dy;
            if (side == 5 || side == 6 || side == 7) ny1 += dy;
            // OnlyHeight undoes any x change and OnlyWidth any y change, whichever side was
            // dragged.
            if (resizeType == eResizeType.OnlyHeight) { nx = startX; nx1 = startX1; }
            if (resizeType == eResizeType.OnlyWidth) { ny = startY; ny1 = startY1; }
            // Skipped when the start box has zero width or height, which would make k divide by
            // zero or be zero.
            if (resizeType == eResizeType.Proportionally && startX1 != startX && startY1 != startY)
            {
                // k is height per width. With start (0,0)-(100,50), k=0.5; dragging side 4 by 20
                // gives nx1=120, h=60 and ny1=60. Sides 2 and 6 instead derive the width from the
                // new height, and sides 1 and 3 move the top edge so that the bottom stays put.
                float k = (float)(startY1 - startY) / (startX1 - startX);
                if (side == 2 || side == 6)
                {
                    int w = (int)((ny1 - ny) / k);
                    nx1 = nx + w;
                }
                else
                {
                    int h = (int)((nx1 - nx) * k);
                    if (side == 1 || side == 3) ny = ny1 - h; else ny1 = ny + h;
                }
            }
            if (!sonoUnaLinea)
            {
                // Enforces at least 1 unit, fixing the edge that was dragged. With start 0..100
                // and the left edge dragged by 150: nx=150 and nx1=100, so nx becomes 99 and the
                // box is 99..100.
                if (nx1 - nx < 1) { if (nx != startX) nx = nx1 - 1; else nx1 = nx + 1; }
                if (ny1 - ny < 1) { if (ny != startY) ny = ny1 - 1; else ny1 = ny + 1; }
            }
            // Does not call endMoveRedim; the caller does that when the drag ends.
            X = nx; Y = ny; X1 = nx1; Y1 = ny1;
        }

        public virtual void setPosSize(int x, int y, int w, int h)
        {
            X = x;
            Y = y;
            // A negative w or h gives a flipped box, with X1 less than X.
            X1 = x + w;
            Y1 = y + h;
            endMoveRedim();
        }

        /// <summary>
        /// Puts the top-left corner on the nearest grid node, keeping the size.
        /// </summary>
        public virtual void Fit2grid(int gridsize)
        {
            // A grid of 0 or 1 leaves the element where it is.
            if (gridsize <= 1) return;
            // Math.Round rounds halves to even: with grid 10, X=23 goes to 20, X=25 to 20 and X=35
            // to 40.
            int nx = (int)Math.Round((double)X / gridsize) * gridsize;
            int ny = (int)Math.Round((double)Y / gridsize) * gridsize;
            // The first endMoveRedim makes move work from the current box; the second makes the
            // next drag start at the snapped position.
            endMoveRedim();
            move(nx - X, ny - Y);
            endMoveRedim();
        }

        /// <summary>
        /// Turns the element by 90 degrees: the angle when it can rotate, otherwise its box about
        /// the centre.
        /// </summary>
        public virtual void Rotate90(bool clockwise)
        {
            if (rot)
            {
                // Keeps the angle in 0..359: 0 turned counterclockwise gives (-90 % 360 + 360) %
                // 360 = 270.
                _rotation = ((_rotation + (clockwise ? 90 : -90)) % 360 + 360) % 360;
                return;
            }
            // Swaps width and height about the centre, using integer halves. (0,0)-(100,40) has
            // its centre at (50,20) and becomes (30,-30)-(70,70). The result always has X1 >= X
            // and Y1 >= Y.
            int cx = (X + X1) / 2, cy = (Y + Y1) / 2;
            int w = Width, h = Height;
            X = cx - h / 2; X1 = X + h;
            Y = cy - w / 2; Y1 = Y + w;
            endMoveRedim();
        }

        public Rectangle GetClientRectangle(float zoom, int dx, int dy)
        {
            // Normalises the corners through the virtual getters, applies the offset and the zoom,
            // and widens each side by the pen width rounded up plus 1. The rectangle so covers the
            // stroke that reaches past the box; penWidth 1.5 gives 3 pixels.
            int x0 = Math.Min(getX(), getX1()), y0 = Math.Min(getY(), getY1());
            int x1 = Math.Max(getX(), getX1()), y1 = Math.Max(getY(), getY1());
            int pw = (int)Math.Ceiling(penWidth) + 1;
            return new Rectangle((int)((x0 + dx) * zoom) - pw, (int)((y0 + dy) * zoom) - pw,
                (int)((x1 - x0) * zoom) + 2 * pw, (int)((y1 - y0) * zoom) + 2 * pw);
        }

        /// <summary>
        /// Hit test in scheme units. A line is hit within 3 units of its segment, anything else
        /// inside its box.
        /// </summary>
        public virtual bool contains(int x, int y)
        {
            if (sonoUnaLinea)
                return DistToSegment(x, y, X, Y, X1, Y1) <= Math.Max(3f, penWidth / 2 + 1);
            return x >= Math.Min(X, X1) && x <= Math.Max(X, X1) && y >= Math.Min(Y, Y1) && y <= Math.Max(Y, Y1);
        }

        protected static double DistToSegment(double px, double py, double ax, double ay, double bx, double by)
        {
            double vx = bx - ax, vy = by - ay;
            double len = vx * vx + vy * vy;
            // t is the projection of the point on the segment, clamped to 0..1, so points beyond
            // an end measure to that end. A zero-length segment gives the distance to its single
            // point.
            double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((px - ax) * vx + (py - ay) * vy) / len));
            double qx = ax + t * vx - px, qy = ay + t * vy - py;
            return Math.Sqrt(qx * qx + qy * qy);
        }
        #endregion

        #region Виділення
        public virtual void Select()
        {
        }

        /// <summary>
        /// Selection with the editor's text box: text elements take it over.
        /// </summary>
        public virtual void Select(RichTextBox r)
        {
        }

        /// <summary>
        /// Selection by a rubber band: point shapes mark their points inside it.
        /// </summary>
        public virtual void Select(int sx, int sy, int ex, int ey)
        {
        }

        public virtual void DeSelect()
        {
        }
        #endregion

        #region Копіювання
        public virtual Ele Copy()
        {
            // MemberwiseClone copies fields shallowly. Parents gets its own list here so that
            // editing the copy's list leaves the original's alone, and undoEle is cleared.
            Ele e = (Ele)MemberwiseClone();
            e.owner = owner;
            e.undoEle = null;
            if (Parents != null) e.Parents = new ArrayList(Parents);
            return e;
        }

        public virtual void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
        }

        /// <summary>
        /// Box, style, group behaviour, signal binding, scripts and caption from src to dst.
        /// </summary>
        public void copyStdProp(Ele src, Ele dst)
        {
            // Sets some values through property setters and others through fields. The setters
            // clamp and re-parse: Id refills id and idCh, and a derived class's overrides run on
            // dst. Run-time state is not copied.
            dst.X = src.X; dst.Y = src.Y; dst.X1 = src.X1; dst.Y1 = src.Y1;
            dst.penColor = src.penColor;
            dst.penWidth = src.penWidth;
            dst.fillColor = src.fillColor;
            dst.filled = src.filled;
            dst.dashStyle = src.dashStyle;
            dst.alpha = src.alpha;
            dst.showBorder = src.showBorder;
            dst.sonoUnaLinea = src.sonoUnaLinea;
            dst.rot = src.rot;
            dst._rotation = src._rotation;
            dst.canResize = src.canResize;
            dst.resizeType = src.resizeType;
            dst.OnGrpXRes = src.OnGrpXRes;
            dst.OnGrpX1Res = src.OnGrpX1Res;
            dst.OnGrpYRes = src.OnGrpYRes;
            dst.OnGrpY1Res = src.OnGrpY1Res;
            dst.capt = src.capt;
            dst.name = src.name;
            dst.Id = src.Id;
            dst.idTI = src.idTI;
            dst.idTS = src.idTS;
            dst.etype = src.etype;
            dst.ChannelName = src.ChannelName;
            dst.onValueChange = src.onValueChange;
            dst.onDblClick = src.onDblClick;
            dst.cond = src.cond;
            dst.linkScheme = src.linkScheme;
            dst.denom = src.denom;
            dst.elType = src.elType;
            dst.copyGradprop(src);
            // The copied box becomes the start for the next drag.
            dst.endMoveRedim();
        }

        public void copyGradprop(Ele src)
        {
            UseGradientLineColor = src.UseGradientLineColor;
            EndColorPosition = src.EndColorPosition;
            EndColor = src.EndColor;
            EndAlpha = src.EndAlpha;
            GradientLen = src.GradientLen;
            GradientAngle = src.GradientAngle;
        }
        #endregion

        #region Малювання
        public virtual void Draw(Graphics g, int dx, int dy, float zoom)
        {
        }

        /// <summary>
        /// Adds the element's outline to a group path.
        /// </summary>
        public virtual void AddGp(GraphicsPath gp, int dx, int dy, float zoom)
        {
            // Uses the normalised box, so a flipped element adds the same rectangle.
            gp.AddRectangle(new RectangleF((Math.Min(X, X1) + dx) * zoom, (Math.Min(Y, Y1) + dy) * zoom, Width * zoom, Height * zoom));
        }

        /// <summary>
        /// c with the given opacity (0 transparent .. 255 opaque).
        /// </summary>
        public Color Trasparency(Color c, int opacity)
        {
            // Clamped, so out-of-range values never reach Color.FromArgb.
            return Color.FromArgb(Math.Max(0, Math.Min(255, opacity)), c.R, c.G, c.B);
        }

        public float scaledPenWidth(float zoom)
        {
            // The 0.1 floor keeps the pen from reaching zero width at small zoom or with penWidth
            // 0.
            return Math.Max(penWidth * zoom, 0.1f);
        }

        /// <summary>
        /// The fill brush, or null when the element is not filled: a solid colour with alpha, or a
        /// linear gradient from fillColor to EndColor along GradientAngle.
        /// </summary>
        public Brush getBrush(int dx, int dy, float zoom)
        {
            // Each call creates a new brush, which the caller disposes.
            if (!filled) return null;
            // Converts transparency to opacity: alpha 55 gives opacity 200.
            Color c1 = Trasparency(fillColor, 255 - alpha);
            if (!UseGradientLineColor)
                return new SolidBrush(c1);
            Color c2 = Trasparency(EndColor, 255 - EndAlpha);
            // GradientLen 50 makes the gradient rectangle half the box; TileFlipX mirrors it over
            // the rest. Math.Max(1, …) keeps the rectangle from zero size, which
            // LinearGradientBrush rejects.
            float len = GradientLen > 0 ? GradientLen / 100f : 1f;
            RectangleF r = new RectangleF((Math.Min(X, X1) + dx) * zoom, (Math.Min(Y, Y1) + dy) * zoom,
                Math.Max(1, Width * zoom * len), Math.Max(1, Height * zoom * len));
            LinearGradientBrush b = new LinearGradientBrush(r, c1, c2, GradientAngle);
            b.WrapMode = WrapMode.TileFlipX;
            // The blend goes from fillColor at 0 to EndColor at pos and stays EndColor up to 1.
            // EndColorPosition 40 reaches full EndColor at 40 percent of the length. The 0.01
            // floor keeps pos after the first position.
            float pos = Math.Max(0.01f, Math.Min(1f, EndColorPosition / 100f));
            Blend bl = new Blend(3);
            bl.Factors = new float[] { 0f, 1f, 1f };
            bl.Positions = new float[] { 0f, pos, 1f };
            b.Blend = bl;
            return b;
        }

        /// <summary>
        /// A small warning triangle in r, turned by angle degrees about its centre.
        /// </summary>
        public void DrawTriangle(Graphics g, Rectangle r, int angle, Brush b)
        {
            using (GraphicsPath gp = new GraphicsPath())
            {
                // Apex at the top middle, base along the bottom edge.
                gp.AddPolygon(new PointF[] { new PointF(r.X + r.Width / 2f, r.Y), new PointF(r.Right, r.Bottom), new PointF(r.X, r.Bottom) });
                if (angle != 0)
                    using (Matrix m = new Matrix())
                    {
                        m.RotateAt(angle, new PointF(r.X + r.Width / 2f, r.Y + r.Height / 2f));
                        gp.Transform(m);
                    }
                g.FillPath(b, gp);
                g.DrawPath(Pens.Black, gp);
            }
        }
        #endregion

        #region Робота зі схемою
        public DM getDM()
        {
            // Prefers the DM given to OnStart, then the owning SchemeControl's, then
            // MainVar.localDM.
            if (dm != null) return dm;
            if (owner != null && owner.Owner is SchemeControl) return (owner.Owner as SchemeControl).dm;
            return MainVar.localDM;
        }

        public virtual void OnStart(DM datamodule)
        {
            dm = datamodule;
            active = true;
            curval = double.NaN;
            oldval = double.NaN;
            lastDt = DateTime.MinValue;
            // A bound element starts as unknown until its first value arrives.
            unState = RealId > 0 || idTI > 0 || idTS > 0;
            // Makes the first SetData call UpdateValue even when that value is NaN and so equals
            // the NaN set just above.
            needRefresh = true;
        }

        public virtual void OnStop()
        {
            active = false;
            unState = false;
        }

        public virtual void AfterLoad()
        {
            // Restores run-time fields that deserialization may leave at zero or null; for
            // example, unitKoef 0 becomes 1.
            if (sId == null) sId = "0";
            curval = double.NaN;
            oldval = double.NaN;
            visible = true;
            if (valFormat == null) valFormat = "{0:0.##} {1}";
            if (unitName == null) unitName = "";
            if (signalName == null) signalName = "";
            if (unitKoef == 0) unitKoef = 1;
            // Keeps the base and alarm values different when both come back as zero.
            if (tsBaseVal == 0 && tsAlarmVal == 0) tsBaseVal = 1;
        }

        /// <summary>
        /// Takes a new value from the database or a script. UpdateValue runs when the value
        /// changed or a refresh was asked for.
        /// </summary>
        public virtual void SetData(double val, DateTime dt, int rc)
        {
            rcode = rc;
            lastDt = dt;
            unState = double.IsNaN(val);
            // NaN is compared by hand: NaN after NaN counts as no change, while 5 after NaN counts
            // as a change.
            bool changed = !(val == curval || (double.IsNaN(val) && double.IsNaN(curval)));
            curval = val;
            if (changed || needRefresh)
            {
                needRefresh = false;
                UpdateValue(val);
                string err;
                // The script runs only on a real change while active, not on a forced refresh.
                if (active && changed && !string.IsNullOrEmpty(onValueChange))
                    scCalc.ExecuteObjectScript(this, onValueChange, val, out err);
            }
            // Evaluated on every call while active. A bool result is used as it is, a double is
            // visible when non-zero, and any other result (null too) shows the element, as does an
            // exception from the evaluation.
            if (active && !string.IsNullOrEmpty(cond))
                try { object v = scCalc.Evaluate(this, cond); visible = v is bool ? (bool)v : !(v is double) || (double)v != 0; } catch { visible = true; }
        }

        /// <summary>
        /// Called with each new value; shapes that show the value override it.
        /// </summary>
        public virtual void UpdateValue(double val)
        {
        }

        /// <summary>
        /// Manual entry (code 107) for the element's signal: TS and TU through Set_TS/Set_TU, which
        /// keep the value in the database; a TI value is shown on the element.
        /// </summary>
        public virtual void SetValueManual(double val)
        {
            DM d = getDM();
            // A set TS code takes the place of the element's own code.
            int sid = idTS > 0 ? idTS : RealId;
            int schKod = 0;
            // The scheme code is the scheme path parsed as a number; it stays 0 when there is no
            // SchemeControl or the path is not numeric.
            if (owner != null && owner.Owner is SchemeControl)
                int.TryParse((owner.Owner as SchemeControl).getSchemePath(), out schKod);
            // Only TS and TU signals go to the database, and only when a DM is available.
            if (d != null && (SignType == SignalType.TS || SignType == SignalType.TU))
            {
                string fn = SignType == SignalType.TS ? "Set_TS" : "Set_TU";
                // MainVar.cDB_TYPE "MS" selects an exec call, anything else a select of the
                // function; {5} is MainVar.FuncPrefix. The arguments are the code, the value in
                // invariant culture (so with a dot decimal), a literal null, the manual code, the
                // user id (0 when there is no user) and the scheme code.
                string sql = MainVar.cDB_TYPE == "MS" ? "exec {5}" + fn + " {0},{1},null,{2},{3},{4}" : "select {5}" + fn + "({0},{1},null,{2},{3},{4})";
                d.ExecCommand(sql, sid, val.ToString(System.Globalization.CultureInfo.InvariantCulture), (short)ScadaVar.rCodeManual,
                    MainVar.UserInfo != null ? MainVar.UserInfo.userId : 0, schKod, MainVar.FuncPrefix);
            }
            // Runs in every case, so the element shows the value for TI signals and without a DM
            // too.
            SetData(val, DateTime.Now, ScadaVar.rCodeManual);
        }

        /// <summary>
        /// Takes the description of the element's signal from a v_signal row: for its own Id, or as
        /// its TS (isTS) or TI (isTI) signal.
        /// </summary>
        public virtual void SetSignalInfo(IDataRecord r, bool isTS, bool isTI)
        {
            // The status is read the same way for all three cases; only the field it goes to
            // differs.
            int status = FieldInt(r, "status");
            if (isTS)
            {
                sigTS_Status = status;
                stateRefTS = FieldInt(r, "stateref");
                return;
            }
            if (isTI)
            {
                sigTI_Status = status;
                return;
            }
            sigStatus = status;
            stateRef = FieldInt(r, "stateref");
            signalName = FieldStr(r, "namesignal");
            if (signType == SignalType.None)
                signType = typeToEnum(FieldStr(r, "typesignal"));
            double k = FieldDbl(r, "koef");
            // A missing, null or zero koef becomes 1.
            unitKoef = double.IsNaN(k) || k == 0 ? 1 : k;
            double b = FieldDbl(r, "baseval");
            if (!double.IsNaN(b)) tsBaseVal = b;
            double a = FieldDbl(r, "lowval");
            // lowval is taken when present and different from the base; otherwise 1 when the base
            // is 0, else 0. Base 1 with lowval null gives 0, and base 0 with lowval 0 gives 1, so
            // the alarm value always differs from the base.
            tsAlarmVal = !double.IsNaN(a) && a != tsBaseVal ? a : (tsBaseVal == 0 ? 1 : 0);
            // The next SetData redraws with the new description even if the value has not changed.
            needRefresh = true;
        }

        private static int Ordinal(IDataRecord r, string name)
        {
            // Case-insensitive search that returns -1 for a missing column, where
            // IDataRecord.GetOrdinal would throw.
            for (int i = 0; i < r.FieldCount; i++)
                if (string.Equals(r.GetName(i), name, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }
        private static int FieldInt(IDataRecord r, string name)
        {
            int i = Ordinal(r, name);
            int v;
            // Parses the text form, so a missing, null or non-integer field gives 0.
            return i >= 0 && !r.IsDBNull(i) && int.TryParse(r[i].ToString(), out v) ? v : 0;
        }
        private static double FieldDbl(IDataRecord r, string name)
        {
            int i = Ordinal(r, name);
            return i >= 0 && !r.IsDBNull(i) ? Convert.ToDouble(r[i]) : double.NaN;
        }
        private static string FieldStr(IDataRecord r, string name)
        {
            int i = Ordinal(r, name);
            return i >= 0 && !r.IsDBNull(i) ? r[i].ToString() : "";
        }

        /// <summary>
        /// t_signal.typesignal ('I', 'S', 'U', 'D' or the full TI/TS/TU/TD) as a SignalType.
        /// </summary>
        public static SignalType typeToEnum(string t)
        {
            // Null-safe, trimmed and case-insensitive: " ts " gives TS, and anything unknown gives
            // None.
            switch ((t ?? "").Trim().ToUpper())
            {
                case "I": case "TI": return SignalType.TI;
                case "S": case "TS": return SignalType.TS;
                case "U": case "TU": return SignalType.TU;
                case "D": case "TD": return SignalType.TD;
            }
            return SignalType.None;
        }
        #endregion
    }

    /// <summary>
    /// Shows in the property grid only what the element's GetVisibleProperties names.
    /// </summary>
    public class EleTypeConverter : TypeConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) { return true; }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes, true);
            List<string> vis = value is Ele ? (value as Ele).VisibleProperties : null;
            // A null list returns the full set unchanged. Otherwise names that match no property
            // are ignored, and an empty list hides every property.
            if (vis == null) return pdc;
            List<PropertyDescriptor> l = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor pd in pdc)
                if (vis.Contains(pd.Name)) l.Add(pd);
            return new PropertyDescriptorCollection(l.ToArray());
        }
    }
}
