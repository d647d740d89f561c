// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint) { EqualVector = equalVector; EqualPoint = equalPoint; }

        public static Tolerance Global => new Tolerance(1e-12, 1e-10);
        public double EqualVector { get; }
        public double EqualPoint { get; }
    }
}
