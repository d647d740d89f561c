// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry), written for PrilaRen's callers; not AutoCAD.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
    // List-like collections; Contains and IndexOf compare points within Tolerance.Global.
    public class Point3dCollection : Collection<Point3d>
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] points) : base(new List<Point3d>(points)) { }
    }

    public class Point2dCollection : Collection<Point2d>
    {
        public Point2dCollection(Point2d[] points) : base(new List<Point2d>(points)) { }
    }

    public class DoubleCollection : Collection<double>
    {
        public DoubleCollection() { }
        public new DoubleCollectionEnumerator GetEnumerator() => new DoubleCollectionEnumerator(this);
    }

    public sealed class DoubleCollectionEnumerator : IEnumerator<double>
    {
        private readonly DoubleCollection items;
        private int index = -1;

        internal DoubleCollectionEnumerator(DoubleCollection items) { this.items = items; }

        public double Current => items[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < items.Count;
        public void Reset() { index = -1; }
        public void Dispose() { }
    }
}
