/*
 * Models a drawable net of points joined by arcs inside an element whose origin is (X,Y), with
 * each point stored relative to that origin. The constructor chains the given points in order,
 * then Fit moves the origin to the points' top-left corner and sets the box. After that,
 * endMoveRedim records the point positions that redim scales from during a resize. Hit testing
 * measures the distance to each arc, drawing strokes every arc and can mark branch points, and
 * Copy rebuilds the arcs against fresh point objects.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ARM
{
    /// <summary>
    /// An edge of a Graph between two of its points.
    /// </summary>
    [Serializable]
    public class GrArc
    {
        /// <summary>
        /// Arcs refer to the same PointWr objects held in points, so changing a point moves the end
        /// of every arc that uses it.
        /// </summary>
        public PointWr start;
        public PointWr end;

        public GrArc(PointWr s, PointWr e)
        {
            start = s;
            end = e;
        }
    }

    /// <summary>
    /// Points (relative to (X,Y)) joined by arcs: a net of lines, such as a bus with branches.
    /// New points given to the constructor are chained in their order.
    /// </summary>
    [Serializable]
    public class Graph : Ele
    {
        public ArrayList points = new ArrayList();
        public ArrayList arcs = new ArrayList();
        /// <summary>
        /// Relative point positions recorded by endMoveRedim. The field is not serialized, so after
        /// loading it stays null until endMoveRedim runs, and until then redim changes only the
        /// box.
        /// </summary>
        [NonSerialized] private Point[] startPts;

        public Graph()
        {
            rot = false;
        }

        public Graph(int x, int y, int x1, int y1, ArrayList aa)
            : this()
        {
            X = x;
            Y = y;
            X1 = x1;
            Y1 = y1;
            if (aa != null)
                foreach (PointWr p in aa)
                {
                    // Each point is joined to the one before it, so points a, b, c give arcs a-b
                    // and b-c; a single point gives no arc.
                    if (points.Count > 0) arcs.Add(new GrArc((PointWr)points[points.Count - 1], p));
                    points.Add(p);
                }
            Fit();
            Selected = true;
            endMoveRedim();
        }

        [Category(" "), Description("Граф")]
        public string ObjectType { get { return "Graph"; } }

        public void addArc(PointWr p1, PointWr p2)
        {
            // The duplicate check works in both directions and compares references, not
            // coordinates, so two distinct points at the same spot still get an arc.
            foreach (GrArc a in arcs)
                if ((a.start == p1 && a.end == p2) || (a.start == p2 && a.end == p1)) return;
            arcs.Add(new GrArc(p1, p2));
        }

        public void delArcs(PointWr p)
        {
            // Walks backwards so that RemoveAt does not shift entries that are still to be
            // checked.
            for (int i = arcs.Count - 1; i >= 0; i--)
            {
                GrArc a = (GrArc)arcs[i];
                if (a.start == p || a.end == p) arcs.RemoveAt(i);
            }
        }

        /// <summary>
        /// Keeps the box around the points.
        /// </summary>
        public void Fit()
        {
            // With no points the box is left as it was.
            if (points.Count == 0) return;
            int minx = int.MaxValue, miny = int.MaxValue, maxx = int.MinValue, maxy = int.MinValue;
            foreach (PointWr p in points)
            {
                minx = Math.Min(minx, p.X); miny = Math.Min(miny, p.Y);
                maxx = Math.Max(maxx, p.X); maxy = Math.Max(maxy, p.Y);
            }
            // Subtracting the minimum from every point and adding it to the origin keeps absolute
            // positions unchanged. For example, points (5,7) and (15,2) with X=100 become (0,5)
            // and (10,0), and X becomes 105.
            foreach (PointWr p in points) { p.X -= minx; p.Y -= miny; }
            X += minx; Y += miny;
            // At least 1, so a single point or a straight horizontal or vertical run still has a
            // box that is not zero wide or high.
            X1 = X + Math.Max(1, maxx - minx);
            Y1 = Y + Math.Max(1, maxy - miny);
        }

        public override void endMoveRedim()
        {
            base.endMoveRedim();
            startPts = new Point[points.Count];
            // Taken after base.endMoveRedim, so the box and the point snapshot describe the same
            // moment.
            for (int i = 0; i < points.Count; i++) startPts[i] = ((PointWr)points[i]).point;
        }

        public override void redim(int dx, int dy, int side)
        {
            base.redim(dx, dy, side);
            // If points were added or removed since the last snapshot, the points are left
            // unscaled and only the box changes.
            if (startPts == null || startPts.Length != points.Count) return;
            // The factor is the new size over the start size. A box 100 wide stretched to 150
            // gives sx = 1.5, so a point at x 40 moves to 60. A zero start width keeps the factor
            // at 1 and avoids a division by zero.
            float sx = startX1 != startX ? (float)(X1 - X) / (startX1 - startX) : 1f;
            float sy = startY1 != startY ? (float)(Y1 - Y) / (startY1 - startY) : 1f;
            for (int i = 0; i < points.Count; i++)
            {
                ((PointWr)points[i]).X = (int)Math.Round(startPts[i].X * sx);
                ((PointWr)points[i]).Y = (int)Math.Round(startPts[i].Y * sy);
            }
        }

        public override void Select(int sx, int sy, int ex, int ey)
        {
            // A point is selected only when its absolute position lies inside the rectangle; every
            // other point is deselected.
            foreach (PointWr p in points)
                p.selected = X + p.X >= sx && X + p.X <= ex && Y + p.Y >= sy && Y + p.Y <= ey;
        }

        public override void DeSelect()
        {
            foreach (PointWr p in points) p.selected = false;
        }

        public override bool contains(int x, int y)
        {
            // The tolerance is at least 3 units and grows with the pen: width 10 gives 6.
            float tol = Math.Max(3f, penWidth / 2 + 1);
            foreach (GrArc a in arcs)
                if (DistToSegment(x, y, X + a.start.X, Y + a.start.Y, X + a.end.X, Y + a.end.Y) <= tol) return true;
            return false;
        }

        public override void AddGp(GraphicsPath gp, int dx, int dy, float zoom)
        {
            foreach (GrArc a in arcs)
            {
                gp.StartFigure();
                gp.AddLine((X + a.start.X + dx) * zoom, (Y + a.start.Y + dy) * zoom, (X + a.end.X + dx) * zoom, (Y + a.end.Y + dy) * zoom);
            }
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            // A selected graph is drawn in translucent red, one unit wider than its own pen.
            using (Pen p = new Pen(Selected ? Trasparency(Color.Red, 120) : penColor, scaledPenWidth(zoom) + (Selected ? 1 : 0)))
            {
                p.DashStyle = dashStyle;
                p.StartCap = LineCap.Round;
                p.EndCap = LineCap.Round;
                foreach (GrArc a in arcs)
                    g.DrawLine(p, (X + a.start.X + dx) * zoom, (Y + a.start.Y + dy) * zoom, (X + a.end.X + dx) * zoom, (Y + a.end.Y + dy) * zoom);
            }
            // When filled is set, the fill colour marks branch points with dots whose radius is at
            // least 2.
            if (filled)
                using (SolidBrush b = new SolidBrush(Trasparency(fillColor, 255 - alpha)))
                {
                    float r = Math.Max(2f, penWidth * zoom);
                    foreach (PointWr pt in points)
                    {
                        // Counts the arcs touching this point. Only counts above 2 are marked, so
                        // line ends and simple bends get no dot.
                        int n = 0;
                        foreach (GrArc a in arcs) if (a.start == pt || a.end == pt) n++;
                        if (n > 2) g.FillEllipse(b, (X + pt.X + dx) * zoom - r, (Y + pt.Y + dy) * zoom - r, 2 * r, 2 * r);
                    }
                }
        }

        public override Ele Copy()
        {
            Graph c = (Graph)base.Copy();
            c.points = new ArrayList();
            c.arcs = new ArrayList();
            // Maps each old point to its copy so that copied arcs attach to the new points, and a
            // junction shared by several arcs stays one shared point.
            Hashtable map = new Hashtable();
            foreach (PointWr p in points)
            {
                PointWr n = new PointWr(p.X, p.Y);
                map[p] = n;
                c.points.Add(n);
            }
            // An arc is copied only when both of its ends are among the copied points.
            foreach (GrArc a in arcs)
                if (map.Contains(a.start) && map.Contains(a.end))
                    c.arcs.Add(new GrArc((PointWr)map[a.start], (PointWr)map[a.end]));
            c.Selected = true;
            c.endMoveRedim();
            return c;
        }

        public override void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
            Graph src = ele as Graph;
            if (src != null)
            {
                // Copying the source first gives this graph its own point and arc objects instead
                // of sharing the source's.
                Graph c = (Graph)src.Copy();
                points = c.points;
                arcs = c.arcs;
                endMoveRedim();
            }
        }
    }
}
