// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices hatches, dimensions, tables), written for PrilaRen's callers; not AutoCAD.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Hatch and rotated-dimension entities for the stub database, where a hatch keeps each loop as
    /// the ids of its boundary curves and takes its box from those curves; the pattern type here
    /// lacks AutoCAD's UserDefined member.
    /// </summary>
    public enum HatchPatternType { PreDefined = 1, CustomDefined = 2 }
    public enum GradientPatternType { PreDefinedGradient = 0 }
    public enum HatchObjectType { HatchObject = 0, GradientObject = 1 }
    [Flags]
    public enum HatchLoopTypes { Default = 0 }

    public struct GradientColor
    {
        public GradientColor(Color color, float value) { Color = color; Value = value; }
        public Color Color { get; }
        public float Value { get; }
    }

    public class Hatch : Entity
    {
        internal List<ObjectIdCollection> loops = new List<ObjectIdCollection>();
        internal List<HatchLoopTypes> loopTypes = new List<HatchLoopTypes>();
        public HatchObjectType HatchObjectType { get; set; }
        public bool Associative { get; set; }
        public HatchPatternType PatternType { get; private set; }
        public string PatternName { get; private set; } = "";
        public double PatternAngle { get; set; }
        public double PatternScale { get; set; } = 1;
        public GradientPatternType GradientType { get; private set; }
        public string GradientName { get; private set; } = "";
        public double GradientAngle { get; set; }
        public GradientColor[] GetGradientColors() { return gradientColors; }
        GradientColor[] gradientColors = new GradientColor[0];
        public int NumberOfLoops { get { return loops.Count; } }
        public void SetHatchPattern(HatchPatternType patType, string patName) { PatternType = patType; PatternName = patName; }
        public void SetGradient(GradientPatternType gradType, string gradName) { GradientType = gradType; GradientName = gradName; }
        public void SetGradientColors(GradientColor[] gradientColors) { this.gradientColors = (GradientColor[])gradientColors.Clone(); }
        // A loop is one closed curve, or open curves whose ends meet in pairs; anything else is refused, as AutoCAD refuses it.
        public void InsertLoopAt(int loopIndex, HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            var curves = dbObjIds.Select(id => id.GetObject(OpenMode.ForRead) as Curve).ToList();
            bool ring = curves.Count > 0 && curves.All(c => c != null);
            if (ring && curves.Count == 1) ring = curves[0].Closed || curves[0].StartPoint.IsEqualTo(curves[0].EndPoint);
            else if (ring)
            {
                var ends = curves.SelectMany(c => new[] { c.StartPoint, c.EndPoint }).ToList();
                ring = !curves.Any(c => c.Closed) && ends.All(p => ends.Count(q => q.IsEqualTo(p, new Tolerance(1e-6, 1e-6))) == 2);
            }
            if (!ring) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "a hatch loop must be closed");
            var copy = new ObjectIdCollection();
            foreach (ObjectId id in dbObjIds) copy.Add(id);
            // Only the ids are stored, so later moves or erasure of those curves show in the
            // hatch's extents, whereas AutoCAD's hatch keeps its own copy of the loop geometry.
            loops.Insert(loopIndex, copy);
            loopTypes.Insert(loopIndex, loopType);
        }
        internal override string DxfName { get { return "HATCH"; } }
        internal override Point3d? FilterPoint { get { return null; } }
        // The box of its loops' entities.
        public override Extents3d GeometricExtents
        {
            get
            {
                Extents3d x;
                var boundary = loops.SelectMany(l => l).Where(id => id.IsValid).Select(id => (Entity)id.GetObject(OpenMode.ForRead));
                if (!Geo.Union(boundary, out x)) throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "a hatch without loops has no extents");
                return x;
            }
        }
        public override void TransformBy(Matrix3d transform)
        {
            // Only the pattern angle and scale change and the loops stay where they are, whereas
            // AutoCAD's Hatch.TransformBy moves its boundary as well.
            PatternAngle = Geo.Angle(new Vector3d(Math.Cos(PatternAngle), Math.Sin(PatternAngle), 0).TransformBy(transform));
            PatternScale *= Geo.Scale(transform);
        }
        internal override void CopyParts()
        {
            loops = loops.ConvertAll(l => new ObjectIdCollection(l.ToArray()));
            loopTypes = new List<HatchLoopTypes>(loopTypes);
        }
    }

    public abstract class Dimension : Entity
    {
        public Point3d TextPosition { get; set; }
    }

    public class RotatedDimension : Dimension
    {
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        public double Rotation { get; set; }
        internal override string DxfName { get { return "DIMENSION"; } }
        internal override Point3d? FilterPoint { get { return null; } }
        public override Extents3d GeometricExtents { get { return Geo.Box(XLine1Point, XLine2Point, DimLinePoint); } }
        public override void TransformBy(Matrix3d transform)
        {
            Rotation = Geo.Angle(new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(transform));
            XLine1Point = XLine1Point.TransformBy(transform);
            XLine2Point = XLine2Point.TransformBy(transform);
            DimLinePoint = DimLinePoint.TransformBy(transform);
            TextPosition = TextPosition.TransformBy(transform);
        }
    }
}
