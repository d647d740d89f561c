/*
 * Drag preview that moves copies of dbObjCol by point3 − point1, with labels that measure from
 * reference points instead of from the base point. dbText shows the distance from pointFirst to
 * the moved point. When is_hasSecond is set, dbText2 shows the distance from pointSecond, either
 * to the moved point or, with is_haspoint4, to point4 carried by the same move. Snapping to
 * multiples of fbc runs only when is_bc is true. The caller sets these flags and points before the
 * drag; Sampler fills point3 and the labels, and WorldDraw draws them and echoes the distances to
 * the command line.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;

namespace PrilaRen
{
    public class MoveDbObjectCollection2 : DrawJig
    {
        Line line = new Line();
        public DBObjectCollection dbObjCol = new DBObjectCollection();
        public DBObjectCollection dbObjColNew = new DBObjectCollection();
        DBText dbText = new DBText();
        DBText dbText2 = new DBText();
        public Point3d point1;
        Point3d point2;
        public Point3d point3;
        public Point3d point4;
        public Point3d pointFirst;
        public Point3d pointSecond;
        BratetecDataBase bratetecData = new BratetecDataBase();
        Database db = HostApplicationServices.WorkingDatabase;
        Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
        BratetecTrans bratetecTrans = new BratetecTrans();
        /// <summary>
        /// With the defaults, a second label is shown, measured to the moved point itself, and no
        /// snapping is done.
        /// </summary>
        public bool is_hasSecond = true;
        public bool is_haspoint4 = false;
        public bool is_bc = false;
        public double fbc = 0;

        protected override bool WorldDraw(WorldDraw draw)//绘制几何图像
        {
            draw.Geometry.Draw(line);
            foreach (DBObject obj in dbObjColNew) obj.Dispose();
            dbObjColNew = new DBObjectCollection();
            foreach (var item in dbObjCol)
            {
                Autodesk.AutoCAD.DatabaseServices.Entity dbEnt = item as Autodesk.AutoCAD.DatabaseServices.Entity;
                Autodesk.AutoCAD.DatabaseServices.Entity entity;
                var mt = Matrix3d.Displacement(point3 - point1);
                entity = dbEnt.GetTransformedCopy(mt);
                dbObjColNew.Add(entity);
                draw.Geometry.Draw(entity);
            }
            draw.Geometry.Draw(dbText);
            if (is_hasSecond)
            {
                draw.Geometry.Draw(dbText2);
                // Both distances are written on every redraw, so the command line gets one message
                // per cursor update.
                ed.WriteMessage("\n喷头距主参考点距离" + dbText.TextString + ";距次参考点间距" + dbText2.TextString);
            }
            else
            {
                ed.WriteMessage("\n喷头距参考点距离" + dbText.TextString);
            }

            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)//获取实体坐标点
        {
            JigPromptPointOptions p3OP = new JigPromptPointOptions("\n请选择第二点坐标：");
            p3OP.Cursor = CursorType.Crosshair;
            p3OP.BasePoint = point1;
            p3OP.UseBasePoint = true;
            PromptPointResult p3Res = prompts.AcquirePoint(p3OP);

            if (p3Res.Status != PromptStatus.OK) { return SamplerStatus.Cancel; }
            Point3d dPoint;
            dPoint = p3Res.Value;
            if (dPoint == this.point2) { return SamplerStatus.NoChange; }
            
            this.point2 = dPoint;

            // The first label is turned along the direction from point1 to pointFirst, not along
            // the cursor direction.
            Vector2d vec = bratetecData.Point3dto2d(pointFirst) - bratetecData.Point3dto2d(point1);

            if (is_bc)
            {
                // With fbc 300, a distance of 1000 becomes 900 along the cursor's direction. A
                // shortfall of 0.1 or less keeps the cursor point.
                int number = (int)(((int)(dPoint.DistanceTo(point1) / fbc)) * fbc);
                point3 = dPoint;
                if (Math.Abs(number - dPoint.DistanceTo(point1)) > 0.1)
                {
                    double ang = (bratetecData.Point3dto2d(dPoint) - bratetecData.Point3dto2d(point1)).Angle;

                    point3 = Tools.GetPolarPoint(point1, ang, number);

                    dPoint = point3;
                }
            }
            else
            {
                point3 = dPoint;
            }
            line.Dispose();
            line = new Line(point1, dPoint);
            // By this point point3 and dPoint are the same point, whichever branch ran.
            dbText.TextString = ((int)pointFirst.DistanceTo(point3)).ToString();
            dbText.Rotation = vec.Angle;
            dbText.Position = bratetecData.GetCenPoint(pointFirst, dPoint);
            dbText.Height = 200;
            dbText.ColorIndex = 2;
            if (is_hasSecond)
            {
                if (!is_haspoint4)
                {
                    vec = bratetecData.Point3dto2d(pointSecond) - bratetecData.Point3dto2d(point1);
                    dbText2.TextString = ((int)pointSecond.DistanceTo(dPoint)).ToString();
                    dbText2.Rotation = vec.Angle;
                    dbText2.Position = bratetecData.GetCenPoint(pointSecond, dPoint);
                }
                else
                {
                    vec = bratetecData.Point3dto2d(pointSecond) - bratetecData.Point3dto2d(point4);
                    Vector3d vec3 = point4 - point1;
                    // point44 is point4 moved by dPoint − point1, which is where point4 lands
                    // under the same move. For example, point1 (0,0), point4 (100,0) and cursor
                    // (500,0) give point44 (600,0).
                    Point3d point44 = new Point3d(vec3.X+dPoint.X,vec3.Y+dPoint.Y,vec3.Z+dPoint.Z);
                    dbText2.TextString = ((int)pointSecond.DistanceTo(point44)).ToString();
                    dbText2.Rotation = vec.Angle;
                    dbText2.Position = bratetecData.GetCenPoint(pointSecond, point44);
                }
                dbText2.Height = 200;
                dbText2.ColorIndex = 2;
            }
            line.ColorIndex = 3;
            return SamplerStatus.OK;
        }
    }
}
