// Stand-in for AutoCAD's managed API (the Editor's selections), written for PrilaRen's callers; not AutoCAD.
// Selections are computed from the model-space entities: windows and polygons by the entities' extents
// (crossing = touches, and a curve only where it lies in or crosses the edges; window = inside), fence by
// intersection. An empty result has status Error.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        // The pick box of "select object": how far from a picked point an entity may be, in drawing units.
        public const double PickBox = 3.0;
        ObjectId[] previous = new ObjectId[0];
        ObjectId[] implied = new ObjectId[0];

        PromptSelectionResult Result(IEnumerable<Entity> found, SelectionFilter filter)
        {
            var ids = found.Where(e => filter == null || filter.Matches(e)).Select(e => e.ObjectId).ToArray();
            if (ids.Length == 0) return new PromptSelectionResult(PromptStatus.Error, null);
            previous = ids;
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        static bool Extents(Entity e, out Extents3d ext)
        {
            try { ext = e.GeometricExtents; return true; }
            catch (Runtime.Exception) { ext = new Extents3d(); return false; }
        }

        // Window corners, given in the current UCS, as a world box in the XY plane.
        void Box(Point3d p1, Point3d p2, out Point2d min, out Point2d max)
        {
            var a = p1.TransformBy(ucs);
            var b = p2.TransformBy(ucs);
            min = new Point2d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));
            max = new Point2d(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        static bool Inside(Extents3d ext, Point2d min, Point2d max)
        {
            return ext.MinPoint.X >= min.X && ext.MinPoint.Y >= min.Y && ext.MaxPoint.X <= max.X && ext.MaxPoint.Y <= max.Y;
        }

        static bool Touches(Extents3d ext, Point2d min, Point2d max)
        {
            return ext.MinPoint.X <= max.X && ext.MaxPoint.X >= min.X && ext.MinPoint.Y <= max.Y && ext.MaxPoint.Y >= min.Y;
        }

        IEnumerable<Entity> Entities() { return Db.ModelSpaceEntities().Where(e => e.Visible); }

        public PromptSelectionResult SelectAll() { return SelectAll(null); }
        public PromptSelectionResult SelectAll(SelectionFilter filter) { return Result(Db.ModelSpaceEntities(), filter); }

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2) { return SelectCrossingWindow(pt1, pt2, null); }
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            Point2d min, max; Box(pt1, pt2, out min, out max);
            var poly = new List<Point2d> { min, new Point2d(max.X, min.Y), max, new Point2d(min.X, max.Y) };
            // Entities are tested across the whole model space, on screen or not, whereas
            // AutoCAD's window and crossing selections find only objects inside the current view.
            return Result(Entities().Where(e => { Extents3d x; return Extents(e, out x) && Touches(x, min, max) && Enters(e, poly); }), filter);
        }

        // A curve is taken only where a point of it lies inside the polygon or it crosses an edge, seen in plan.
        static bool Enters(Entity e, List<Point2d> poly)
        {
            var c = e as Curve;
            if (c == null) return true;
            Func<Point3d, Point3d> flat = p => new Point3d(p.X, p.Y, 0);
            var segs = c.Segs().ConvertAll(s => s.IsArc ? Seg.Arc(flat(s.C), s.R, s.A0, s.Sweep, 0, 1) : Seg.Line(flat(s.A), flat(s.B), 0, 1));
            if (InPolygon(poly, segs[0].A.X, segs[0].A.Y)) return true;
            var found = new List<Point3d>();
            for (int i = 0; i < poly.Count; i++)
            {
                var edge = Seg.Line(new Point3d(poly[i].X, poly[i].Y, 0), new Point3d(poly[(i + 1) % poly.Count].X, poly[(i + 1) % poly.Count].Y, 0), 0, 1);
                foreach (var s in segs) Seg.Cross(s, edge, found);
            }
            return found.Count > 0;
        }

        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2) { return SelectWindow(pt1, pt2, null); }
        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            Point2d min, max; Box(pt1, pt2, out min, out max);
            return Result(Entities().Where(e => { Extents3d x; return Extents(e, out x) && Inside(x, min, max); }), filter);
        }

        static bool Crosses(Entity e, Point3d a, Point3d b)
        {
            if (a.IsEqualTo(b)) return false;
            var pts = new Point3dCollection();
            using (var edge = new Line(a, b)) e.IntersectWith(edge, Intersect.OnBothOperands, pts, IntPtr.Zero, IntPtr.Zero);
            return pts.Count > 0;
        }

        static double Side(Point2d a, Point2d b, Point2d c) { return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X); }
        static bool SegmentsCross(Point2d a, Point2d b, Point2d c, Point2d d)
        {
            return Side(a, b, c) * Side(a, b, d) <= 0 && Side(c, d, a) * Side(c, d, b) <= 0;
        }

        static List<Point2d> World2d(Point3dCollection polygon, Matrix3d ucs)
        {
            var list = new List<Point2d>();
            foreach (Point3d p in polygon) { var w = p.TransformBy(ucs); list.Add(new Point2d(w.X, w.Y)); }
            return list;
        }

        static bool InPolygon(List<Point2d> poly, double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].Y > y) != (poly[j].Y > y) && x < (poly[j].X - poly[i].X) * (y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            return inside;
        }

        static bool BoxInPolygon(List<Point2d> poly, Extents3d x)
        {
            return InPolygon(poly, x.MinPoint.X, x.MinPoint.Y) && InPolygon(poly, x.MaxPoint.X, x.MinPoint.Y)
                && InPolygon(poly, x.MaxPoint.X, x.MaxPoint.Y) && InPolygon(poly, x.MinPoint.X, x.MaxPoint.Y);
        }

        public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon) { return SelectWindowPolygon(polygon, null); }
        public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon, SelectionFilter filter)
        {
            var poly = World2d(polygon, ucs);
            // The entity's extents box, not its geometry, must lie in the polygon: a diagonal line
            // whose two ends lie inside a triangle is left out here when a corner of its box falls
            // outside the triangle, while AutoCAD's window polygon would take it.
            return Result(Entities().Where(e => { Extents3d x; return Extents(e, out x) && BoxInPolygon(poly, x); }), filter);
        }

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon) { return SelectCrossingPolygon(polygon, null); }
        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter)
        {
            var poly = World2d(polygon, ucs);
            return Result(Entities().Where(e =>
            {
                Extents3d x;
                if (!Extents(e, out x)) return false;
                var box = new[] { new Point2d(x.MinPoint.X, x.MinPoint.Y), new Point2d(x.MaxPoint.X, x.MinPoint.Y), new Point2d(x.MaxPoint.X, x.MaxPoint.Y), new Point2d(x.MinPoint.X, x.MaxPoint.Y) };
                if (box.Any(c => InPolygon(poly, c.X, c.Y))) return true;
                if (poly.Any(p => p.X >= x.MinPoint.X && p.X <= x.MaxPoint.X && p.Y >= x.MinPoint.Y && p.Y <= x.MaxPoint.Y)) return true;
                for (int i = 0; i < poly.Count; i++)
                    for (int j = 0; j < 4; j++)
                        if (SegmentsCross(poly[i], poly[(i + 1) % poly.Count], box[j], box[(j + 1) % 4])) return true;
                return false;
            }).Where(e => Enters(e, poly)), filter);
        }

        public PromptSelectionResult SelectFence(Point3dCollection fence) { return SelectFence(fence, null); }
        public PromptSelectionResult SelectFence(Point3dCollection fence, SelectionFilter filter)
        {
            var pts = fence.Cast<Point3d>().Select(p => p.TransformBy(ucs)).ToList();
            return Result(Entities().Where(e => Enumerable.Range(0, Math.Max(0, pts.Count - 1)).Any(i => Crosses(e, pts[i], pts[i + 1]))), filter);
        }

        public PromptSelectionResult SelectLast()
        {
            var last = Db.ModelSpaceEntities().LastOrDefault();
            return Result(last == null ? new Entity[0] : new[] { last }, null);
        }

        public PromptSelectionResult SelectPrevious()
        {
            return Result(previous.Where(i => i.IsValid && !i.IsErased).Select(i => (Entity)i.GetObject(OpenMode.ForRead)), null);
        }

        public PromptSelectionResult SelectImplied()
        {
            var found = implied.Where(i => i.IsValid && !i.IsErased).Select(i => (Entity)i.GetObject(OpenMode.ForRead)).ToArray();
            if (found.Length == 0) return new PromptSelectionResult(PromptStatus.Error, null);
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(found.Select(e => e.ObjectId)));
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects) { implied = selectedObjects ?? new ObjectId[0]; }

        // "ALL", or two corners "x1,y1 x2,y2" of a crossing window; the filter applies.
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) { return GetSelection(options, null); }
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            while (true)
            {
                string a = Ask(options.MessageForAdding);
                if (a == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
                if (a.Length == 0) return new PromptSelectionResult(PromptStatus.Error, null);
                if (a.Equals("ALL", StringComparison.OrdinalIgnoreCase)) return SelectAll(filter);
                var parts = a.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Point3d p1, p2;
                if (parts.Length == 2 && TryParsePoint(parts[0], out p1) && TryParsePoint(parts[1], out p2))
                    return SelectCrossingWindow(p1, p2, filter);
                Console.WriteLine("Invalid selection.");
            }
        }

        // "select object": the nearest entity of the allowed classes within the pick box of the point.
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var r = AskPoint(options.Text, options.Keywords);
                // Enter is None where the options allow it, and Error otherwise, as AutoCAD answers it.
                if (r.Status == PromptStatus.None && !options.AllowNone) return new PromptEntityResult(PromptStatus.Error, ObjectId.Null, r.Value);
                if (r.Status != PromptStatus.OK) return new PromptEntityResult(r.Status, ObjectId.Null, r.Value);
                var p = r.Value.TransformBy(ucs);
                Entity best = null;
                // The pick box here is a fixed distance in drawing units, unlike AutoCAD, whose
                // PICKBOX is measured in screen pixels, so its reach in the drawing depends on the
                // zoom.
                double bestDistance = PickBox;
                foreach (var e in Entities().Where(options.Allows))
                {
                    double d;
                    try { d = e.DistanceTo(p); } catch (Runtime.Exception) { continue; }
                    if (d <= bestDistance) { best = e; bestDistance = d; }
                }
                if (best != null) return new PromptEntityResult(PromptStatus.OK, best.ObjectId, p);
                Console.WriteLine("Nothing selected.");
            }
        }
    }
}
