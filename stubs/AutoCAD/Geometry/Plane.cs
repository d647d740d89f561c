// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public class Plane
    {
        // The world XY plane.
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }

        public Plane(Point3d origin, Vector3d normal)
        {
            if (normal.IsZeroLength()) throw new ArgumentException("A plane needs a non-zero normal.", nameof(normal));
            PointOnPlane = origin;
            Normal = normal.GetNormal();
        }

        public Vector3d Normal { get; }
        public Point3d PointOnPlane { get; }

        // The plane's axes by the arbitrary axis algorithm (as for DXF entity coordinate systems).
        internal CoordinateSystem3d GetCoordinateSystem()
        {
            var n = Normal;
            const double limit = 1.0 / 64;
            var x = (Math.Abs(n.X) < limit && Math.Abs(n.Y) < limit ? Vector3d.YAxis : Vector3d.ZAxis).CrossProduct(n).GetNormal();
            var y = n.CrossProduct(x).GetNormal();
            return new CoordinateSystem3d(PointOnPlane, x, y, n);
        }
    }
}
