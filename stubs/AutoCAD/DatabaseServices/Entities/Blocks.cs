// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices block references), written for PrilaRen's callers; not AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum UnitsValue { Undefined = 0, Inches = 1, Feet = 2, Millimeters = 4, Centimeters = 5, Meters = 6 }

    public class AttributeCollection : IEnumerable
    {
        readonly BlockReference owner;
        internal readonly List<ObjectId> ids = new List<ObjectId>();
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        public int Count { get { return ids.Count; } }
        public ObjectId this[int index] { get { return ids[index]; } }
        public ObjectId AppendAttribute(AttributeReference attribute) { throw new NotImplementedException(); }
        public IEnumerator GetEnumerator() { return ids.GetEnumerator(); }
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
            AttributeCollection = new AttributeCollection(this);
        }
        public Point3d Position { get; set; }
        public ObjectId BlockTableRecord { get; private set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public double Rotation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public UnitsValue BlockUnit { get; set; }
        public AttributeCollection AttributeCollection { get; private set; }
        public string Name { get { return ((BlockTableRecord)BlockTableRecord.GetObject(OpenMode.ForRead)).Name; } }
        public Matrix3d BlockTransform { get { throw new NotImplementedException(); } }
        internal override string DxfName { get { return "INSERT"; } }
        internal override Point3d? FilterPoint { get { return Position; } }
        public override void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
    }
}
