// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices curves), written for PrilaRen's callers; not AutoCAD.
// Each curve keeps its own geometry and answers the Curve calls that PrilaRen makes.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // One straight or circular piece of a curve, between the curve's parameters P0 and P1 (arcs lie in planes parallel to world XY).
    internal class Seg
    {
        public const double Tol = 1e-8;
        public double P0, P1;
        public Point3d A, B;                                 // a straight piece from A to B
        public bool IsArc; public Point3d C; public double R, A0, Sweep; // or an arc about C from angle A0, turning by Sweep (< 0: clockwise)
        public bool Lo, Hi;                                  // extended before its start, past its end
        public static Seg Line(Point3d a, Point3d b, double p0, double p1) { return new Seg { A = a, B = b, P0 = p0, P1 = p1 }; }
        public static Seg Arc(Point3d c, double r, double a0, double sweep, double p0, double p1)
        {
            var s = new Seg { IsArc = true, C = c, R = r, A0 = a0, Sweep = sweep, P0 = p0, P1 = p1 };
            s.A = s.At(0); s.B = s.At(1);
            return s;
        }
        public double Length { get { return IsArc ? R * Math.Abs(Sweep) : A.DistanceTo(B); } }
        public Point3d At(double f)
        {
            if (!IsArc) return A + (B - A) * f;
            double a = A0 + f * Sweep;
            return new Point3d(C.X + R * Math.Cos(a), C.Y + R * Math.Sin(a), C.Z);
        }
        // The fraction of the point's foot: along a line, unbounded; round an arc, the turn from its start in its own sense over its sweep.
        public double Frac(Point3d p)
        {
            if (!IsArc) { var d = B - A; double l2 = d.DotProduct(d); return l2 == 0 ? 0 : (p - A).DotProduct(d) / l2; }
            double a = Math.Atan2(p.Y - C.Y, p.X - C.X);
            return Geo.Normalize(Sweep >= 0 ? a - A0 : A0 - a) / Math.Abs(Sweep);
        }
        // The nearest point of the piece; lo and hi extend it (an extended arc is its whole circle).
        public Point3d Closest(Point3d p, bool lo, bool hi)
        {
            lo |= Lo; hi |= Hi;
            double f = Frac(p);
            if (!IsArc) return At(lo ? (hi ? f : Math.Min(f, 1)) : (hi ? Math.Max(f, 0) : Math.Max(0, Math.Min(f, 1))));
            if (lo || hi)
            {
                var v = new Vector3d(p.X - C.X, p.Y - C.Y, 0);
                return v.IsZeroLength() ? A : C + v.GetNormal() * R;
            }
            if (f <= 1) return At(f);
            return A.DistanceTo(p) <= B.DistanceTo(p) ? A : B;
        }
        public bool Holds(Point3d p)
        {
            if (!IsArc) { double f = Frac(p), l = Length; return (Lo || f * l >= -Tol) && (Hi || (f - 1) * l <= Tol); }
            return Lo || Hi || Closest(p, false, false).DistanceTo(p) <= Tol;
        }
        public double ParamAt(double f) { return P0 + f * (P1 - P0); }

        // Where two pieces meet, each within its own extent, added to found once.
        public static void Cross(Seg s, Seg t, List<Point3d> found)
        {
            var cand = new List<Point3d>();
            if (!s.IsArc && !t.IsArc) LineLine(s, t, cand);
            else if (!s.IsArc) LineCircle(s, t, cand);
            else if (!t.IsArc) LineCircle(t, s, cand);
            else CircleCircle(s, t, cand);
            foreach (var p in cand)
                if (s.Holds(p) && t.Holds(p) && !found.Exists(q => q.DistanceTo(p) <= Tol)) found.Add(p);
        }
        // Two lines in space meet where their nearest points coincide; parallel lines do not meet.
        static void LineLine(Seg s, Seg t, List<Point3d> cand)
        {
            Vector3d d1 = s.B - s.A, d2 = t.B - t.A, n = d1.CrossProduct(d2), w = t.A - s.A;
            double nn = n.DotProduct(n);
            if (nn <= 1e-20 * d1.DotProduct(d1) * d2.DotProduct(d2) || nn == 0) return;
            var p = s.A + d1 * (w.CrossProduct(d2).DotProduct(n) / nn);
            var q = t.A + d2 * (w.CrossProduct(d1).DotProduct(n) / nn);
            if (p.DistanceTo(q) <= Tol) cand.Add(p);
        }
        static void LineCircle(Seg s, Seg c, List<Point3d> cand)
        {
            var d = s.B - s.A;
            if (Math.Abs(d.Z) > 1e-12 * d.Length)
            {
                var p = s.A + d * ((c.C.Z - s.A.Z) / d.Z);
                if (Math.Abs(p.DistanceTo(c.C) - c.R) <= Tol) cand.Add(p);
                return;
            }
            if (Math.Abs(s.A.Z - c.C.Z) > Tol || d.IsZeroLength()) return;
            var foot = s.A + d * ((c.C - s.A).DotProduct(d) / d.DotProduct(d));
            double h = foot.DistanceTo(c.C);
            if (h > c.R + Tol) return;
            if (Math.Abs(h - c.R) <= Tol) { cand.Add(foot); return; }
            var along = d.GetNormal() * Math.Sqrt(c.R * c.R - h * h);
            cand.Add(foot - along); cand.Add(foot + along);
        }
        static void CircleCircle(Seg s, Seg t, List<Point3d> cand)
        {
            if (Math.Abs(s.C.Z - t.C.Z) > Tol) return;
            var v = t.C - s.C;
            double dd = v.Length;
            if (dd <= Tol || dd > s.R + t.R + Tol || dd < Math.Abs(s.R - t.R) - Tol) return;
            double a = (dd * dd + s.R * s.R - t.R * t.R) / (2 * dd), h = Math.Sqrt(Math.Max(0, s.R * s.R - a * a));
            var mid = s.C + v * (a / dd);
            var across = new Vector3d(-v.Y, v.X, 0) * (h / dd);
            cand.Add(mid - across);
            if (h > 1e-9) cand.Add(mid + across);
        }
    }

    // Parameters, distances, closest points and splitting, worked out on the curve's pieces (Segs).
    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint { get { return Segs()[0].A; } set { throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "the start point can't be set"); } }
        public virtual Point3d EndPoint { get { var s = Segs(); return s[s.Count - 1].B; } set { throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "the end point can't be set"); } }
        public virtual double StartParam { get { return Segs()[0].P0; } }
        public virtual double EndParam { get { var s = Segs(); return s[s.Count - 1].P1; } }
        public virtual bool Closed { get { return false; } set { throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "can't be closed"); } }
        public virtual double Area { get { throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "no area"); } }
        internal abstract List<Seg> Segs();
        // The pieces, the first extended before the start and the last past the end of an open curve when asked.
        internal List<Seg> Segs(bool extend)
        {
            var s = Segs();
            if (extend && !Closed) { s[0].Lo = true; s[s.Count - 1].Hi = true; }
            return s;
        }
        static Runtime.Exception Off(string what) { return new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, what + " is not on the curve"); }

        public virtual Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            Point3d best = givenPoint; double d = double.MaxValue;
            foreach (var s in Segs(extend))
            {
                var p = s.Closest(givenPoint, false, false);
                if (p.DistanceTo(givenPoint) < d) { d = p.DistanceTo(givenPoint); best = p; }
            }
            return best;
        }
        public virtual double GetParameterAtPoint(Point3d point)
        {
            foreach (var s in Segs())
            {
                var p = s.Closest(point, false, false);
                if (p.DistanceTo(point) <= Seg.Tol) return s.ParamAt(Math.Max(0, Math.Min(1, s.Length == 0 ? 0 : s.Frac(p))));
            }
            throw Off("point " + point);
        }
        static Seg SegAt(List<Seg> segs, double value, out double f)
        {
            foreach (var s in segs)
                if (value >= s.P0 - 1e-10 && value <= s.P1 + 1e-10)
                {
                    f = s.P1 == s.P0 ? 0 : Math.Max(0, Math.Min(1, (value - s.P0) / (s.P1 - s.P0)));
                    return s;
                }
            throw Off("parameter " + value);
        }
        public virtual Point3d GetPointAtParameter(double value) { double f; return SegAt(Segs(), value, out f).At(f); }
        // The change of the point with the parameter: along a straight piece its chord, round an arc its tangent, over the piece's parameter span.
        public virtual Vector3d GetFirstDerivative(double value)
        {
            double f; var s = SegAt(Segs(), value, out f);
            if (s.P1 == s.P0) return new Vector3d();
            if (!s.IsArc) return (s.B - s.A) * (1 / (s.P1 - s.P0));
            double a = s.A0 + f * s.Sweep;
            return new Vector3d(-Math.Sin(a), Math.Cos(a), 0) * (s.R * s.Sweep / (s.P1 - s.P0));
        }
        public virtual double GetDistanceAtParameter(double value)
        {
            double f, d = 0;
            var segs = Segs();
            var at = SegAt(segs, value, out f);
            for (int i = 0; segs[i] != at; i++) d += segs[i].Length;
            return d + f * at.Length;
        }
        public virtual double GetParameterAtDistance(double dist)
        {
            if (dist < -Seg.Tol) throw Off("distance " + dist);
            var segs = Segs();
            for (int i = 0; i < segs.Count; i++)
            {
                var s = segs[i];
                if (dist <= s.Length || i == segs.Count - 1 && dist <= s.Length + Seg.Tol)
                    return s.ParamAt(s.Length == 0 ? 0 : Math.Min(1, Math.Max(0, dist) / s.Length));
                dist -= s.Length;
            }
            throw Off("distance " + dist);
        }

        // The pieces between consecutive parameters, in order; a closed curve wraps from the last back to the first.
        public virtual DBObjectCollection GetSplitCurves(DoubleCollection parameters)
        {
            double s = StartParam, e = EndParam, eps = 1e-10 * Math.Max(1, Math.Abs(e - s));
            var cuts = new List<double>();
            foreach (double v in parameters)
            {
                if (v < s - eps || v > e + eps) throw Off("parameter " + v);
                if (Closed || v > s + eps && v < e - eps) cuts.Add(Closed && v >= e - eps ? s : v);
            }
            cuts.Sort();
            for (int i = cuts.Count - 1; i > 0; i--) if (cuts[i] - cuts[i - 1] <= eps) cuts.RemoveAt(i);
            var res = new DBObjectCollection();
            if (Closed && cuts.Count > 0)
                for (int i = 0; i < cuts.Count; i++) res.Add(Piece(cuts[i], i + 1 < cuts.Count ? cuts[i + 1] : cuts[0] + (e - s)));
            else
            {
                cuts.Insert(0, s); cuts.Add(e);
                for (int i = 0; i + 1 < cuts.Count; i++) res.Add(Piece(cuts[i], cuts[i + 1]));
            }
            return res;
        }
        public virtual DBObjectCollection GetSplitCurves(Point3dCollection points)
        {
            var ps = new DoubleCollection();
            foreach (Point3d p in points) ps.Add(GetParameterAtPoint(p));
            return GetSplitCurves(ps);
        }
        // The part of the curve from parameter p to q (q past EndParam wraps round a closed curve), with this curve's properties.
        internal virtual Curve Piece(double p, double q) { throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "can't be split"); }
        public virtual DBObjectCollection GetOffsetCurves(double offsetDist) { throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "can't be offset"); }
        internal override double DistanceTo(Point3d p) { return GetClosestPointTo(p, false).DistanceTo(p); }
        internal static DBObjectCollection One(Curve c) { var r = new DBObjectCollection(); r.Add(c); return r; }
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public override Point3d StartPoint { get; set; }
        public override Point3d EndPoint { get; set; }
        public double Length { get { return StartPoint.DistanceTo(EndPoint); } }
        public double Angle { get { return Geo.Angle(EndPoint - StartPoint); } }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        internal override List<Seg> Segs() { return new List<Seg> { Seg.Line(StartPoint, EndPoint, 0, Length) }; }
        internal override Curve Piece(double p, double q)
        {
            var l = (Line)Clone();
            l.StartPoint = GetPointAtParameter(p); l.EndPoint = GetPointAtParameter(q);
            return l;
        }
        // A positive distance goes to the left of the line's direction (Normal x direction), a negative one to the right.
        public override DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            return One((Line)GetTransformedCopy(Matrix3d.Displacement(Normal.CrossProduct(EndPoint - StartPoint).GetNormal() * offsetDist)));
        }
        internal override string DxfName { get { return "LINE"; } }
        internal override Point3d? FilterPoint { get { return StartPoint; } }
        public override Extents3d GeometricExtents { get { return Geo.Box(StartPoint, EndPoint); } }
        public override void TransformBy(Matrix3d transform)
        {
            // Normal is left as it was in this stub; AutoCAD turns a line's normal with the
            // transform as well.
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
        // The parameter is the angle, from StartAngle to StartAngle + TotalAngle.
        internal override List<Seg> Segs() { return new List<Seg> { Seg.Arc(Center, Radius, StartAngle, TotalAngle, StartAngle, StartAngle + TotalAngle) }; }
        internal override Curve Piece(double p, double q)
        {
            var a = (Arc)Clone();
            a.StartAngle = Geo.Normalize(p); a.EndAngle = Geo.Normalize(q);
            return a;
        }
        // Between the arc and its chord.
        public override double Area { get { return Radius * Radius / 2 * (TotalAngle - Math.Sin(TotalAngle)); } }
        // A positive distance makes the radius larger.
        public override DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            if (Radius + offsetDist <= 0) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "offset past the centre");
            var a = (Arc)Clone();
            a.Radius += offsetDist;
            return One(a);
        }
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
            // Normal is not turned here either, unlike AutoCAD's Arc.TransformBy.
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
        internal override List<Seg> Segs() { return new List<Seg> { Seg.Arc(Center, Radius, 0, 2 * Math.PI, 0, 2 * Math.PI) }; }
        // A part of a circle is an arc with the circle's properties.
        internal override Curve Piece(double p, double q)
        {
            var a = new Arc(Center, Normal, Radius, Geo.Normalize(p), Geo.Normalize(q));
            a.SetPropertiesFrom(this);
            a.XData = XData;
            return a;
        }
        public override double Area { get { return Math.PI * Radius * Radius; } }
        public override DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            if (Radius + offsetDist <= 0) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "offset past the centre");
            var c = (Circle)Clone();
            c.Radius += offsetDist;
            return One(c);
        }
        internal override string DxfName { get { return "CIRCLE"; } }
        internal override Point3d? FilterPoint { get { return Center; } }
        public override Extents3d GeometricExtents
        {
            get { return Geo.Box(new Point3d(Center.X - Radius, Center.Y - Radius, Center.Z), new Point3d(Center.X + Radius, Center.Y + Radius, Center.Z)); }
        }
        public override void TransformBy(Matrix3d transform)
        {
            // Normal stays as it was in this stub; AutoCAD turns a circle's normal with the
            // transform.
            Center = Center.TransformBy(transform);
            Radius *= Geo.Scale(transform);
        }
    }

    /// <summary>
    /// Splitting or offsetting throws here, as neither Piece nor GetOffsetCurves is overridden;
    /// AutoCAD splits an ellipse into elliptical arcs.
    /// </summary>
    public class Ellipse : Curve
    {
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
        // Taken as 180 chords, close enough for picking.
        internal override List<Seg> Segs()
        {
            // Lengths and distances are measured on these chords, so they come out a little short
            // of those AutoCAD measures on the true ellipse.
            var s = new List<Seg>();
            for (int i = 0; i < 180; i++)
            {
                double a = StartAngle + Sweep * i / 180, b = StartAngle + Sweep * (i + 1) / 180;
                s.Add(Seg.Line(PointAt(a), PointAt(b), a, b));
            }
            return s;
        }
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
        /// <summary>
        /// order and fitTolerance are not read. The curve runs straight between its fit points (see
        /// Segs), while AutoCAD's spline passes smoothly through them, so closest points,
        /// parameters and lengths differ. Splitting and offsetting throw in this stub but work in
        /// AutoCAD.
        /// </summary>
        public Spline(Point3dCollection point, int order, double fitTolerance)
        {
            FitPoints = new Point3dCollection();
            foreach (Point3d p in point) FitPoints.Add(p);
        }
        internal Point3dCollection FitPoints { get; set; } = new Point3dCollection();
        public int NumFitPoints { get { return FitPoints.Count; } }
        public Point3d GetFitPointAt(int index) { return FitPoints[index]; }
        internal override string DxfName { get { return "SPLINE"; } }
        internal override Point3d? FilterPoint { get { return NumFitPoints > 0 ? FitPoints[0] : (Point3d?)null; } }
        public override Point3d StartPoint { get { return FitPoints[0]; } }
        public override Point3d EndPoint { get { return FitPoints[FitPoints.Count - 1]; } }
        // Taken as the chords between its fit points, the parameter running along them.
        internal override List<Seg> Segs()
        {
            var s = new List<Seg>();
            double d = 0;
            for (int i = 0; i + 1 < FitPoints.Count || i == 0; i++)
            {
                var b = FitPoints[Math.Min(i + 1, FitPoints.Count - 1)];
                s.Add(Seg.Line(FitPoints[i], b, d, d += FitPoints[i].DistanceTo(b)));
            }
            return s;
        }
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
        public override bool Closed { get { return closed; } set { closed = value; } }
        public int NumberOfVertices { get { return vertices.Count; } }
        public double Length { get { double l = 0; foreach (var s in Segs()) l += s.Length; return l; } }
        // The area it encloses, taken as closed: the polygon of its vertices with each bulge's circular segment added or taken off.
        public override double Area
        {
            get
            {
                double a = 0;
                for (int i = 0; i < vertices.Count; i++)
                {
                    Point2d p = vertices[i].Point, q = vertices[(i + 1) % vertices.Count].Point;
                    a += (p.X * q.Y - q.X * p.Y) / 2;
                }
                foreach (var s in Segs())
                    if (s.IsArc) a += Math.Sign(s.Sweep) * s.R * s.R / 2 * (Math.Abs(s.Sweep) - Math.Sin(Math.Abs(s.Sweep)));
                return Math.Abs(a);
            }
        }
        // Segment i runs from parameter i to i + 1.
        internal override List<Seg> Segs()
        {
            var s = new List<Seg>();
            int n = closed ? vertices.Count : vertices.Count - 1;
            if (n == 0) s.Add(Seg.Line(StartPoint, StartPoint, 0, 0));
            for (int i = 0; i < n; i++)
            {
                Point3d a = GetPoint3dAt(i), b = GetPoint3dAt((i + 1) % vertices.Count);
                if (vertices[i].Bulge == 0 || a.IsEqualTo(b)) { s.Add(Seg.Line(a, b, i, i + 1)); continue; }
                var arc = SegmentArc(i);
                s.Add(Seg.Arc(arc.Center, arc.Radius, Geo.Angle(a - arc.Center), 4 * Math.Atan(vertices[i].Bulge), i, i + 1));
            }
            return s;
        }
        // From parameter p to q, open; a part of a bulged segment keeps its share of the bulge's angle, widths taken proportionally.
        internal override Curve Piece(double p, double q)
        {
            var pl = (Polyline)Clone();
            pl.vertices = new List<Vertex>();
            pl.closed = false;
            double period = EndParam;
            Func<double, Point2d> at = t => { var x = GetPointAtParameter(t > period ? t - period : t); return new Point2d(x.X, x.Y); };
            for (double t = p; t < q - 1e-10;)
            {
                int i = (int)Math.Floor(t + 1e-10);
                double end = Math.Min(q, i + 1), f0 = t - i, f1 = end - i;
                var v = vertices[i % vertices.Count];
                pl.vertices.Add(new Vertex
                {
                    Point = at(t), Bulge = Math.Tan(Math.Atan(v.Bulge) * (f1 - f0)),
                    StartWidth = v.StartWidth + (v.EndWidth - v.StartWidth) * f0, EndWidth = v.StartWidth + (v.EndWidth - v.StartWidth) * f1
                });
                t = end;
            }
            pl.vertices.Add(new Vertex { Point = at(q) });
            return pl;
        }
        // Each segment moved to its left (Normal x direction) by the distance, a bulged one keeping its centre;
        // neighbouring segments joined where they meet, extended.
        public override DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            var moved = Segs().ConvertAll(s =>
            {
                if (!s.IsArc)
                {
                    var left = Vector3d.ZAxis.CrossProduct(s.B - s.A).GetNormal() * offsetDist;
                    return Seg.Line(s.A + left, s.B + left, s.P0, s.P1);
                }
                double r = s.R - Math.Sign(s.Sweep) * offsetDist;
                if (r <= 0) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "offset past a bulge's centre");
                return Seg.Arc(s.C, r, s.A0, s.Sweep, s.P0, s.P1);
            });
            int n = vertices.Count;
            var pts = new Point3d[n];
            for (int i = 0; i < n; i++)
            {
                Seg before = i > 0 ? moved[i - 1] : closed ? moved[moved.Count - 1] : null, after = i < moved.Count ? moved[i] : null;
                pts[i] = after != null ? after.A : before.B;
                if (before == null || after == null) continue;
                before.Lo = before.Hi = after.Lo = after.Hi = true;
                var meet = new List<Point3d>();
                Seg.Cross(before, after, meet);
                if (meet.Count > 0) pts[i] = meet.OrderBy(m => m.DistanceTo(after.A)).First();
            }
            var pl = (Polyline)Clone();
            for (int i = 0; i < n; i++)
            {
                var v = pl.vertices[i];
                v.Point = new Point2d(pts[i].X, pts[i].Y);
                if (v.Bulge != 0 && i < moved.Count && moved[i].IsArc)
                {
                    var s = moved[i];
                    double a0 = Geo.Angle(pts[i] - s.C), a1 = Geo.Angle(pts[(i + 1) % n] - s.C);
                    v.Bulge = Math.Tan((s.Sweep > 0 ? Geo.Normalize(a1 - a0) : -Geo.Normalize(a0 - a1)) / 4);
                }
                pl.vertices[i] = v;
            }
            return One(pl);
        }
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        }
        public void RemoveVertexAt(int index) { vertices.RemoveAt(index); }
        public Point2d GetPoint2dAt(int index) { return vertices[index].Point; }
        public Point3d GetPoint3dAt(int index) { return new Point3d(vertices[index].Point.X, vertices[index].Point.Y, Elevation); }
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
        // Unbounded both ways; the parameter is the distance from BasePoint.
        internal override List<Seg> Segs()
        {
            var s = Seg.Line(BasePoint, SecondPoint, 0, BasePoint.DistanceTo(SecondPoint));
            s.Lo = s.Hi = true;
            return new List<Seg> { s };
        }
        internal override string DxfName { get { return "XLINE"; } }
        internal override Point3d? FilterPoint { get { return BasePoint; } }
        public override void TransformBy(Matrix3d transform)
        {
            BasePoint = BasePoint.TransformBy(transform);
            SecondPoint = SecondPoint.TransformBy(transform);
        }
    }
}
