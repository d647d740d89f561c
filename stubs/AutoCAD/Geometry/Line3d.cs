// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    // An unbounded line through a point, with a unit direction.
    public class Line3d
    {
        public Line3d(Point3d point1, Point3d point2) : this(point1, point2 - point1) { }

        public Line3d(Point3d point, Vector3d vector)
        {
            if (vector.IsZeroLength()) throw new ArgumentException("A line needs two distinct points or a non-zero direction.");
            PointOnLine = point;
            Direction = vector.GetNormal();
        }

        public Point3d PointOnLine { get; }
        public Vector3d Direction { get; }
    }
}
