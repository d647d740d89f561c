// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices.Extents3d), written for PrilaRen's callers; not AutoCAD.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // An axis-aligned box. As in AutoCAD, new Extents3d() is the box (0,0,0)-(0,0,0),
    // so adding to it always keeps the origin inside.
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }

        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        public void AddPoint(Point3d point)
        {
            MinPoint = new Point3d(System.Math.Min(MinPoint.X, point.X), System.Math.Min(MinPoint.Y, point.Y), System.Math.Min(MinPoint.Z, point.Z));
            MaxPoint = new Point3d(System.Math.Max(MaxPoint.X, point.X), System.Math.Max(MaxPoint.Y, point.Y), System.Math.Max(MaxPoint.Z, point.Z));
        }

        public void AddExtents(Extents3d extents)
        {
            AddPoint(extents.MinPoint);
            AddPoint(extents.MaxPoint);
        }

        // The bounding box of the eight transformed corners.
        public void TransformBy(Matrix3d matrix)
        {
            Point3d a = MinPoint, b = MaxPoint;
            Extents3d result = default(Extents3d);
            for (int i = 0; i < 8; i++)
            {
                var corner = new Point3d((i & 1) == 0 ? a.X : b.X, (i & 2) == 0 ? a.Y : b.Y, (i & 4) == 0 ? a.Z : b.Z).TransformBy(matrix);
                if (i == 0) result = new Extents3d(corner, corner); else result.AddPoint(corner);
            }
            this = result;
        }

        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }
}
