// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public override string ToString() => "(" + Fmt.D(X) + "," + Fmt.D(Y) + "," + Fmt.D(Z) + ")";
    }
}
