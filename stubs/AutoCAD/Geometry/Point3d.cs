// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        // The point of the plane at the plane coordinates (u, v).
        public Point3d(Plane plane, Point2d point)
        {
            var cs = plane.GetCoordinateSystem();
            var p = cs.Origin + cs.Xaxis * point.X + cs.Yaxis * point.Y;
            X = p.X; Y = p.Y; Z = p.Z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public double DistanceTo(Point3d point) => GetVectorTo(point).Length;
        public Vector3d GetVectorTo(Point3d point) => new Vector3d(point.X - X, point.Y - Y, point.Z - Z);
        public Point3d TransformBy(Matrix3d matrix) => matrix.Apply(this);
        public Point3d RotateBy(double angle, Vector3d axis, Point3d center) => TransformBy(Matrix3d.Rotation(angle, axis, center));

        public bool IsEqualTo(Point3d point) => IsEqualTo(point, Tolerance.Global);
        public bool IsEqualTo(Point3d point, Tolerance tolerance) => DistanceTo(point) <= tolerance.EqualPoint;

        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.IsEqualTo(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.IsEqualTo(b);

        public bool Equals(Point3d other) => IsEqualTo(other);
        public override bool Equals(object obj) => obj is Point3d p && IsEqualTo(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => "(" + Fmt.D(X) + "," + Fmt.D(Y) + "," + Fmt.D(Z) + ")";
    }

    internal static class Fmt
    {
        internal static string D(double d) => d.ToString(CultureInfo.InvariantCulture);
    }
}
