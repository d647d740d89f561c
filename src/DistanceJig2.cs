/*
 * Drives a drag that picks a column spacing from point1 and repeats it toward pointDest. Sampler
 * snaps the cursor distance to the nearest allowed step between ptjjm and ptjj. It then lays out
 * further repeated points in point3dCol2 and measures the leftover gap dist2 from the last one to
 * pointDest. WorldDraw draws the ticks and the preview. On each call it also disposes and rebuilds
 * objIdColOutput, objidColOutputCircle and point3dOutput from pointsc and point3dCol2, so after
 * the drag those collections hold the last layout for the caller. Point1, pointDest, the bounds
 * and fbc must be set before the drag.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
namespace PrilaRen
{
    public class DistanceJig2 : DrawJig
    {
        //定义数据源
        private Point3d point1;
        public Point3d point2;
        /// <summary>
        /// Xlines of the last in-range layout with pointsc first, emptied and disposed on every
        /// redraw; objidColOutputCircle holds the matching radius-50 circles.
        /// </summary>
        public DBObjectCollection objIdColOutput = new DBObjectCollection();
        public DBObjectCollection objidColOutputCircle = new DBObjectCollection();

        private Point3dCollection point3dCol = new Point3dCollection();
        private ObjectIdCollection objIdCol = new ObjectIdCollection();
        private Point3dCollection point3dCol2 = new Point3dCollection();
        public Point3d pointsc;
        private Point3d point4;
        /// <summary>
        /// Positions in the same order as objIdColOutput, replaced by a new collection on each
        /// redraw.
        /// </summary>
        public Point3dCollection point3dOutput = new Point3dCollection();
        /// <summary>
        /// Straight distance from the last column point point4 to pointDest, shown as the second
        /// label.
        /// </summary>
        private double dist2;
        public bool is_between;
        public Vector2d vec;
        /// <summary>
        /// Upper bound of the allowed spacing; ptjjm is the lower bound and fbc the step between
        /// candidates.
        /// </summary>
        public double ptjj;
        public double ptjjm;
        public double fbc;
        public Point3d pointDest;
        /// <summary>
        /// Distance from point1 to pointDest, recomputed at the start of every Sampler call and
        /// used to count repeats.
        /// </summary>
        public double distMax;
        public double ljj;
        double ang;

        
        public Point3d Point1
        {
            get
            {
                return this.point1;
            }
            set
            {
                this.point1 = value;
            }
        }
        public Line linex = new Line();
        //传递出结果的变量
        //返回的坐标点值
       
        
        DBText dbText = new DBText();
        Database db = HostApplicationServices.WorkingDatabase;
        BratetecDataBase bratetecData = new BratetecDataBase();
        BratetecTrans bratetecTrans = new BratetecTrans();
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        //拖拽实体显示。
        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(linex);
            
            foreach (Point3d p in point3dCol)
            {
                Xline xline = new Xline();
                xline.BasePoint = p;
                xline.SecondPoint = Tools.GetPolarPoint(p, vec.Angle + (Math.PI / 2), 200);
                xline.Color = Color.FromRgb(36, 36, 36);
                draw.Geometry.Draw(xline);
                xline.Dispose();
                Circle circle = new Circle(p, new Vector3d(0, 0, 1), 10);
                circle.ColorIndex = 4;
                draw.Geometry.Draw(circle);
                circle.Dispose();
            }
            // The output collections own their entities, so these are disposed before clearing;
            // with the distance out of range the collections stay empty after this.
            foreach (DBObject obj in objIdColOutput) obj.Dispose();
            objIdColOutput.Clear();
            point3dOutput = new Point3dCollection();
            foreach (DBObject obj in objidColOutputCircle) obj.Dispose();
            objidColOutputCircle.Clear();
            if (is_between)
            {
                Xline xline = new Xline();
                xline.BasePoint = pointsc;
                xline.SecondPoint = Tools.GetPolarPoint(pointsc, vec.Angle + (Math.PI / 2), 200);
                xline.Color = Color.FromRgb(36, 36, 36);
                objIdColOutput.Add(xline);
                point3dOutput.Add(pointsc);
                Circle circle2 = new Circle(pointsc, new Vector3d(0, 0, 1), 50);
                circle2.ColorIndex = 4;
                objidColOutputCircle.Add(circle2);
                // Each repeated column is both drawn and stored, with a radius-50 marker, so the
                // output matches the preview.
                foreach (Point3d p in point3dCol2)
                {
                    Xline xline2 = new Xline();
                    xline2.BasePoint = p;
                    xline2.SecondPoint = Tools.GetPolarPoint(p, vec.Angle + (Math.PI / 2), 200);
                    xline2.Color = Color.FromRgb(36, 36, 36);
                    draw.Geometry.Draw(xline2);
                    objIdColOutput.Add(xline2);
                    point3dOutput.Add(p);
                    Circle circle = new Circle(p, new Vector3d(0, 0, 1), 50);
                    circle.ColorIndex = 4;
                    objidColOutputCircle.Add(circle);
                    draw.Geometry.Draw(circle);
                   
                   
                }
                {
                    DBText dbText2 = new DBText();
                    dbText2.TextString = ((Int32)dist2).ToString();
                    dbText2.Rotation =vec.Angle ;
                    dbText2.Position = bratetecData.GetCenPoint(point4, pointDest);

                    dbText2.Height =  200;
                    dbText2.ColorIndex = 2;
                    draw.Geometry.Draw(dbText2);
                    // The column count is the snapped first column plus the repeats, so two
                    // repeats report 3 columns.
                    ed.WriteMessage("\n共" + (point3dCol2.Count+1).ToString() + "列;列间距为" + dbText.TextString+ ";距边墙间距为"+ dbText2.TextString);
                    dbText2.Dispose();
                }
            }
            draw.Geometry.Draw(dbText);
            if (!is_between)
            {
                ed.WriteMessage("\n列间距为" + dbText.TextString);
            }
           


            
            
            return true;
        }
        //取点交互。
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            distMax = pointDest.DistanceTo(point1);
            JigPromptPointOptions jigPoptions = new JigPromptPointOptions("\n请选择位置：");
            jigPoptions.Cursor = CursorType.Crosshair;
            jigPoptions.BasePoint = this.point1;
            jigPoptions.UseBasePoint = true;
            PromptPointResult dres = prompts.AcquirePoint(jigPoptions);
            if (dres.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }

            Point3d newPoint = dres.Value;
            // Returning NoChange skips the redraw when the cursor has not moved.
            if (this.point2 == newPoint)
            {
                return SamplerStatus.NoChange;
            }

            this.point2 = newPoint;
            
            this.vec = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);
            point3dCol = new Point3dCollection();

            // Candidate ticks: ptjjm = 1000, ptjj = 2000 and fbc = 250 give 1000, 1250, 1500, 1750
            // and 2000.
            for (double step = ptjjm; step <= ptjj; step += fbc)
            {
                point3dCol.Add(Tools.GetPolarPoint(point1, this.vec.Angle, step));
            }
            double dist = 0;
            dist = point1.DistanceTo(point2);
            Point3d point3 = new Point3d();
            if (dist >= ptjjm && dist <= ptjj)
            {
                is_between = true;
                double distansOut;
                // Nearest-step search: only a strictly closer step wins, so ties keep the smaller
                // one; dist = 1380 with the ticks above picks 1500 (120 away) over 1250 (130
                // away).
                double neededPtjj = Math.Abs(dist - ptjjm);
                distansOut = ptjjm;
                for (double step = ptjjm; step <= ptjj; step += fbc)
                {
                    double dst = Math.Abs(dist - step);
                   
                    if (dst < neededPtjj)
                    {
                        neededPtjj = dst;
                        distansOut = step;
                    }
                }
                ljj = distansOut;
                point3 = Tools.GetPolarPoint(point1, this.vec.Angle, distansOut);
                newPoint = point3;
                pointsc = point3;
                linex.Dispose();
                linex = new Line(point1, point3);
                point3dCol2 = new Point3dCollection();
                // Repeats after the first column: distMax = 5200 and distansOut = 1500 give
                // (int)(5200/1500) - 1 = 2, placed at (i+1) times the spacing, 3000 and 4500,
                // because point3 already holds the column at 1500.
                int num = (int)(distMax / distansOut) - 1;
                for (int i = 1; i <= num; i++)
                {
                    point3dCol2.Add(Tools.GetPolarPoint(point1,vec.Angle, (i+1)*(distansOut)));
                }
                // With no repeat, point4 falls back to the first column so dist2 is still
                // measured; otherwise it is the last repeat, e.g. 4500 above, leaving 700 to a
                // pointDest 5200 away in the same direction.
                if (num<=0)
                {
                    point4 = point3;
                    dist2 = point4.DistanceTo(pointDest);
                }
                else
                {
                    point4 = point3dCol2[num - 1];
                    dist2 = point4.DistanceTo(pointDest);
                }
               
                // The cast truncates the shown spacing toward zero.
                dbText.TextString =((Int32)distansOut).ToString();
                dbText.Rotation = vec.Angle;
                dbText.Position = bratetecData.GetCenPoint(point1, point3);
            }
            else
            {
                is_between = false;

                linex.Dispose();
                linex = new Line(point1, newPoint);
                pointsc = newPoint;
                dbText.TextString = ((Int32)point1.DistanceTo(newPoint)).ToString();
                dbText.Rotation = vec.Angle;
                dbText.Position = bratetecData.GetCenPoint(point1, newPoint);
                // Clearing the repeats keeps stale columns out of WorldDraw when the cursor leaves
                // the range.
                point3dCol2 = new Point3dCollection();
               
            }
            dbText.Height = 200;
            dbText.ColorIndex = 2;
            linex.ColorIndex = 3;
            return SamplerStatus.OK;
        }
    }
}
