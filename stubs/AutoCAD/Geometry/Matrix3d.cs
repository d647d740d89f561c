// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    // A 4x4 matrix acting on column vectors: a * b applies b first, then a.
    // The elements are never changed after construction; a default(Matrix3d) acts as the identity.
    public struct Matrix3d
    {
        private readonly double[] m; // row-major, m[row * 4 + col]

        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16) throw new ArgumentException("A Matrix3d needs 16 values.", nameof(data));
            m = (double[])data.Clone();
        }

        public double this[int row, int column] => m == null ? (row == column ? 1 : 0) : m[row * 4 + column];

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        // Columns x, y, z, translation o.
        private static Matrix3d FromColumns(Vector3d x, Vector3d y, Vector3d z, Vector3d o) => new Matrix3d(new[]
        {
            x.X, y.X, z.X, o.X,
            x.Y, y.Y, z.Y, o.Y,
            x.Z, y.Z, z.Z, o.Z,
            0, 0, 0, 1.0
        });

        public static Matrix3d Displacement(Vector3d vector) => FromColumns(Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, vector);

        public static Matrix3d Scaling(double scaleAll, Point3d center)
        {
            var c = center - Point3d.Origin;
            return FromColumns(Vector3d.XAxis * scaleAll, Vector3d.YAxis * scaleAll, Vector3d.ZAxis * scaleAll, c - c * scaleAll);
        }

        // Rotation by angle (radians, counter-clockwise looking down the axis) about the line through center.
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            if (axis.IsZeroLength()) throw new ArgumentException("The rotation axis has zero length.", nameof(axis));
            var k = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            Vector3d Rot(Vector3d v) => v * c + k.CrossProduct(v) * s + k * (k.DotProduct(v) * t);
            var x = Rot(Vector3d.XAxis);
            var y = Rot(Vector3d.YAxis);
            var z = Rot(Vector3d.ZAxis);
            var o = center - Point3d.Origin;
            return FromColumns(x, y, z, o - Rot(o));
        }

        // Reflection through a line: every point goes to the point opposite it across the line
        // (in space this is a half turn about the line).
        public static Matrix3d Mirroring(Line3d line)
        {
            var d = line.Direction;
            var q = line.PointOnLine - Point3d.Origin;
            Vector3d Lin(Vector3d v) => d * (2 * d.DotProduct(v)) - v;
            return FromColumns(Lin(Vector3d.XAxis), Lin(Vector3d.YAxis), Lin(Vector3d.ZAxis), (q - d * q.DotProduct(d)) * 2);
        }

        // The plane's own coordinates (the arbitrary axis algorithm for a normal alone) to world coordinates.
        public static Matrix3d PlaneToWorld(Vector3d normal) => PlaneToWorld(new Plane(Point3d.Origin, normal));

        public static Matrix3d PlaneToWorld(Plane plane)
        {
            var cs = plane.GetCoordinateSystem();
            return FromColumns(cs.Xaxis, cs.Yaxis, cs.Zaxis, cs.Origin - Point3d.Origin);
        }

        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
                                                     Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            var from = FromColumns(fromXAxis, fromYAxis, fromZAxis, fromOrigin - Point3d.Origin);
            var to = FromColumns(toXAxis, toYAxis, toZAxis, toOrigin - Point3d.Origin);
            return to * from.Inverse();
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i * 4 + j] = s;
                }
            return new Matrix3d(r);
        }

        // Gauss-Jordan elimination with partial pivoting.
        public Matrix3d Inverse()
        {
            var a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++) a[i, j] = this[i, j];
                a[i, 4 + i] = 1;
            }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
                if (Math.Abs(a[pivot, col]) < 1e-300) throw new InvalidOperationException("The matrix is singular and has no inverse.");
                if (pivot != col)
                    for (int j = 0; j < 8; j++) { var t = a[col, j]; a[col, j] = a[pivot, j]; a[pivot, j] = t; }
                double p = a[col, col];
                for (int j = 0; j < 8; j++) a[col, j] /= p;
                for (int r = 0; r < 4; r++)
                {
                    if (r == col || a[r, col] == 0) continue;
                    double f = a[r, col];
                    for (int j = 0; j < 8; j++) a[r, j] -= f * a[col, j];
                }
            }
            var res = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) res[i * 4 + j] = a[i, 4 + j];
            return new Matrix3d(res);
        }

        internal Point3d Apply(Point3d p)
        {
            double x = this[0, 0] * p.X + this[0, 1] * p.Y + this[0, 2] * p.Z + this[0, 3];
            double y = this[1, 0] * p.X + this[1, 1] * p.Y + this[1, 2] * p.Z + this[1, 3];
            double z = this[2, 0] * p.X + this[2, 1] * p.Y + this[2, 2] * p.Z + this[2, 3];
            double w = this[3, 0] * p.X + this[3, 1] * p.Y + this[3, 2] * p.Z + this[3, 3];
            return w == 1 || w == 0 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }

        internal Vector3d Apply(Vector3d v) => new Vector3d(
            this[0, 0] * v.X + this[0, 1] * v.Y + this[0, 2] * v.Z,
            this[1, 0] * v.X + this[1, 1] * v.Y + this[1, 2] * v.Z,
            this[2, 0] * v.X + this[2, 1] * v.Y + this[2, 2] * v.Z);
    }
}
