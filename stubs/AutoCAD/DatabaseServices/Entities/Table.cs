// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices.Table), written for PrilaRen's callers; not AutoCAD.
// A table hangs down and to the right from Position (its top-left corner): rows of their heights, columns of their widths.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Table : Entity
    {
        List<double> rowHeights = new List<double>(), columnWidths = new List<double>();
        public Point3d Position { get; set; }
        public int NumRows { get { return rowHeights.Count; } }
        public int NumColumns { get { return columnWidths.Count; } }
        // Rows and columns added keep the height and width of the last one (or AutoCAD's defaults); those beyond go.
        public void SetSize(int rows, int columns)
        {
            if (rows < 1 || columns < 1) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "a table has at least one row and one column");
            Resize(rowHeights, rows, 9.0);
            Resize(columnWidths, columns, 63.5);
        }
        static void Resize(List<double> sizes, int count, double size)
        {
            if (sizes.Count > count) sizes.RemoveRange(count, sizes.Count - count);
            while (sizes.Count < count) sizes.Add(sizes.Count > 0 ? sizes[sizes.Count - 1] : size);
        }
        public void SetRowHeight(double height) { for (int i = 0; i < rowHeights.Count; i++) rowHeights[i] = height; }
        public void SetColumnWidth(double width) { for (int i = 0; i < columnWidths.Count; i++) columnWidths[i] = width; }
        public double RowHeight(int row) { return rowHeights[Check(row, NumRows)]; }
        public double ColumnWidth(int col) { return columnWidths[Check(col, NumColumns)]; }
        // No cell's content colour is set here, so every cell's content takes the table's own colour (ByBlock).
        public Color GetContentColor(int row, int column, int nContent)
        {
            Check(row, NumRows); Check(column, NumColumns);
            return Color.FromColorIndex(ColorMethod.ByBlock, 0);
        }
        static int Check(int index, int count)
        {
            if (index < 0 || index >= count) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidIndex, "no row or column " + index);
            return index;
        }
        internal override string DxfName { get { return "ACAD_TABLE"; } }
        internal override Point3d? FilterPoint { get { return Position; } }
        public override Extents3d GeometricExtents
        {
            get { return Geo.Box(Position, new Point3d(Position.X + columnWidths.Sum(), Position.Y - rowHeights.Sum(), Position.Z)); }
        }
        public override void TransformBy(Matrix3d transform)
        {
            double s = Geo.Scale(transform);
            Position = Position.TransformBy(transform);
            rowHeights = rowHeights.ConvertAll(h => h * s);
            columnWidths = columnWidths.ConvertAll(w => w * s);
        }
        internal override void CopyParts() { rowHeights = new List<double>(rowHeights); columnWidths = new List<double>(columnWidths); }
    }
}
