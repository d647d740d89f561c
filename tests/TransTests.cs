// Issue 7: move, copy, rotate, scale, mirror, offset and arrays of BratetecTrans and Tools, run on a drawing in the stand-in.
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PrilaRen.Tests
{
    public class TransTests
    {
        static readonly Tolerance Tol = new Tolerance(1e-9, 1e-9);

        static ObjectId Add(Entity e) { return new BratetecDataBase().AppendEntity(e); }
        static ObjectId AddLine(double x1, double y1, double x2, double y2) { return Add(new Line(new Point3d(x1, y1, 0), new Point3d(x2, y2, 0))); }
        static void Ends(Line l, double x1, double y1, double x2, double y2)
        {
            Assert.True(l.StartPoint.IsEqualTo(new Point3d(x1, y1, 0), Tol), "start " + l.StartPoint);
            Assert.True(l.EndPoint.IsEqualTo(new Point3d(x2, y2, 0), Tol), "end " + l.EndPoint);
        }

        [Fact]
        public void OffSet_of_a_line_adds_the_parallel_line_3_away_on_its_left_and_keeps_the_line()
        {
            Drawing.Open();
            var id = AddLine(0, 0, 10, 0);
            var ids = new BratetecTrans().OffSet(id, 3);
            Assert.Single(ids);
            Ends(Drawing.Get<Line>(ids[0]), 0, 3, 10, 3);
            Ends(Drawing.Get<Line>(id), 0, 0, 10, 0);
            Assert.Equal(2, Drawing.All<Line>().Count);
        }

        [Theory]
        [InlineData(3, 8)]
        [InlineData(-3, 2)]
        public void OffSet_of_a_circle_of_radius_5_changes_the_radius_by_the_distance(double distance, double radius)
        {
            Drawing.Open();
            var circle = new Circle(new Point3d(1, 2, 0), Vector3d.ZAxis, 5);
            Add(circle);
            var ids = new BratetecTrans().OffSet(circle, distance);
            var copy = Drawing.Get<Circle>(ids[0]);
            Assert.Equal(radius, copy.Radius, 9);
            Assert.True(copy.Center.IsEqualTo(new Point3d(1, 2, 0)));
            Assert.Equal(2, Drawing.All<Circle>().Count);
        }
    }
}
