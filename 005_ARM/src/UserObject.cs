/*
 * Represents a group of drawing elements that acts as one user object, with optional script-driven
 * behaviour. The constructors fix the defaults: proportional resize type, no rotation, and
 * resizing switched off. Moving the object shifts every child element with it. Width and Height
 * are recomputed when the base size looks out of range. execObjScriptIfNeed runs the object script
 * through scCalc, either when lastDt advances or at most every two seconds in per-draw mode. Copy
 * builds a new object from copied children, then copies the settings across and syncs each child
 * by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Xml.Serialization;

namespace ARM
{
    /// <summary>
    /// Главный контейнер
    /// </summary>
    [Serializable]
    public class UserObject : Group
    {
        /// <summary>
        /// констуктор
        /// </summary>
        public UserObject()
            :base()
        {
            // Every constructor sets these same defaults. While canResize is false, the Width and
            // Height setters do nothing until CanResize is turned on.
            IamGroup = true;
            resizeType = eResizeType.Proportionally;
            rot = false;
            canResize = false;
        }

        /// <summary>
        /// конструктор на основе массива элементов объекта
        /// </summary>
        /// <param name="a"></param>
        public UserObject(ArrayList a)
            : base(a)
        {
            IamGroup = true;
            resizeType = eResizeType.Proportionally;
            rot = false;
            canResize = false;
        }

        /// <summary>
        /// конструктор на основе массива элементов объекта, с с описанием объекта
        /// </summary>
        /// <param name="a"></param>
        /// <param name="_denom"></param>
        public UserObject(ArrayList a, string _denom)
            : base(a)
        {
            IamGroup = true;
            resizeType = eResizeType.Proportionally;
            rot = false;
            canResize = false;
            // Stored so that Copy can pass the same value to the new object's constructor.
            denom = _denom;
        }

        /// <summary>
        /// Read-only constant shown in the property grid to label the object kind.
        /// </summary>
        [Category(" ")]
        [Description("Користувацький об'єкт")]
        public string ObjectType
        {
            get { return "User Object"; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public List<ConnectPoint> ConnectPoints
        {
            get
            {
                // Each read filters objs into a new list, so adding to or removing from the result
                // does not change the children. Cast<Ele>() throws if objs holds anything that is
                // not an Ele.
                return objs.Cast<Ele>().ToList().FindAll(x => x is ConnectPoint).Cast<ConnectPoint>().ToList();
            }
        }


        /// <summary>
        /// Скрипт объекта
        /// </summary>
        private string objscript;
        [Description("Скрипт об'єкта користувача. Має доступ до елементів об'єкта (примітивів), у тому числі створений об'єкт.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(typeof(ScriptEditor), typeof(UITypeEditor))]
        [Category("Скрипти (поведінка)")]
        public string OnObjChange
        {
            // A null or empty script stops execObjScriptIfNeed from running anything.
            get { return objscript; }
            set
            {
                objscript = value;
            }
        }

        /// <summary>
        /// Holds the lastDt value from the last signal-driven run; a new run needs a lastDt later
        /// than this. dtScriptOnDraw holds the clock time of the last per-draw run and is used for
        /// throttling.
        /// </summary>
        DateTime dtObjScript = DateTime.MinValue;
        DateTime dtScriptOnDraw = DateTime.MinValue;
        private bool objScriptOnDraw;
        /// <summary>
        /// Changing the mode does not reset either timestamp, so the first run after switching
        /// still follows the time checks.
        /// </summary>
        [Category("Скрипти (поведінка)")]
        [Description("Режим виконання скрипта об'єкта користувача (false-за зміною сигналу, true-кожну промальовку)")]
        public bool ObjScriptOnDraw
        {
            get { return objScriptOnDraw; }
            set
            {
                objScriptOnDraw = value;
            }
        }

        /// <summary>
        /// Receives the error text from the latest script run; this class only writes it.
        /// </summary>
        private string scriptError;

        /// <summary>
        /// A hidden object skips both drawing its children and drawing its state overlay. The
        /// script is not run from here.
        /// </summary>
        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            if (!Visible) return;
            base.Draw(g, dx, dy, zoom);
            DrawState(g, dx, dy, zoom);
        }

        /// <summary>
        /// Runs only when active and a script exists, and then only in per-draw mode, when lastDt
        /// is newer, or when needRefresh is set. Per-draw mode is throttled: with the last run at
        /// 1.0 s and a call at 2.5 s, 1500 ms have passed, so nothing runs and false is returned.
        /// needRefresh does not bypass this throttle.
        /// </summary>
        internal bool execObjScriptIfNeed()
        {
            bool res = false;
            if (active && !string.IsNullOrEmpty(objscript) 
                && ((objScriptOnDraw || dtObjScript < lastDt) || needRefresh))
            {
                if (objScriptOnDraw && (DateTime.Now - dtScriptOnDraw).TotalMilliseconds > 2000)
                {
                    res = scCalc.ExecuteObjectScript(this, objscript, null, out scriptError);
                    dtScriptOnDraw = DateTime.Now;
                }
                else if (!objScriptOnDraw)
                {
                    res = scCalc.ExecuteObjectScript(this, objscript, null, out scriptError);
                    // Recording lastDt means the script runs again only after lastDt advances or
                    // needRefresh is set.
                    dtObjScript = lastDt;
                }
            }
            return res;
        }

        [Category("Розміщення")]
        [Description("Положення по осі X (лівий верхній)")]
        public override int PosX
        {
            get
            {
                return X;
            }
            set
            {
                // offs becomes the smallest left or right edge among the children, because getX1
                // can be below getX. With no children it stays 32000.
                int offs = 32000;
                if (objs != null)
                {
                    foreach (Ele o in objs)
                    {
                        offs = Math.Min(Math.Min(offs, o.getX()), o.getX1());
                    }
                }
                if (offs < -32000) offs = 0;
                if (objs != null)
                {
                    foreach (Ele o in objs)
                    {
                        // Shifts each child so the leftmost child edge lands at value. For
                        // example, children at X 100 and 150 give offs 100; setting 300 moves them
                        // to 300 and 350, keeping the 50 gap.
                        o.PosX = value - offs + o.getX();
                    }
                }
                // The width is read before X changes so X1 keeps the same span. Reading Width may
                // trigger recalcSize.
                int w = Width;
                X = value;
                X1 = X + w;

                // Refreshes the start bounds snapshot from the new position.
                startX = X;
                startY = Y;
                startX1 = X1;
                startY1 = Y1;
            }
        }

        [Category("Розміщення")]
        [Description("Положення по осі Y(лівий верхній)")]
        public override int PosY
        {
            get
            {
                return Y;
            }
            set
            {
                // Same approach as PosX on the vertical axis: offs is the smallest top or bottom
                // edge, and each child keeps its offset from it.
                int offs = 32000;
                if (objs != null)
                {
                    foreach (Ele o in objs)
                    {
                        offs = Math.Min(Math.Min(offs, o.getY()), o.getY1());
                    }
                }
                if (offs < -32000) offs = 0;
                if (objs != null)
                {
                    foreach (Ele o in objs)
                    {
                        o.PosY = value - offs + o.getY();
                    }
                }
                // The height is taken before Y moves so that Y1 stays the same distance away.
                int h = Height;
                Y = value;
                Y1 = Y + h;

                startX = X;
                startY = Y;
                startX1 = X1;
                startY1 = Y1;
            }
        }
        /// <summary>
        /// Высота
        /// </summary>
        [Category("Розміщення")]
        [Description("Висота")]
        [XmlIgnore]
        public override int Height
        {
            get
            {
                // A base height above 20000 is treated as stale. recalcSize is called and the
                // height is re-read as the absolute difference between Y1 and Y.
                var hh = base.Height;
                if (hh > 20000)
                {
                    recalcSize();
                    hh = Math.Abs(Y1 - Y);
                }
                return hh;
            }
            set
            {
                // Ignored unless resizing is allowed, and the OnlyWidth type blocks height
                // changes. The direction of Y1 relative to Y is kept: with Y 50, Y1 10 and value
                // 30, Y1 becomes 20.
                if (canResize)
                {
                    if (resizeType == eResizeType.OnlyWidth) return;
                    if (Y1 > Y) Y1 = Y + value;
                    else Y1 = Y - value;
                }
            }
        }
        /// <summary>
        /// Ширина
        /// </summary>
        [Category("Розміщення")]
        [Description("Ширина")]
        [XmlIgnore]
        public override int Width
        {
            get
            {
                var ww = base.Width;
                // As with Height, an out-of-range base width triggers recalcSize and is then
                // re-read from X1 and X.
                if (ww > 20000)
                {
                    recalcSize();
                    ww = Math.Abs(X1 - X);
                }
                return ww;
            }
            set
            {
                // Ignored unless resizing is allowed, and the OnlyHeight type blocks width
                // changes. X1 stays on the same side of X as before.
                if (canResize)
                {
                    if (resizeType == eResizeType.OnlyHeight) return;
                    if (X1 > X) X1 = X + value;
                    else X1 = X - value;
                }
            }
        }

        public override void setPosSize(int x, int y, int w, int h)
        {
            // Position is set before size because the PosX and PosY setters keep the current width
            // and height.
            if (!showBorder)
            {
                PosX = x;
                PosY = y;
                Width = w;
                Height = h;
            }
            else
            {
                // penWidth is cast to int before halving: for penWidth 5 the half is 2, so x 10
                // and w 100 become PosX 12 and Width 98.
                int penWidthDiv2 = (int)penWidth / 2;
                PosX = x + penWidthDiv2;
                PosY = y + penWidthDiv2;
                Width = w - penWidthDiv2;
                Height = h - penWidthDiv2;
            }
        }

        public override Ele Copy()
        {
            // Children are copied one by one, with Caption assigned explicitly on each copy, and
            // handed to the constructor together with denom.
            ArrayList a = new ArrayList();
            foreach (Ele e1 in objs)
            {
                Ele e = e1.Copy();
                e.Caption = e1.Caption;
                a.Add(e);
            }
            UserObject g = new UserObject(a, denom);

            g.gprZoomX = this.gprZoomX;
            g.gprZoomY = this.gprZoomY;
            g.IamGroup = this.IamGroup;

            g.OnGrpDClick = this.OnGrpDClick;

            g.OnGrpXRes = this.OnGrpXRes;
            g.OnGrpX1Res = this.OnGrpX1Res;
            g.OnGrpYRes = this.OnGrpYRes;
            g.OnGrpY1Res = this.OnGrpY1Res;

            g.GroupDisplay = this.GroupDisplay;

            g.penColor = this.penColor;
            g.penWidth = this.penWidth;

            g.fillColor = this.fillColor;

            g.filled = this.filled;

            g.dashStyle = this.dashStyle;

            g.alpha = this.alpha;

            g.sonoUnaLinea = this.sonoUnaLinea;

            g.canResize = canResize;
            g.rot = rot;

            g.Rotation = Rotation;

            g.showBorder = showBorder;

            g.UseGradientLineColor = UseGradientLineColor;
            g.GradientAngle = GradientAngle;
            g.GradientLen = GradientLen;
            g.EndAlpha = EndAlpha;
            g.EndColor = EndColor;
            g.EndColorPosition = EndColorPosition;

            g.OnObjChange = this.OnObjChange;

            g.canResize = this.canResize;
            g.resizeType = this.resizeType;
            g.IamGroup = this.IamGroup;
            g.Caption = this.Caption;
            // Pairs children by index, so this relies on the new object holding its children in
            // the same order as the list a built above.
            for (int i = 0; i < objs.Count; i++)
            {
                (g.objs[i] as Ele).CopyFrom(objs[i] as Ele);
            }
            g.objscript = objscript;

            g.condition = this.condition;
            g.Type = Type;
            g.typeParams = this.typeParams;

            return g;
        }

        /// <summary>
        /// In the code shown, read only by the Width and Height setters. OnlyWidth blocks height
        /// changes and OnlyHeight blocks width changes.
        /// </summary>
        private eResizeType resizeType;
        /// <summary>
        /// Тип изменения размера
        /// </summary>
        [Category("Загальний вигляд")]
        [Description("Тип изменения размера \nProportionally-пропорционально, NoProportionally-непропорционально, \nOnlyHeight-только высота, OnlyWidth-только ширина")]
        public eResizeType ResizeType
        {
            set { resizeType = value; }
            get { return resizeType; }
        }

        /// <summary>
        /// Gates both size setters. The constructors start it as false.
        /// </summary>
        private bool canResize;
        /// <summary>
        /// Возможность изменения размеров
        /// </summary>
        [Category("Загальний вигляд")]
        [Description("Возможность изменения размеров")]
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


        private bool rot;
        /// <summary>
        /// Возможность поворота
        /// </summary>
        [Category("Загальний вигляд")]
        [Description("Возможность поворота")]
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

        /// <summary>
        /// These overrides keep the base behaviour unchanged and only hide the properties from the
        /// property grid.
        /// </summary>
        [Browsable(false)]
        public override float GrpZoomX
        {
            get
            {
                return base.GrpZoomX;
            }
            set
            {
                base.GrpZoomX = value;
            }
        }

        [Browsable(false)]
        public override float GrpZoomY
        {
            get
            {
                return base.GrpZoomY;
            }
            set
            {
                base.GrpZoomY = value;
            }
        }

        [Browsable(false)]
        public override GroupDisplay GroupDisplay
        {
            get
            {
                return base.GroupDisplay;
            }
            set
            {
                base.GroupDisplay = value;
            }
        }

        [Browsable(false)]
        public override bool graphPath
        {
            get
            {
                return base.graphPath;
            }
            set
            {
                base.graphPath = value;
            }
        }

        [Browsable(false)]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }
    }
}
