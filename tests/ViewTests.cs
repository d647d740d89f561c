// Zoom, named views and UCS: the jobs of BratetecDataBase and BratetecUcs, run on a drawing in the stand-in.
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PrilaRen.Tests
{
    /// <summary>
    /// Tests for the zoom jobs, named views and UCS handling of BratetecDataBase and related
    /// extensions, each run against the current view of a freshly opened drawing. Open replaces the
    /// shared document and database wrapper and adds three entities, so every test must call it or
    /// Drawing.Open first. Some jobs are called by name through reflection so that one theory
    /// covers several equivalent methods. Calls that print to the command line are wrapped in
    /// Drawing.Output, which returns the printed text for message checks.
    /// </summary>
    public class ViewTests
    {
        /// <summary>
        /// Static state shared by the helpers below, replaced by each call to Open.
        /// </summary>
        static Document doc;
        static BratetecDataBase b;

        /// <summary>
        /// Extents of the three entities: from (-50,-20) to (400,400), which gives a 450×420 frame
        /// centred at (175,190). Without the last line the extents run from (-50,-20) to (210,50),
        /// a 260×70 frame centred at (80,15).
        /// </summary>
        static ObjectId[] Open()
        {
            doc = Drawing.Open();
            b = new BratetecDataBase();
            return new[]
            {
                b.AppendEntity(new Line(new Point3d(-50, -20, 0), new Point3d(100, 50, 0))),
                b.AppendEntity(new Circle(new Point3d(200, 0, 0), Vector3d.ZAxis, 10)),
                b.AppendEntity(new Line(new Point3d(300, 300, 0), new Point3d(400, 400, 0)))
            };
        }

        static ViewTableRecord View() { return doc.Editor.GetCurrentView(); }

        /// <summary>
        /// Centre, width and height are compared to 9 decimal places.
        /// </summary>
        static void AssertView(double cx, double cy, double width, double height)
        {
            var v = View();
            Assert.Equal(cx, v.CenterPoint.X, 9);
            Assert.Equal(cy, v.CenterPoint.Y, 9);
            Assert.Equal(width, v.Width, 9);
            Assert.Equal(height, v.Height, 9);
        }

        static ObjectIdCollection Ids(params ObjectId[] ids) { return new ObjectIdCollection(ids); }


        /// <summary>
        /// Opposite corners of a 100×50 window centred at (50,25).
        /// </summary>
        static readonly Point3d P00 = Point3d.Origin, P10050 = new Point3d(100, 50, 0);

        [Theory]
        [InlineData("ZoomWindowk", 0, 0, 100, 50)]
        [InlineData("ZoomWindow3", 0, 0, 100, 50)]
        [InlineData("ZoomWindow", 0, 0, 100, 50)]
        [InlineData("ZoomWindowj", 0, 0, 100, 50)]
        public void Window_zooms_centre_the_view_on_the_two_corners(string job, double x1, double y1, double x2, double y2)
        {
            Open();
            // Each zoom job is looked up by name, and the expected view is derived from the
            // corners: for 0,0 and 100,50 that is centre (50,25), width 100 and height 50.
            Drawing.Output(() => typeof(BratetecDataBase).GetMethod(job).Invoke(b, new object[] { new Point3d(x1, y1, 0), new Point3d(x2, y2, 0) }));
            AssertView((x1 + x2) / 2, (y1 + y2) / 2, Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }

        [Fact]
        public void ZoomWindow3_sends_the_corners_in_the_UCS_and_the_command_line_reads_them_back_to_world()
        {
            Open();
            // The UCS is turned 90° and shifted by (30,-40), yet the view must still frame the
            // world window from (0,0) to (100,50).
            doc.Editor.CurrentUserCoordinateSystem = Matrix3d.Displacement(new Vector3d(30, -40, 0)) * Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin);
            b.ZoomWindow3(P00, P10050);
            AssertView(50, 25, 100, 50);
        }

        [Theory]
        [InlineData("ZoomAll")]
        [InlineData("ZoomExtents")]
        public void ZoomAll_and_ZoomExtents_frame_the_extents_of_model_space(string job)
        {
            var ids = Open();
            typeof(BratetecDataBase).GetMethod(job).Invoke(b, null);
            AssertView(175, 190, 450, 420);
            // Erasing the far line shrinks the extents, so the same job must reframe to 260×70
            // around (80,15).
            ids[2].GetObject(OpenMode.ForWrite).Erase();
            typeof(BratetecDataBase).GetMethod(job).Invoke(b, null);
            AssertView(80, 15, 260, 70);
        }

        [Fact]
        public void ZoomExtents_of_an_empty_drawing_frames_its_limits()
        {
            doc = Drawing.Open();
            new BratetecDataBase().ZoomExtents();
            // With no entities the view frames the limits, from 0 to 420 in x and 0 to 297 in y.
            AssertView(210, 148.5, 420, 297);
        }

        [Theory]
        [InlineData("ZoomObjectIdCol")]
        [InlineData("ZoomObjectIdCol1")]
        public void ZoomObjectIdCol_frames_only_the_given_entities_and_an_empty_collection_leaves_the_view(string job)
        {
            var ids = Open();
            Drawing.Output(() => typeof(BratetecDataBase).GetMethod(job).Invoke(b, new object[] { Ids(ids[0], ids[1]) }));
            AssertView(80, 15, 260, 70);
            // An empty collection must leave the previous 260×70 view as it was.
            Drawing.Output(() => typeof(BratetecDataBase).GetMethod(job).Invoke(b, new object[] { Ids() }));
            AssertView(80, 15, 260, 70);
        }

        [Fact]
        public void ZoomBj_returns_the_extents_corners_of_the_entities_or_nothing_for_none()
        {
            var ids = Open();
            // ZoomBj returns the minimum and maximum corners of the combined extents. The circle's
            // right edge, 200 + 10, sets the 210.
            var corners = b.ZoomBj(Ids(ids[0], ids[1]));
            Assert.Equal(new[] { new Point3d(-50, -20, 0), new Point3d(210, 50, 0) }, corners.Cast<Point3d>());
            Assert.Equal(new Point3d(400, 400, 0), b.ZoomBj(Ids(ids)).Cast<Point3d>().Last());
            Assert.Empty(b.ZoomBj(Ids()));
        }

        [Fact]
        public void ZoomBj_and_ZoomObjectIdCol_of_a_circle_away_from_the_origin_frame_only_the_circle()
        {
            Open();
            var far = Ids(b.AppendEntity(new Circle(new Point3d(200, 100, 0), Vector3d.ZAxis, 20)));
            // A circle of radius 20 at (200,100) spans (180,80) to (220,120), far from the other
            // entities.
            Assert.Equal(new[] { new Point3d(180, 80, 0), new Point3d(220, 120, 0) }, b.ZoomBj(far).Cast<Point3d>());
            Drawing.Output(() => b.ZoomObjectIdCol(far));
            AssertView(200, 100, 40, 40);
            // Reframing everything in between ensures the second check is not passing on the view
            // left by the first.
            b.ZoomAll();
            Drawing.Output(() => b.ZoomObjectIdCol1(far));
            AssertView(200, 100, 40, 40);
        }

        [Theory]
        [InlineData("ZoomScaled", 2)]
        [InlineData("ZoomScale", 2)]
        public void ZoomScaled_and_ZoomScale_divide_width_and_height_about_the_same_centre(string job, double scale)
        {
            Open();
            Drawing.Output(() => b.ZoomWindowk(P00, P10050));
            typeof(BratetecDataBase).GetMethod(job).Invoke(b, new object[] { scale });
            // Dividing by 2 turns the 100×50 window into 50×25 around the same centre (50,25).
            AssertView(50, 25, 100 / scale, 50 / scale);
        }

        [Fact]
        public void Zoom_without_points_frames_the_extents_and_keeps_the_views_proportions()
        {
            Open();
            b.Zoom(new Point3d(), new Point3d(), new Point3d(), 1);
            AssertView(175, 190, 450, 450);   // the view was square: the height grows to the width
            // Factor 2 doubles both sides of the 40×100 window about its centre (20,50), giving
            // 80×200.
            b.Zoom(new Point3d(0, 0, 0), new Point3d(40, 100, 0), new Point3d(), 2);
            AssertView(20, 50, 80, 200);      // taller than the view: the width stays
        }

        [Fact]
        public void Zoom_about_a_centre_with_factor_0_moves_the_view_without_resizing_it()
        {
            Open();
            Drawing.Output(() => b.ZoomWindowk(P00, P10050));
            // Factor 0 only recentres the view at (-5,7), so the 100×50 size stays.
            b.Zoom(new Point3d(), new Point3d(), new Point3d(-5, 7, 0), 0);
            AssertView(-5, 7, 100, 50);
        }

        [Fact]
        public void Zoom_in_a_layout_frames_the_extents_of_paper_space()
        {
            Open();
            var db = doc.Database;
            // Turning off tile mode and making paper space current means the line appended next
            // goes into paper space.
            db.TileMode = false;
            using (var tr = db.TransactionManager.StartTransaction())
                db.CurrentSpaceId = ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.PaperSpace];
            b.AppendEntity(new Line(new Point3d(10, 10, 0), new Point3d(410, 210, 0)));
            b.Zoom(new Point3d(), new Point3d(), new Point3d(), 1);
            // The line spans 400×200 centred at (210,110), and the view shows it 400 wide and 400
            // high.
            AssertView(210, 110, 400, 400);
        }

        [Fact]
        public void CreateNamedView_then_SetCurrentNamedView_restores_it_by_id_and_by_name()
        {
            Open();
            // The fourth and fifth flags are false, so the view is stored but not applied, and the
            // view stays at its opening 1000×1000 size.
            var id = b.CreateNamedView("V1", new Point3d(10, 20, 0), new Point3d(50, 40, 0), false, false);
            AssertView(0, 0, 1000, 1000);
            b.SetCurrentNamedView(id);
            // Corners (10,20) and (50,40) give centre (30,30) and size 40×20.
            AssertView(30, 30, 40, 20);
            b.ZoomScaled(4);
            b.SetCurrentNamedView("V1");
            AssertView(30, 30, 40, 20);
            Assert.Equal("V1", Drawing.Get<ViewTableRecord>(id).Name);
        }

        [Fact]
        public void CreateNamedView_of_an_existing_name_overwrites_only_when_asked()
        {
            Open();
            var id = b.CreateNamedView("V1", P00, P10050, false, false);
            // A second view with the same name and no overwrite flag returns ObjectId.Null, prints
            // a message naming V1 and leaves both the stored view and the current view unchanged.
            string said = Drawing.Output(() => Assert.Equal(ObjectId.Null, b.CreateNamedView("V1", P00, new Point3d(10, 10, 0), false, true)));
            Assert.Contains("已存在名为：V1的视图", said);
            Assert.Equal(100, Drawing.Get<ViewTableRecord>(id).Width);
            AssertView(0, 0, 1000, 1000);

            // With both flags true, the existing record keeps its id, takes the 10×8 window and
            // becomes the current view.
            Assert.Equal(id, b.CreateNamedView("V1", P00, new Point3d(10, 8, 0), true, true));
            AssertView(5, 4, 10, 8);
            Assert.Equal(8, Drawing.Get<ViewTableRecord>(id).Height);
        }

        [Fact]
        public void EraseNamedView_removes_it_and_then_SetCurrentNamedView_says_so_and_leaves_the_view()
        {
            Open();
            // The last flag makes V1 current, so the view becomes 100×50 at (50,25) before it is
            // halved by ZoomScaled(2).
            var id = b.CreateNamedView("V1", P00, P10050, false, true);
            b.EraseNamedView("V1");
            Assert.True(id.IsErased);
            b.ZoomScaled(2);
            string said = Drawing.Output(() => { b.SetCurrentNamedView("V1"); b.EraseNamedView("V1"); });
            // Splitting on the message and subtracting one counts its occurrences. Both the set
            // and the second erase must print it once.
            Assert.Equal(2, said.Split(new[] { "不存在名为：V1的视图" }, StringSplitOptions.None).Length - 1);
            AssertView(50, 25, 50, 25);
        }

        [Theory]
        [InlineData(10, 20, 90, "1,0", 10, 21)]
        public void AddUCS_moved_turned_and_made_current_transforms_GetPoint_answers(double ox, double oy, double degrees, string typed, double x, double y)
        {
            Open();
            var db = doc.Database;
            var ucs = db.AddUCS("U1");
            ucs.SetUCSOrigin(new Point3d(ox, oy, 0));
            ucs.RotateUCS(degrees, Vector3d.ZAxis);
            Assert.True(db.SetCurrentUCS("U1"));
            // The typed answer is queued before GetPoint asks, and is read in the current UCS:
            // (1,0) turned 90° gives (0,1), and adding the origin (10,20) gives world (10,21).
            Drawing.Answer(typed);
            var answer = new BratetecEditInput().GetPoint("point");
            // Element 0 of the answer says whether a point was got, and element 1 holds the point.
            Assert.True((bool)answer[0]);
            Assert.True(new Point3d(x, y, 0).IsEqualTo((Point3d)answer[1], new Tolerance(1e-9, 1e-9)), answer[1].ToString());
        }

        [Fact]
        public void AddUCS_of_an_existing_name_keeps_it_and_SetCurrentUCS_of_an_unknown_one_changes_nothing()
        {
            Open();
            var db = doc.Database;
            var ucs = db.AddUCS("U1");
            ucs.SetUCSOrigin(new Point3d(7, 8, 0));
            // Adding an existing name returns the same record and keeps the origin (7,8) set
            // earlier.
            Assert.Equal(ucs, db.AddUCS("U1"));
            Assert.Equal(new Point3d(7, 8, 0), Drawing.Get<UcsTableRecord>(ucs).Origin);
            Assert.False(db.SetCurrentUCS("U2"));
            // After the failed switch the UCS is still the identity, so (1,2) maps to itself.
            Assert.Equal(new Point3d(1, 2, 0), new Point3d(1, 2, 0).TransformBy(doc.Editor.CurrentUserCoordinateSystem));
            Assert.True(db.SetCurrentUCS("U1"));
            Assert.Equal(new Point3d(7, 8, 0), Point3d.Origin.TransformBy(doc.Editor.CurrentUserCoordinateSystem));
        }

        [Theory]
        [InlineData(0, 0, 100, 50, false)]
        [InlineData(10, 10, 101, 40, true)]
        [InlineData(-1, 10, 90, 40, true)]
        [InlineData(10, 51, 90, 40, true)]
        public void IfZoom_tells_whether_a_point_lies_outside_the_view(double x1, double y1, double x2, double y2, bool outside)
        {
            Open();
            // The view is the 100×50 window from (0,0) to (100,50). Corners on its edge count as
            // inside, and one point outside is enough: x 101, x −1 or y 51.
            Drawing.Output(() => b.ZoomWindowk(P00, P10050));
            Assert.Equal(outside, View().IfZoom(new Point3d(x1, y1, 0), new Point3d(x2, y2, 0)));
        }
    }
}
