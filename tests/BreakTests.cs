// Breaking pipes at points, block insert points, circle centres and intersections, joining lines, and sendEsccommand,
// run as a caller runs them on drawings in the stand-in.
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PrilaRen.Tests
{
    public class BreakTests
    {
        /// <summary>
        /// Each use of D makes a new BratetecDataBase, so nothing held on the object carries from
        /// one call to the next; only the drawing opened by Drawing.Open does.
        /// </summary>
        static BratetecDataBase D { get { return new BratetecDataBase(); } }
        static BratetecEditInput E { get { return new BratetecEditInput(); } }
        static Point3d P(double x, double y, double z = 0) { return new Point3d(x, y, z); }
        static ObjectIdCollection Ids(params ObjectId[] ids) { return new ObjectIdCollection(ids); }
        static Point3dCollection Pts(params Point3d[] pts) { return new Point3dCollection(pts); }
        static ObjectId Add(Entity e, string layer = null)
        {
            // The layer is made first so that the entity's Layer names a layer the drawing already
            // has.
            if (layer != null) { D.CreateLayer(layer, false); e.Layer = layer; }
            return D.AppendEntity(e);
        }
        static ObjectId L(double x1, double y1, double x2, double y2, string layer = null) { return Add(new Line(P(x1, y1), P(x2, y2)), layer); }
        static ObjectId Blk(Point3d at, string layer)
        {
            D.CreateLayer(layer, false);
            // An empty definition named B; Shape prints each insert as "B x,y layer", e.g. "B 10,0
            // SB".
            D.CreateBlock(Ids(), "B", false);
            return D.InsertBlock("B", at, new Scale3d(1), 0, false, layer);
        }
        // The fire layer table in the named dictionary ZLSZ: 74 rows of 8 values, row 0 a "设备" (device) row on the given layer.
        static void Zlsz(string deviceLayer)
        {
            // This makes the dictionary; without it AddXrecordinDictionary gives ObjectId.Null.
            D.GetNamedDictionary("ZLSZ");
            var rb = new ResultBuffer();
            // 74 × 8 = 592 text values (code 1). Index 0 holds "设备1" and index 2 the layer, and
            // every other cell is "x", so only row 0 names a device layer.
            for (int k = 0; k < 74 * 8; k++) rb.Add(new TypedValue(1, k == 0 ? "设备1" : k == 2 ? deviceLayer : "x"));
            D.AddXrecordinDictionary("ZLSZ", rb);
        }

        /// <summary>
        /// Rounding to 6 places hides floating-point noise, e.g. 10·√0.75 = 8.66025403… prints as
        /// 8.660254.
        /// </summary>
        static string R(double v) { return Math.Round(v, 6).ToString(); }
        /// <summary>
        /// Flat points print as "x,y" and raised ones as "x,y,z", e.g. "5,-5,3".
        /// </summary>
        static string Pt(Point3d p) { return R(p.X) + "," + R(p.Y) + (Math.Abs(p.Z) > 1e-9 ? "," + R(p.Z) : ""); }
        /// <summary>
        /// Radians to degrees, e.g. π/2 prints as 90.
        /// </summary>
        static string Deg(double a) { return R(a * 180 / Math.PI); }
        static string Shape(Entity e)
        {
            // Any entity that is not a line, arc, circle or polyline is read as a block reference.
            var l = e as Line; var a = e as Arc; var c = e as Circle; var pl = e as Polyline; var b = e as BlockReference;
            if (l != null) return "L " + Pt(l.StartPoint) + " " + Pt(l.EndPoint);
            if (a != null) return "A " + Pt(a.Center) + " r" + R(a.Radius) + " " + Deg(a.StartAngle) + ".." + Deg(a.EndAngle);
            if (c != null) return "C " + Pt(c.Center) + " r" + R(c.Radius);
            if (pl != null) return "P " + string.Join(" ", Enumerable.Range(0, pl.NumberOfVertices).Select(i => Pt(pl.GetPoint3dAt(i))));
            return b.Name + " " + Pt(b.Position) + " " + b.Layer;
        }
        // Model space, one entity a part, sorted: "L 0,0 5,0|L 5,0 10,0".
        static string Shape() { return string.Join("|", Drawing.All<Entity>().Select(Shape).OrderBy(s => s, StringComparer.Ordinal)); }
        /// <summary>
        /// The parts are sorted ordinally, so the expected strings follow character order: "r10
        /// 135..180" comes before "r10 90..135".
        /// </summary>
        static string Shape(ObjectIdCollection ids) { return string.Join("|", ids.Cast<ObjectId>().Select(id => Shape(Drawing.Get<Entity>(id))).OrderBy(s => s, StringComparer.Ordinal)); }

        /// <summary>
        /// The four halves of a cross at (5,0).
        /// </summary>
        const string Cross4 = "L 0,0 5,0|L 5,-5 5,0|L 5,0 10,0|L 5,0 5,5";

        [Fact]
        public void BreakAtPointCs_of_EditInput_breaks_two_crossing_lines_at_their_crossing_into_four_lines()
        {
            Drawing.Open();
            ObjectId a = L(0, 0, 10, 0), b = L(5, -5, 5, 5);
            // The EditInput form takes the ids first; the DataBase form takes the point first.
            var ids = E.BreakAtPointCs(Ids(a, b), P(5, 0));
            Assert.Equal(Cross4, Shape());
            Assert.Equal(Cross4, Shape(ids));
            Assert.True(a.IsErased && b.IsErased);
        }

        // An arc's parameter is its angle and a polyline's its vertex index: they split at the point, not at the chord's length.
        [Theory]
        [InlineData("arc", "A 0,0 r10 0..90|A 0,0 r10 90..180")]
        [InlineData("polyline", "P 0,0 10,0 10,5|P 10,5 10,10")]
        public void BreakAtPointCs_splits_an_arc_and_a_polyline_at_the_point(string kind, string expected)
        {
            Drawing.Open();
            Point3d at;
            // The point (0,10) lies at 90° on the half circle from 0 to π. On the polyline, (10,5)
            // is halfway along the second segment.
            if (kind == "arc") { Add(new Arc(Point3d.Origin, 10, 0, Math.PI)); at = P(0, 10); }
            else
            {
                var pl = new Polyline();
                pl.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0); pl.AddVertexAt(1, new Point2d(10, 0), 0, 0, 0); pl.AddVertexAt(2, new Point2d(10, 10), 0, 0, 0);
                Add(pl); at = P(10, 5);
            }
            // An empty collection still breaks, because the curve is found through the window
            // round the point.
            var ids = E.BreakAtPointCs(Ids(), at);
            Assert.Equal(expected, Shape(ids));
            Assert.Equal(expected, Shape());
        }

        [Fact]
        public void BreakAtPointCs_of_EditInput_leaves_a_pipe_with_ZyDATA_whole()
        {
            Drawing.Open();
            ObjectId a = L(0, 0, 10, 0), b = L(5, -5, 5, 5);
            // The ZyDATA xdata (string code 1000) marks b as a pipe.
            D.AddXData(b, "ZyDATA", new[] { new TypedValue(1000, "pipe") });
            E.BreakAtPointCs(Ids(a, b), P(5, 0));
            Assert.Equal("L 0,0 5,0|L 5,-5 5,5|L 5,0 10,0", Shape());
            Assert.False(b.IsErased);
        }

        // BreakAtPointCs of BratetecDataBase splits the line and renews the device blocks at its ends (layers of the "设备" rows of ZLSZ).
        [Fact]
        public void BreakAtPointCs_of_DataBase_splits_the_line_and_renews_the_device_block_at_its_end()
        {
            Drawing.Open();
            Zlsz("SB");
            var a = L(0, 0, 10, 0);
            ObjectId device = Blk(P(10, 0), "SB"), other = Blk(P(0, 0), "X");
            var ids = D.BreakAtPointCs(P(4, 0), Ids(a));
            Assert.Equal("L 0,0 4,0|L 4,0 10,0", Shape(ids));
            Assert.Equal("B 0,0 X|B 10,0 SB|L 0,0 4,0|L 4,0 10,0", Shape());
            // The device block is back at (10,0) on SB under a new id. The block on X, which is no
            // device layer, keeps its id.
            Assert.True(device.IsErased);
            Assert.False(other.IsErased);
        }

        // Without the fire layer table, or at a point off every curve, the drawing stays as it was and the ids come back.
        [Theory]
        [InlineData(false, 4)]
        [InlineData(true, 50)]
        public void BreakAtPointCs_of_DataBase_without_ZLSZ_or_off_the_curves_leaves_the_drawing(bool zlsz, double x)
        {
            Drawing.Open();
            if (zlsz) Zlsz("SB");
            var a = L(0, 0, 10, 0);
            var ids = D.BreakAtPointCs(P(x, 0), Ids(a));
            // The very ids passed in come back, and a is not erased.
            Assert.Equal(new[] { a }, ids.Cast<ObjectId>());
            Assert.Equal("L 0,0 10,0", Shape());
            Assert.False(a.IsErased);
        }

        [Fact]
        public void BreakAtPointCs_of_EditInput_at_a_point_off_every_curve_leaves_the_drawing()
        {
            Drawing.Open();
            ObjectId a = L(0, 0, 10, 0), b = L(5, -5, 5, 5);
            var ids = E.BreakAtPointCs(Ids(a, b), P(50, 50));
            Assert.Equal(new[] { a, b }, ids.Cast<ObjectId>());
            Assert.Equal("L 0,0 10,0|L 5,-5 5,5", Shape());
        }

        // The small crossing window round the point takes a curve only where the curve enters it, not where its box does.
        [Fact]
        public void BreakAtPointCs_of_EditInput_leaves_a_slanted_line_28_units_off_the_point_whole()
        {
            Drawing.Open();
            // Worked numbers: the line is y = x + 200, and (30,270) lies |30 − 270 + 200| / √2 ≈
            // 28.3 away from it. The point is still inside the line's box, 0..100 by 200..300.
            var a = L(0, 200, 100, 300);
            Assert.Contains("未能选中实体", Drawing.Output(() => E.BreakAtPointCs(Ids(a), P(30, 270))));
            Assert.Equal("L 0,200 100,300", Shape());
        }

        [Fact]
        public void BreakAtCurvePointCs_at_a_point_replaces_the_curve_by_its_two_parts()
        {
            Drawing.Open();
            var a = L(0, 0, 10, 0);
            // The point is 1 unit above the line, and the break is made at (3,0).
            var ids = E.BreakAtCurvePointCs(Drawing.Get<Curve>(a), P(3, 1));
            Assert.Equal("L 0,0 3,0|L 3,0 10,0", Shape(ids));
            Assert.Equal("L 0,0 3,0|L 3,0 10,0", Shape());
        }

        // The points come in any order; this form adds the parts and leaves erasing the curve to its caller.
        [Fact]
        public void BreakAtCurvePointCs_at_points_adds_the_parts_in_order_along_the_curve()
        {
            Drawing.Open();
            var a = L(0, 0, 10, 0);
            var ids = E.BreakAtCurvePointCs(Drawing.Get<Curve>(a), Pts(P(7, 0), P(3, 0)));
            Assert.Equal(new[] { "L 0,0 3,0", "L 3,0 7,0", "L 7,0 10,0" }, ids.Cast<ObjectId>().Select(id => Shape(Drawing.Get<Entity>(id))));
            Assert.False(a.IsErased);
        }

        [Fact]
        public void BreakAtCurvePointCs_in_a_collection_swaps_an_arc_for_its_parts_and_keeps_it_when_the_point_is_its_end()
        {
            Drawing.Open();
            var arc = Add(new Arc(Point3d.Origin, 10, 0, Math.PI));
            // Both points are the arc's own ends, at 180° and 0°, so nothing splits and the
            // collection keeps the arc's id.
            var ids = E.BreakAtCurvePointCs(Ids(arc), Drawing.Get<Curve>(arc), Pts(P(-10, 0), P(10, 0)));
            Assert.Equal(new[] { arc }, ids.Cast<ObjectId>());

            // (−10√0.5, 10√0.5) lies at 135°, so the half circle splits at 90° and 135° into three
            // arcs, and the original id leaves the collection.
            ids = E.BreakAtCurvePointCs(Ids(arc), Drawing.Get<Curve>(arc), Pts(P(-10 * Math.Sqrt(0.5), 10 * Math.Sqrt(0.5)), P(0, 10)));
            Assert.Equal("A 0,0 r10 0..90|A 0,0 r10 135..180|A 0,0 r10 90..135", Shape(ids));
            Assert.DoesNotContain(arc, ids.Cast<ObjectId>());
        }

        // Two lines, y = 0 and y = 5, with markers (block references or circles r1) at (4,0) on layer 0 and at (6,5) on layer P.
        // The plain forms break at every marker in the ids; the Fq forms at those their window, and their filter, select.
        [Theory]
        [InlineData("block", "ids", "L 0,0 4,0|L 0,5 6,5|L 4,0 10,0|L 6,5 10,5")]
        [InlineData("block", "window", "L 0,0 4,0|L 0,5 10,5|L 4,0 10,0")]
        [InlineData("block", "filter", "L 0,0 10,0|L 0,5 6,5|L 6,5 10,5")]
        [InlineData("circle", "ids", "L 0,0 4,0|L 0,5 6,5|L 4,0 10,0|L 6,5 10,5")]
        [InlineData("circle", "window", "L 0,0 4,0|L 0,5 10,5|L 4,0 10,0")]
        [InlineData("circle", "filter", "L 0,0 10,0|L 0,5 6,5|L 6,5 10,5")]
        public void BreakAt_insert_points_and_circle_centres_breaks_the_lines_at_the_selected_markers(string marker, string form, string lines)
        {
            Drawing.Open();
            ObjectId a = L(0, 0, 10, 0), b = L(0, 5, 10, 5), m1, m2;
            bool block = marker == "block";
            if (block) { m1 = Blk(P(4, 0), "0"); m2 = Blk(P(6, 5), "P"); }
            else { m1 = Add(new Circle(P(4, 0), Vector3d.ZAxis, 1)); m2 = Add(new Circle(P(6, 5), Vector3d.ZAxis, 1), "P"); }
            var onP = new[] { new TypedValue(8, "P") };
            if (form == "ids")
            {
                if (block) D.BreakAtInsertPointCs(Ids(a, b, m1, m2)); else D.BreakAtCirCleCenterCs(Ids(a, b, m1, m2));
            }
            else if (form == "window")
            {
                // The window (3,-1)..(5,1) takes in only the marker at (4,0); a circle of radius 1
                // there spans x 3..5.
                if (block) D.BreakAtInsertPointCsFq(P(3, -1), P(5, 1)); else D.BreakAtCirCleCenterCsFq(P(3, -1), P(5, 1));
            }
            else if (block) D.BreakAtInsertPointCsFq(P(-1, -1), P(11, 6), onP); else D.BreakAtCirCleCenterCsFq(P(-1, -1), P(11, 6), onP);
            Assert.Equal(lines, string.Join("|", Drawing.All<Line>().Select(Shape).OrderBy(s => s, StringComparer.Ordinal)));
            // Markers are never erased by breaking at them.
            Assert.False(m1.IsErased || m2.IsErased);
        }

        [Fact]
        public void BreakAtInsertPointCs_without_a_block_in_the_ids_gives_them_back_and_breaks_nothing()
        {
            Drawing.Open();
            var a = L(0, 0, 10, 0);
            Blk(P(4, 0), "0");
            // A block in the drawing but not in the ids is ignored.
            var ids = D.BreakAtInsertPointCs(Ids(a));
            Assert.Equal(new[] { a }, ids.Cast<ObjectId>());
            Assert.Equal("B 4,0 0|L 0,0 10,0", Shape());
        }

        // A pipe with ZyDATA is neither broken nor breaks the others.
        [Fact]
        public void BreakAtIntersectCs_breaks_crossing_lines_into_four_and_leaves_a_pipe_with_ZyDATA()
        {
            Drawing.Open();
            // z crosses a at (2,0), yet a breaks only at 5.
            ObjectId a = L(0, 0, 10, 0), b = L(5, -5, 5, 5), z = L(2, -5, 2, 5);
            D.AddXData(z, "ZyDATA", new[] { new TypedValue(1000, "pipe") });
            var ids = D.BreakAtIntersectCs(Ids(a, b, z));
            Assert.Equal("L 0,0 5,0|L 2,-5 2,5|L 5,-5 5,0|L 5,0 10,0|L 5,0 5,5", Shape());
            Assert.Equal(Shape(), Shape(ids));
        }

        [Fact]
        public void BreakAtIntersectCs_breaks_a_line_and_an_arc_at_both_their_crossings()
        {
            Drawing.Open();
            ObjectId a = L(-20, 5, 20, 5), arc = Add(new Arc(Point3d.Origin, 10, 0, Math.PI));
            D.BreakAtIntersectCs(Ids(a, arc));
            // The line y = 5 meets r = 10 where x² = 100 − 25 = 75, at 30° and 150°.
            string x = R(10 * Math.Sqrt(0.75));
            Assert.Equal("A 0,0 r10 0..30|A 0,0 r10 150..180|A 0,0 r10 30..150|L -20,5 -" + x + ",5|L -" + x + ",5 " + x + ",5|L " + x + ",5 20,5", Shape());
        }

        // Pipes at heights 0 and 3 that cross in plan: with the riser setting both break there and a riser joins them,
        // marked with the pipe type of the pipe (PIPETYPE) and the pipe size 25. The riser block comes from tuku/riser.dwg.
        [Fact]
        public void BreakAtIntersectCs_with_risers_breaks_pipes_crossing_in_plan_and_inserts_a_riser()
        {
            Drawing.Open();
            // b lies at height 3 and crosses a only in plan, at (5,0).
            ObjectId a = L(0, 0, 10, 0), b = Add(new Line(P(5, -5, 3), P(5, 5, 3))), layer = D.CreateLayer("R", false);
            D.AddXData(a, "PIPETYPE", new[] { new TypedValue(1000, "PVC") });
            D.BreakAtIntersectCs(Ids(a, b), true, 1000, 1, layer);
            // The riser is inserted at the plan point, at height 0, on the given layer R.
            Assert.Equal("L 0,0 5,0|L 5,-5,3 5,0,3|L 5,0 10,0|L 5,0,3 5,5,3|riser 5,0 R", Shape());
            var riser = Drawing.All<BlockReference>().Single();
            Assert.Equal("起点标高(M)=0 终点标高(M)=3 管径(MM)=25",
                string.Join(" ", riser.AttributeCollection.Cast<ObjectId>().Select(id => Drawing.Get<AttributeReference>(id)).Select(t => t.Tag + "=" + t.TextString)));
            // The riser takes a's PIPETYPE value.
            Assert.Equal("PVC", D.GetXData(riser.ObjectId, "PIPETYPE", 1000));
        }

        // Without the riser setting, nothing breaks.
        [Fact]
        public void BreakAtIntersectCs_leaves_pipes_apart_in_height_without_the_riser_setting()
        {
            Drawing.Open();
            ObjectId a = L(0, 0, 10, 0), b = Add(new Line(P(5, -5, 3), P(5, 5, 3)));
            var ids = D.BreakAtIntersectCs(Ids(a, b), false, 1000, 1, D.CreateLayer("R", false));
            // Without the riser setting the ids come back unchanged.
            Assert.Equal(new[] { a, b }, ids.Cast<ObjectId>());
            Assert.Equal("L 0,0 10,0|L 5,-5,3 5,5,3", Shape());
        }

        [Fact]
        public void BreakAtIntersectCsFq_breaks_only_the_crossings_in_its_window()
        {
            Drawing.Open();
            L(0, 0, 10, 0); L(5, -5, 5, 5); L(20, 0, 30, 0); L(25, -5, 25, 5);
            D.BreakAtIntersectCsFq(P(-1, -1), P(11, 1));
            // The second cross at (25,0) lies outside the window, so it stays whole.
            Assert.Equal("L 0,0 5,0|L 20,0 30,0|L 25,-5 25,5|L 5,-5 5,0|L 5,0 10,0|L 5,0 5,5", Shape());
        }

        // a and c on layer P cross at 2, b on layer 0 crosses a at 5: the filter leaves b out.
        [Fact]
        public void BreakAtIntersectCsFq_with_a_filter_breaks_only_the_crossings_of_the_lines_it_selects()
        {
            Drawing.Open();
            L(0, 0, 10, 0, "P"); L(5, -5, 5, 5); L(2, -5, 2, 5, "P");
            D.BreakAtIntersectCsFq(P(-1, -1), P(11, 1), new[] { new TypedValue(8, "P") });
            Assert.Equal("L 0,0 2,0|L 2,-5 2,0|L 2,0 10,0|L 2,0 2,5|L 5,-5 5,5", Shape());
        }

        // a at height 0 and b at 3 (layer P) cross in plan at 5; c (layer 0, height 0) crosses a at 2.
        [Theory]
        [InlineData(false, "L 0,0 2,0|L 2,-5 2,0|L 2,0 2,5|L 2,0 5,0|L 5,-5,3 5,0,3|L 5,0 10,0|L 5,0,3 5,5,3|riser 5,0 R")]
        [InlineData(true, "L 0,0 5,0|L 2,-5 2,5|L 5,-5,3 5,0,3|L 5,0 10,0|L 5,0,3 5,5,3|riser 5,0 R")]
        public void BreakAtIntersectCsFq_with_risers_breaks_the_window_s_pipes_and_inserts_a_riser(bool filtered, string expected)
        {
            Drawing.Open();
            Add(new Line(P(0, 0), P(10, 0)), "P"); Add(new Line(P(5, -5, 3), P(5, 5, 3)), "P"); L(2, -5, 2, 5);
            var layer = D.CreateLayer("R", false);
            // The window takes in all three lines. The layer-P filter drops c, so a then breaks
            // only at 5.
            if (filtered) D.BreakAtIntersectCsFq(P(-1, -1), P(11, 1), new[] { new TypedValue(8, "P") }, true, 1000, 1, layer);
            else D.BreakAtIntersectCsFq(P(-1, -1), P(11, 1), true, 1000, 1, layer);
            Assert.Equal(expected, Shape());
        }

        // An arc at height 0 and a line at 3 cross twice in plan: each form breaks both at both crossings, with a riser at each.
        [Theory]
        [InlineData("ids")]
        [InlineData("window")]
        [InlineData("filter")]
        public void BreakAtIntersectCs_with_risers_breaks_and_joins_pipes_at_every_crossing_in_plan(string form)
        {
            Drawing.Open();
            ObjectId arc = Add(new Arc(Point3d.Origin, 10, 0, Math.PI)), b = Add(new Line(P(-20, 5, 3), P(20, 5, 3))), layer = D.CreateLayer("R", false);
            if (form == "ids") D.BreakAtIntersectCs(Ids(arc, b), true, 1000, 1, layer);
            else if (form == "window") D.BreakAtIntersectCsFq(P(-21, -1), P(21, 11), true, 1000, 1, layer);
            else D.BreakAtIntersectCsFq(P(-21, -1), P(21, 11), new[] { new TypedValue(8, "0") }, true, 1000, 1, layer);
            string x = R(10 * Math.Sqrt(0.75));
            // There is one riser at each plan crossing, x = ±8.660254.
            Assert.Equal("A 0,0 r10 0..30|A 0,0 r10 150..180|A 0,0 r10 30..150|L -20,5,3 -" + x + ",5,3|L -" + x + ",5,3 " + x + ",5,3|L " + x + ",5,3 20,5,3|riser -" + x + ",5 R|riser " + x + ",5 R", Shape());
        }

        [Fact]
        public void GetIntersectPointCs_lists_each_crossing_once_and_leaves_the_drawing()
        {
            Drawing.Open();
            var ids = Ids(L(0, 0, 10, 0), L(5, -5, 5, 5), L(7, -5, 7, 5));
            var pts = D.GetIntersectPointCs(ids);
            // The two verticals never meet each other, so only their crossings with a are listed,
            // at (5,0) and (7,0).
            Assert.Equal(new[] { "5,0", "7,0" }, pts.Cast<Point3d>().Select(Pt));
            Assert.Equal("L 0,0 10,0|L 5,-5 5,5|L 7,-5 7,5", Shape());
        }

        // Collinear lines become one, drawn either way round; lines that meet (even extended), and lines on
        // other layers when the layers must match, stay as they are.
        [Theory]
        [InlineData(20, 0, 30, 0, "0", null, "L 0,0 30,0")]
        [InlineData(30, 0, 20, 0, "0", null, "L 0,0 30,0")]
        [InlineData(20, 5, 20, 10, "0", null, "L 10,0 0,0|L 20,5 20,10")]
        [InlineData(20, 0, 30, 0, "P", true, "L 10,0 0,0|L 20,0 30,0")]
        [InlineData(20, 0, 30, 0, "P", false, "L 0,0 30,0")]
        public void ConLineCs_joins_collinear_lines(double x1, double y1, double x2, double y2, string layer, bool? sameLayer, string expected)
        {
            Drawing.Open();
            // a runs from (10,0) to (0,0); the joined line runs 0..30 whichever way either was
            // drawn.
            ObjectId a = L(10, 0, 0, 0), b = L(x1, y1, x2, y2, layer);
            if (sameLayer == null) D.ConLineCs(a, b); else D.ConLineCs(a, b, sameLayer.Value);
            Assert.Equal(expected, Shape());
            // b is erased exactly when the join happens.
            Assert.Equal(expected.Contains("|"), !b.IsErased);
        }

        // Joined, the first line's id comes back; with is_NoEntity a joint another line touches is not joined.
        [Theory]
        [InlineData(false, "L 0,0 30,0|L 10,0 10,5")]
        [InlineData(true, "L 0,0 10,0|L 10,0 10,5|L 20,0 30,0")]
        public void ConLineCsReturn_joins_unless_another_line_touches_the_joint(bool noEntity, string expected)
        {
            Drawing.Open();
            ObjectId a = L(0, 0, 10, 0), b = L(20, 0, 30, 0);
            L(10, 0, 10, 5);
            // On a join, a's id comes back; a refused join gives ObjectId.Null.
            Assert.Equal(noEntity ? ObjectId.Null : a, E.ConLineCsReturn(a, b, false, noEntity));
            Assert.Equal(expected, Shape());
        }

        [Theory]
        [InlineData(10, "L 0,0 30,0")]
        [InlineData(9, "L 0,0 10,0|L 20,0 30,0")]
        public void ConLineCsReturn_with_a_gap_joins_only_up_to_the_largest_gap(double dblMax, string expected)
        {
            Drawing.Open();
            ObjectId a = L(0, 0, 10, 0), b = L(20, 0, 30, 0);
            // The gap from 10 to 20 is 10 units, so a largest gap of 10 joins and 9 does not.
            Assert.Equal(expected.Contains("|") ? ObjectId.Null : a, E.ConLineCsReturn(a, b, dblMax, false, true));
            Assert.Equal(expected, Shape());
        }

        [Fact]
        public void ConLineCsReturn_gives_Null_for_lines_that_are_not_parallel()
        {
            Drawing.Open();
            ObjectId a = L(0, 0, 10, 0), b = L(20, 5, 20, 10);
            Assert.Equal(ObjectId.Null, E.ConLineCsReturn(a, b, false, false));
            // A generous gap of 100 still cannot join lines that are not parallel.
            Assert.Equal(ObjectId.Null, E.ConLineCsReturn(a, b, 100, false, true));
            Assert.Equal("L 0,0 10,0|L 20,5 20,10", Shape());
        }

        [Fact]
        public void sendEsccommand_drops_the_gripped_selection()
        {
            Drawing.Open();
            var ei = E;
            // This puts the line in the implied (gripped) selection.
            ei.GetSelectionPrevious(Ids(L(0, 0, 10, 0)));
            Assert.Equal(1, ei.GetSelectionImplied().Count);
            ei.sendEsccommand();
            Assert.Empty(ei.GetSelectionImplied().Cast<ObjectId>());
        }
    }
}
