// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices curves), written for PrilaRen's callers; not AutoCAD.
// Each curve keeps its own geometry and answers the Curve calls that PrilaRen makes.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public virtual Point3d EndPoint { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public virtual double StartParam { get { throw new NotImplementedException(); } }
        public virtual double EndParam { get { throw new NotImplementedException(); } }
        public virtual bool Closed { get { return false; } set { throw new NotImplementedException(); } }
        public virtual double Area { get { throw new NotImplementedException(); } }
        public virtual Point3d GetClosestPointTo(Point3d givenPoint, bool extend) { throw new NotImplementedException(); }
        public virtual double GetParameterAtPoint(Point3d point) { throw new NotImplementedException(); }
        public virtual Point3d GetPointAtParameter(double value) { throw new NotImplementedException(); }
        public virtual double GetDistanceAtParameter(double value) { throw new NotImplementedException(); }
        public virtual double GetParameterAtDistance(double dist) { throw new NotImplementedException(); }
        public virtual DBObjectCollection GetSplitCurves(DoubleCollection parameters) { throw new NotImplementedException(); }
        public virtual DBObjectCollection GetSplitCurves(Point3dCollection points) { throw new NotImplementedException(); }
        public virtual DBObjectCollection GetOffsetCurves(double offsetDist) { throw new NotImplementedException(); }
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public override Point3d StartPoint { get; set; }
        public override Point3d EndPoint { get; set; }
        public double Length { get { return StartPoint.DistanceTo(EndPoint); } }
        public double Angle { get { throw new NotImplementedException(); } }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        internal override string DxfName { get { return "LINE"; } }
        internal override Point3d? FilterPoint { get { return StartPoint; } }
        public override void TransformBy(Matrix3d transform)
        {
            StartPoint = StartPoint.TransformBy(transform);
            EndPoint = EndPoint.TransformBy(transform);
        }
    }

    public class Arc : Curve
    {
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            Center = center; Normal = normal; Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public double Length { get { throw new NotImplementedException(); } }
        internal override string DxfName { get { return "ARC"; } }
        internal override Point3d? FilterPoint { get { return Center; } }
        public override void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
    }

    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double Diameter { get { return 2 * Radius; } set { Radius = value / 2; } }
        internal override string DxfName { get { return "CIRCLE"; } }
        internal override Point3d? FilterPoint { get { return Center; } }
        public override void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
    }

    public class Ellipse : Curve
    {
        public Ellipse() { }
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            Center = center; Normal = unitNormal; MajorAxis = majorAxis; RadiusRatio = radiusRatio; StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Vector3d MajorAxis { get; set; }
        public double RadiusRatio { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        internal override string DxfName { get { return "ELLIPSE"; } }
        internal override Point3d? FilterPoint { get { return Center; } }
        public override void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
    }

    public class Spline : Curve
    {
        public Spline() { }
        public Spline(Point3dCollection point, int order, double fitTolerance)
        {
            FitPoints = new Point3dCollection();
            foreach (Point3d p in point) FitPoints.Add(p);
            Degree = order; FitTolerance = fitTolerance;
        }
        internal Point3dCollection FitPoints { get; set; } = new Point3dCollection();
        public int Degree { get; set; }
        public double FitTolerance { get; set; }
        public int NumFitPoints { get { return FitPoints.Count; } }
        public Point3d GetFitPointAt(int index) { return FitPoints[index]; }
        internal override string DxfName { get { return "SPLINE"; } }
        internal override Point3d? FilterPoint { get { return NumFitPoints > 0 ? FitPoints[0] : (Point3d?)null; } }
        public override void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
    }

    public class Polyline : Curve
    {
        public Polyline() { }
        public Polyline(int vertices) { }
        public int NumberOfVertices { get { throw new NotImplementedException(); } }
        public double Length { get { throw new NotImplementedException(); } }
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) { throw new NotImplementedException(); }
        public void RemoveVertexAt(int index) { throw new NotImplementedException(); }
        internal override string DxfName { get { return "LWPOLYLINE"; } }
        internal override Point3d? FilterPoint { get { return null; } }
        public override void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
    }

    public class Xline : Curve
    {
        public Point3d BasePoint { get; set; }
        public Point3d SecondPoint { get; set; }
        internal override string DxfName { get { return "XLINE"; } }
        internal override Point3d? FilterPoint { get { return BasePoint; } }
        public override void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
    }
}
