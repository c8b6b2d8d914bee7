using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ARM
{
    /// <summary>
    /// The frame drawn around the selected element, with the handles the editor drags. It takes
    /// the element's pen and fill, so commands made from the frame (extPoints) keep the style.
    /// </summary>
    [Serializable]
    public abstract class AbstractSel
    {
        protected Ele el;
        public Color penColor;
        public Color fillColor;
        public float penWidth;
        public bool filled;
        protected const int hs = 3;

        protected AbstractSel(Ele e)
        {
            el = e;
            if (e != null)
            {
                penColor = e.penColor;
                fillColor = e.fillColor;
                penWidth = e.penWidth;
                filled = e.filled;
            }
        }

        public Ele Element { get { return el; } }

        public int getX() { return Math.Min(el.getX(), el.getX1()); }
        public int getY() { return Math.Min(el.getY(), el.getY1()); }
        public int getX1() { return Math.Max(el.getX(), el.getX1()); }
        public int getY1() { return Math.Max(el.getY(), el.getY1()); }

        public abstract void Draw(Graphics g, int dx, int dy, float zoom);

        /// <summary>
        /// The resize handle (1..8, clockwise from top-left) under the scheme point, or 0.
        /// </summary>
        public virtual int HandleAt(int x, int y, float zoom)
        {
            if (el == null || !el.canResize) return 0;
            int t = (int)Math.Ceiling((hs + 2) / zoom);
            Point[] h = Handles();
            for (int i = 0; i < h.Length; i++)
                if (Math.Abs(h[i].X - x) <= t && Math.Abs(h[i].Y - y) <= t) return i + 1;
            return 0;
        }

        protected Point[] Handles()
        {
            int x0 = getX(), y0 = getY(), x1 = getX1(), y1 = getY1();
            int xm = (x0 + x1) / 2, ym = (y0 + y1) / 2;
            return new Point[] { new Point(x0, y0), new Point(xm, y0), new Point(x1, y0), new Point(x1, ym),
                new Point(x1, y1), new Point(xm, y1), new Point(x0, y1), new Point(x0, ym) };
        }

        protected static void DrawHandle(Graphics g, float x, float y, bool full)
        {
            RectangleF r = new RectangleF(x - hs, y - hs, 2 * hs, 2 * hs);
            g.FillRectangle(full ? Brushes.Black : Brushes.White, r);
            g.DrawRectangle(Pens.Black, r.X, r.Y, r.Width, r.Height);
        }

        protected void DrawFrame(Graphics g, int dx, int dy, float zoom)
        {
            using (Pen p = new Pen(Color.Blue, 1))
            {
                p.DashStyle = DashStyle.Dash;
                g.DrawRectangle(p, (getX() + dx) * zoom, (getY() + dy) * zoom, (getX1() - getX()) * zoom, (getY1() - getY()) * zoom);
            }
        }
    }

    /// <summary>
    /// A dashed frame with eight resize handles (none when the element cannot be resized).
    /// </summary>
    [Serializable]
    public class SelRect : AbstractSel
    {
        public SelRect(Ele e)
            : base(e)
        {
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            if (el == null) return;
            DrawFrame(g, dx, dy, zoom);
            if (!el.canResize) return;
            foreach (Point p in Handles())
                DrawHandle(g, (p.X + dx) * zoom, (p.Y + dy) * zoom, false);
        }
    }

    /// <summary>
    /// The frame of a PointSet: a handle on each point (black when selected) and a round handle in
    /// the middle of each segment for inserting a point there.
    /// </summary>
    [Serializable]
    public class SelPoly : AbstractSel
    {
        private List<Point> creation = new List<Point>();
        private int index;
        private PointWr newPoint;

        public SelPoly(Ele e)
            : base(e)
        {
            if (e is PointSet) reCreateCreationHandles((PointSet)e);
        }

        private PointSet Ps { get { return el as PointSet; } }

        public void reCreateCreationHandles(PointSet ps)
        {
            el = ps;
            creation.Clear();
            int n = ps.points.Count;
            for (int i = 1; i < n + (ps.Closed ? 1 : 0); i++)
            {
                PointWr a = (PointWr)ps.points[i - 1], b = (PointWr)ps.points[i % n];
                creation.Add(new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2));
            }
        }

        public ArrayList getSelPoints()
        {
            ArrayList a = new ArrayList();
            if (Ps != null)
                foreach (PointWr p in Ps.points) if (p.selected) a.Add(p);
            return a;
        }

        /// <summary>
        /// 1 + the place in points where the new point goes; 0 when no creation handle was hit.
        /// </summary>
        public int getIndex() { return index; }

        public PointWr getNewPoint() { return newPoint; }

        /// <summary>
        /// Marks what lies under the scheme point: a point (toggled, or alone without toggle) or
        /// a creation handle. Returns false when nothing is there.
        /// </summary>
        public bool TouchAt(int x, int y, float zoom, bool toggle)
        {
            index = 0;
            newPoint = null;
            if (Ps == null) return false;
            int t = (int)Math.Ceiling((hs + 2) / zoom);
            foreach (PointWr p in Ps.points)
                if (Math.Abs(Ps.X + p.X - x) <= t && Math.Abs(Ps.Y + p.Y - y) <= t)
                {
                    if (toggle) p.selected = !p.selected;
                    else if (!p.selected) { foreach (PointWr q in Ps.points) q.selected = false; p.selected = true; }
                    return true;
                }
            for (int i = 0; i < creation.Count; i++)
                if (Math.Abs(Ps.X + creation[i].X - x) <= t && Math.Abs(Ps.Y + creation[i].Y - y) <= t)
                {
                    index = i + 2;
                    newPoint = new PointWr(creation[i]);
                    return true;
                }
            return false;
        }

        public void movePoints(int dx, int dy)
        {
            if (Ps == null) return;
            foreach (PointWr p in Ps.points)
                if (p.selected) { p.X += dx; p.Y += dy; }
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            if (Ps == null) return;
            DrawFrame(g, dx, dy, zoom);
            foreach (PointWr p in Ps.points)
                DrawHandle(g, (Ps.X + p.X + dx) * zoom, (Ps.Y + p.Y + dy) * zoom, p.selected);
            foreach (Point c in creation)
                g.DrawEllipse(Pens.Blue, (Ps.X + c.X + dx) * zoom - hs, (Ps.Y + c.Y + dy) * zoom - hs, 2 * hs, 2 * hs);
        }
    }

    /// <summary>
    /// Where a Graph can get a new point: in the middle of an arc, or beside an end point.
    /// </summary>
    [Serializable]
    public class NewPointHandle
    {
        private readonly PointWr point;
        private readonly GrArc arc;
        private readonly PointWr real;

        public NewPointHandle(PointWr p, GrArc a, PointWr r)
        {
            point = p;
            arc = a;
            real = r;
        }

        public PointWr getPoint() { return point; }
        public GrArc getArc() { return arc; }
        public PointWr getRealPoint() { return real; }
    }

    /// <summary>
    /// The frame of a Graph: handles on its points, a handle in the middle of every arc and one
    /// beside every end point (a point with a single arc) for growing the net from there.
    /// </summary>
    [Serializable]
    public class SelGraph : AbstractSel
    {
        private List<NewPointHandle> creation = new List<NewPointHandle>();
        private NewPointHandle current;
        private int index;

        public SelGraph(Ele e)
            : base(e)
        {
            if (e is Graph) reCreateCreationHandles((Graph)e);
        }

        private Graph Gr { get { return el as Graph; } }

        public void reCreateCreationHandles(Graph gr)
        {
            el = gr;
            creation.Clear();
            foreach (GrArc a in gr.arcs)
                creation.Add(new NewPointHandle(new PointWr((a.start.X + a.end.X) / 2, (a.start.Y + a.end.Y) / 2), a, null));
            foreach (PointWr p in gr.points)
            {
                GrArc only = null;
                int n = 0;
                foreach (GrArc a in gr.arcs) if (a.start == p || a.end == p) { n++; only = a; }
                if (n == 1)
                {
                    PointWr o = only.start == p ? only.end : only.start;
                    creation.Add(new NewPointHandle(new PointWr(p.X + Math.Sign(p.X - o.X) * 10, p.Y + Math.Sign(p.Y - o.Y) * 10), null, p));
                }
            }
        }

        public ArrayList getSelPoints()
        {
            ArrayList a = new ArrayList();
            if (Gr != null)
                foreach (PointWr p in Gr.points) if (p.selected) a.Add(p);
            return a;
        }

        public int getIndex() { return index; }

        public NewPointHandle getNewPointHandle() { return current; }

        /// <summary>
        /// Marks the point or creation handle under the scheme point, as SelPoly.TouchAt does.
        /// </summary>
        public bool TouchAt(int x, int y, float zoom, bool toggle)
        {
            current = null;
            index = 0;
            if (Gr == null) return false;
            int t = (int)Math.Ceiling((hs + 2) / zoom);
            foreach (PointWr p in Gr.points)
                if (Math.Abs(Gr.X + p.X - x) <= t && Math.Abs(Gr.Y + p.Y - y) <= t)
                {
                    if (toggle) p.selected = !p.selected;
                    else if (!p.selected) { foreach (PointWr q in Gr.points) q.selected = false; p.selected = true; }
                    return true;
                }
            foreach (NewPointHandle h in creation)
            {
                PointWr p = h.getPoint();
                if (Math.Abs(Gr.X + p.X - x) <= t && Math.Abs(Gr.Y + p.Y - y) <= t)
                {
                    current = h;
                    index = h.getArc() != null ? Gr.points.IndexOf(h.getArc().end) + 1 : 1;
                    if (index < 1) index = 1;
                    return true;
                }
            }
            return false;
        }

        public void movePoints(int dx, int dy)
        {
            if (Gr == null) return;
            foreach (PointWr p in Gr.points)
                if (p.selected) { p.X += dx; p.Y += dy; }
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            if (Gr == null) return;
            DrawFrame(g, dx, dy, zoom);
            foreach (PointWr p in Gr.points)
                DrawHandle(g, (Gr.X + p.X + dx) * zoom, (Gr.Y + p.Y + dy) * zoom, p.selected);
            foreach (NewPointHandle h in creation)
                g.DrawEllipse(Pens.Blue, (Gr.X + h.getPoint().X + dx) * zoom - hs, (Gr.Y + h.getPoint().Y + dy) * zoom - hs, 2 * hs, 2 * hs);
        }
    }
}
