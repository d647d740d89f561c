// Move, copy, rotate, scale, mirror, offset and arrays of BratetecTrans and Tools, run on a drawing in the stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PrilaRen.Tests
{
    /// <summary>
    /// Tests for moving, copying, erasing, rotating, scaling, mirroring, offsetting and arraying
    /// lines, circles, arcs, polylines and text through BratetecTrans and Tools. Each test opens a
    /// fresh drawing, adds entities and calls the same operation in its different forms: on an
    /// entity, an id, an ObjectIdCollection or a SelectionSet. It then checks the result by reading
    /// the entities back from the drawing. Most checks compare endpoints with Ends or compare the
    /// sorted text of every line in model space with Lines. With Lines, the order in which the
    /// calls created the lines does not matter.
    /// </summary>
    public class TransTests
    {
        /// <summary>
        /// Points count as equal within 1e-9, so values from rotation or scaling such as
        /// 9.9999999999 still match whole numbers.
        /// </summary>
        static readonly Tolerance Tol = new Tolerance(1e-9, 1e-9);
        static readonly Point3d O = Point3d.Origin;

        static Point3d P(double x, double y) { return new Point3d(x, y, 0); }
        /// <summary>
        /// Appends through a new BratetecDataBase each time and returns the id that the later calls
        /// work on.
        /// </summary>
        static ObjectId Add(Entity e) { return new BratetecDataBase().AppendEntity(e); }
        static ObjectId AddLine(double x1, double y1, double x2, double y2) { return Add(new Line(P(x1, y1), P(x2, y2))); }
        /// <summary>
        /// Reads the line back by id, so asserts see what the drawing holds after the operation and
        /// not a stale object.
        /// </summary>
        static Line L(ObjectId id) { return Drawing.Get<Line>(id); }
        static SelectionSet Set(params ObjectId[] ids) { return SelectionSet.FromObjectIds(ids); }
        /// <summary>
        /// Start and end are checked in order, so a line that ends up reversed fails even if it
        /// covers the same segment.
        /// </summary>
        static void Ends(Line l, double x1, double y1, double x2, double y2)
        {
            Assert.True(l.StartPoint.IsEqualTo(P(x1, y1), Tol) && l.EndPoint.IsEqualTo(P(x2, y2), Tol),
                "expected (" + x1 + "," + y1 + ")-(" + x2 + "," + y2 + "), got " + l.StartPoint + "-" + l.EndPoint);
        }
        // The lines of model space, as "x1,y1-x2,y2" rounded, in order.
        static List<string> Lines()
        {
            // Ordinal sorting puts '-' before digits, so "-1,0--10,0" sorts ahead of "0,..." and
            // "10,10-10,11" ahead of "10,10-11,10". Rounding to 6 places gives values such as
            // 0.866025.
            return Drawing.All<Line>().Select(l => Math.Round(l.StartPoint.X, 6) + "," + Math.Round(l.StartPoint.Y, 6) + "-" +
                Math.Round(l.EndPoint.X, 6) + "," + Math.Round(l.EndPoint.Y, 6)).OrderBy(s => s, StringComparer.Ordinal).ToList();
        }

        [Fact]
        public void Move_by_entity_id_ids_and_selection_carries_each_line_by_5_5()
        {
            Drawing.Open();
            var t = new BratetecTrans();
            // The five lines lie one unit apart in y, so each form's result can be told apart.
            ObjectId a = AddLine(0, 0, 10, 0), b = AddLine(0, 1, 10, 1), c = AddLine(0, 2, 10, 2), d = AddLine(0, 3, 10, 3), e = AddLine(0, 4, 10, 4);
            // Moving from (1,1) to (6,6) is the same (5,5) displacement as moving from O to (5,5)
            // in the other forms, so (0,0)-(10,0) becomes (5,5)-(15,5).
            t.Move(L(a), P(1, 1), P(6, 6));
            t.Move(b, P(1, 1), P(6, 6));
            t.Move(new ObjectIdCollection(new[] { c, d }), O, P(5, 5));
            t.Move(Set(e), O, P(5, 5));
            Ends(L(a), 5, 5, 15, 5);
            // The line at index i started at y = i and must end at y = 5 + i.
            for (int i = 1; i < 5; i++) Ends(L(new[] { a, b, c, d, e }[i]), 5, 5 + i, 15, 5 + i);
        }

        [Fact]
        public void Move_of_ids_skips_an_erased_one_and_moves_the_rest()
        {
            Drawing.Open();
            ObjectId a = AddLine(0, 0, 10, 0), b = AddLine(0, 1, 10, 1);
            Tools.Erase(a);
            // The collection holds the erased a next to b. b alone goes up by 2, from y 1 to y 3,
            // and a keeps its coordinates.
            new BratetecTrans().Move(new ObjectIdCollection(new[] { a, b }), O, P(0, 2));
            Ends(L(a), 0, 0, 10, 0);
            Ends(L(b), 0, 3, 10, 3);
        }

        [Fact]
        public void Copy_in_every_form_leaves_the_original_and_adds_the_displaced_copies_under_new_ids()
        {
            Drawing.Open();
            var t = new BratetecTrans();
            var id = AddLine(0, 0, 10, 0);
            // Seven copies: one each at +1, +2 and +3 in y, two at +4 because the collection lists
            // id twice, and two Tools.Copy copies that are not displaced.
            var copies = new List<ObjectId> { t.Copy(L(id), O, P(0, 1)), t.Copy(id, O, P(0, 2)) };
            copies.AddRange(t.Copy(Set(id), O, P(0, 3)));
            copies.AddRange(t.Copy(new ObjectIdCollection(new[] { id, id }), O, P(0, 4)));
            copies.Add(Tools.Copy(id));
            copies.Add(Tools.Copy(L(id)));
            // Seven distinct ids show that a duplicated id in the collection still yields two
            // separate new entities.
            Assert.Equal(7, copies.Distinct().Count());
            Assert.DoesNotContain(id, copies);
            // Eight lines in all: the original plus the two Tools.Copy copies at y 0, then y 1, 2
            // and 3, and two at y 4.
            Assert.Equal(new[] { "0,0-10,0", "0,0-10,0", "0,0-10,0", "0,1-10,1", "0,2-10,2", "0,3-10,3", "0,4-10,4", "0,4-10,4" }, Lines());
        }

        [Fact]
        public void Tools_Erase_erases_the_entity_and_shrugs_off_an_erased_one()
        {
            Drawing.Open();
            var id = AddLine(0, 0, 10, 0);
            Tools.Erase(id);
            Assert.True(id.IsErased);
            // A second Erase of an already erased id must not throw, and erased lines no longer
            // appear in Drawing.All.
            Tools.Erase(id);
            Assert.Empty(Drawing.All<Line>());
        }

        [Theory]
        [InlineData(90, true)]
        [InlineData(Math.PI / 2, false)]
        public void Rotate_turns_by_degrees_or_radians_as_is_jd_says(double angle, bool isJd)
        {
            Drawing.Open();
            var t = new BratetecTrans();
            // The lines differ in length, so each form's result can be identified after all four
            // swing onto the Y axis.
            ObjectId a = AddLine(0, 0, 10, 0), b = AddLine(0, 0, 20, 0), c = AddLine(0, 0, 30, 0), d = AddLine(0, 0, 40, 0);
            // With isJd true the 90 is taken as degrees, and with false π/2 is taken as radians.
            // Both turn (10,0) about O to (0,10).
            t.Rotate(L(a), O, angle, isJd);
            t.Rotate(b, O, angle, isJd);
            t.Rotate(new ObjectIdCollection(new[] { c }), O, angle, isJd);
            t.Rotate(Set(d), O, angle, isJd);
            Assert.Equal(new[] { "0,0-0,10", "0,0-0,20", "0,0-0,30", "0,0-0,40" }, Lines());
        }

        [Fact]
        public void Rotate_about_a_base_point_off_the_line_swings_it_round_that_point()
        {
            Drawing.Open();
            var id = AddLine(10, 0, 20, 0);
            // A half turn maps p to 2c − p, with c = (10,10). So (10,0) goes to (10,20) and (20,0)
            // goes to (0,20).
            new BratetecTrans().Rotate(id, P(10, 10), 180, true);
            Ends(L(id), 10, 20, 0, 20);
        }

        [Fact]
        public void Scale_by_2_about_the_start_makes_the_line_20_long_in_every_form()
        {
            Drawing.Open();
            var t = new BratetecTrans();
            ObjectId a = AddLine(0, 0, 10, 0), b = AddLine(0, 5, 10, 5), c = AddLine(5, 5, 5, 15);
            t.Scale(L(a), O, 2);
            // Scaling about the start keeps the start and doubles its distance to the end: (10,5)
            // becomes (20,5).
            t.Scale(b, P(0, 5), 2);
            t.Scale(Set(c), P(5, 5), 2);
            Assert.All(new[] { a, b, c }, id => Assert.Equal(20, L(id).Length, 9));
            Ends(L(b), 0, 5, 20, 5);
            // (5,15) is 10 above the base point (5,5), so it moves to 20 above it, at (5,25).
            Ends(L(c), 5, 5, 5, 25);
        }

        [Fact]
        public void Mirror_about_the_Y_axis_keeping_the_source_leaves_both()
        {
            Drawing.Open();
            var t = new BratetecTrans();
            ObjectId a = AddLine(1, 0, 10, 0), b = AddLine(1, 1, 10, 1), c = AddLine(1, 2, 10, 2);
            // The mirror line from O to (0,1) is the Y axis, so x changes sign: (1,0)-(10,0) gives
            // (-1,0)-(-10,0). Passing false keeps the source.
            var m = new List<ObjectId> { t.Mirror(L(a), O, P(0, 1), false), t.Mirror(b, O, P(0, 1), false) };
            m.AddRange(t.Mirror(Set(c), O, P(0, 1), false));
            Assert.DoesNotContain(a, m);
            Assert.Equal(new[] { "-1,0--10,0", "-1,1--10,1", "-1,2--10,2", "1,0-10,0", "1,1-10,1", "1,2-10,2" }, Lines());
        }

        [Fact]
        public void Mirror_erasing_the_source_turns_the_entity_itself_over_and_returns_its_id()
        {
            Drawing.Open();
            var t = new BratetecTrans();
            ObjectId a = AddLine(1, 0, 10, 0), b = AddLine(1, 1, 10, 1), c = AddLine(1, 2, 10, 2);
            // Passing true mirrors the entity in place, so each form returns the source's own id
            // and only three lines remain.
            Assert.Equal(a, t.Mirror(L(a), O, P(0, 1), true));
            Assert.Equal(b, t.Mirror(b, O, P(0, 1), true));
            Assert.Equal(new[] { c }, t.Mirror(Set(c), O, P(0, 1), true).Cast<ObjectId>());
            Assert.Equal(new[] { "-1,0--10,0", "-1,1--10,1", "-1,2--10,2" }, Lines());
        }

        [Theory]
        [InlineData(3, 3)]
        public void OffSet_of_a_line_adds_the_parallel_line_on_its_left_for_a_positive_distance(double distance, double y)
        {
            Drawing.Open();
            var id = AddLine(0, 0, 10, 0);
            // The result is an indexable list. The offset line is expected on +y, the left side of
            // the direction from (0,0) to (10,0), and the source must stay where it was.
            var ids = new BratetecTrans().OffSet(id, distance);
            Assert.Single(ids);
            Ends(L(ids[0]), 0, y, 10, y);
            Ends(L(id), 0, 0, 10, 0);
        }

        [Theory]
        [InlineData(3, 8)]
        public void OffSet_of_a_circle_of_radius_5_changes_the_radius_by_the_distance(double distance, double radius)
        {
            Drawing.Open();
            var circle = new Circle(P(1, 2), Vector3d.ZAxis, 5);
            Add(circle);
            // Radius 5 plus distance 3 gives 8. The centre stays at (1,2), and the source circle
            // is kept, so two circles exist.
            var copy = Drawing.Get<Circle>(new BratetecTrans().OffSet(circle, distance)[0]);
            Assert.Equal(radius, copy.Radius, 9);
            Assert.True(copy.Center.IsEqualTo(P(1, 2)));
            Assert.Equal(2, Drawing.All<Circle>().Count);
        }

        [Fact]
        public void OffSet_of_an_arc_keeps_its_angles_and_of_a_rectangle_moves_every_side_inwards()
        {
            Drawing.Open();
            var t = new BratetecTrans();
            // The arc is passed without being appended first. The offset copy gets radius 10 + 2 =
            // 12 and the same end angle, π/2.
            var arc = Drawing.Get<Arc>(t.OffSet(new Arc(O, 10, 0, Math.PI / 2), 2)[0]);
            Assert.Equal(12, arc.Radius, 9);
            Assert.Equal(Math.PI / 2, arc.EndAngle, 9);
            var db = new BratetecDataBase();
            var rect = db.AddRectangle(new Point2d(0, 0), new Point2d(10, 6), 0);
            // Offsetting the 10×6 rectangle by −1 gives the 8×4 rectangle from (1,1) to (9,5),
            // whose area is 32.
            var inner = Drawing.Get<Polyline>(t.OffSet(rect, -1)[0]);
            Assert.True(inner.Closed);
            Assert.Equal(new[] { new Point2d(1, 1), new Point2d(1, 5), new Point2d(9, 5), new Point2d(9, 1) },
                Enumerable.Range(0, 4).Select(inner.GetPoint2dAt));
            Assert.Equal(32, inner.Area, 9);
        }

        [Fact]
        public void OffSet_of_a_text_adds_nothing()
        {
            Drawing.Open();
            var text = new DBText { TextString = "DN100", Height = 3 };
            Add(text);
            // Text has no offset curve, so the result is an empty list and nothing is added.
            Assert.Equal(0, new BratetecTrans().OffSet(text, 5).Count);
        }

        [Fact]
        public void ArrayRectang_2_by_3_puts_6_copies_at_the_spacings_and_erases_the_source()
        {
            Drawing.Open();
            var t = new BratetecTrans();
            var id = AddLine(0, 0, 1, 0);
            // The results show 2 rows spaced 10 apart in y and 3 columns spaced 20 apart in x. The
            // source is erased, and the 6 returned ids include the cell at the source's own
            // position.
            var ids = t.ArrayRectang(id, 2, 3, 10, 20);
            Assert.Equal(6, ids.Count);
            Assert.True(id.IsErased);
            Assert.Equal(new[] { "0,0-1,0", "0,10-1,10", "20,0-21,0", "20,10-21,10", "40,0-41,0", "40,10-41,10" }, Lines());
        }

        [Fact]
        public void ArrayRectang_of_an_entity_and_of_a_selection_also_replace_the_source_by_the_grid()
        {
            Drawing.Open();
            var t = new BratetecTrans();
            var a = AddLine(0, 0, 1, 0);
            // Two rows and one column give lines at y 0 and 5, so the column spacing of 0 plays no
            // part. Below, one row and two columns 7 apart give x 100 and 107.
            Assert.Equal(2, t.ArrayRectang(L(a), 2, 1, 5, 0).Count);
            Assert.True(a.IsErased);
            var b = AddLine(100, 0, 101, 0);
            t.ArrayRectang(Set(b), 1, 2, 0, 7);
            Assert.True(b.IsErased);
            Assert.Equal(new[] { "0,0-1,0", "0,5-1,5", "100,0-101,0", "107,0-108,0" }, Lines());
        }

        [Fact]
        public void ArrayPolar_of_4_over_360_degrees_adds_3_copies_at_90_180_and_270_beside_the_source()
        {
            Drawing.Open();
            var t = new BratetecTrans();
            var id = AddLine(1, 0, 2, 0);
            // 360° over 4 items is a 90° step. (1,0)-(2,0) lands at 90°, 180° and 270°, and only
            // those 3 new ids are returned because the source stays.
            Assert.Equal(3, t.ArrayPolar(id, O, 4, 360, true).Count);
            Assert.False(id.IsErased);
            Assert.Equal(new[] { "-1,0--2,0", "0,-1-0,-2", "0,1-0,2", "1,0-2,0" }, Lines());
        }

        [Fact]
        public void ArrayPolar_of_an_entity_in_radians_and_of_a_selection_spread_the_copies_over_the_angle()
        {
            Drawing.Open();
            var t = new BratetecTrans();
            var a = AddLine(1, 0, 2, 0);
            // The step is the total angle divided by the count: π/3. Three items give copies at
            // 60° and 120°, such as (0.5,0.866025)-(1,1.732051).
            Assert.Equal(2, t.ArrayPolar(L(a), O, 3, Math.PI, false).Count);
            var b = AddLine(10, 10, 11, 10);
            // Two items over 180° about (10,10) give a single copy at 90°, so (11,10) goes to
            // (10,11).
            t.ArrayPolar(Set(b), P(10, 10), 2, 180, true);
            Assert.Equal(new[] { "-0.5,0.866025--1,1.732051", "0.5,0.866025-1,1.732051", "1,0-2,0", "10,10-10,11", "10,10-11,10" }, Lines());
        }
    }
}
