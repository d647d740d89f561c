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
        // Added without a style, it takes the drawing's current text style.
        internal override void OnAppended() { base.OnAppended(); if (TextStyleId.IsNull) TextStyleId = Database.Textstyle; }
        internal override Point3d? FilterPoint { get { return Position; } }
        // The box of the text's line: as wide as its characters at the height and width factor, turned by its rotation.
        public override Extents3d GeometricExtents
        {
            get
            {
                double w = Math.Max(1, (TextString ?? "").Length) * Height * WidthFactor, h = Height;
                var r = Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Position);
                return Geo.Box(Position, new Point3d(Position.X + w, Position.Y, Position.Z).TransformBy(r),
                    new Point3d(Position.X + w, Position.Y + h, Position.Z).TransformBy(r), new Point3d(Position.X, Position.Y + h, Position.Z).TransformBy(r));
            }
        }
        public override void TransformBy(Matrix3d transform)
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(transform);
            Position = Position.TransformBy(transform);
            Height *= Geo.Scale(transform);
            Rotation = Geo.Angle(dir);
        }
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
        // Added without a style, it takes the drawing's current text style.
        internal override void OnAppended() { base.OnAppended(); if (TextStyleId.IsNull) TextStyleId = Database.Textstyle; }
        internal override Point3d? FilterPoint { get { return Location; } }
        // Location is the top left corner; one line of text as wide as Width, or as its characters.
        public override Extents3d GeometricExtents
        {
            get
            {
                double w = Width > 0 ? Width : Math.Max(1, (Contents ?? "").Length) * TextHeight;
                var r = Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Location);
                return Geo.Box(Location, new Point3d(Location.X + w, Location.Y, Location.Z).TransformBy(r),
                    new Point3d(Location.X + w, Location.Y - TextHeight, Location.Z).TransformBy(r), new Point3d(Location.X, Location.Y - TextHeight, Location.Z).TransformBy(r));
            }
        }
        public override void TransformBy(Matrix3d transform)
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(transform);
            double k = Geo.Scale(transform);
            Location = Location.TransformBy(transform);
            TextHeight *= k;
            Width *= k;
            Rotation = Geo.Angle(dir);
        }
    }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; } = "";
        internal override string DxfName { get { return "ATTDEF"; } }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; } = "";
        internal override string DxfName { get { return "ATTRIB"; } }
        // Takes the definition's tag, text, style and properties, placed by the block's transform. The layer goes by name,
        // so that a layer set before the attribute joins the drawing (on AppendAttribute) is the one it gets.
        public void SetAttributeFromBlock(AttributeDefinition attDef, Matrix3d blockTransform)
        {
            Tag = attDef.Tag;
            TextString = attDef.TextString;
            Position = attDef.Position;
            Height = attDef.Height;
            Rotation = attDef.Rotation;
            WidthFactor = attDef.WidthFactor;
            TextStyleId = attDef.TextStyleId;
            Layer = attDef.Layer;
            Color = attDef.Color;
            Linetype = attDef.Linetype;
            LinetypeId = attDef.LinetypeId;
            LineWeight = attDef.LineWeight;
            Visible = attDef.Visible;
            TransformBy(blockTransform);
        }
    }
}
