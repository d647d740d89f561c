// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    // The arc from startPoint through pointOnArc to endPoint: its centre, radius and Normal.
    public class CircularArc3d
    {
        public CircularArc3d(Point3d startPoint, Point3d pointOnArc, Point3d endPoint)
        {
            var u = pointOnArc - startPoint;
            var v = endPoint - startPoint;
            var w = u.CrossProduct(v);
            double w2 = w.DotProduct(w);
            if (w2 <= 1e-24 * u.DotProduct(u) * v.DotProduct(v) || w.IsZeroLength())
                throw new ArgumentException("The three points of an arc must not lie on one line.");
            Center = startPoint + (w.CrossProduct(u) * v.DotProduct(v) + v.CrossProduct(w) * u.DotProduct(u)) / (2 * w2);
            Radius = Center.DistanceTo(startPoint);
            Normal = w.GetNormal();
        }

        public Point3d Center { get; }
        public double Radius { get; }
        public Vector3d Normal { get; }
    }
}
