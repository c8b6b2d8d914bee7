/*
 * Models shapes drawn through a list of points stored relative to the element's X,Y. The box
 * X..X1, Y..Y1 is kept tight around those points by Normalize. After a move or resize ends,
 * endMoveRedim snapshots the points in startPts. Later redim or ScaleTo calls rescale that
 * snapshot to the new box, so repeated drags don't compound rounding. AddGp builds the
 * GraphicsPath that both Draw and contains use; subclasses change only the fill (getFill) or the
 * line ends (DrawCaps). ElementLink instead rebuilds its points from the two linked elements each
 * time it is drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ARM
{
    /// <summary>
    /// A point of a polyline or graph, relative to the element's (X,Y).
    /// </summary>
    [Serializable]
    public class PointWr
    {
        public int X;
        public int Y;
        /// <summary>
        /// Set or cleared only through Select and DeSelect on the owning PointSet.
        /// </summary>
        public bool selected;

        public PointWr(int x, int y)
        {
            X = x;
            Y = y;
        }

        public PointWr(Point p)
            : this(p.X, p.Y)
        {
        }

        /// <summary>
        /// Builds a new Point on each read, so changing the result leaves this object unchanged.
        /// </summary>
        public Point point { get { return new Point(X, Y); } }
    }

    /// <summary>
    /// A polyline or polygon through points kept relative to (X,Y): open or Closed, straight or
    /// Curved. The box is kept around the points; resizing scales them.
    /// </summary>
    [Serializable]
    public class PointSet : Ele
    {
        /// <summary>
        /// Holds PointWr items only; each use casts them back from object.
        /// </summary>
        public ArrayList points = new ArrayList();
        private bool curved;
        private bool closed;
        /// <summary>
        /// Point positions captured at the last endMoveRedim and used as the base for scaling. It
        /// is not serialized, so it stays null after loading until endMoveRedim runs again.
        /// </summary>
        [NonSerialized] private Point[] startPts;

        public PointSet()
        {
            rot = false;
        }

        public PointSet(int x, int y, int x1, int y1, ArrayList aa)
            : this()
        {
            X = x;
            Y = y;
            X1 = x1;
            Y1 = y1;
            // The caller's PointWr objects are added as they are, so Normalize below also shifts
            // the objects in aa.
            if (aa != null)
                foreach (PointWr p in aa) points.Add(p);
            Normalize();
            Selected = true;
            endMoveRedim();
        }

        [Category(" "), Description("Ламана")]
        public string ObjectType { get { return "Polyline"; } }

        [Category("Загальний вигляд"), Description("Згладжена лінія")]
        public bool Curved { get { return curved; } set { curved = value; } }

        [Category("Загальний вигляд"), Description("Замкнена фігура")]
        public bool Closed { get { return closed; } set { closed = value; } }

        /// <summary>
        /// Moves the origin to the top-left of the points, so the box fits them.
        /// </summary>
        public void Normalize()
        {
            if (points.Count == 0) return;
            // Example: with X=100, Y=100 and points (5,8) and (15,2), the minimum is (5,2) and the
            // maximum is (15,8). The points become (0,6) and (10,0), X,Y becomes 105,102 and X1,Y1
            // becomes 115,108.
            int minx = int.MaxValue, miny = int.MaxValue, maxx = int.MinValue, maxy = int.MinValue;
            foreach (PointWr p in points)
            {
                minx = Math.Min(minx, p.X); miny = Math.Min(miny, p.Y);
                maxx = Math.Max(maxx, p.X); maxy = Math.Max(maxy, p.Y);
            }
            foreach (PointWr p in points)
            {
                p.X -= minx;
                p.Y -= miny;
            }
            X += minx;
            Y += miny;
            // The Math.Max with 1 keeps the box at least one unit wide and high for a single point
            // or a straight horizontal or vertical run.
            X1 = X + Math.Max(1, maxx - minx);
            Y1 = Y + Math.Max(1, maxy - miny);
        }

        public ArrayList getRealPosPoints()
        {
            ArrayList a = new ArrayList();
            foreach (PointWr p in points) a.Add(new PointWr(X + p.X, Y + p.Y));
            return a;
        }

        protected PointF[] ScreenPoints(int dx, int dy, float zoom)
        {
            PointF[] pts = new PointF[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                PointWr p = (PointWr)points[i];
                pts[i] = new PointF((X + p.X + dx) * zoom, (Y + p.Y + dy) * zoom);
            }
            return pts;
        }

        /// <summary>
        /// Mirrors the points inside the box, horizontally (x) and/or vertically (y).
        /// </summary>
        public void CommitMirror(bool x, bool y)
        {
            // Reflects inside the current box. For example, with width 10 a point at x=2 moves to
            // 8. The snapshot is then retaken so a later resize starts from the mirrored shape.
            int w = X1 - X, h = Y1 - Y;
            foreach (PointWr p in points)
            {
                if (x) p.X = w - p.X;
                if (y) p.Y = h - p.Y;
            }
            endMoveRedim();
        }

        public override void endMoveRedim()
        {
            base.endMoveRedim();
            startPts = new Point[points.Count];
            for (int i = 0; i < points.Count; i++) startPts[i] = ((PointWr)points[i]).point;
        }

        public override void redim(int dx, int dy, int side)
        {
            // The base call changes the box; the points are then refitted to it from the snapshot.
            base.redim(dx, dy, side);
            ScalePoints();
        }

        internal void ScaleTo(int nx, int ny, int nx1, int ny1)
        {
            X = nx; Y = ny; X1 = nx1; Y1 = ny1;
            ScalePoints();
        }

        private void ScalePoints()
        {
            // Scaling is skipped when no snapshot exists yet, or when points were added or removed
            // since the snapshot was taken.
            if (startPts == null || startPts.Length != points.Count) return;
            // The factor is the new width over the width recorded at the snapshot. For example, 20
            // over 10 gives 2, so a start x of 3 becomes 6. A zero start width uses 1, which
            // avoids dividing by zero.
            float sx = startX1 != startX ? (float)(X1 - X) / (startX1 - startX) : 1f;
            float sy = startY1 != startY ? (float)(Y1 - Y) / (startY1 - startY) : 1f;
            for (int i = 0; i < points.Count; i++)
            {
                PointWr p = (PointWr)points[i];
                p.X = (int)Math.Round(startPts[i].X * sx);
                p.Y = (int)Math.Round(startPts[i].Y * sy);
            }
        }

        public override void Select(int sx, int sy, int ex, int ey)
        {
            // Each point's absolute position is tested against the inclusive rectangle. Points
            // outside it are deselected instead of being left as they were.
            foreach (PointWr p in points)
                p.selected = X + p.X >= sx && X + p.X <= ex && Y + p.Y >= sy && Y + p.Y <= ey;
        }

        public override void DeSelect()
        {
            foreach (PointWr p in points) p.selected = false;
        }

        public override bool contains(int x, int y)
        {
            if (points.Count == 0) return base.contains(x, y);
            // Closed or filled figures with three or more points also hit anywhere inside. The
            // path is built at zoom 1 with no offset, so it is in the same coordinates as x,y.
            if ((closed || filled) && points.Count > 2)
                using (GraphicsPath gp = new GraphicsPath())
                {
                    AddGp(gp, 0, 0, 1f);
                    if (gp.IsVisible(x, y)) return true;
                }
            // The hit tolerance grows with the pen; for example, a pen width of 10 gives 6.
            float tol = Math.Max(3f, penWidth / 2 + 1);
            // Open figures test the segments from point 0 to the last point. Closed figures make
            // one more pass, where i % Count joins the last point back to the first.
            for (int i = 1; i < points.Count + (closed ? 1 : 0); i++)
            {
                PointWr a = (PointWr)points[i - 1], b = (PointWr)points[i % points.Count];
                if (DistToSegment(x, y, X + a.X, Y + a.Y, X + b.X, Y + b.Y) <= tol) return true;
            }
            // With a single point the loop does not run, so the hit test falls back to the
            // distance from that point.
            return points.Count == 1 && DistToSegment(x, y, X, Y, X, Y) <= tol;
        }

        public override void AddGp(GraphicsPath gp, int dx, int dy, float zoom)
        {
            PointF[] pts = ScreenPoints(dx, dy, zoom);
            // Fewer than two points add nothing. StartFigure keeps this figure separate from
            // others already in a shared path.
            if (pts.Length < 2) return;
            gp.StartFigure();
            // Curves need more than two points; two points are always joined by a straight line.
            if (curved && pts.Length > 2)
            {
                if (closed) gp.AddClosedCurve(pts); else gp.AddCurve(pts);
            }
            else
            {
                if (closed) gp.AddPolygon(pts); else gp.AddLines(pts);
            }
        }

        protected virtual Brush getFill(GraphicsPath gp, int dx, int dy, float zoom)
        {
            return getBrush(dx, dy, zoom);
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            if (points.Count < 2) return;
            using (GraphicsPath gp = new GraphicsPath())
            using (Pen p = new Pen(penColor, scaledPenWidth(zoom)))
            {
                AddGp(gp, dx, dy, zoom);
                p.DashStyle = dashStyle;
                p.LineJoin = LineJoin.Round;
                // A selected shape is drawn with a translucent red pen one unit wider.
                if (Selected)
                {
                    p.Color = Trasparency(Color.Red, 120);
                    p.Width = p.Width + 1;
                }
                DrawCaps(p);
                // Only closed figures are filled, and only when getFill returns a brush. The brush
                // is disposed right after filling. The outline is then drawn only when showBorder
                // is set or the shape is selected.
                Brush b = closed ? getFill(gp, dx, dy, zoom) : null;
                if (b != null)
                {
                    g.FillPath(b, gp);
                    b.Dispose();
                    if (showBorder || Selected) g.DrawPath(p, gp);
                }
                else
                    g.DrawPath(p, gp);
            }
        }

        /// <summary>
        /// Empty hook called before drawing so subclasses can set line caps on the pen.
        /// </summary>
        protected virtual void DrawCaps(Pen p)
        {
        }

        public override Ele Copy()
        {
            PointSet c = (PointSet)base.Copy();
            // The copy gets its own PointWr objects, so editing its points leaves the original
            // unchanged. The snapshot is then taken for the copy.
            c.points = new ArrayList();
            foreach (PointWr p in points) c.points.Add(new PointWr(p.X, p.Y));
            c.Selected = true;
            c.endMoveRedim();
            return c;
        }

        public override void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
            PointSet src = ele as PointSet;
            // When ele is not a PointSet, only the standard properties are copied; points, curved
            // and closed stay as they were.
            if (src != null)
            {
                points = new ArrayList();
                foreach (PointWr p in src.points) points.Add(new PointWr(p.X, p.Y));
                curved = src.curved;
                closed = src.closed;
                endMoveRedim();
            }
        }

        public override void AfterLoad()
        {
            base.AfterLoad();
            // A deserialized object can arrive without a points list; an empty list keeps every
            // loop here working.
            if (points == null) points = new ArrayList();
        }
    }

    /// <summary>
    /// A closed three-point figure.
    /// </summary>
    [Serializable]
    public class Triangle : PointSet
    {
        public Triangle() { Closed = true; }

        public Triangle(int x, int y, int x1, int y1, ArrayList aa)
            : base(x, y, x1, y1, aa)
        {
            Closed = true;
        }
    }

    /// <summary>
    /// A point set whose fill runs from fillColor at the centre to EndColor at the points.
    /// </summary>
    [Serializable]
    public class PointColorSet : PointSet
    {
        public PointColorSet() { Closed = true; }

        public PointColorSet(int x, int y, int x1, int y1, ArrayList aa)
            : base(x, y, x1, y1, aa)
        {
            Closed = true;
        }

        protected override Brush getFill(GraphicsPath gp, int dx, int dy, float zoom)
        {
            // Returning null makes Draw skip the fill and draw only the outline.
            if (!filled || gp.PointCount < 3) return null;
            PathGradientBrush b = new PathGradientBrush(gp);
            // Both transparencies are passed in as 255 minus the stored alpha.
            b.CenterColor = Trasparency(fillColor, 255 - alpha);
            b.SurroundColors = new Color[] { Trasparency(EndColor, 255 - EndAlpha) };
            return b;
        }
    }

    /// <summary>
    /// A link from Parent to Son: a line from the centre of one to the centre of the other through
    /// UserPoints (scheme coordinates), with an arrow at Son.
    /// </summary>
    [Serializable]
    public class ElementLink : PointSet
    {
        private Ele parent;
        private Ele son;
        /// <summary>
        /// Bend points in scheme coordinates; Follow places them between the two centres in list
        /// order.
        /// </summary>
        public List<PointWr> UserPoints = new List<PointWr>();

        public ElementLink()
        {
        }

        public ElementLink(Ele trg, Ele src)
        {
            son = trg;
            parent = src;
            Selected = true;
            Follow();
        }

        [Browsable(false)]
        public Ele Parent { get { return parent; } }

        [Browsable(false)]
        public Ele Son { get { return son; } }

        /// <summary>
        /// Rebuilds the points from the two ends and the user points.
        /// </summary>
        private void Follow()
        {
            // Both ends are null after the parameterless constructor, so the points stay as they
            // were until both ends are set.
            if (parent == null || son == null) return;
            points = new ArrayList();
            // X,Y are zeroed so the points below are absolute; Normalize then moves the origin to
            // their top-left corner. Each centre uses integer halving; for example, a parent
            // spanning 10..30 gives 20.
            X = 0; Y = 0;
            points.Add(new PointWr((parent.getX() + parent.getX1()) / 2, (parent.getY() + parent.getY1()) / 2));
            foreach (PointWr p in UserPoints) points.Add(new PointWr(p.X, p.Y));
            points.Add(new PointWr((son.getX() + son.getX1()) / 2, (son.getY() + son.getY1()) / 2));
            Normalize();
            // This calls PointSet's endMoveRedim directly, because this class's own override calls
            // Follow again.
            base.endMoveRedim();
        }

        public override void endMoveRedim()
        {
            Follow();
            base.endMoveRedim();
        }

        /// <summary>
        /// Moves and resizes are ignored, because the link's position comes only from its ends and
        /// UserPoints.
        /// </summary>
        public override void move(int dx, int dy)
        {
        }

        public override void redim(int dx, int dy, int side)
        {
        }

        protected override void DrawCaps(Pen p)
        {
            p.CustomEndCap = new AdjustableArrowCap(4, 5);
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            // The points are rebuilt on every paint, so the link follows its ends when they move.
            Follow();
            base.Draw(g, dx, dy, zoom);
        }

        public override Ele Copy()
        {
            ElementLink l = (ElementLink)base.Copy();
            // UserPoints is copied into new objects so that the two links do not share bend
            // points.
            l.UserPoints = new List<PointWr>();
            foreach (PointWr p in UserPoints) l.UserPoints.Add(new PointWr(p.X, p.Y));
            return l;
        }
    }
}
