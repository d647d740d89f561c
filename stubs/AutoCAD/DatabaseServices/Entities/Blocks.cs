// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices block references), written for PrilaRen's callers; not AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Only Millimeters is defined in this stub; AutoCAD's UnitsValue lists many other units.
    /// </summary>
    public enum UnitsValue { Millimeters = 4 }

    // The attributes a reference owns; they join the database with it. Enumerating gives their ids.
    public class AttributeCollection : IEnumerable
    {
        internal BlockReference owner;
        internal List<AttributeReference> items = new List<AttributeReference>();
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        public int Count { get { return Live.Count; } }
        List<AttributeReference> Live { get { return items.FindAll(a => !a.IsErased); } }
        public ObjectId this[int index] { get { return Live[index].ObjectId; } }
        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            items.Add(attribute);
            if (owner.Database != null && attribute.Database == null) Join(attribute);
            return attribute.ObjectId;
        }
        void Join(AttributeReference a)
        {
            owner.Database.AddObject(a, owner.ObjectId);
            a.OnAppended();
        }
        internal void Join() { foreach (var a in items) if (a.Database == null) Join(a); }
        public IEnumerator GetEnumerator() { return Live.ConvertAll(a => a.ObjectId).GetEnumerator(); }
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
        public UnitsValue BlockUnit { get; set; }
        public AttributeCollection AttributeCollection { get; private set; }
        public string Name { get { return ((BlockTableRecord)BlockTableRecord.GetObject(OpenMode.ForRead)).Name; } }
        // Block coordinates to world: from the block's origin, scaled, turned by Rotation, moved to Position.
        public Matrix3d BlockTransform
        {
            get
            {
                // Built in the world XY plane only: the reference's normal takes no part here,
                // unlike AutoCAD's BlockTransform.
                var origin = BlockTableRecord.IsValid ? ((BlockTableRecord)BlockTableRecord.GetObject(OpenMode.ForRead)).Origin : Point3d.Origin;
                double c = Math.Cos(Rotation), s = Math.Sin(Rotation);
                var rs = new Matrix3d(new[]
                {
                    c * ScaleFactors.X, -s * ScaleFactors.Y, 0, 0,
                    s * ScaleFactors.X, c * ScaleFactors.Y, 0, 0,
                    0, 0, ScaleFactors.Z, 0,
                    0, 0, 0, 1.0
                });
                return Matrix3d.Displacement(Position - Point3d.Origin) * rs * Matrix3d.Displacement(Point3d.Origin - origin);
            }
        }
        internal override string DxfName { get { return "INSERT"; } }
        internal override Point3d? FilterPoint { get { return Position; } }

        // The definition's entities placed by BlockTransform, with the attributes.
        public override Extents3d GeometricExtents
        {
            get
            {
                var btr = (BlockTableRecord)BlockTableRecord.GetObject(OpenMode.ForRead);
                var parts = btr.entities.Where(e => !(e is AttributeDefinition)).Select(e => e.GetTransformedCopy(BlockTransform)).Concat(AttributeCollection.items);
                Extents3d x;
                return Geo.Union(parts, out x) ? x : Geo.Box(Position);
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(transform);
            double k = Geo.Scale(transform);
            Position = Position.TransformBy(transform);
            Rotation = Geo.Angle(dir);
            double flip = Geo.Flips(transform) ? -1 : 1;
            ScaleFactors = new Scale3d(ScaleFactors.X * k, ScaleFactors.Y * k * flip, ScaleFactors.Z * k);
            foreach (var a in AttributeCollection.items) a.TransformBy(transform);
        }

        internal override void OnAppended()
        {
            base.OnAppended();
            AttributeCollection.owner = this;
            AttributeCollection.Join();
        }

        // A copy owns copies of the attributes.
        internal override void CopyParts()
        {
            var source = AttributeCollection;
            AttributeCollection = new AttributeCollection(this);
            foreach (var a in source.items) if (!a.IsErased) AttributeCollection.items.Add((AttributeReference)a.Clone());
        }

        public override void Erase(bool erasing)
        {
            base.Erase(erasing);
            foreach (var a in AttributeCollection.items) a.Erase(erasing);
        }
    }
}
