/*
 * Runs an AutoCAD drag preview that measures a distance along a reference line. The caller sets
 * point1, pointStart, pointDes and vec before dragging. On each cursor move, Sampler flattens the
 * picked point to Z = 0 and projects it onto the infinite line pointStart–pointDes. The result is
 * stored in point3. Sampler then rebuilds a preview line and a text showing the distance from
 * point1 to point3, and WorldDraw draws both.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace PrilaRen
{
    public class JjxsJig : DrawJig
    {
        #region 字段
        private Line line = new Line();
        private DBText dbText = new DBText();
        private BratetecDataBase megData = new BratetecDataBase();
        private Database db = HostApplicationServices.WorkingDatabase;
        private Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        private BratetecTrans megTrans = new BratetecTrans();
        private BratetecDataBase megDB = new BratetecDataBase();

        /// <summary>
        /// 第一个点，基点
        /// </summary>
        public Point3d point1;
        /// <summary>
        /// 第二个点，拾取点
        /// </summary>
        private Point3d point2;

        public Point3d pointStart;
        public Point3d pointDes;

        public double fbc;
        public double ljj;

        public Vector2d vec;

        public Point3d point3;
        #endregion

        /// <summary>
        /// 绘制文字
        /// </summary>
        /// <param name="draw"></param>
        /// <returns></returns>
        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(line);
            draw.Geometry.Draw(dbText);

            // This runs on every redraw, so the message repeats while the cursor moves.
            ed.WriteMessage("\n间距为" + dbText.TextString);
            return true;

        }

        /// <summary>
        /// 取点
        /// </summary>
        /// <param name="prompts"></param>
        /// <returns></returns>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions("\n请选择第二点坐标：");
            jigOpts.Cursor = CursorType.NotSpecified;
            jigOpts.BasePoint = point1;
            jigOpts.UseBasePoint = true;

            PromptPointResult acPoint = prompts.AcquirePoint(jigOpts);

            if (acPoint.Status != PromptStatus.OK)            
            {                
                return SamplerStatus.Cancel;
            }
            // An unmoved cursor returns NoChange, which skips the rebuild and redraw.
            if (acPoint.Value == point2)
            {
                return SamplerStatus.NoChange;
            }

            Point3d acPos = acPoint.Value;       

            point2 = acPos;
            //绘制
            point3 = megData.PointZto0(point2);
            // Builds a second point at vec's angle plus 90 degrees, so lineMove crosses the
            // reference line perpendicular to vec through the cursor.
            Point3d point4 = Tools.GetPolarPoint(point3, vec.Angle + Math.PI / 2 , 100);
            Line lineStart = new Line(megData.PointZto0(pointStart), megData.PointZto0(pointDes));
            Line lineMove = new Line(point3, point4);
            Point3dCollection point3dCollection = new Point3dCollection();

            // ExtendBoth intersects the infinite lines. If they are parallel there is no hit, and
            // the whole drag is cancelled.
            Tools.IntersectWithA(lineStart, lineMove, Intersect.ExtendBoth, point3dCollection, 0, 0);
            if (point3dCollection.Count != 1)
            {
                ed.WriteMessage("\n边界选择错误");
                return SamplerStatus.Cancel;
            }
            point3 = point3dCollection[0];

            line = new Line(point1, point3);

            // Shifts point1→point3 so it passes through the cursor. Example: point1 (0,0), point3
            // (500,0), point2 (500,300) give a line from (0,300) to (500,300) labelled 500.
            Vector3d vec1 = point2 - point3;
            Point3d startpoint = point1 + vec1;

            line = new Line(startpoint, point2);



            // The int cast truncates, so 499.9 shows as 499.
            dbText.TextString = (int)point1.DistanceTo(point3) + "";
            dbText.Rotation = vec.Angle;



            dbText.Position = megData.GetCenPoint(line.StartPoint, line.EndPoint);

            dbText.Height = 200;

            dbText.ColorIndex = 2;
            line.ColorIndex = 3;

            return SamplerStatus.OK;
        }
    }
}
