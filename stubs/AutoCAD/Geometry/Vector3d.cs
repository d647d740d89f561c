// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public Vector3d GetNormal()
        {
            double len = Length;
            return len == 0 ? this : this / len;
        }

        public Vector3d DivideBy(double value) => this / value;
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        // Unsigned angle between the two vectors, in [0, pi].
        public double GetAngleTo(Vector3d vector) => Math.Atan2(CrossProduct(vector).Length, DotProduct(vector));

        // Angle from this vector to the other, counter-clockwise about the reference vector, in [0, 2pi).
        public double GetAngleTo(Vector3d vector, Vector3d referenceVector)
        {
            double angle = GetAngleTo(vector);
            if (CrossProduct(vector).DotProduct(referenceVector) < 0) angle = 2 * Math.PI - angle;
            return angle >= 2 * Math.PI ? 0 : angle;
        }

        public Vector3d RotateBy(double angle, Vector3d axis) => TransformBy(Matrix3d.Rotation(angle, axis, Point3d.Origin));
        public Vector3d TransformBy(Matrix3d matrix) => matrix.Apply(this);

        public bool IsZeroLength() => IsZeroLength(Tolerance.Global);
        public bool IsZeroLength(Tolerance tolerance) => Length <= tolerance.EqualVector;
        public bool IsEqualTo(Vector3d vector) => IsEqualTo(vector, Tolerance.Global);
        public bool IsEqualTo(Vector3d vector, Tolerance tolerance) => (this - vector).Length <= tolerance.EqualVector;

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        public static Vector3d operator /(Vector3d v, double d) => new Vector3d(v.X / d, v.Y / d, v.Z / d);
        public static bool operator ==(Vector3d a, Vector3d b) => a.IsEqualTo(b);
        public static bool operator !=(Vector3d a, Vector3d b) => !a.IsEqualTo(b);

        public bool Equals(Vector3d other) => IsEqualTo(other);
        public override bool Equals(object obj) => obj is Vector3d v && IsEqualTo(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => "(" + Fmt.D(X) + "," + Fmt.D(Y) + "," + Fmt.D(Z) + ")";
    }
}
