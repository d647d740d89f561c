// Pipe-network tracing, sorting, point queries, moving what stands at a point, terminal alignment and sheet clipping,
// run on drawings of pipes (lines, arcs), heads (block references, circles) and risers made in the stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PrilaRen.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Each use builds a new instance, so nothing carries from one call to the next through it.
        /// </summary>
        static BratetecEditInput Me { get { return new BratetecEditInput(); } }
        /// <summary>
        /// Group code 0 is the entity type; the comma list matches lines or arcs.
        /// </summary>
        static readonly TypedValue[] Pipes = { new TypedValue(0, "Line,Arc") };
        static Point3d P(double x, double y, double z = 0) { return new Point3d(x, y, z); }
        static ObjectId L(double x1, double y1, double x2, double y2, double z = 0) { return new BratetecDataBase().AddLine2p(P(x1, y1, z), P(x2, y2, z)); }
        static ObjectId C(double x, double y, double r = 50) { return new BratetecDataBase().AddCirclecr(P(x, y), r); }
        static ObjectId A(double cx, double cy, double r, double a1, double a2) { return new BratetecDataBase().AddArc(P(cx, cy), r, a1 * Math.PI / 180, a2 * Math.PI / 180); }
        // A block reference of a circle of radius 50 (a head, or a riser by name), its block and layer made when missing; tag, value pairs become attributes.
        static ObjectId Head(double x, double y, string block = "pt", string layer = "0", params string[] atts)
        {
            var bd = new BratetecDataBase();
            bd.CreateLayer(layer, false);
            var bt = (BlockTable)Application.DocumentManager.MdiActiveDocument.Database.BlockTableId.GetObject(OpenMode.ForWrite);
            if (!bt.Has(block))
            {
                var btr = new BlockTableRecord { Name = block };
                bt.Add(btr);
                // The reference at (x,y) thus draws a circle of radius 50 centred there.
                btr.AppendEntity(new Circle(Point3d.Origin, Vector3d.ZAxis, 50));
            }
            var br = new BlockReference(P(x, y), bt[block]) { Layer = layer };
            // A trailing tag without a value is dropped.
            for (int i = 0; i + 1 < atts.Length; i += 2) br.AttributeCollection.AppendAttribute(new AttributeReference { Tag = atts[i], TextString = atts[i + 1], Position = P(x, y) });
            return bd.AppendEntity(br);
        }
        // Heads at the points given, blocks and circles taking turns.
        static ObjectId[] Heads(params double[] xy) { return Enumerable.Range(0, xy.Length / 2).Select(i => i % 2 == 0 ? Head(xy[2 * i], xy[2 * i + 1]) : C(xy[2 * i], xy[2 * i + 1])).ToArray(); }
        static ObjectIdCollection Ids(params ObjectId[] ids) { return new ObjectIdCollection(ids); }
        /// <summary>
        /// Sorted handles make the check blind to order but not to duplicates.
        /// </summary>
        static string Set(IEnumerable<ObjectId> ids) { return string.Join(" ", ids.Select(i => i.Handle.Value).OrderBy(v => v)); }
        static string Pt(Point3d p) { return Math.Round(p.X, 3) + "," + Math.Round(p.Y, 3); }
        static string Pts(IEnumerable<Point3d> ps) { return string.Join(" ", ps.Select(Pt)); }
        static string Where(ObjectId id) { return Pt(Me.GetObjIdPoint(id)); }
        // The groups of a sort, the points of each group in order, groups split by '|'.
        static string Groups(ObjectIdCollection[] c, int n, int[] num)
        {
            Assert.All(Enumerable.Range(0, n), i => Assert.Equal(c[i].Count, num[i]));
            return string.Join(" | ", c.Take(n).Select(g => string.Join(" ", g.Cast<ObjectId>().Select(Where))));
        }
        static string Ends(ObjectId id) { var c = Drawing.Get<Curve>(id); return Pt(c.StartPoint) + " " + Pt(c.EndPoint); }
        static string Lines() { return string.Join("; ", Drawing.All<Line>().Select(l => Ends(l.ObjectId)).OrderBy(s => s)); }
        static readonly Point3d Min = P(-10000, -10000), Max = P(10000, 10000);

        // ---- tracing ----

        [Fact]
        public void CljCs_from_one_segment_returns_the_run_joined_end_to_end_with_its_heads_and_stops_at_a_gap()
        {
            Drawing.Open();
            // c runs from its far end back to (1000,1000), so joining does not depend on
            // direction. cross meets b at y = 500 with no end on it. gap starts 100 from the end
            // circle's centre, past its radius 50.
            var a = L(0, 0, 1000, 0); var b = L(1000, 0, 1000, 1000); var c = L(2000, 1000, 1000, 1000);
            var h = Head(1000, 0); var end = C(2000, 1000);
            var cross = L(900, 500, 1100, 500); var gap = L(2100, 1000, 3000, 1000);
            Assert.Equal(Set(new[] { a, b, c, h, end }), Set(Me.CljCs(b, Min, Max, 1)));
            Assert.False(cross.IsErased || gap.IsErased);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(3)]
        public void CljCs_starts_from_a_line_an_arc_or_a_head_and_follows_an_arc_bend(int start)
        {
            Drawing.Open();
            // The arc runs from (1000,0) round to (1500,500), bridging the two lines.
            var run = new[] { L(0, 0, 1000, 0), A(1000, 500, 500, -90, 0), L(1500, 500, 1500, 2000), Head(1500, 2000) };
            Assert.Equal(Set(run), Set(Me.CljCs(run[start], Min, Max, 1)));
        }

        [Fact]
        public void CljCs_climbs_a_riser_to_the_pipe_at_its_top_elevation_scaled_by_blxsz_and_refuses_text()
        {
            Drawing.Open();
            var low = L(0, 0, 1000, 0);
            // Elevation values 0 and 3 with blxsz 2 put the top at Z 1500, since 3 × 1000 / 2 =
            // 1500. So the pipe at Z 1500 joins the run and the one at Z 3000 must not.
            var riser = Head(1000, 0, "riser", "0", "起点标高(M)", "0", "终点标高(M)", "3");
            var high = L(1000, 0, 1000, 800, 1500);
            var other = L(1000, 0, 1000, -800, 3000);
            Assert.Equal(Set(new[] { low, riser, high }), Set(Me.CljCs(low, Min, Max, 2)));
            Assert.Empty(Me.CljCs(new BratetecDataBase().AddText(P(0, 0), "x", 10, 0), Min, Max, 1));
        }

        [Theory]
        [InlineData(0, "a b h")]
        [InlineData(Math.PI, "a b h")]
        [InlineData(-Math.PI / 2, "a p h")]
        public void chaSameRow_adds_the_lines_at_the_row_angle_and_the_heads_at_the_points(double ang, string expected)
        {
            Drawing.Open();
            var n = new Dictionary<string, ObjectId> { ["a"] = L(0, 0, 1000, 0), ["b"] = L(1000, 0, 2000, 0), ["p"] = L(1000, 1000, 1000, 0), ["h"] = Head(1000, 0) };
            var pts = new Point3dCollection(new[] { P(0, 0), P(1000, 0) });
            var ids = Ids(n["a"]);
            int k3, k4;
            Me.chaSameRow(0, 2, ang, pts, ids, out k3, out k4);
            while (k3 != k4) Me.chaSameRow(k3, k4, ang, pts, ids, out k3, out k4);
            Assert.Equal(Set(expected.Split(' ').Select(k => n[k])), Set(ids));
            // The head adds no point; only the far end of the one line taken does, 2000,0 or
            // 1000,1000.
            Assert.Equal(3, pts.Count);
        }

        [Fact]
        public void CljA_traces_from_the_picked_pipe_counts_the_run_and_gives_the_view_back()
        {
            // The pick at 500,0 lands on the first pipe.
            var ed = Drawing.Open("500,0").Editor;
            var run = new[] { L(0, 0, 1000, 0), L(1000, 0, 1000, 1000), C(1000, 1000) };
            // gap starts 100 above the circle's centre, past its radius 50.
            var gap = L(1000, 1100, 1000, 2000);
            var view = ed.GetCurrentView();
            ObjectIdCollection got = null;
            Assert.Contains("共选择了3个实体", Drawing.Output(() => got = Me.CljA(Min, Max, 1)));
            Assert.Equal(Set(run), Set(got.Cast<ObjectId>()));
            Assert.Equal((view.Width, view.CenterPoint), (ed.GetCurrentView().Width, ed.GetCurrentView().CenterPoint));
        }

        [Fact]
        public void CljCs_and_CljA_leave_the_run_in_the_drawing_and_CljA_returns_it_as_the_implied_selection()
        {
            var ed = Drawing.Open("1500,1000").Editor;
            var run = new[] { L(0, 0, 1000, 0), A(1000, 500, 500, -90, 0), L(1500, 500, 1500, 2000), Head(0, 0), C(1500, 2000) };
            Assert.Equal(Set(run), Set(Me.CljCs(run[0], Min, Max, 1)));
            // Tracing neither adds nor erases anything.
            Assert.Equal(Set(run), Set(Drawing.All<Entity>().Select(e => e.ObjectId)));
            Assert.Equal(Set(run), Set(Me.CljA(Min, Max, 1).Cast<ObjectId>()));
            Assert.Equal(Set(run), Set(Drawing.All<Entity>().Select(e => e.ObjectId)));
            Assert.Equal(Set(run), Set(ed.SelectImplied().Value.GetObjectIds()));
        }

        [Fact]
        public void cha3_adds_the_pipes_and_heads_meeting_the_points_and_counts_the_new_points()
        {
            Drawing.Open();
            // d ends at the shared point instead of starting there. far starts 100 from (0,0) and
            // stays out.
            var a = L(0, 0, 1000, 0); var b = L(1000, 0, 1000, 1000); var d = L(2000, 0, 1000, 0); var h = Head(1000, 0); var far = L(0, 100, 0, 1000);
            var pts = new Point3dCollection(new[] { P(0, 0), P(1000, 0) });
            var ids = Ids(a);
            int k3, k4;
            Me.cha3(0, 2, pts, ids, out k3, out k4);
            Assert.Equal(Set(new[] { a, b, d, h }), Set(ids));
            Assert.Equal(Set(new[] { a, b, d, h, far }), Set(Drawing.All<Entity>().Select(e => e.ObjectId)));
            // Indices 2 and 3 hold the two far ends that were added.
            Assert.Equal(2, k3);
            Assert.Equal(4, k4);
            Assert.Equal("1000,1000 2000,0", Pts(pts.Cast<Point3d>().Skip(2).OrderBy(p => p.X)));
        }

        [Fact]
        public void CkdCs_draws_a_line_from_each_unconnected_end_to_the_picked_point()
        {
            Drawing.Open("500,500");
            new BratetecDataBase().CreateLayer("PIPE", false);
            // The circle closes b's upper end, so only (0,0) is loose.
            var a = L(0, 0, 100, 0); var b = L(100, 0, 100, 100); var c = C(100, 100);
            foreach (var id in new[] { a, b }) Drawing.Get<Entity>(id).Layer = "PIPE";
            Assert.Equal(1, Me.CkdCs(Ids(a, b, c), ObjectId.Null, false));
            var drawn = Drawing.All<Line>().Single(l => l.ObjectId != a && l.ObjectId != b);
            Assert.Equal("0,0 500,500", Ends(drawn.ObjectId));
            Assert.Equal(("PIPE", 2), (drawn.Layer, drawn.ColorIndex));
        }

        [Fact]
        public void CkdCs_without_a_line_draws_on_the_current_layer()
        {
            Drawing.Open("500,500");
            new BratetecDataBase().CreateLayer("PT", true);
            // Both circles are loose, and there is no pipe whose layer could be taken.
            Assert.Equal(2, Me.CkdCs(Ids(C(0, 0), C(300, 0)), ObjectId.Null, false));
            Assert.Equal("PT PT", string.Join(" ", Drawing.All<Line>().Select(l => l.Layer)));
        }

        [Theory]
        [InlineData(false, 3)]
        [InlineData(true, 2)]
        public void CkdCs_counts_a_valve_on_a_pipe_as_joined_only_when_asked(bool isValve, int breaks)
        {
            Drawing.Open("500,500");
            var a = L(0, 0, 200, 0);
            var valve = Head(100, 0, "valve1");
            // Both pipe ends are always loose; the valve at the middle adds the third break unless
            // it counts as joined.
            Assert.Equal(breaks, Me.CkdCs(Ids(a, valve), ObjectId.Null, isValve));
            Assert.Equal(1 + breaks, Drawing.All<Line>().Count);
        }

        [Fact]
        public void CkdCs_returns_0_when_every_end_meets_or_belongs_to_the_riser_and_minus_1_when_the_point_is_refused()
        {
            Drawing.Open();
            var a = L(0, 0, 100, 0); var b = L(100, 0, 100, 100);
            Assert.Equal(0, Me.CkdCs(Ids(a, b, C(100, 100)), a, false));
            // With no pick given, the point is refused and no line is drawn.
            Assert.Equal(-1, Me.CkdCs(Ids(a, b), ObjectId.Null, false));
            Assert.Equal(2, Drawing.All<Line>().Count);
        }

        // ---- sorting ----

        [Theory]
        [InlineData(false, "0,0 1000,0 2000,0 | 0,505 1000,505 2000,505 | 0,700 | 0,1000 1000,1000")]
        [InlineData(true, "2000,0 2000,498 | 1000,0 1000,500 1000,1000 | 0,0 0,505 0,700 0,1000")]
        public void XPaixuObjectId_groups_heads_into_rows_by_UCS_Y_snapping_them_within_jd_and_orders_each_row_by_UCS_X(bool turned, string expected)
        {
            var ed = Drawing.Open().Editor;
            // Rotation about Z through the origin makes UCS X run along world +Y.
            if (turned) ed.CurrentUserCoordinateSystem = Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin);
            int[] num; int n;
            var g = Me.XPaixuObjectId(Ids(Heads(2000, 0, 0, 505, 1000, 0, 2000, 498, 0, 0, 1000, 500, 1000, 1000, 0, 1000, 0, 700)), 10, out num, out n);
            Assert.Equal(expected, Groups(g, n, num));
        }

        [Fact]
        public void XPaixuObjectId_gives_no_rows_when_a_head_cannot_be_opened()
        {
            Drawing.Open();
            var heads = Heads(0, 0, 0, 500, 0, 1000);
            Drawing.Get<Entity>(heads[2]).Erase();
            int[] num; int n;
            Me.XPaixuObjectId(Ids(heads), 10, out num, out n);
            Assert.Equal(0, n);
        }

        [Fact]
        public void XPaixuObjectId2_groups_heads_into_columns_by_X_snapping_them_and_orders_each_column_by_Y()
        {
            Drawing.Open();
            int[] num; int n;
            var g = Me.XPaixuObjectId2(Ids(Heads(2000, 0, 5, 500, 1000, 0, 1996, 500, 0, 0, 1000, 500, 1000, 1000, 0, 1000)), 10, out num, out n);
            // 5 and 1996 lie within 10 of 0 and 2000: the x = 0 column is moved to 5 and 1996 to
            // 2000.
            Assert.Equal("5,0 5,500 5,1000 | 1000,0 1000,500 1000,1000 | 2000,0 2000,500", Groups(g, n, num));
        }

        [Fact]
        public void XPaixuObjectId3_groups_heads_into_rows_at_the_given_angle_and_snaps_them_onto_the_row()
        {
            Drawing.Open();
            int[] num; int n;
            var el = new BratetecDataBase().AddEllipse(P(3000, 503), new Vector3d(100, 0, 0), 0.5);
            var g = Me.XPaixuObjectId3(Ids(Heads(2000, 0, 0, 505, 1000, 0, 2000, 498, 0, 0, 1000, 500, 1000, 1000, 0, 1000).Concat(new[] { el }).ToArray()), 0, 10, out num, out n);
            // The ellipse joins the 505 row by its centre (3000,503), snapped by 2.
            Assert.Equal("0,0 1000,0 2000,0 | 0,505 1000,505 2000,505 3000,505 | 0,1000 1000,1000", Groups(g, n, num));
            // A fresh drawing, so the first heads take no part.
            Drawing.Open();
            // Rows turned by 30 degrees: head (i, j) stands at i*1000 along the row and j*500 across it.
            Func<int, int, double[]> at = (i, j) => new[] { i * 1000 * Math.Cos(Math.PI / 6) - j * 500 * Math.Sin(Math.PI / 6), i * 1000 * Math.Sin(Math.PI / 6) + j * 500 * Math.Cos(Math.PI / 6) };
            var ij = new[] { (1, 1), (0, 0), (2, 1), (1, 0), (0, 1), (2, 0) };
            var heads = Heads(ij.SelectMany(t => at(t.Item1, t.Item2)).ToArray());
            // This angle is given in degrees (30), while XPaixuAngObjectId takes radians.
            g = Me.XPaixuObjectId3(Ids(heads), 30, 10, out num, out n);
            // Row j = 0 holds indices 1, 3, 5 and row j = 1 holds 4, 0, 2, each ordered by i. The
            // order of the ids is compared, not only the set.
            Assert.Equal(2, n);
            Assert.Equal(new[] { 1, 3, 5 }.Select(k => heads[k]), g[0].Cast<ObjectId>());
            Assert.Equal(new[] { 4, 0, 2 }.Select(k => heads[k]), g[1].Cast<ObjectId>());
        }

        [Theory]
        [InlineData(0, "0,0 1000,0 2000,0 | 0,500 1000,500 2000,500 | 0,1000 1000,1000")]
        [InlineData(45, "2000,0 | 2000,500 | 1000,0 | 1000,500 | 0,0 1000,1000 | 0,500 | 0,1000")]
        public void XPaixuAngObjectId_groups_heads_along_the_angle_and_orders_each_group_by_X(double ang1, string expected)
        {
            Drawing.Open();
            int[] num; int n;
            var g = Me.XPaixuAngObjectId(Ids(Heads(2000, 0, 0, 500, 1000, 0, 2000, 500, 0, 0, 1000, 500, 1000, 1000, 0, 1000)), 0, ang1 * Math.PI / 180, out num, out n);
            Assert.Equal(expected, Groups(g, n, num));
        }

        [Fact]
        public void XPaixuAngObjectId2_groups_heads_across_the_angle_and_orders_each_group_by_Y()
        {
            Drawing.Open();
            int[] num; int n;
            var g = Me.XPaixuAngObjectId2(Ids(Heads(2000, 0, 0, 500, 1000, 0, 2000, 500, 0, 0, 1000, 500, 1000, 1000, 0, 1000)), 0, 0, out num, out n);
            Assert.Equal("0,0 0,500 0,1000 | 1000,0 1000,500 1000,1000 | 2000,0 2000,500", Groups(g, n, num));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(Math.PI / 2)]
        public void PaixuObjectId_orders_lines_by_their_middles_and_gives_the_outer_ends(double ang)
        {
            Drawing.Open();
            bool v = ang > 0;
            Func<double, double, ObjectId> seg = (s, e) => v ? L(0, s, 0, e) : L(s, 0, e, 0);
            var ids = new[] { seg(300, 200), seg(0, 100), seg(500, 900) };
            DoubleCollection at, len; ObjectIdCollection sorted; Point3d min, max;
            Me.PaixuObjectId(Ids(ids), ang, out at, out len, out sorted, out min, out max);
            // Middles are 50, 250 and 700; seg(300, 200) runs backwards yet keeps length 100. min
            // and max are the outermost ends, 0 and 900.
            Assert.Equal(new[] { ids[1], ids[0], ids[2] }, sorted.Cast<ObjectId>());
            Assert.Equal(new[] { 50.0, 250, 700 }, at.Cast<double>());
            Assert.Equal(new[] { 100.0, 100, 400 }, len.Cast<double>());
            Assert.Equal(v ? "0,0 0,900" : "0,0 900,0", Pts(new[] { min, max }));
        }

        [Theory]
        [InlineData(0, "30,5 40,-1 50,20")]
        [InlineData(-Math.PI / 2, "40,-1 30,5 50,20")]
        [InlineData(3 * Math.PI / 2, "40,-1 30,5 50,20")]
        public void PaixuPoint2_orders_points_by_X_or_by_Y_when_the_angle_is_upright(double ang, string expected)
        {
            DoubleCollection at; Point3dCollection sorted;
            Me.PaixuPoint2(new Point3dCollection(new[] { P(50, 20), P(30, 5), P(40, -1) }), ang, out at, out sorted);
            Assert.Equal(expected, Pts(sorted.Cast<Point3d>()));
        }

        [Fact]
        public void PaixuPoint_orders_points_along_the_current_UCS()
        {
            var ed = Drawing.Open().Editor;
            ed.CurrentUserCoordinateSystem = Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin);
            DoubleCollection at; Point3dCollection sorted;
            Me.PaixuPoint(new Point3dCollection(new[] { P(50, 20), P(30, 5), P(40, -1) }), 0, out at, out sorted);
            Assert.Equal("40,-1 30,5 50,20", Pts(sorted.Cast<Point3d>()));
            // Rounded to 9 places because values come back through the turned UCS with float
            // error.
            Assert.Equal(new[] { -1.0, 5, 20 }, at.Cast<double>().Select(d => Math.Round(d, 9)));
        }

        [Fact]
        public void PaixuObjectIdHx_orders_lines_along_a_path_of_points_and_skips_missing_legs()
        {
            Drawing.Open();
            var a = L(100, 0, 0, 0); var b = L(100, 50, 100, 0); var c = L(100, 50, 300, 50);
            DoubleCollection at, len; ObjectIdCollection sorted;
            Me.PaixuObjectIdHx(Ids(c, a, b), new Point3dCollection(new[] { P(0, 0), P(100, 0), P(100, 50), P(300, 50), P(300, 400) }), out at, out len, out sorted);
            // Lines come in as c, a, b, and a and b run against the path. The leg
            // (300,50)-(300,400) has no line, so three entries come back.
            Assert.Equal(new[] { a, b, c }, sorted.Cast<ObjectId>());
            Assert.Equal(new[] { 100.0, 50, 200 }, len.Cast<double>());
        }

        [Theory]
        [InlineData(10000, -1000, "-1000,0 1200,0 3700,0 6200,0 8700,0")]
        [InlineData(9000, 0, "1500,0 4500,0 7500,0")]
        public void Cxbz_spaces_heads_between_two_points_on_a_step_from_the_first_known_point(double x2, double known, string expected)
        {
            Drawing.Open();
            var pts = Me.Cxbz(new Point3dCollection(new[] { P(known, 0) }), P(0, 0), P(x2, 0), 0, 3000, 2000, 500, 100);
            Assert.Equal(expected, Pts(pts.Cast<Point3d>()));
        }

        [Fact]
        public void Cxbz_shortens_the_last_steps_to_keep_the_least_margin_and_centres_the_heads_on_them()
        {
            Drawing.Open();
            // 9050 in steps of 2200 leaves margins under 1300: the last two steps take 2100 and the margins 1325 each.
            var pts = Me.Cxbz(new Point3dCollection(new[] { P(0, 0) }), P(0, 0), P(9050, 0), 0, 3000, 2000, 1300, 100);
            Assert.Equal("1300,0 3500,0 5600,0 7700,0", Pts(pts.Cast<Point3d>()));
        }

        // ---- point queries ----

        // Three pipes ending at (1000,0), a pipe passing by it, an arc ending there, and a head and a riser there.
        static ObjectId[] Joint()
        {
            Drawing.Open();
            // j[3] runs (900,-50)-(1100,50) and passes through (1000,0) without an end there. The
            // arc starts at (1000,0) and ends at (1500,500). j[7] is away at (2000,0).
            return new[] { L(0, 0, 1000, 0), L(1000, 0, 2000, 0), L(1000, 1000, 1000, 0), L(900, -50, 1100, 50), A(1000, 500, 500, 270, 0), Head(1000, 0), Head(1000, 0, "riser"), Head(2000, 0) };
        }

        [Fact]
        public void GetEntNuminPoint_counts_the_pipes_ending_at_a_point_and_the_heads_there()
        {
            var j = Joint();
            var all = Ids(j);
            Assert.Equal(4, Me.GetEntNuminPoint(P(1000, 0), Pipes, false));
            Assert.Equal(6, Me.GetEntNuminPoint(P(1000, 0), Pipes, true));
            Assert.Equal(6, Me.GetEntNuminPoint(P(900, -100), P(1100, 100), P(1000, 0), Pipes, true));
            // A window that leaves out the point still gives 4, the same as the count without
            // heads. Only the pipe ends are left in it.
            Assert.Equal(4, Me.GetEntNuminPoint(P(0, 0), P(10, 10), P(1000, 0), Pipes, true));
            Assert.Equal(5, Me.GetEntNuminPoint(Ids(j.Skip(1).ToArray()), P(1000, 0), Pipes, true));
            Assert.Equal(5, Me.GetEntNuminPoint(Min, Max, Ids(j.Take(6).ToArray()), P(1000, 0), Pipes, true));
            // Of these three only j[0] and j[1] end at the point; the crossing j[3] is not
            // counted.
            Assert.Equal(2, Me.GetEntNuminPoint(Min, Max, Ids(j[0], j[1], j[3]), P(1000, 0), Pipes, true));
        }

        [Fact]
        public void GetEntNuminPointNRiser_leaves_risers_out_of_the_count()
        {
            var j = Joint();
            // Of the 6 counted at the point, the riser drops out.
            Assert.Equal(5, Me.GetEntNuminPointNRiser(Min, Max, Ids(j), P(1000, 0), Pipes, true));
            Assert.Equal(4, Me.GetEntNuminPointNRiser(Min, Max, Ids(j), P(1000, 0), Pipes, false));
        }

        [Fact]
        public void GetEntinPoint_returns_the_pipes_ending_at_a_point_or_everything_touching_it()
        {
            var j = Joint();
            Assert.Equal(Set(j.Take(3).Concat(new[] { j[4], j[5], j[6] })), Set(Me.GetEntinPoint(Min, Max, Ids(j), P(1000, 0), Pipes, true)));
            Assert.Equal(Set(new[] { j[0], j[1], j[2], j[4] }), Set(Me.GetEntinPoint(Min, Max, Ids(j), P(1000, 0), Pipes, false)));
            // Without ids this overload also returns the pipe that passes through (1000,0), j[3].
            // It leaves out the heads.
            Assert.Equal(Set(j.Take(5)), Set(Me.GetEntinPoint(P(1000, 0), Pipes)));
            Assert.Equal(Set(new[] { j[1], j[3] }), Set(Me.GetEntinPoint(Ids(j[1], j[3], j[7]), P(1000, 0), Pipes)));
        }

        [Fact]
        public void Named_block_and_line_counts_at_a_point()
        {
            var j = Joint();
            Assert.Equal(1, Me.GetNamedBlockNuminPoint(P(1000, 0), "riser"));
            Assert.Equal(new[] { j[5] }, Me.GetNamedBlockinPoint(P(1000, 0), "pt").Cast<ObjectId>());
            // One unit off the insert point already misses.
            Assert.Equal(0, Me.GetNamedBlockNuminPoint(P(1000, 1), "riser"));
            // Code 10 of a line is its start point: the lines starting at the point.
            Assert.Equal(1, Me.GetLineNuminPoint(P(1000, 0)));
            Assert.Equal(1, Me.GetLineNuminPoint(P(0, 0)));
            Assert.Equal(2, Me.GetBlockNuminPoint(P(1000, 0)));
            Assert.Equal(new[] { j[7] }, Me.GetBlockNuminPoint(P(2000, 0), "pt").Cast<ObjectId>());
            Assert.Equal(Set(new[] { j[5], j[6] }), Set(Me.GetBlockCircleinPoint(P(1000, 0))));
            Assert.Equal(new[] { j[6] }, Me.GetEntinPointJd(P(1000, 0), 60, new[] { new TypedValue(2, "riser") }).Cast<ObjectId>());
        }

        [Fact]
        public void GetBlockinPoint_GetCirCleKnownRinPoint_pick_by_layer_and_by_radius()
        {
            Drawing.Open();
            // The layer 0 head and the circles of radius 30 and at (5,0) are there to be left out.
            var h = Head(0, 0, "pt", "PT"); Head(0, 0, "pt", "0"); var c = C(0, 0, 20); C(0, 0, 30); C(5, 0, 20);
            Assert.Equal(new[] { h }, Me.GetBlockinPoint(P(0, 0), "PT").Cast<ObjectId>());
            Assert.Empty(Me.GetBlockinPoint(P(1, 0), "PT"));
            Assert.Equal(new[] { c }, Me.GetCirCleKnownRinPoint(P(0, 0), 20).Cast<ObjectId>());
        }

        [Fact]
        public void GetBlockinEndPoint_returns_the_heads_at_a_pipes_two_ends_on_the_layer_and_nothing_for_bare_ends()
        {
            Drawing.Open();
            var pipe = L(0, 0, 1000, 0); var bend = A(1000, 500, 500, 270, 0); var bare = L(0, 500, 1000, 500);
            var h1 = Head(0, 0, "pt", "PT"); var h2 = Head(1000, 0, "pt", "PT"); Head(0, 0, "pt", "0"); var v = Head(1500, 500, "valve", "PT");
            var line = Drawing.Get<Line>(pipe); var arc = Drawing.Get<Arc>(bend); var none = Drawing.Get<Line>(bare);
            Assert.Equal(new[] { h1, h2 }, Me.GetBlockinEndPoint(line, "PT").Cast<ObjectId>());
            Assert.Equal(new[] { h1, h2 }, Me.GetBlockinEndPoint((Curve)line, "PT").Cast<ObjectId>());
            // The arc ends at (1000,0) and (1500,500), picking up h2 and the valve. The layer 0
            // head at (0,0) is never returned.
            Assert.Equal(new[] { h2, v }, Me.GetBlockinEndPoint(arc, "PT").Cast<ObjectId>());
            Assert.Equal(new[] { v }, Me.GetBlockinEndPoint(arc, "PT", "valve").Cast<ObjectId>());
            // Only the (0,0) end lies in this window.
            Assert.Equal(new[] { h1 }, Me.GetBlockinEndPoint(P(-100, -100), P(100, 100), line, "PT").Cast<ObjectId>());
            Assert.Empty(Me.GetBlockinEndPoint(none, "PT"));
            Assert.Equal(Set(new[] { h1, h2, v }), Set(Me.GetBlockinEndPoint(Ids(pipe, bend, bare), "PT")));
            Assert.Equal(Set(new[] { h1, h2 }), Set(Me.GetBlockinEndPoint(Ids(pipe, bend, bare), "PT", "pt")));
            Assert.Equal(Set(new[] { h1, h2 }), Set(Me.GetBlockinEndPoint(Min, Max, Ids(pipe, bare), "PT")));
        }

        [Fact]
        public void GetObjIdPoint_gives_the_insert_point_or_centre()
        {
            Drawing.Open();
            Assert.Equal("1,2", Where(Head(1, 2)));
            Assert.Equal("3,4", Where(C(3, 4)));
            Assert.Equal("5,6", Where(new BratetecDataBase().AddEllipse(P(5, 6), new Vector3d(10, 0, 0), 0.5)));
            // A line has no insert point or centre, and the result is 0,0 rather than either end.
            Assert.Equal("0,0", Where(L(7, 8, 9, 9)));
        }

        [Fact]
        public void ProjectLine_drops_a_point_onto_a_line_extended_and_ProjectLineB_keeps_the_points_elevation()
        {
            var line = new Line(P(0, 0, 0), P(100, 100, 0));
            Assert.Equal("100,100", Pt(Me.ProjectLine(P(200, 0), line)));
            // The foot (-50,-50) lies before the start, on the line extended.
            Assert.Equal("-50,-50", Pt(Me.ProjectLine(P(0, -100), line)));
            var b = Me.ProjectLineB(P(200, 0, 30), line);
            Assert.Equal("100,100", Pt(b));
            Assert.Equal(30, b.Z, 9);
        }

        [Theory]
        [InlineData(0, 0, 0, 10, 5, 3, 0, 3, 5, 3)]
        [InlineData(0, 2, 10, 2, 5, 7, 5, 2, 5, 5)]
        [InlineData(0, 0, 10, 10, 10, 0, 5, 5, 7.0710678, 7.0710678)]
        public void Chuid_gives_the_foot_of_the_perpendicular_its_length_and_distance_from_the_first_point(double x1, double y1, double x2, double y2, double x3, double y3, double x, double y, double chuli, double pl)
        {
            double fx, fy, c, d;
            Me.Chuid(x1, y1, x2, y2, x3, y3, out fx, out fy, out c, out d);
            Assert.Equal(new[] { x, y, chuli, pl }, new[] { fx, fy, c, d }.Select(v => Math.Round(v, 7)));
        }

        [Theory]
        [InlineData("L 0 0 100 0", "L 0 0 0 100", 1)]     // an L joint
        [InlineData("L 0 0 100 0", "L 100 0 200 0", 1)]   // end to end along a row
        [InlineData("L 0 0 100 0", "L 50 -50 50 50", 1)]  // crossing
        [InlineData("L 0 0 100 0", "L 0 10 100 10", 0)]   // parallel
        [InlineData("L -100 0 100 0", "C 0 0 50", 2)]     // through a circle
        public void GetNumjd_counts_how_two_pipes_meet(string e1, string e2, int expected)
        {
            Func<string, Entity> make = s =>
            {
                var v = s.Split(' ').Skip(1).Select(double.Parse).ToArray();
                return s[0] == 'L' ? (Entity)new Line(P(v[0], v[1]), P(v[2], v[3])) : new Circle(P(v[0], v[1]), Vector3d.ZAxis, v[2]);
            };
            Assert.Equal(expected, Me.GetNumjd(make(e1), make(e2)));
        }

        // ---- moving what stands at a point ----

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MoveEntinPoint_moves_the_pipe_ends_at_the_point_and_the_heads_when_asked(bool blocks)
        {
            Drawing.Open();
            // by passes through (1000,0) without an end there. The arc's start at the point is
            // left where it was.
            var a = L(0, 0, 1000, 0); var b = L(1000, 0, 1000, 1000); var by = L(900, -50, 1100, 50); var arc = A(1000, 500, 500, 270, 0); var h = Head(1000, 0);
            var moved = Me.MoveEntinPoint(P(1000, 0), P(1000, 50), Pipes, blocks);
            Assert.Equal(Set(blocks ? new[] { a, b, h } : new[] { a, b }), Set(moved));
            Assert.Equal("0,0 1000,50", Ends(a));
            Assert.Equal("1000,50 1000,1000", Ends(b));
            Assert.Equal("900,-50 1100,50", Ends(by));
            Assert.Equal("1000,0 1500,500", Ends(arc));
            Assert.Equal(blocks ? "1000,50" : "1000,0", Where(h));
        }

        [Fact]
        public void MoveEntinPoint_with_a_layer_replaces_the_heads_at_the_pipes_ends_on_that_layer_by_copies()
        {
            Drawing.Open();
            var a = L(0, 0, 1000, 0); var far = Head(0, 0, "pt", "PT"); var other = Head(0, 0, "pt", "0"); var h = Head(1000, 0, "pt", "PT");
            var moved = Me.MoveEntinPoint(P(1000, 0), P(1000, 50), Pipes, true, "PT");
            Assert.Equal(Set(new[] { a, h }), Set(moved));
            Assert.Equal("0,0 1000,50", Ends(a));
            // The head at a's far end on PT is replaced as well; the layer 0 head at the same
            // place is not.
            Assert.True(far.IsErased && h.IsErased && !other.IsErased);
            // Two block references stand at 0,0: the untouched layer 0 head and the copy of the
            // far one. The copy of h stands at the new point.
            Assert.Equal("0,0 0,0 1000,50", Pts(Drawing.All<BlockReference>().Select(br => br.Position).OrderBy(p => p.X)));
        }

        [Fact]
        public void MoveEntinPoint2_moves_the_pipe_ends_and_the_heads_standing_at_the_point()
        {
            Drawing.Open();
            // near is 100 from the point and must stay.
            var a = L(0, 0, 1000, 0); var h = Head(1000, 0); var near = Head(1100, 0);
            var moved = Me.MoveEntinPoint2(P(1000, 0), P(1000, -50), Pipes, Ids(), true);
            Assert.Equal(Set(new[] { a, h }), Set(moved));
            Assert.Equal("0,0 1000,-50", Ends(a));
            Assert.Equal("1000,-50 1100,0", Where(h) + " " + Where(near));
        }

        // ---- terminal alignment and sheet clipping ----

        [Fact]
        public void Ptdzfq_moves_each_head_in_the_window_onto_its_nearest_pipe_and_breaks_the_pipe_there()
        {
            Drawing.Open();
            var pipe = L(0, 0, 3000, 0); var upper = L(0, 200, 3000, 200);
            // h1 is 30 from pipe and 170 from upper. far is 400 from upper and stays put. outside
            // is 30 from a pipe but lies out of the window.
            var h1 = Head(1000, 30); var h2 = C(2000, -20); var far = Head(1500, 600); var outside = Head(4000, 30);
            L(4000, 0, 5000, 0);
            Me.Ptdzfq(100, P(-100, -100), P(3100, 700));
            Assert.Equal("1000,0 2000,0 1500,600 4000,30", string.Join(" ", new[] { h1, h2, far, outside }.Select(Where)));
            Assert.True(pipe.IsErased);
            // Only the pipe under the heads is broken, once at each head.
            Assert.Equal("0,0 1000,0; 0,200 3000,200; 1000,0 2000,0; 2000,0 3000,0; 4000,0 5000,0", Lines());
        }

        [Fact]
        public void Ptdzfq_splits_an_arc_pipe_into_two_arcs_at_the_head()
        {
            Drawing.Open();
            var bend = A(0, 0, 1000, 0, 90);
            // (720,720) lands on the arc at 45 degrees, (707.107,707.107).
            var h = Head(720, 720);
            Me.Ptdzfq(100, P(600, 600), P(800, 800));
            var arcs = Drawing.All<Arc>().OrderBy(x => x.StartAngle).ToList();
            Assert.True(bend.IsErased);
            Assert.Equal(2, arcs.Count);
            Assert.Equal(Math.PI / 4, arcs[0].EndAngle, 9);
            Assert.Equal(Math.PI / 4, arcs[1].StartAngle, 9);
            Assert.Equal(Pt(arcs[0].EndPoint), Where(h));
        }

        [Fact]
        public void PtdzfqZd_aligns_the_heads_cell_by_cell_and_zooms_back_to_the_whole_window()
        {
            var ed = Drawing.Open().Editor;
            L(0, 0, 4000, 0); L(0, 2000, 4000, 2000);
            var hs = new[] { Head(500, 40), C(3000, -30), Head(1500, 1950), C(3500, 2060) };
            // The window is split 2 by 2 into cells 2100 wide and 2000 high, with one head in
            // each. Each of the two pipes breaks twice, giving 6 lines.
            Me.PtdzfqZd(P(-100, -1000), P(4100, 3000), 2, 2, 300);
            Assert.Equal("500,0 3000,0 1500,2000 3500,2000", string.Join(" ", hs.Select(Where)));
            Assert.Equal(6, Drawing.All<Line>().Count);
            // 4200 is the window width, 4100 − (-100).
            Assert.Equal(4200, ed.GetCurrentView().Width, 6);
        }

        [Fact]
        public void Ptdz_moves_each_selected_head_onto_its_nearest_pipe_and_breaks_the_pipe_there()
        {
            // ALL selects every entity; the pipes are picked too but only heads move.
            Drawing.Open("ALL");
            var pipe = L(0, 0, 3000, 0);
            var h1 = Head(1000, 30); var h2 = C(2000, -20); var far = Head(1500, 600);
            Me.Ptdz(100);
            Assert.Equal("1000,0 2000,0 1500,600", string.Join(" ", new[] { h1, h2, far }.Select(Where)));
            Assert.True(pipe.IsErased);
            Assert.Equal("0,0 1000,0; 1000,0 2000,0; 2000,0 3000,0", Lines());
        }

        [Fact]
        public void Ptdz_splits_an_arc_pipe_at_the_head_and_goes_on_to_the_next_head()
        {
            Drawing.Open("ALL");
            A(0, 0, 1000, 0, 90);
            var h1 = C(720, 720); var h2 = C(0, 1050);
            Me.Ptdz(100);
            // h2 is 50 from the arc end at (0,1000) and moves there. An end makes no further
            // split, so two arcs remain.
            Assert.Equal("707.107,707.107 0,1000", Where(h1) + " " + Where(h2));
            var arcs = Drawing.All<Arc>().OrderBy(x => x.StartAngle).ToList();
            Assert.Equal(2, arcs.Count);
            Assert.Equal(Math.PI / 4, arcs[0].EndAngle, 9);
            Assert.Equal(Math.PI / 2, arcs[1].EndAngle, 9);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Ptdz_and_Ptdzfq_keep_a_head_lying_on_a_pipe_there_though_another_pipe_is_near(bool fq)
        {
            Drawing.Open("ALL");
            // The second pipe is 60 away, inside the tolerance 100, and must neither take the head
            // nor be broken.
            L(0, 0, 3000, 0); L(0, 60, 3000, 60);
            var h = Head(1000, 0);
            if (fq) Me.Ptdzfq(100, P(900, -100), P(1100, 100)); else Me.Ptdz(100);
            Assert.Equal("1000,0", Where(h));
            // Only the pipe the head lies on is split.
            Assert.Equal("0,0 1000,0; 0,60 3000,60; 1000,0 3000,0", Lines());
        }

        [Fact]
        public void Tkzq_replaces_the_entities_by_copies_at_the_same_places_in_the_id_list_and_leaves_risers()
        {
            Drawing.Open();
            var x = L(0, 0, 1, 1); var a = L(0, 0, 100, 0); var r = Head(0, 0, "riser"); var h = Head(100, 0);
            var all = Ids(x, a, r, h);
            Me.Tkzq(Ids(a, r, h), all);
            Assert.Equal(4, all.Count);
            // x is not in the list to replace and keeps slot 0. The riser keeps its id in slot 2.
            Assert.Equal(x, all[0]);
            Assert.Equal(r, all[2]);
            Assert.True(a.IsErased && h.IsErased && !r.IsErased);
            Assert.Equal("0,0 100,0", Ends(all[1]));
            Assert.Equal("100,0", Where(all[3]));
            Assert.Equal("pt", Drawing.Get<BlockReference>(all[3]).Name);
        }
    }
}
