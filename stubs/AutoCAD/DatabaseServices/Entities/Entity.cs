// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices.Entity), written for PrilaRen's callers; not AutoCAD.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum LineWeight
    {
        ByLayer = -1, ByBlock = -2, ByLineWeightDefault = -3,
        LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13, LineWeight015 = 15, LineWeight018 = 18,
        LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35, LineWeight040 = 40, LineWeight050 = 50,
        LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70, LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100,
        LineWeight106 = 106, LineWeight120 = 120, LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211
    }

    public enum Intersect { OnBothOperands = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }

    // Plane geometry the entities share: entities lie in planes parallel to world XY here.
    internal static class Geo
    {
        public static Extents3d Box(params Point3d[] points)
        {
            var x = new Extents3d(points[0], points[0]);
            foreach (var p in points) x.AddPoint(p);
            return x;
        }

        // The box around the entities that have extents; false when none has.
        public static bool Union(IEnumerable<Entity> entities, out Extents3d extents)
        {
            bool any = false;
            extents = new Extents3d();
            foreach (var e in entities)
            {
                Extents3d x;
                if (e.IsErased) continue;
                try { x = e.GeometricExtents; }
                catch (Runtime.Exception) { continue; }
                if (any) extents.AddExtents(x); else extents = x;
                any = true;
            }
            return any;
        }

        // Angle of a vector in the XY plane, 0 to 2π.
        public static double Angle(Vector3d v)
        {
            double a = Math.Atan2(v.Y, v.X);
            return a < 0 ? a + 2 * Math.PI : a;
        }

        public static double Normalize(double angle)
        {
            angle %= 2 * Math.PI;
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        // How much a transform scales lengths in the XY plane.
        public static double Scale(Matrix3d m) { return Vector3d.XAxis.TransformBy(m).Length; }

        // Whether a transform turns the XY plane over (a mirror).
        public static bool Flips(Matrix3d m)
        {
            return Vector3d.XAxis.TransformBy(m).CrossProduct(Vector3d.YAxis.TransformBy(m)).Z < 0;
        }
    }

    public abstract class Entity : DBObject
    {
        string layer;
        ObjectId layerId;

        // The layer by name or by id; an entity added without one goes on the drawing's current layer.
        public string Layer
        {
            get { return layerId.IsValid ? ((LayerTableRecord)layerId.Target).Name : layer ?? "0"; }
            set
            {
                if (Database == null) { layer = value; layerId = ObjectId.Null; return; }
                var lt = (LayerTable)Database.LayerTableId.Target;
                if (!lt.Has(value)) throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, "no layer " + value);
                layerId = lt[value];
            }
        }
        public ObjectId LayerId
        {
            get { return layerId; }
            set { layerId = value; layer = null; }
        }
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public int ColorIndex
        {
            get { return Color.ColorIndex; }
            set { Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        }
        public string Linetype { get; set; } = "ByLayer";
        public ObjectId LinetypeId { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public bool Visible { get; set; } = true;
        public bool Highlighted { get; private set; }
        public void Highlight() { Highlighted = true; }
        // Redraws the entity; nothing is shown here.
        public void Draw() { }

        // Layer, colour, linetype, lineweight and visibility of another entity.
        public void SetPropertiesFrom(Entity entity)
        {
            layer = entity.layer;
            layerId = entity.layerId;
            Color = entity.Color;
            Linetype = entity.Linetype;
            LinetypeId = entity.LinetypeId;
            LineWeight = entity.LineWeight;
            Visible = entity.Visible;
        }

        internal virtual void OnAppended()
        {
            if (layerId.IsNull) Layer = layer ?? ((LayerTableRecord)Database.Clayer.Target).Name;
        }

        public abstract void TransformBy(Matrix3d transform);

        // The DXF type name that selection filters match (code 0).
        internal abstract string DxfName { get; }
        // The entity's own point that code 10 of a filter matches: insert position, centre or start point.
        internal abstract Point3d? FilterPoint { get; }

        public virtual Extents3d GeometricExtents { get { throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "no extents"); } }

        // Distance from a world point, for picking: to the curve itself, or to the extents of anything else.
        internal virtual double DistanceTo(Point3d p)
        {
            var x = GeometricExtents;
            double dx = Math.Max(0, Math.Max(x.MinPoint.X - p.X, p.X - x.MaxPoint.X));
            double dy = Math.Max(0, Math.Max(x.MinPoint.Y - p.Y, p.Y - x.MaxPoint.Y));
            return Math.Sqrt(dx * dx + dy * dy);
        }

        // Adds to points where the two meet: curves by their pieces (a line extended is unbounded, an arc its circle, an open
        // polyline its end segments), block references by their definition's entities placed; other entities meet nothing.
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            var found = new List<Point3d>();
            var others = Pieces(entityPointer, intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth);
            foreach (var s in Pieces(this, intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth))
                foreach (var t in others) Seg.Cross(s, t, found);
            foreach (var p in found) points.Add(p);
        }

        static List<Seg> Pieces(Entity e, bool extend)
        {
            var c = e as Curve;
            if (c != null) return c.Segs(extend);
            var list = new List<Seg>();
            var br = e as BlockReference;
            if (br != null)
                foreach (var inner in ((BlockTableRecord)br.BlockTableRecord.GetObject(OpenMode.ForRead)).entities)
                    if (!inner.IsErased) list.AddRange(Pieces(inner.GetTransformedCopy(br.BlockTransform), false));
            return list;
        }

        public Entity GetTransformedCopy(Matrix3d transform)
        {
            var copy = (Entity)Clone();
            copy.TransformBy(transform);
            return copy;
        }
    }
}
