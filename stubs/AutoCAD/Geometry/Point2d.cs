// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }

        public double DistanceTo(Point2d point) => GetVectorTo(point).Length;
        public Vector2d GetVectorTo(Point2d point) => new Vector2d(point.X - X, point.Y - Y);

        public bool IsEqualTo(Point2d point) => DistanceTo(point) <= Tolerance.Global.EqualPoint;

        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);

        public bool Equals(Point2d other) => IsEqualTo(other);
        public override bool Equals(object obj) => obj is Point2d p && IsEqualTo(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => "(" + Fmt.D(X) + "," + Fmt.D(Y) + ")";
    }
}
