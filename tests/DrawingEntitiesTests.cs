// Issue 3: geometry helpers, drawing entities, layers and text styles of BratetecDataBase (IC_Database.cs, Tools), on a drawing in the stand-in.
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PrilaRen.Tests
{
    public class DrawingEntitiesTests
    {
        static readonly Tolerance Tol = new Tolerance(1e-9, 1e-9);
        static void Near(Point3d expected, Point3d actual) { Assert.True(expected.IsEqualTo(actual, Tol), "expected " + expected + ", got " + actual); }

        [Fact]
        public void GetArcCenPoint_gives_the_middle_of_the_arc_and_the_point_at_an_arc_length()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var id = db.AddArc(new Point3d(1, 1, 0), 10, 0, Math.PI);
            Near(new Point3d(1, 11, 0), db.GetArcCenPoint(id));
            Near(new Point3d(1, 11, 0), db.GetArcCenPoint(Drawing.Get<Arc>(id)));
            Near(new Point3d(1 + 10 * Math.Cos(0.5), 1 + 10 * Math.Sin(0.5), 0), db.GetArcCenPoint(id, 5));
            Near(new Point3d(-9, 1, 0), db.GetArcCenPoint(Drawing.Get<Arc>(id), 10 * Math.PI));
        }
    }
}
