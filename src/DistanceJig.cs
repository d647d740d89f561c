/*
 * Drives an interactive drag that measures a spacing from a fixed base point and snaps it to a set
 * of allowed distances. On each cursor move Sampler rebuilds the candidate tick points from ptjjm
 * to ptjj in fbc steps. When the cursor distance lies in that range, Sampler snaps it to the
 * nearest tick, then updates the preview line, the label and pointsc. WorldDraw renders that
 * shared state, refreshes xlineOut and circleOut when the distance is in range, and echoes the
 * shown spacing. Point1, the bounds, fbc and layerId must be set before the drag starts.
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
    public class DistanceJig : DrawJig
    {
        //定义数据源
        private Point3d point1;
        /// <summary>
        /// Last cursor position seen by Sampler; an equal new value makes Sampler return NoChange.
        /// </summary>
        public Point3d point2;
        /// <summary>
        /// Rebuilt by WorldDraw at the snapped point with radius 50 while in range, and the
        /// previous instance is disposed, so read it after the drag.
        /// </summary>
        public Circle circleOut = new Circle();
        public Xline xlineOut = new Xline();

        private Point3dCollection point3dCol = new Point3dCollection();
        private ObjectIdCollection objIdCol = new ObjectIdCollection();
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
        /// <summary>
        /// Preview segment from point1 to the snapped or raw cursor point; Sampler disposes and
        /// replaces it on every accepted move.
        /// </summary>
        public Line linex = new Line();
        //传递出结果的变量
        //返回的坐标点值
        public bool is_Fgmj;        //判断一下是否第一个格栅
        public bool is_Between;     //判断间距满足范围
        public Point3d pointsc;     //需要生成xline的点
        public double ptjj;         //排头间距
        public double ptjjm;       //排头间距下限
        public double fbc;         //调整分步步长
        /// <summary>
        /// Snapped spacing; it keeps the last in-range value when later moves fall outside the
        /// range.
        /// </summary>
        public double ljj;
        DBText dbText = new DBText();
        Database db = HostApplicationServices.WorkingDatabase;
        BratetecTrans bratetecTrans = new BratetecTrans();
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// Direction from point1 to the cursor, computed in the plane; its angle orients the ticks,
        /// the text and each perpendicular xline.
        /// </summary>
        public Vector2d vec;
        public ObjectId layerId;
        //拖拽实体显示。
        protected override bool WorldDraw(WorldDraw draw)
        {
            if (is_Fgmj)
            {
                // Radius is ptjj divided by √2, so ptjj = 2000 gives a circle of radius about
                // 1414.2 around pointsc.
                Circle circle = new Circle(pointsc, new Vector3d(0, 0, 1), ptjj/Math.Sqrt(2));
                circle.ColorIndex = 2;
                if (layerId != ObjectId.Null)
                {
                    circle.LayerId = layerId;
                }
                draw.Geometry.Draw(circle);
                circle.Dispose();
            }
            
            draw.Geometry.Draw(linex);                       
            // Each candidate spacing gets a perpendicular xline (angle plus π/2) and a radius-10
            // marker, disposed right after drawing.
            foreach (Point3d p in point3dCol)
            {
                Xline xline = new Xline();
                xline.BasePoint = p;
                xline.SecondPoint = Tools.GetPolarPoint(p, vec.Angle + (Math.PI / 2), 200);
                xline.Color = Color.FromRgb(36, 36, 36);
                if (layerId != ObjectId.Null)
                {
                    xline.LayerId = layerId;
                }
                draw.Geometry.Draw(xline);
                xline.Dispose();
                Circle circle = new Circle(p, new Vector3d(0, 0, 1), 10);
                circle.ColorIndex =4;
                draw.Geometry.Draw(circle);
                circle.Dispose();
            }

            if (is_Between)
            {
                xlineOut.BasePoint = pointsc;
                xlineOut.SecondPoint = Tools.GetPolarPoint(pointsc, vec.Angle + (Math.PI / 2), 200);
                xlineOut.Color = Color.FromRgb(36, 36, 36);
                if (layerId!=ObjectId.Null)
                {
                    xlineOut.LayerId = layerId;
                }
                circleOut.Dispose();
                circleOut = new Circle(pointsc, new Vector3d(0, 0, 1), 50);
                circleOut.ColorIndex = 4;
            }

            draw.Geometry.Draw(dbText);
            // Runs on every redraw, so the command line gets one line per repaint.
            ed.WriteMessage("\n列间距为" + dbText.TextString);
            return true;
        }
        //取点交互。
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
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
            if (this.point2 == newPoint)
            {
                return SamplerStatus.NoChange;
            }

            this.point2 = newPoint;
            BratetecDataBase bratetecData = new BratetecDataBase();
            this.vec = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);
            point3dCol = new Point3dCollection();
           
            // With ptjjm = 1000, ptjj = 2000 and fbc = 250 the ticks sit at 1000, 1250, 1500, 1750
            // and 2000 from point1.
            for (double step = ptjjm;step<=ptjj;step+=fbc)
            {
                point3dCol.Add(Tools.GetPolarPoint(point1, this.vec.Angle, step));
            }
            double dist = 0;
            dist = point1.DistanceTo(point2);
            Point3d point3 = new Point3d();
            if (dist >= ptjjm&& dist <= ptjj)
            {
                is_Between = true;
                double distansOut;
                // A step replaces the current choice only if strictly closer, so a tie keeps the
                // smaller step; with the ticks above and dist = 1380, 1250 is 130 away and 1500 is
                // 120 away, so distansOut becomes 1500.
                double neededPtjj = Math.Abs(dist - ptjjm);
                distansOut = ptjjm;
                for (double step = ptjjm; step<= ptjj;step+=fbc)
                {
                    double dst = Math.Abs(dist - step);
                    if (dst< neededPtjj)
                    {
                        neededPtjj = dst;
                        distansOut = step;

                    }
                }
                point3 = Tools.GetPolarPoint(point1, this.vec.Angle, distansOut);
                
                ljj = distansOut;
                newPoint = point3;
                linex.Dispose();
                linex = new Line(point1, point3);
                // The cast truncates, so 1500.9 would show as 1500.
                dbText.TextString = ((Int32)distansOut).ToString();
                dbText.Rotation = vec.Angle;
                dbText.Position = bratetecData.GetCenPoint(point1, point3);
                if (layerId != ObjectId.Null)
                {
                    dbText.LayerId = layerId;
                }
            }
            else
            {
                is_Between = false;
                linex.Dispose();
                linex = new Line(point1, newPoint);
                dbText.TextString = ((Int32)point1.DistanceTo(newPoint)).ToString();
                dbText.Rotation = vec.Angle;
                dbText.Position = bratetecData.GetCenPoint(point1, newPoint);
                if (layerId != ObjectId.Null)
                {
                    dbText.LayerId = layerId;
                }

            }
            // This is the snapped point in range and the raw cursor otherwise, and WorldDraw
            // places the circles and xlineOut from it.
            pointsc = newPoint;
            dbText.Height = 200;
            dbText.ColorIndex = 2;
            linex.ColorIndex = 3;
            if (layerId != ObjectId.Null)
            {
                dbText.LayerId = layerId;
                linex.LayerId = layerId;
            }
            return SamplerStatus.OK;
        }
    }
}
