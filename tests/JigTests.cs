// The DrawJig classes dragged as a caller drags them: set the jig's fields, Editor.Drag it with clicks answered at the
// command line (one answer a click), read what its Sampler and WorldDraw computed.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PrilaRen.Tests
{
    public class JigTests
    {
        string said;

        // One drag: the answers are its clicks (one a click); what the jig wrote goes to `said`.
        PromptStatus Drag(DrawJig jig, params string[] clicks)
        {
            Drawing.Answer(clicks);
            var status = PromptStatus.None;
            said = Drawing.Output(() => status = Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig).Status);
            return status;
        }

        static void Near(double x, double y, Point3d p) { Assert.True(p.DistanceTo(new Point3d(x, y, 0)) < 1e-6, "expected (" + x + "," + y + ") but got " + p); }
        static Point3d At(DBObject o) { return o is Circle ? ((Circle)o).Center : ((Line)o).StartPoint; }
        static DBObjectCollection Pipes() { return new DBObjectCollection { new Circle(Point3d.Origin, Vector3d.ZAxis, 50), new Line(Point3d.Origin, new Point3d(0, 500, 0)) }; }

        // The drawing-scale settings files the jigs keep in fcadini beside the assembly.
        static void Settings(string blxs, string insertbs)
        {
            var dir = Path.Combine(new XhsJig().GetPathNow(), "fcadini");
            Directory.CreateDirectory(dir);
            foreach (var f in new[] { "blxs.dat", "insertbs.dat" }) File.Delete(Path.Combine(dir, f));
            if (blxs != null) File.WriteAllText(Path.Combine(dir, "blxs.dat"), blxs + "\n");
            if (insertbs != null) File.WriteAllText(Path.Combine(dir, "insertbs.dat"), insertbs + "\n");
        }

        static ObjectId Block(string name)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                var btr = new BlockTableRecord { Name = name };
                var id = bt.Add(btr);
                tr.AddNewlyCreatedDBObject(btr, true);
                btr.AppendEntity(new Circle(Point3d.Origin, Vector3d.ZAxis, 100));
                tr.Commit();
                return id;
            }
        }

        // ---- spacing jigs: the drag snaps to the nearest step between ptjjm and ptjj ----

        [Fact]
        public void DistanceJig_snaps_the_spacing_to_its_step_and_shows_it()
        {
            Drawing.Open();
            var jig = new DistanceJig { Point1 = new Point3d(0, 0, 0), ptjj = 3600, ptjjm = 2800, fbc = 100 };
            Assert.Equal(PromptStatus.OK, Drag(jig, "3040,0"));
            Assert.True(jig.is_Between);
            Assert.Equal(3000, jig.ljj);
            Near(3000, 0, jig.pointsc);
            Near(3000, 0, jig.xlineOut.BasePoint);
            Near(3000, 200, jig.xlineOut.SecondPoint);
            Assert.Equal(50, jig.circleOut.Radius);
            Assert.Contains("列间距为3000", said);

            Assert.Equal(PromptStatus.OK, Drag(jig, "0,2950"));   // half-way between steps keeps the lower one
            Near(0, 2900, jig.pointsc);
            Near(0, 2900, jig.linex.EndPoint);
            Assert.Contains("列间距为2900", said);

            Drag(jig, "0,1000");   // out of range: the spacing follows the cursor
            Assert.False(jig.is_Between);
            Near(0, 1000, jig.pointsc);
            Assert.Contains("列间距为1000", said);
        }

        [Fact]
        public void DistanceJig2_lays_out_the_columns_up_to_the_wall()
        {
            Drawing.Open();
            var jig = new DistanceJig2 { Point1 = new Point3d(0, 0, 0), ptjj = 3600, ptjjm = 2800, fbc = 100, pointDest = new Point3d(10000, 0, 0) };
            Drag(jig, "3040,0");
            Assert.Equal(new[] { 3000.0, 6000, 9000 }, jig.point3dOutput.Cast<Point3d>().Select(p => Math.Round(p.X, 6)));
            Assert.Equal(3, jig.objIdColOutput.Count);
            Assert.Equal(3, jig.objidColOutputCircle.Count);
            Assert.Contains("共3列;列间距为3000;距边墙间距为1000", said);

            Drag(jig, "3320,0");
            Assert.Equal(new[] { 3300.0, 6600, 9900 }, jig.point3dOutput.Cast<Point3d>().Select(p => Math.Round(p.X, 6)));
            Assert.Equal(3300, jig.ljj);
            Assert.Contains("共3列;列间距为3300;距边墙间距为100", said);
        }

        [Fact]
        public void DistanceJig3_snaps_the_spacing_on_one_click()
        {
            Drawing.Open();
            var jig = new DistanceJig3 { Point1 = new Point3d(0, 0, 0), ptjj = 3600, ptjjm = 2800, fbc = 100 };
            Assert.Equal(PromptStatus.OK, Drag(jig, "3040,0", "6000,0"));
            Near(3000, 0, jig.pointsc);
            Assert.Equal("6000,0", Console.In.ReadLine());   // no drag inside the drag takes the next answer

            Assert.Equal(PromptStatus.OK, Drag(jig, "100,0"));
            Assert.False(jig.is_Between);
            Near(100, 0, jig.linex.EndPoint);
        }

        // ---- move jigs: dbObjColNew holds dbObjCol's entities displaced by the drag ----

        [Fact]
        public void MoveDbObjectCollection_moves_copies_by_whole_steps()
        {
            Drawing.Open();
            var jig = new MoveDbObjectCollection { point1 = new Point3d(0, 0, 0), fbc = 100, dbObjCol = Pipes() };
            Drag(jig, "1050,0");
            Assert.Equal(1000, jig.ljj);
            Near(1000, 0, At(jig.dbObjColNew[0]));
            Near(1000, 0, At(jig.dbObjColNew[1]));
            Near(0, 0, At(jig.dbObjCol[0]));
            Assert.Contains("间距为1000", said);

            jig.fbc = 0;   // free: any distance, and the angle shown
            Drag(jig, "0,-730");
            Near(0, -730, At(jig.dbObjColNew[0]));
            Assert.Contains("间距为730(<270°)", said);
        }

        [Fact]
        public void MoveDbObjectCollection2_measures_from_both_reference_points()
        {
            Drawing.Open();
            var jig = new MoveDbObjectCollection2 { point1 = new Point3d(0, 0, 0), pointFirst = new Point3d(-1000, 0, 0), pointSecond = new Point3d(0, -1000, 0), dbObjCol = Pipes() };
            Drag(jig, "300,400");
            Near(300, 400, At(jig.dbObjColNew[0]));
            Assert.Contains("喷头距主参考点距离1360;距次参考点间距1431", said);

            jig.is_bc = true; jig.fbc = 100;   // 650 along the drag cuts back to 600
            Drag(jig, "390,520");
            Near(360, 480, jig.point3);
            Near(360, 480, At(jig.dbObjColNew[1]));
            Assert.Contains("喷头距主参考点距离1442", said);
        }

        [Fact]
        public void MoveDbObjectCollection3_moves_along_the_line_to_its_first_reference_point()
        {
            Drawing.Open();
            var jig = new MoveDbObjectCollection3 { point1 = new Point3d(0, 0, 0), pointFirst = new Point3d(-1000, 0, 0), is_hasSecond = false, dbObjCol = Pipes() };
            Drag(jig, "300,400");
            Near(300, 0, At(jig.dbObjColNew[0]));
            Assert.Contains("喷头距参考点距离1300", said);
            Drag(jig, "-500,200");
            Near(-500, 0, At(jig.dbObjColNew[1]));
            Assert.Contains("喷头距参考点距离500", said);
        }

        [Fact]
        public void MoveDbObjectCollectionDistance_moves_copies_to_the_snapped_spacing()
        {
            Drawing.Open();
            var jig = new MoveDbObjectCollectionDistance { Point1 = new Point3d(0, 0, 0), ptjj = 3600, ptjjm = 2800, fbc = 100, dbObjCol = Pipes() };
            Drag(jig, "0,3040");
            Near(0, 3000, At(jig.dbObjColNew[0]));
            Near(0, 3000, jig.circleOut.Center);
            Drag(jig, "-3333,0");
            Assert.Equal(3300, jig.ljj);
            Near(-3300, 0, At(jig.dbObjColNew[1]));
        }

        [Fact]
        public void MoveDbObjectCollectionDistance2_copies_to_every_column_up_to_the_wall()
        {
            Drawing.Open();
            var jig = new MoveDbObjectCollectionDistance2 { Point1 = new Point3d(0, 0, 0), ptjj = 3600, ptjjm = 2800, fbc = 100, pointDest = new Point3d(10000, 0, 0), dbObjCol = Pipes() };
            Drag(jig, "3040,0");
            Assert.Equal(new[] { 3000.0, 3000, 6000, 6000, 9000, 9000 }, jig.dbObjColNew.Cast<DBObject>().Select(o => Math.Round(At(o).X, 6)));
            Drag(jig, "3320,0");
            Assert.Equal(new[] { 3300.0, 6600, 9900 }, jig.dbObjColNew.Cast<DBObject>().OfType<Circle>().Select(c => Math.Round(c.Center.X, 6)));
            Assert.Contains("共3列;列间距为3300;距边墙间距为100", said);
        }

        [Fact]
        public void MoveDbObjectCollectionDistance3_moves_copies_to_the_snapped_spacing_on_one_click()
        {
            Drawing.Open();
            var jig = new MoveDbObjectCollectionDistance3 { Point1 = new Point3d(0, 0, 0), ptjj = 3600, ptjjm = 2800, fbc = 100, dbObjCol = Pipes() };
            Assert.Equal(PromptStatus.OK, Drag(jig, "3040,0", "6000,0"));
            Near(3000, 0, At(jig.dbObjColNew[0]));
            Assert.Equal("6000,0", Console.In.ReadLine());   // no drag inside the drag takes the next answer
            Assert.Equal(PromptStatus.OK, Drag(jig, "0,3333"));
            Near(0, 3300, At(jig.dbObjColNew[1]));
        }

        [Fact]
        public void MoveDbObjectCollectionDq_moves_along_the_projection_by_whole_steps()
        {
            Drawing.Open();
            var jig = new MoveDbObjectCollectionDq { point1 = new Point3d(0, 0, 0), fbc = 100, ang = Math.PI / 2, dbObjCol = Pipes() };
            Drag(jig, "1050,300");   // the click projects across ang onto the line through point1
            Assert.Equal(1000, jig.ljj);
            Near(1000, 0, At(jig.dbObjColNew[0]));
            Drag(jig, "-420,-999");
            Near(-400, 0, At(jig.dbObjColNew[1]));
            Assert.Contains("间距为400", said);
        }

        [Fact]
        public void Move_jigs_on_a_whole_step_move_the_copies_to_the_click()
        {
            Drawing.Open();
            var m = new MoveDbObjectCollection { point1 = new Point3d(0, 0, 0), fbc = 100, dbObjCol = Pipes() };
            Drag(m, "1100,0");
            Near(1100, 0, At(m.dbObjColNew[0]));
            var m2 = new MoveDbObjectCollection2 { point1 = new Point3d(0, 0, 0), pointFirst = new Point3d(-1000, 0, 0), is_hasSecond = false, is_bc = true, fbc = 100, dbObjCol = Pipes() };
            Drag(m2, "0,1100");
            Near(0, 1100, At(m2.dbObjColNew[0]));
            var m3 = new MoveDbObjectCollection3 { point1 = new Point3d(0, 0, 0), pointFirst = new Point3d(-1000, 0, 0), is_hasSecond = false, is_bc = true, fbc = 100, dbObjCol = Pipes() };
            Drag(m3, "1100,300");   // projected onto the line to pointFirst
            Near(1100, 0, At(m3.dbObjColNew[0]));
            var dq = new MoveDbObjectCollectionDq { point1 = new Point3d(0, 0, 0), fbc = 100, ang = Math.PI / 2, dbObjCol = Pipes() };
            Drag(dq, "1100,300");
            Near(1100, 0, At(dq.dbObjColNew[0]));
        }

        // ---- area jigs ----

        [Fact]
        public void PolyZymj_adds_a_vertex_a_drag_and_measures_the_area_in_square_metres()
        {
            Drawing.Open();
            Settings("1", null);
            var jig = new PolyZymj { Point1 = new Point3d(0, 0, 0), PreArea = 5 };
            Drag(jig, "1000,0");
            Assert.Equal(2, jig.polyLine.NumberOfVertices);
            jig.VerNum++;
            Drag(jig, "1000,2000");
            Drag(jig, "1000,4000");   // the same vertex dragged on
            Assert.Equal(3, jig.polyLine.NumberOfVertices);
            Assert.True(jig.polyLine.Closed);
            Assert.Equal(2, jig.ThisArea, 9);
            Assert.Equal("2(7)", jig.dbText.TextString);
            Near(1000, 4000, jig.dbText.Position);
        }

        [Fact]
        public void RectZymj_measures_the_turned_rectangle_at_the_drawing_scale()
        {
            Drawing.Open();
            Settings("2", null);
            var jig = new RectZymj { Point1 = new Point3d(0, 0, 0), PreArea = 3 };
            Drag(jig, "2000,1000");
            Assert.Equal(8, jig.ThisArea, 9);
            Assert.Equal("8(11)", jig.dbText.TextString);
            Assert.Equal(150, jig.dbText.Height);
            jig.Ang = Math.PI / 4;
            Drag(jig, "0,2000");
            Assert.Equal(jig.xLen, jig.yLen, 6);
            Near(0, 2000, jig.line4.EndPoint);
        }

        // ---- insertion jigs ----

        [Fact]
        public void PtfgBq_moves_the_block_to_the_click()
        {
            Drawing.Open();
            var jig = new PtfgBq { Maxptjj = 1800, Maxhjj = 3600, blkRef = new BlockReference(Point3d.Origin, Block("pt")) };
            Drag(jig, "500,500");
            Near(500, 500, jig.blkRef.Position);
            Drag(jig, "-200,700");
            Near(-200, 700, jig.blkRef.Position);
            Near(-200, 700, jig.point2);
        }

        [Fact]
        public void PtfgY_places_the_circles_at_the_click_and_answers_keywords()
        {
            Drawing.Open();
            var jig = new PtfgY { Maxjj = 1800, Minjj = 500, dblR = 2.5, is_first = true, str = "\n点取喷头位置", strs = new StringCollection { "Undo" }, blkRef = new BlockReference(Point3d.Origin, Block("pt")) };
            Drag(jig, "500,500");
            Near(500, 500, jig.circle1.Center);
            Assert.Equal(2500, jig.circle1.Radius);
            Assert.Equal(500, jig.circle2.Radius);
            Near(500, 500, jig.blkRef.Position);
            Assert.Equal(PromptStatus.Keyword, Drag(jig, "Undo"));
            Assert.True(jig.is_keyword);
            Drag(jig, "900,800");
            Near(900, 800, jig.circle2.Center);
            Assert.False(jig.is_keyword);
        }

        [Fact]
        public void PtfgY_after_the_first_turns_the_grid_along_the_line_from_point1()
        {
            Drawing.Open();
            var jig = new PtfgY { Maxjj = 1800, Minjj = 500, dblR = 2.5, point1 = new Point3d(500, 500, 0), str = "\n点取喷头位置", strs = new StringCollection(), blkRef = new BlockReference(Point3d.Origin, Block("pt")) };
            Drag(jig, "900,800");
            Assert.Equal(Math.Atan2(300, 400), jig.ang, 9);
            Drag(jig, "500,1500");
            Assert.Equal(Math.PI / 2, jig.ang, 9);
            Near(500, 1500, jig.circle1.Center);
        }

        [Fact]
        public void XhsJig_inserts_at_the_click_scaled_by_its_settings_files()
        {
            Drawing.Open();
            Settings("2", null);
            var id = Block("xhsdno");
            var jig = new XhsJig { dblR = 2 };
            Assert.Equal(PromptStatus.OK, Drag(jig, "100,100"));
            Assert.Equal(id, jig.blkRef.BlockTableRecord);
            Near(100, 100, jig.blkRef.Position);
            Assert.Equal(1000, jig.circle1.Radius, 9);   // dblR×1000 / blxs
            Assert.Equal(0.5, jig.blkRef.ScaleFactors.X, 9);   // 1 / (blxs / insertbs)
            Assert.Equal("1", File.ReadAllText(Path.Combine(jig.GetPathNow(), "fcadini", "insertbs.dat")).Trim());
            Drag(jig, "-300,50");
            Near(-300, 50, jig.circle1.Center);
        }

        [Fact]
        public void XhsJig_mends_a_settings_file_whose_first_line_is_not_a_number()
        {
            Drawing.Open();
            Settings("", "x");
            Block("xhsdno");
            var jig = new XhsJig { dblR = 2 };
            Assert.Equal(PromptStatus.OK, Drag(jig, "100,100"));
            Assert.Equal(2000, jig.circle1.Radius, 9);
            Assert.Equal("1", File.ReadAllText(Path.Combine(jig.GetPathNow(), "fcadini", "blxs.dat")).Trim());
        }

        // In a new drawing the jig brings its block from tuku/ beside the library: xhsdno, or xhssno with TypeA 1.
        [Fact]
        public void XhsJig_brings_a_missing_block_from_tuku_beside_the_library()
        {
            foreach (var name in new[] { "xhsdno", "xhssno" })
            {
                Drawing.Open();
                var jig = new XhsJig { TypeA = name == "xhsdno" ? 0 : 1, dblR = 1 };
                Assert.Equal(PromptStatus.OK, Drag(jig, "50,60"));
                Assert.Equal(name, jig.blkRef.Name);
                Assert.NotEmpty(Drawing.Get<BlockTableRecord>(jig.blkRef.BlockTableRecord).Cast<ObjectId>());
                Near(50, 60, jig.blkRef.Position);
            }
        }

        [Fact]
        public void CircleJig_puts_the_circle_at_the_click_with_radius_dblR_times_1000()
        {
            Drawing.Open();
            var jig = new CircleJig { dblR = 2.5 };
            Drag(jig, "300,400");
            Near(300, 400, jig.circle1.Center);
            Assert.Equal(2500, jig.circle1.Radius);
            jig.point1 = new Point3d(100, 100, 0);
            Drag(jig, "400,500");
            Near(400, 500, jig.circle1.Center);
        }

        // ---- shape jigs ----

        [Fact]
        public void ArcDrawJig_ends_the_arc_about_its_centre_at_the_click()
        {
            Drawing.Open();
            var jig = new ArcDrawJig { pointCen = new Point3d(0, 0, 0), pointqd = new Point3d(100, 0, 0) };
            Drag(jig, "0,50");
            Near(0, 0, jig.arc1.Center);
            Assert.Equal(100, jig.arc1.Radius);
            Assert.Equal(Math.PI / 2, jig.arc1.EndAngle, 9);
            Drag(jig, "-30,-40");
            Assert.Equal(Math.PI + Math.Atan2(4, 3), jig.arc1.EndAngle, 9);
            Assert.Equal(0, jig.arc1.StartAngle);
        }

        [Fact]
        public void ArcDrawJig_through_three_points_keeps_the_arc_when_they_line_up()
        {
            Drawing.Open();
            var jig = new ArcDrawJig { intType = 1, pointqd = new Point3d(100, 0, 0), point2 = new Point3d(0, 100, 0) };
            Drag(jig, "-100,0");
            Near(0, 0, jig.arc1.Center);
            Assert.Equal(Math.PI, jig.arc1.EndAngle, 9);
            Drag(jig, "-100,200");   // on the line through pointqd and point2
            Assert.Equal(Math.PI, jig.arc1.EndAngle, 9);
        }

        [Fact]
        public void ArcDrawJig_through_three_points_keeps_the_arc_when_they_line_up_but_for_rounding()
        {
            Drawing.Open();
            var jig = new ArcDrawJig { intType = 1, pointqd = new Point3d(0, 0, 0), point2 = new Point3d(300, 100, 0) };
            Drag(jig, "600,0");
            Assert.Equal(PromptStatus.OK, Drag(jig, "600.3,200.1"));   // on y = x/3
            Near(300, -400, jig.arc1.Center);
        }

        [Fact]
        public void ArcDrawJig_through_three_points_picked_clockwise_passes_the_second()
        {
            Drawing.Open();
            var jig = new ArcDrawJig { intType = 1, pointqd = new Point3d(0, 0, 0), point2 = new Point3d(1000, 1000, 0) };
            Drag(jig, "2000,0");
            Near(1000, 0, jig.arc1.Center);
            Assert.Equal(0, jig.arc1.StartAngle, 9);   // 0° to 180° counter-clockwise: over (1000,1000)
            Assert.Equal(Math.PI, jig.arc1.EndAngle, 9);
        }

        [Fact]
        public void RectDrawJig_draws_the_box_on_its_diagonal_and_holds_it_on_a_flat_click()
        {
            Drawing.Open();
            var jig = new RectDrawJig { Point1 = new Point3d(10, 20, 0) };
            Drag(jig, "110,70");
            Near(10, 20, jig.line1.StartPoint);
            Near(110, 20, jig.line1.EndPoint);
            Drag(jig, "-90,-30");
            Near(-90, -30, jig.line1.StartPoint);
            Near(10, 20, jig.line4.EndPoint);
            Drag(jig, "-90,20");   // no height: the box stays
            Near(-90, -30, jig.line2.StartPoint);
            Near(-90, 20, jig.line2.EndPoint);
        }

        [Fact]
        public void QtpjJig_cuts_the_run_into_plates_and_joints()
        {
            Drawing.Open();
            var jig = new QtpjJig { Point1 = new Point3d(0, 0, 0), dblDpMaxLen = 1000, dblPjj = 200, dblJlgWidth = 50, dblWidth = 300, dblD = 100 };
            Drag(jig, "2500,0");   // plates 0-1000, 1200-2200, 2400-2500; joints between
            Near(2400, 0, jig.linex.StartPoint);
            Near(2500, 0, jig.linex.EndPoint);
            Near(2200, 0, jig.line6.StartPoint);
            Near(2400, 0, jig.line6.EndPoint);
            Drag(jig, "0,3000");
            Near(0, 2400, jig.linex.StartPoint);
            Near(0, 3000, jig.linex.EndPoint);
            Assert.Equal(300, jig.line1.Length, 9);
        }

        [Fact]
        public void JjxsJig_measures_across_to_the_boundary_and_cancels_along_it()
        {
            Drawing.Open();
            var jig = new JjxsJig { point1 = new Point3d(0, 0, 0), pointStart = new Point3d(0, 0, 0), pointDes = new Point3d(1000, 0, 0) };
            Drag(jig, "300,400");
            Assert.Contains("间距为300", said);
            Drag(jig, "700,-100");
            Assert.Contains("间距为700", said);
            jig.vec = new Vector2d(0, 1);   // moving along the boundary meets it nowhere
            Assert.Equal(PromptStatus.Cancel, Drag(jig, "500,500"));
            Assert.Contains("边界选择错误", said);
        }

        [Fact]
        public void JjxsJig_hands_its_caller_the_point_on_the_boundary()
        {
            Drawing.Open();
            var jig = new JjxsJig { pointStart = new Point3d(0, 0, 0), pointDes = new Point3d(1000, 0, 0) };
            Drag(jig, "2500,800");
            Assert.Contains("间距为2500", said);
            Near(2500, 0, jig.point3);
        }

        [Fact]
        public void RotateDimJig_puts_the_dimension_line_through_the_text_point()
        {
            Drawing.Open();
            var jig = new RotateDimJig { Point1 = new Point3d(0, 0, 0), Point2 = new Point3d(1000, 0, 0) };
            Drag(jig, "500,300");
            Near(0, 300, jig.line3.StartPoint);
            Near(1000, 300, jig.line3.EndPoint);
            jig.Ang = Math.PI / 2;
            jig.Point2 = new Point3d(0, 1000, 0);
            Drag(jig, "-200,500");
            Near(-200, 0, jig.line1.EndPoint);
            Near(-200, 1000, jig.line3.EndPoint);
        }

        [Fact]
        public void RotateDimJig_at_an_angle_meets_the_extension_lines()
        {
            Drawing.Open();
            var jig = new RotateDimJig { Point1 = new Point3d(0, 0, 0), Point2 = new Point3d(1000, 1000, 0), Ang = Math.PI / 4 };
            Drag(jig, "0,1000");
            Near(-500, 500, jig.line1.EndPoint);
            Near(500, 1500, jig.line2.EndPoint);
            Drag(jig, "1000,0");
            Near(500, -500, jig.line3.StartPoint);
        }

        [Fact]
        public void RotateObjectIdCollection_turns_ent2_about_point1_by_the_dragged_angle()
        {
            Drawing.Open();
            var jig = new RotateObjectIdCollection { point1 = new Point3d(10, 10, 0), ent2 = new Line(new Point3d(10, 10, 0), new Point3d(110, 10, 0)) };
            Drag(jig, "10,60");
            Near(10, 110, ((Line)jig.ent2).EndPoint);
            Assert.Contains("90", said);
            Drag(jig, "-40,10");   // turned back first, so it stands at 180°, not 270°
            Near(-90, 10, ((Line)jig.ent2).EndPoint);
            Near(10, 10, ((Line)jig.ent2).StartPoint);
        }

        [Fact]
        public void TableJig_finds_the_row_under_the_click()
        {
            Drawing.Open();
            var jig = new TableJig();
            jig.table.Position = new Point3d(0, 0, 0);
            jig.table.SetSize(3, 2);
            jig.table.SetRowHeight(300);
            jig.table.SetColumnWidth(1000);
            Drag(jig, "500,-450");
            Assert.Equal(1, jig.iHitRow);
            Drag(jig, "1999,-300");   // on a border: the upper row
            Assert.Equal(0, jig.iHitRow);
            Drag(jig, "2500,-100");
            Assert.Equal(-1, jig.iHitRow);
        }
    }
}
