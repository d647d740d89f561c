// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices.Table), written for PrilaRen's callers; not AutoCAD.
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Table : Entity
    {
        public Point3d Position { get; set; }
        public int NumRows { get; private set; }
        public int NumColumns { get; private set; }
        public void SetSize(int rows, int columns) { throw new NotImplementedException(); }
        public void SetRowHeight(double height) { throw new NotImplementedException(); }
        public void SetColumnWidth(double width) { throw new NotImplementedException(); }
        public double RowHeight(int row) { throw new NotImplementedException(); }
        public double ColumnWidth(int col) { throw new NotImplementedException(); }
        public Color GetContentColor(int row, int column, int nContent) { throw new NotImplementedException(); }
        internal override string DxfName { get { return "ACAD_TABLE"; } }
        internal override Point3d? FilterPoint { get { return Position; } }
        public override void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
    }
}
