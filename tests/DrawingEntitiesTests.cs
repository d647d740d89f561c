// Geometry helpers, drawing entities, layers and text styles of BratetecDataBase (BratetecDataBase.Drawing.cs, Tools), on a drawing in the stand-in.
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PrilaRen.Tests
{
    public class DrawingEntitiesTests
    {
        static readonly Tolerance Tol = new Tolerance(1e-9, 1e-9);
        static Point3d P(double x, double y, double z = 0) { return new Point3d(x, y, z); }
        static void Near(Point3d expected, Point3d actual) { Assert.True(expected.IsEqualTo(actual, Tol), "expected " + expected + ", got " + actual); }
        static Database Db { get { return Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database; } }
        static string Name(ObjectId id) { return ((SymbolTableRecord)id.GetObject(OpenMode.ForRead)).Name; }

        [Theory]
        [InlineData(3, 4, 5, 9, 8, 1)]
        public void Point_helpers_compute_from_their_points(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            Point3d a = P(x1, y1, z1), b = P(x2, y2, z2);
            Assert.Equal(new Point2d(x1, y1), db.Point3dto2d(a));
            Near(P(x1, y1), db.PointZto0(a));
            Near(P((x1 + x2) / 2, (y1 + y2) / 2, (z1 + z2) / 2), db.GetCenPoint(a, b));
            Assert.Equal(new[] { Math.Abs(x1 - x2), Math.Abs(y1 - y2) }, db.GetWidthHeight(a, b));
            Assert.Equal(x1 * Math.PI / 180, db.dtohd(x1), 12);
            Assert.Equal(y1, db.hdtod(db.dtohd(y1)), 12);
        }

        [Fact]
        public void GetArcCenPoint_gives_the_middle_of_the_arc_and_the_point_at_an_arc_length()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var id = db.AddArc(P(1, 1), 10, 0, Math.PI);
            Near(P(1, 11), db.GetArcCenPoint(id));
            Near(P(1 + 10 * Math.Cos(0.5), 1 + 10 * Math.Sin(0.5)), db.GetArcCenPoint(id, 5));
            // An arc across the zero angle, from 270 to 90 degrees.
            var across = Drawing.Get<Arc>(db.AddArc(P(0, 0), 4, 1.5 * Math.PI, 0.5 * Math.PI));
            Near(P(4, 0), db.GetArcCenPoint(across));
            Near(P(4 * Math.Cos(Math.PI / 4), 4 * Math.Sin(Math.PI / 4)), db.GetArcCenPoint(across, 3 * Math.PI));
        }

        [Theory]
        [InlineData(90, 10, 1, 12)]
        public void GetPolarPoint_goes_the_length_at_the_angle_and_drops_the_height(double degrees, double len, double x, double y)
        {
            Near(P(x, y), Tools.GetPolarPoint(P(1, 2, 7), degrees * Math.PI / 180, len));
        }

        [Theory]
        [InlineData(6, 8, 99, 10)]
        public void PointAtLine_takes_the_height_of_a_sloping_line_at_the_plan_distance(double x, double y, double z, double height)
        {
            var line = new Line(P(0, 0, 0), P(30, 40, 50));
            Near(P(x, y, height), Tools.PointAtLine(line, P(x, y, z)));
        }

        [Fact]
        public void AppendEntity_and_AddLine2p_draw_into_the_current_space()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var id = db.AddLine2p(P(0, 0), P(3, 4));
            Assert.Equal(5, Drawing.Get<Line>(id).Length, 12);
            Assert.Equal(new[] { id }, Drawing.All<Line>().Select(l => l.ObjectId));
            var paper = ((BlockTable)Db.BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.PaperSpace];
            Db.CurrentSpaceId = paper;
            var inPaper = db.AppendEntity(new Line(P(1, 1), P(2, 2)));
            Assert.Equal(paper, Drawing.Get<Line>(inPaper).OwnerId);
            Assert.Single(Drawing.All<Line>());
        }

        [Fact]
        public void AddCirclecr_and_AddCirclecvr_by_centre_and_normal_draw_the_circle_given()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var a = Drawing.Get<Circle>(db.AddCirclecr(P(1, 2), 3));
            var b = Drawing.Get<Circle>(db.AddCirclecvr(P(4, 5, 6), new Vector3d(0, 0, -1), 7));
            Assert.Equal(new[] { 1, 2, 3.0 }, new[] { a.Center.X, a.Center.Y, a.Radius });
            Near(P(4, 5, 6), b.Center);
            Assert.Equal(7, b.Radius);
            Assert.Equal(new Vector3d(0, 0, -1), b.Normal);
        }

        [Theory]
        [InlineData(0, 0, 10, 0, 5, 5, 5, 0, 5)]
        public void AddCirclecvr_through_three_points_draws_their_circle(double x1, double y1, double x2, double y2, double x3, double y3, double cx, double cy, double r)
        {
            Drawing.Open();
            var c = Drawing.Get<Circle>(new BratetecDataBase().AddCirclecvr(P(x1, y1), P(x2, y2), P(x3, y3)));
            Near(P(cx, cy), c.Center);
            Assert.Equal(r, c.Radius, 9);
        }

        [Fact]
        public void AddCirclecvr_and_AddArc3d_on_points_in_a_line_draw_nothing()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            Assert.True(db.AddCirclecvr(P(0, 0), P(1, 1), P(3, 3)).IsNull);
            Assert.True(db.AddArc3d(P(0, 0), P(2, 0), P(-5, 0)).IsNull);
            // In a line but for rounding: y = x/3.
            Assert.True(db.AddCirclecvr(P(0, 0), P(300, 100), P(600.3, 200.1)).IsNull);
            Assert.True(db.AddArc3d(P(0, 0), P(300, 100), P(600.3, 200.1)).IsNull);
            Assert.Empty(Drawing.All<Entity>());
        }

        [Fact]
        public void AddArc_by_angles_and_by_centre_start_and_end_draw_the_arcs()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var a = Drawing.Get<Arc>(db.AddArc(P(0, 0), Vector3d.ZAxis, 5, 0, Math.PI / 2));
            var b = Drawing.Get<Arc>(db.AddArc(P(1, 1), 2, Math.PI, 0));
            var c = Drawing.Get<Arc>(db.AddArc(P(0, 0), P(0, 3), P(3, 0)));
            Near(P(5, 0), a.StartPoint);
            Near(P(0, 5), a.EndPoint);
            Assert.Equal(2 * Math.PI, b.Length, 9);
            Near(P(1, -1), db.GetArcCenPoint(b));
            Assert.Equal(3, c.Radius, 12);
            Assert.Equal(new[] { Math.PI / 2, 0 }, new[] { c.StartAngle, c.EndAngle });
            Assert.Equal(1.5 * Math.PI, c.TotalAngle, 12);
        }

        [Theory]
        [InlineData(0, 0, 5, 5, 10, 0)]
        [InlineData(10, 0, 5, 5, 0, 0)]
        public void AddArc3d_draws_the_arc_from_the_first_to_the_third_point_through_the_second(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            Drawing.Open();
            var arc = Drawing.Get<Arc>(new BratetecDataBase().AddArc3d(P(x1, y1), P(x2, y2), P(x3, y3)));
            Near(P(x2, y2), arc.GetClosestPointTo(P(x2, y2), false));
            var ends = new[] { arc.StartPoint, arc.EndPoint };
            Assert.Contains(ends, e => e.IsEqualTo(P(x1, y1), Tol));
            Assert.Contains(ends, e => e.IsEqualTo(P(x3, y3), Tol));
        }

        [Fact]
        public void AddEllipse_in_its_three_forms_sets_centre_axis_and_ratio()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var a = Drawing.Get<Ellipse>(db.AddEllipse(P(1, 1), Vector3d.ZAxis, new Vector3d(10, 0, 0), 0.5, 0, Math.PI));
            var b = Drawing.Get<Ellipse>(db.AddEllipse(P(0, 0), new Vector3d(0, 6, 0), 0.25));
            var c = Drawing.Get<Ellipse>(db.AddEllipse(P(2, 3), P(2, 7), 0.5));
            Near(P(1, 1), a.Center);
            Assert.Equal(new[] { 0, Math.PI }, new[] { a.StartAngle, a.EndAngle });
            Near(P(-9, 1), a.EndPoint);
            Near(P(1.5, 6), b.GeometricExtents.MaxPoint);
            Assert.Equal(new Vector3d(0, 4, 0), c.MajorAxis);
            Assert.Equal(0.5, c.RadiusRatio);
            Near(P(4, 7), c.GeometricExtents.MaxPoint);
        }

        [Fact]
        public void AddEllipse_with_a_ratio_above_1_keeps_the_axis_given_as_major_and_takes_the_inverse_ratio()
        {
            Drawing.Open();
            var e = Drawing.Get<Ellipse>(new BratetecDataBase().AddEllipse(P(0, 0), P(8, 0), 4));
            Assert.Equal(new Vector3d(8, 0, 0), e.MajorAxis);
            Assert.Equal(0.25, e.RadiusRatio);
        }

        [Fact]
        public void AddSpline_keeps_its_fit_points()
        {
            Drawing.Open();
            var pts = new Point3dCollection(new[] { P(0, 0), P(10, 30), P(20, 20), P(40, 0) });
            var s = Drawing.Get<Spline>(new BratetecDataBase().AddSpline(pts, 4, 0));
            Assert.Equal(4, s.NumFitPoints);
            Near(P(20, 20), s.GetFitPointAt(2));
            Near(P(40, 0), s.EndPoint);
        }

        [Fact]
        public void AddPolyLine_and_AddRectangle_set_vertices_and_widths()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var pl = Drawing.Get<Polyline>(db.AddPolyLine(new Point2dCollection(new[] { new Point2d(0, 0), new Point2d(30, 40), new Point2d(30, 0) }), 2));
            Assert.Equal(3, pl.NumberOfVertices);
            Assert.False(pl.Closed);
            Assert.Equal(90, pl.Length, 9);
            Assert.All(Enumerable.Range(0, 3), i => Assert.Equal(new[] { 2.0, 2.0 }, new[] { pl.GetStartWidthAt(i), pl.GetEndWidthAt(i) }));
            var r = Drawing.Get<Polyline>(db.AddRectangle(new Point2d(1, 2), new Point2d(11, 7), 0.5));
            Assert.True(r.Closed);
            Assert.Equal(new[] { new Point2d(1, 2), new Point2d(1, 7), new Point2d(11, 7), new Point2d(11, 2) }, Enumerable.Range(0, 4).Select(r.GetPoint2dAt));
            Assert.Equal(50, r.Area, 9);
            Assert.Equal(30, r.Length, 9);
        }

        [Fact]
        public void AddText_and_AddMText_place_their_text_in_the_current_style()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var style = db.CreateTextStyle("仿宋", "simfang.ttf", "", false, true);
            var t = Drawing.Get<DBText>(db.AddText(P(5, 6), "DN100", 3.5, Math.PI / 6));
            var m = Drawing.Get<MText>(db.AddMText(P(0, 20), "喷淋\\P主管", 2.5, 40));
            Assert.Equal(new object[] { "DN100", 3.5, Math.PI / 6, style }, new object[] { t.TextString, t.Height, t.Rotation, t.TextStyleId });
            Near(P(5, 6), t.Position);
            Assert.Equal(new object[] { "喷淋\\P主管", 2.5, 40.0, style }, new object[] { m.Contents, m.TextHeight, m.Width, m.TextStyleId });
        }

        [Fact]
        public void AddHatch_with_a_pattern_makes_one_associative_loop_per_boundary()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var ids = new ObjectIdCollection(new[] { db.AddCirclecr(P(0, 0), 5), db.AddRectangle(new Point2d(20, 0), new Point2d(30, 10), 0) });
            var h = Drawing.Get<Hatch>(db.AddHatch(ids, HatchPatternType.PreDefined, "ANSI31", Math.PI / 4, 2));
            Assert.Equal(2, h.NumberOfLoops);
            Assert.Equal(new object[] { HatchObjectType.HatchObject, HatchPatternType.PreDefined, "ANSI31", Math.PI / 4, 2.0, true },
                new object[] { h.HatchObjectType, h.PatternType, h.PatternName, h.PatternAngle, h.PatternScale, h.Associative });
            Near(P(30, 10), h.GeometricExtents.MaxPoint);
            Near(P(-5, -5), h.GeometricExtents.MinPoint);
        }

        [Fact]
        public void AddHatch_with_a_gradient_runs_from_the_first_colour_to_the_second()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var ids = new ObjectIdCollection(new[] { db.AddCirclecr(P(0, 0), 5) });
            Color red = Color.FromColorIndex(ColorMethod.ByAci, 1), blue = Color.FromRgb(0, 0, 255);
            var h = Drawing.Get<Hatch>(db.AddHatch(ids, GradientPatternType.PreDefinedGradient, red, blue, "LINEAR", 0.5));
            Assert.Equal(new object[] { HatchObjectType.GradientObject, GradientPatternType.PreDefinedGradient, "LINEAR", 0.5, 1 },
                new object[] { h.HatchObjectType, h.GradientType, h.GradientName, h.GradientAngle, h.NumberOfLoops });
            var colors = h.GetGradientColors();
            Assert.Equal(new[] { red, blue }, colors.Select(c => c.Color));
            Assert.Equal(new[] { 0f, 1f }, colors.Select(c => c.Value));
        }

        [Fact]
        public void CreateLayer_adds_the_layer_with_its_colour_and_makes_it_current_when_asked()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var pipes = db.CreateLayer("管线", true);
            Assert.Equal(pipes, Db.Clayer);
            var red = db.CreateLayer("喷头", Color.FromColorIndex(ColorMethod.ByAci, 1), false);
            Assert.Equal(pipes, Db.Clayer);
            Assert.Equal(1, ((LayerTableRecord)red.GetObject(OpenMode.ForRead)).Color.ColorIndex);
            Assert.Equal("管线", Drawing.Get<Line>(db.AddLine2p(P(0, 0), P(1, 0))).Layer);
        }

        [Fact]
        public void CreateLayer_of_an_existing_name_returns_that_layer_and_can_make_it_current()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var first = db.CreateLayer("管线", false);
            Assert.Equal(first, db.CreateLayer("管线", Color.FromColorIndex(ColorMethod.ByAci, 3), true));
            Assert.Equal(first, Db.Clayer);
            Assert.Equal(7, ((LayerTableRecord)first.GetObject(OpenMode.ForRead)).Color.ColorIndex);
            Assert.Equal(first, db.CreateLayer("管线", false));
            Assert.Equal(2, ((LayerTable)Db.LayerTableId.GetObject(OpenMode.ForRead)).Count());
        }

        [Fact]
        public void GetLayer_finds_the_layer_by_name_and_makes_it_current_when_asked()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var id = db.CreateLayer("管线", false);
            Assert.Equal(id, db.GetLayer("管线", false));
            Assert.NotEqual(id, Db.Clayer);
            Assert.Equal(id, db.GetLayer("管线", true));
            Assert.Equal(id, Db.Clayer);
            Assert.True(db.GetLayer("无此层", true).IsNull);
            Assert.Equal(id, Db.Clayer);
        }

        [Fact]
        public void DelLayer_refuses_a_missing_layer_the_current_one_and_one_holding_entities()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            db.CreateLayer("管线", true);
            db.AddLine2p(P(0, 0), P(1, 0));
            db.CreateLayer("0", true);
            Assert.Contains("没有名字为:无此层 的图层", Drawing.Output(() => db.DelLayer("无此层")));
            Assert.Contains("不能删除当前层", Drawing.Output(() => db.DelLayer("0")));
            Assert.Contains("图层存在其他图元,不能删除!", Drawing.Output(() => db.DelLayer("管线")));
            var lt = (LayerTable)Db.LayerTableId.GetObject(OpenMode.ForRead);
            Assert.True(lt.Has("管线") && lt.Has("0"));
        }

        [Fact]
        public void DelLayer_erases_a_layer_whose_entities_are_gone()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var id = db.CreateLayer("管线", true);
            var line = db.AddLine2p(P(0, 0), P(1, 0));
            db.GetLayer("0", true);
            Tools.Erase(line);
            Assert.Equal("", Drawing.Output(() => db.DelLayer("管线")));
            Assert.True(id.IsErased);
            Assert.False(((LayerTable)Db.LayerTableId.GetObject(OpenMode.ForRead)).Has("管线"));
        }

        [Fact]
        public void CreateTextStyle_sets_the_fonts_takes_the_big_font_only_when_asked_and_keeps_an_existing_style()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var a = db.CreateTextStyle("工程字", "tssdeng.shx", "hztxt.shx", true, false);
            var b = db.CreateTextStyle("宋体", "simsun.ttf", "hztxt.shx", false, true);
            var sa = (TextStyleTableRecord)a.GetObject(OpenMode.ForRead);
            var sb = (TextStyleTableRecord)b.GetObject(OpenMode.ForRead);
            Assert.Equal(new[] { "tssdeng.shx", "hztxt.shx", "simsun.ttf", "" }, new[] { sa.FileName, sa.BigFontFileName, sb.FileName, sb.BigFontFileName });
            Assert.Equal(b, Db.Textstyle);
            ObjectId again = ObjectId.Null;
            Assert.Contains("已存在名字为：工程字的字体", Drawing.Output(() => again = db.CreateTextStyle("工程字", "x.shx", "", false, true)));
            Assert.Equal(a, again);
            Assert.Equal(a, Db.Textstyle);
            Assert.Equal("tssdeng.shx", sa.FileName);
        }

        [Fact]
        public void GetTextStyle_by_name_finds_the_style_and_makes_it_current_when_asked()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var id = db.CreateTextStyle("工程字", "tssdeng.shx", "", false, false);
            Assert.Equal(id, db.GetTextStyle("工程字", false));
            Assert.Equal("Standard", Name(Db.Textstyle));
            Assert.Equal(id, db.GetTextStyle("工程字", true));
            Assert.Equal(id, Db.Textstyle);
            ObjectId none = id;
            Assert.Contains("不存在名字为：无此字体的字体", Drawing.Output(() => none = db.GetTextStyle("无此字体", true)));
            Assert.True(none.IsNull);
            Assert.Equal(id, Db.Textstyle);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GetTextStyle_of_a_picked_text_returns_its_style_and_makes_it_current(bool mtext)
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            var style = db.CreateTextStyle("工程字", "tssdeng.shx", "", false, true);
            if (mtext) db.AddMText(P(10, 10), "DN50", 2, 20); else db.AddText(P(10, 8), "DN50", 2, 0);
            db.GetTextStyle("Standard", true);
            Drawing.Answer("11,9");
            Assert.Equal(style, db.GetTextStyle(false));
            Assert.Equal("Standard", Name(Db.Textstyle));
            Drawing.Answer("11,9");
            Assert.Equal(style, db.GetTextStyle(true));
            Assert.Equal(style, Db.Textstyle);
        }

        [Fact]
        public void GetTextStyle_when_nothing_is_picked_says_so_and_returns_null()
        {
            Drawing.Open();
            var db = new BratetecDataBase();
            db.AddLine2p(P(0, 0), P(10, 0));
            Drawing.Answer("5,0", "");
            ObjectId id = Db.Textstyle;
            Assert.Contains("没选中文字", Drawing.Output(() => id = db.GetTextStyle(true)));
            Assert.True(id.IsNull);
            Assert.Equal("Standard", Name(Db.Textstyle));
        }
    }
}
