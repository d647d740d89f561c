// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices curves), written for PrilaRen's callers; not AutoCAD.
// Each curve keeps its own geometry and answers the Curve calls that PrilaRen makes.
using System;
using System.Collections.Generic;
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
        internal override double DistanceTo(Point3d p) { return GetClosestPointTo(p, false).DistanceTo(p); }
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
        public override Extents3d GeometricExtents { get { return Geo.Box(StartPoint, EndPoint); } }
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
        public double Length { get { return Radius * TotalAngle; } }
        public double TotalAngle { get { double t = Geo.Normalize(EndAngle - StartAngle); return t == 0 ? 2 * Math.PI : t; } }
        public override Point3d StartPoint { get { return PointAt(StartAngle); } }
        public override Point3d EndPoint { get { return PointAt(EndAngle); } }
        internal Point3d PointAt(double angle) { return new Point3d(Center.X + Radius * Math.Cos(angle), Center.Y + Radius * Math.Sin(angle), Center.Z); }
        internal override string DxfName { get { return "ARC"; } }
        internal override Point3d? FilterPoint { get { return Center; } }
        public override Extents3d GeometricExtents
        {
            get
            {
                var x = Geo.Box(StartPoint, EndPoint);
                for (int q = 0; q < 4; q++)
                    if (Geo.Normalize(q * Math.PI / 2 - StartAngle) <= TotalAngle) x.AddPoint(PointAt(q * Math.PI / 2));
                return x;
            }
        }
        // The ends are carried through the transform; a mirror swaps them, so the arc still runs counter-clockwise.
        public override void TransformBy(Matrix3d transform)
        {
            var s = StartPoint.TransformBy(transform);
            var e = EndPoint.TransformBy(transform);
            Center = Center.TransformBy(transform);
            Radius *= Geo.Scale(transform);
            if (Geo.Flips(transform)) { var t = s; s = e; e = t; }
            StartAngle = Geo.Angle(s - Center);
            EndAngle = Geo.Angle(e - Center);
        }
    }

    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double Diameter { get { return 2 * Radius; } set { Radius = value / 2; } }
        public override Point3d StartPoint { get { return new Point3d(Center.X + Radius, Center.Y, Center.Z); } }
        public override Point3d EndPoint { get { return StartPoint; } }
        public override bool Closed { get { return true; } }
        internal override string DxfName { get { return "CIRCLE"; } }
        internal override Point3d? FilterPoint { get { return Center; } }
        public override Extents3d GeometricExtents
        {
            get { return Geo.Box(new Point3d(Center.X - Radius, Center.Y - Radius, Center.Z), new Point3d(Center.X + Radius, Center.Y + Radius, Center.Z)); }
        }
        public override void TransformBy(Matrix3d transform)
        {
            Center = Center.TransformBy(transform);
            Radius *= Geo.Scale(transform);
        }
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
        // The point at an angle measured from the major axis, as AutoCAD's StartAngle and EndAngle are.
        internal Point3d PointAt(double angle)
        {
            var minor = Normal.GetNormal().CrossProduct(MajorAxis) * RadiusRatio;
            return Center + MajorAxis * Math.Cos(angle) + minor * Math.Sin(angle);
        }
        double Sweep { get { double t = Geo.Normalize(EndAngle - StartAngle); return t == 0 ? 2 * Math.PI : t; } }
        public override Point3d StartPoint { get { return PointAt(StartAngle); } }
        public override Point3d EndPoint { get { return PointAt(EndAngle); } }
        internal override string DxfName { get { return "ELLIPSE"; } }
        internal override Point3d? FilterPoint { get { return Center; } }
        public override Extents3d GeometricExtents
        {
            get
            {
                var x = Geo.Box(StartPoint, EndPoint);
                for (int i = 1; i < 360; i++) x.AddPoint(PointAt(StartAngle + Sweep * i / 360));
                return x;
            }
        }
        public override void TransformBy(Matrix3d transform)
        {
            Center = Center.TransformBy(transform);
            MajorAxis = MajorAxis.TransformBy(transform);
            if (Geo.Flips(transform)) { var t = StartAngle; StartAngle = 2 * Math.PI - EndAngle; EndAngle = 2 * Math.PI - t; }
        }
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
        public override Point3d StartPoint { get { return FitPoints[0]; } }
        public override Point3d EndPoint { get { return FitPoints[FitPoints.Count - 1]; } }
        // The box of the fit points.
        public override Extents3d GeometricExtents { get { var p = new Point3d[FitPoints.Count]; FitPoints.CopyTo(p, 0); return Geo.Box(p); } }
        public override void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < FitPoints.Count; i++) FitPoints[i] = FitPoints[i].TransformBy(transform);
        }
        internal override void CopyParts() { var p = new Point3d[FitPoints.Count]; FitPoints.CopyTo(p, 0); FitPoints = new Point3dCollection(p); }
    }

    // A lightweight polyline: 2d vertices with bulges and widths, at an elevation.
    public class Polyline : Curve
    {
        internal struct Vertex
        {
            public Point2d Point; public double Bulge, StartWidth, EndWidth;
        }
        internal List<Vertex> vertices = new List<Vertex>();
        bool closed;

        public Polyline() { }
        public Polyline(int vertices) { }
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public override bool Closed { get { return closed; } set { closed = value; } }
        public int NumberOfVertices { get { return vertices.Count; } }
        public double Length { get { throw new NotImplementedException(); } }
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        }
        public void RemoveVertexAt(int index) { vertices.RemoveAt(index); }
        public Point2d GetPoint2dAt(int index) { return vertices[index].Point; }
        public Point3d GetPoint3dAt(int index) { return new Point3d(vertices[index].Point.X, vertices[index].Point.Y, Elevation); }
        public double GetBulgeAt(int index) { return vertices[index].Bulge; }
        public double GetStartWidthAt(int index) { return vertices[index].StartWidth; }
        public double GetEndWidthAt(int index) { return vertices[index].EndWidth; }
        public override Point3d StartPoint { get { return GetPoint3dAt(0); } }
        public override Point3d EndPoint { get { return closed ? StartPoint : GetPoint3dAt(vertices.Count - 1); } }
        internal override string DxfName { get { return "LWPOLYLINE"; } }
        internal override Point3d? FilterPoint { get { return vertices.Count > 0 ? StartPoint : (Point3d?)null; } }

        // The vertices, and where a segment bulges, the quadrant points of its arc that lie on it.
        public override Extents3d GeometricExtents
        {
            get
            {
                var x = Geo.Box(GetPoint3dAt(0));
                int n = closed ? vertices.Count : vertices.Count - 1;
                for (int i = 0; i < vertices.Count; i++) x.AddPoint(GetPoint3dAt(i));
                for (int i = 0; i < n; i++)
                {
                    if (vertices[i].Bulge == 0) continue;
                    var arc = SegmentArc(i);
                    x.AddExtents(arc.GeometricExtents);
                }
                return x;
            }
        }

        // The arc of a bulged segment, counter-clockwise.
        internal Arc SegmentArc(int i)
        {
            var a = vertices[i].Point;
            var b = vertices[(i + 1) % vertices.Count].Point;
            double bulge = vertices[i].Bulge;
            double theta = 4 * Math.Atan(bulge);
            double chord = a.DistanceTo(b);
            double r = chord / (2 * Math.Sin(Math.Abs(theta) / 2));
            var mid = new Point2d((a.X + b.X) / 2, (a.Y + b.Y) / 2);
            double h = r * Math.Cos(theta / 2);
            var dir = new Vector2d((b.X - a.X) / chord, (b.Y - a.Y) / chord);
            var left = new Vector2d(-dir.Y, dir.X);
            double sign = bulge > 0 ? 1 : -1;
            var c = new Point3d(mid.X + left.X * h * sign, mid.Y + left.Y * h * sign, Elevation);
            double sa = Math.Atan2(a.Y - c.Y, a.X - c.X), ea = Math.Atan2(b.Y - c.Y, b.X - c.X);
            return bulge > 0 ? new Arc(c, Math.Abs(r), sa, ea) : new Arc(c, Math.Abs(r), ea, sa);
        }

        public override void TransformBy(Matrix3d transform)
        {
            bool flips = Geo.Flips(transform);
            double width = Geo.Scale(transform);
            for (int i = 0; i < vertices.Count; i++)
            {
                var v = vertices[i];
                var p = GetPoint3dAt(i).TransformBy(transform);
                v.Point = new Point2d(p.X, p.Y);
                if (flips) v.Bulge = -v.Bulge;
                v.StartWidth *= width; v.EndWidth *= width;
                vertices[i] = v;
                if (i == 0) Elevation = p.Z;
            }
        }
        internal override void CopyParts() { vertices = new List<Vertex>(vertices); }
    }

    public class Xline : Curve
    {
        public Point3d BasePoint { get; set; }
        public Point3d SecondPoint { get; set; }
        internal override string DxfName { get { return "XLINE"; } }
        internal override Point3d? FilterPoint { get { return BasePoint; } }
        public override void TransformBy(Matrix3d transform)
        {
            BasePoint = BasePoint.TransformBy(transform);
            SecondPoint = SecondPoint.TransformBy(transform);
        }
    }
}
