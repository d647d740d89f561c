// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices texts and attributes), written for PrilaRen's callers; not AutoCAD.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public string TextString { get; set; } = "";
        public double Height { get; set; }
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1;
        public ObjectId TextStyleId { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        internal override string DxfName { get { return "TEXT"; } }
        internal override Point3d? FilterPoint { get { return Position; } }
        public override void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
    }

    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        public double TextHeight { get; set; }
        public double Width { get; set; }
        public double Rotation { get; set; }
        public ObjectId TextStyleId { get; set; }
        internal override string DxfName { get { return "MTEXT"; } }
        internal override Point3d? FilterPoint { get { return Location; } }
        public override void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
    }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        internal override string DxfName { get { return "ATTDEF"; } }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; } = "";
        internal override string DxfName { get { return "ATTRIB"; } }
        public void SetAttributeFromBlock(AttributeDefinition attDef, Matrix3d blockTransform) { throw new NotImplementedException(); }
    }
}
