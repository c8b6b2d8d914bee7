/*
 * Bundles child elements into one element whose box is the union of theirs, and forwards move,
 * resize, draw, load, start and stop to every child. A resize runs in two steps. First, redim
 * places each child's four edges from the start boxes recorded by the last endMoveRedim. Then
 * endMoveRedim folds the size ratio into the group zoom factors and has the children record their
 * new positions. Drawing either draws the children in turn or merges their outlines into one
 * filled figure, rotated about the box centre when an angle is set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace ARM
{
    /// <summary>
    /// Elements joined into one. The box is the union of the children; moving the group moves
    /// them, and resizing it places each child edge by its OnGrp*Res (Resize: scaled, Move: kept
    /// at its distance from the group edge on its side, Nothing: left where it was).
    /// </summary>
    [Serializable]
    public class Group : Ele
    {
        /// <summary>
        /// Each foreach over this list casts to Ele, so anything else stored here throws when the
        /// group is processed.
        /// </summary>
        public ArrayList objs = new ArrayList();
        public bool IamGroup = true;
        /// <summary>
        /// Starts at 1 and is multiplied by the size ratio at each finished resize, so it reflects
        /// all resizes together.
        /// </summary>
        public float gprZoomX = 1f;
        public float gprZoomY = 1f;
        public string typeParams = "";
        private GroupDisplay groupDisplay = GroupDisplay.Default;
        private bool usePath;
        private string onGrpDClick = "";

        public Group()
        {
            rot = true;
        }

        public Group(ArrayList a)
            : this()
        {
            if (a != null)
                foreach (Ele e in a)
                {
                    // Children enter the group unselected; only the group itself is marked
                    // selected below.
                    e.Selected = false;
                    objs.Add(e);
                }
            // The box must cover the children before endMoveRedim records it as the start box.
            recalcSize();
            Selected = true;
            endMoveRedim();
        }

        /// <summary>
        /// Returns a new array on each call, so changing the array does not change objs.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public Ele[] Objs { get { return (Ele[])objs.ToArray(typeof(Ele)); } }

        [Category("Загальний вигляд"), Description("Кут повороту")]
        public int Rotation { get { return _rotation; } set { _rotation = value; } }

        [Category("Група"), Description("Масштаб групи по осі X")]
        public virtual float GrpZoomX { get { return gprZoomX; } set { gprZoomX = value; } }

        [Category("Група"), Description("Масштаб групи по осі Y")]
        public virtual float GrpZoomY { get { return gprZoomY; } set { gprZoomY = value; } }

        [Category("Група"), Description("Спосіб поєднання контурів (при graphPath)")]
        public virtual GroupDisplay GroupDisplay { get { return groupDisplay; } set { groupDisplay = value; } }

        [Category("Група"), Description("Малювати групу як один контур із заливкою групи")]
        public virtual bool graphPath { get { return usePath; } set { usePath = value; } }

        [Category("Скрипти (поведінка)"), Description("Скрипт подвійного натискання на групу")]
        public string OnGrpDClick { get { return onGrpDClick; } set { onGrpDClick = value; } }

        public override bool AmIaGroup() { return IamGroup; }

        public override ArrayList deGroup()
        {
            ArrayList a = new ArrayList();
            foreach (Ele e in objs)
            {
                // Each child takes the group's owner and records its current position, so it can
                // be handled on its own right away.
                e.owner = owner;
                e.Selected = false;
                e.endMoveRedim();
                a.Add(e);
            }
            return a;
        }

        /// <summary>
        /// The box becomes the union of the children's boxes.
        /// </summary>
        public void recalcSize()
        {
            // An empty group keeps its previous box.
            if (objs == null || objs.Count == 0) return;
            int x0 = int.MaxValue, y0 = int.MaxValue, x1 = int.MinValue, y1 = int.MinValue;
            foreach (Ele e in objs)
            {
                // Both corners of each child are compared, so a child whose X1 lies left of its X
                // still counts correctly.
                x0 = Math.Min(x0, Math.Min(e.getX(), e.getX1()));
                y0 = Math.Min(y0, Math.Min(e.getY(), e.getY1()));
                x1 = Math.Max(x1, Math.Max(e.getX(), e.getX1()));
                y1 = Math.Max(y1, Math.Max(e.getY(), e.getY1()));
            }
            X = x0; Y = y0; X1 = x1; Y1 = y1;
        }

        public override void endMoveRedim()
        {
            if (objs != null)
            {
                // For example, a start width of 100 finished at 200 doubles gprZoomX. A zero start
                // width or zero new width leaves the factor unchanged.
                if (startX1 != startX && X1 != X && startX1 - startX != 0)
                    gprZoomX *= (float)(X1 - X) / (startX1 - startX);
                if (startY1 != startY && Y1 != Y && startY1 - startY != 0)
                    gprZoomY *= (float)(Y1 - Y) / (startY1 - startY);
                // Children record their new positions before the group's own base call.
                foreach (Ele e in objs) e.endMoveRedim();
            }
            base.endMoveRedim();
        }

        public override void move(int dx, int dy)
        {
            base.move(dx, dy);
            // Children move by the same offset as the group's box.
            foreach (Ele e in objs) e.move(dx, dy);
        }

        public override void redim(int dx, int dy, int side)
        {
            base.redim(dx, dy, side);
            // Same ratio as for the zoom: new size over start size, or 1 when the start size is
            // zero.
            float sx = startX1 != startX ? (float)(X1 - X) / (startX1 - startX) : 1f;
            float sy = startY1 != startY ? (float)(Y1 - Y) / (startY1 - startY) : 1f;
            foreach (Ele e in objs)
            {
                // Each of the child's four edges is worked out separately from its start edge and
                // the group's start and current edges on that axis.
                int nx = Edge(e.OnGrpXRes, e.startX, startX, startX1, X, X1, sx, true);
                int nx1 = Edge(e.OnGrpX1Res, e.startX1, startX, startX1, X, X1, sx, false);
                int ny = Edge(e.OnGrpYRes, e.startY, startY, startY1, Y, Y1, sy, true);
                int ny1 = Edge(e.OnGrpY1Res, e.startY1, startY, startY1, Y, Y1, sy, false);
                ResizeChild(e, nx, ny, nx1, ny1);
            }
        }

        /// <summary>
        /// Nothing keeps the child's start edge. Move keeps the distance to the group's matching
        /// edge: left/top edges are measured from n0, right/bottom edges from n1. Any other mode
        /// scales the offset from the group's low edge. For example, group 0..100 resized to 0..200
        /// with a child edge at 30: scaling gives 60, Move on a low edge gives 30, and Move on a
        /// high edge gives 200-(100-30)=130.
        /// </summary>
        private static int Edge(OnGroupResize mode, int v, int s0, int s1, int n0, int n1, float k, bool low)
        {
            switch (mode)
            {
                case OnGroupResize.Nothing: return v;
                case OnGroupResize.Move: return low ? n0 + (v - s0) : n1 - (s1 - v);
                default: return n0 + (int)Math.Round((v - s0) * k);
            }
        }

        private static void ResizeChild(Ele e, int nx, int ny, int nx1, int ny1)
        {
            // A nested group is reset to its start box and then fitted through ScaleTo, so its own
            // children are placed by their own edge rules rather than just stretched.
            if (e is Group)
            {
                Group g = (Group)e;
                g.X = g.startX; g.Y = g.startY; g.X1 = g.startX1; g.Y1 = g.startY1;
                g.ScaleTo(nx, ny, nx1, ny1);
            }
            else if (e is PointSet)
                ((PointSet)e).ScaleTo(nx, ny, nx1, ny1);
            else
            {
                // Other elements take the four computed edges directly.
                e.X = nx; e.Y = ny; e.X1 = nx1; e.Y1 = ny1;
            }
        }

        /// <summary>
        /// Places the group's start box at the given corners, children following.
        /// </summary>
        internal void ScaleTo(int nx, int ny, int nx1, int ny1)
        {
            // Saved and restored around the call, so a group that normally cannot resize, or
            // resizes only proportionally, can still be fitted to any box here.
            bool cr = canResize;
            eResizeType rt = resizeType;
            canResize = true;
            resizeType = eResizeType.NoProportionally;
            // The offsets are taken from the start far corner, so the size comes from the start
            // box and not from any earlier partial resize.
            redim(nx1 - startX1, ny1 - startY1, 5);
            canResize = cr;
            resizeType = rt;
            // The resized group is then shifted so its near corner lands on (nx, ny), and every
            // descendant shifts by the same amount.
            int ddx = nx - X, ddy = ny - Y;
            X += ddx; Y += ddy; X1 += ddx; Y1 += ddy;
            foreach (Ele e in objs) ShiftNow(e, ddx, ddy);
        }

        private static void ShiftNow(Ele e, int ddx, int ddy)
        {
            e.X += ddx; e.Y += ddy; e.X1 += ddx; e.Y1 += ddy;
            // Recurses, so children of nested groups at any depth move too.
            if (e is Group) foreach (Ele c in ((Group)e).objs) ShiftNow(c, ddx, ddy);
        }

        public override void Fit2grid(int gridsize)
        {
            // A grid size of 0 or 1 leaves the group where it is.
            if (gridsize <= 1) return;
            endMoveRedim();
            // Only the top-left corner is snapped, and the whole group moves without resizing. For
            // example, X=23 with grid 10 becomes 20, a move of -3.
            int nx = (int)Math.Round((double)X / gridsize) * gridsize;
            int ny = (int)Math.Round((double)Y / gridsize) * gridsize;
            move(nx - X, ny - Y);
            endMoveRedim();
        }

        public override void Rotate90(bool clockwise)
        {
            // Only the angle changes; children are not moved, and the rotation is applied when
            // drawing. The angle stays in 0..359: rotating 0 anticlockwise gives
            // ((-90)%360+360)%360 = 270.
            _rotation = ((_rotation + (clockwise ? 90 : -90)) % 360 + 360) % 360;
        }

        public override void AddGp(GraphicsPath gp, int dx, int dy, float zoom)
        {
            foreach (Ele e in objs) e.AddGp(gp, dx, dy, zoom);
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            GraphicsState st = null;
            // Rotates about the box centre: move the centre to the origin, rotate, then move back.
            // The saved state is restored once the children are drawn.
            if (_rotation != 0)
            {
                st = g.Save();
                g.TranslateTransform((X + X1) / 2f * zoom + dx * zoom, (Y + Y1) / 2f * zoom + dy * zoom);
                g.RotateTransform(_rotation);
                g.TranslateTransform(-((X + X1) / 2f + dx) * zoom, -((Y + Y1) / 2f + dy) * zoom);
            }
            if (usePath)
                DrawAsPath(g, dx, dy, zoom);
            else
                foreach (Ele e in objs)
                    if (e.Visible || !e.active) e.Draw(g, dx, dy, zoom);
            if (st != null) g.Restore(st);
            // Drawn after the transform is restored, so the selection frame is not rotated.
            if (Selected)
            {
                using (Pen p = new Pen(Trasparency(Color.Red, 120), 1))
                {
                    p.DashStyle = DashStyle.Dash;
                    g.DrawRectangle(p, (X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom);
                }
            }
        }

        /// <summary>
        /// The children's outlines as one figure, combined as GroupDisplay says, filled and drawn
        /// with the group's own pen and brush.
        /// </summary>
        private void DrawAsPath(Graphics g, int dx, int dy, float zoom)
        {
            Brush brush = getBrush(dx, dy, zoom);
            using (Pen p = new Pen(penColor, scaledPenWidth(zoom)))
            {
                p.DashStyle = dashStyle;
                // Default puts all outlines into one winding-mode path, so overlapping children
                // are filled as one area. The outline is stroked when showBorder is set or when
                // there is no brush.
                if (groupDisplay == GroupDisplay.Default)
                {
                    using (GraphicsPath gp = new GraphicsPath(FillMode.Winding))
                    {
                        AddGp(gp, dx, dy, zoom);
                        if (brush != null) g.FillPath(brush, gp);
                        if (showBorder || brush == null) g.DrawPath(p, gp);
                    }
                }
                else
                {
                    Region rg = null;
                    foreach (Ele e in objs)
                    {
                        using (GraphicsPath gp = new GraphicsPath())
                        {
                            e.AddGp(gp, dx, dy, zoom);
                            // The first child's outline starts the region. Each later outline is
                            // intersected, xored or, in any other mode, excluded, so for Exclude
                            // the order of objs decides which shape is cut from which.
                            if (rg == null) rg = new Region(gp);
                            else if (groupDisplay == GroupDisplay.Intersect) rg.Intersect(gp);
                            else if (groupDisplay == GroupDisplay.Xor) rg.Xor(gp);
                            else rg.Exclude(gp);
                        }
                    }
                    if (rg != null)
                    {
                        // With no brush, the region is filled in the pen colour.
                        g.FillRegion(brush ?? new SolidBrush(penColor), rg);
                        rg.Dispose();
                    }
                }
            }
            if (brush != null) brush.Dispose();
        }

        /// <summary>
        /// The state of the group's own signal over its children: a dotted box while the value is
        /// unknown, a triangle on a channel fault.
        /// </summary>
        public void DrawState(Graphics g, int dx, int dy, float zoom)
        {
            // An inactive group draws no state.
            if (!active) return;
            if (unState)
                using (Pen p = new Pen(Trasparency(Color.Red, 120), 1))
                {
                    p.DashStyle = DashStyle.Dot;
                    g.DrawRectangle(p, (X + dx) * zoom, (Y + dy) * zoom, (X1 - X) * zoom, (Y1 - Y) * zoom);
                }
            // The triangle appears when any of the three signal ids is set and its status is
            // Error.
            if ((id > 0 && sigStatus == eSignalStatus.Error) || (idTS > 0 && sigTS_Status == eSignalStatus.Error) || (idTI > 0 && sigTI_Status == eSignalStatus.Error))
                DrawTriangle(g, new Rectangle((int)((X + dx) * zoom), (int)((Y + dy) * zoom), (int)(10 * zoom), (int)(10 * zoom)), 0, Brushes.DarkOrange);
        }

        public override bool contains(int x, int y)
        {
            // The whole box hits, including empty space between children.
            return x >= Math.Min(X, X1) && x <= Math.Max(X, X1) && y >= Math.Min(Y, Y1) && y <= Math.Max(Y, Y1);
        }

        public override Ele Copy()
        {
            ArrayList a = new ArrayList();
            foreach (Ele e1 in objs)
            {
                Ele e = e1.Copy();
                // The caption is copied explicitly onto each child copy.
                e.Caption = e1.Caption;
                a.Add(e);
            }
            // The constructor deselects the copied children and sets the box from them; the
            // group's own settings are copied over afterwards.
            Group g = new Group(a);
            copyStdProp(this, g);
            g.objs = a;
            g.gprZoomX = gprZoomX;
            g.gprZoomY = gprZoomY;
            g.groupDisplay = groupDisplay;
            g.usePath = usePath;
            g.IamGroup = IamGroup;
            g.onGrpDClick = onGrpDClick;
            g.typeParams = typeParams;
            g.Selected = Selected;
            return g;
        }

        public override void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
            Group src = ele as Group;
            // Children are updated pairwise only when both groups have the same number of them;
            // otherwise only the group's own properties are taken.
            if (src != null && src.objs.Count == objs.Count)
                for (int i = 0; i < objs.Count; i++)
                    (objs[i] as Ele).CopyFrom(src.objs[i] as Ele);
        }

        public override void AfterLoad()
        {
            base.AfterLoad();
            foreach (Ele e in objs)
            {
                // The owner is assigned before AfterLoad so each child has it during its own
                // loading.
                e.owner = owner;
                e.AfterLoad();
                e.endMoveRedim();
            }
        }

        public override void OnStart(DM datamodule)
        {
            // The group starts before its children; OnStop below stops the children first.
            base.OnStart(datamodule);
            foreach (Ele e in objs)
            {
                e.owner = owner;
                e.OnStart(datamodule);
            }
        }

        public override void OnStop()
        {
            foreach (Ele e in objs) e.OnStop();
            base.OnStop();
        }

        /// <summary>
        /// Takes the newest time and any pending refresh of the children.
        /// </summary>
        internal void CollectState()
        {
            foreach (Ele e in objs)
            {
                // Depth first, so nested groups pull up their children's times before this level
                // compares. A child with a newer lastDt hands that time to the group and flags a
                // refresh.
                if (e is Group) ((Group)e).CollectState();
                if (e.lastDt > lastDt) { lastDt = e.lastDt; needRefresh = true; }
            }
        }
    }
}
