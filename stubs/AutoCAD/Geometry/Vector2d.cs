// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector2d : IEquatable<Vector2d>
    {
        public Vector2d(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }

        public double Length => Math.Sqrt(X * X + Y * Y);

        // Angle from the X axis, counter-clockwise, in [0, 2pi).
        public double Angle
        {
            get
            {
                double a = Math.Atan2(Y, X);
                if (a < 0) a += 2 * Math.PI;
                return a >= 2 * Math.PI ? 0 : a;
            }
        }

        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;

        // Unsigned angle between the two vectors, in [0, pi].
        public double GetAngleTo(Vector2d vector) => Math.Atan2(Math.Abs(X * vector.Y - Y * vector.X), DotProduct(vector));

        public bool IsEqualTo(Vector2d vector) => IsEqualTo(vector, Tolerance.Global);
        public bool IsEqualTo(Vector2d vector, Tolerance tolerance) => (this - vector).Length <= tolerance.EqualVector;

        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);

        public bool Equals(Vector2d other) => IsEqualTo(other);
        public override bool Equals(object obj) => obj is Vector2d v && IsEqualTo(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => "(" + Fmt.D(X) + "," + Fmt.D(Y) + ")";
    }
}
