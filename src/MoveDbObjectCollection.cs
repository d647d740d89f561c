/*
 * Drag preview that moves a set of entities from a base point toward the cursor, drawing a
 * rubber-band line and a distance label. Sampler reads each cursor point, can snap its distance
 * from point1 down to a multiple of fbc, and stores the result in point3. WorldDraw then redraws
 * copies of dbObjCol translated by point3 − point1. The caller sets point1, dbObjCol and fbc
 * beforehand and can read point3, ljj, vec and the last copies in dbObjColNew afterwards.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
namespace PrilaRen
{
    public class MoveDbObjectCollection : DrawJig
    {
        Line line = new Line();
        public DBObjectCollection dbObjCol = new DBObjectCollection();
        public DBObjectCollection dbObjColNew = new DBObjectCollection();
        DBText dbText = new DBText();
        public Point3d point1;
        Point3d point2;
        BratetecDataBase bratetecData = new BratetecDataBase();
        Database db = HostApplicationServices.WorkingDatabase;
        Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
        BratetecTrans bratetecTrans = new BratetecTrans();
        public double fbc = 0;
        public double ljj;//暴露多少间距
        public Vector2d vec;
        public Point3d point3;
        protected override bool WorldDraw(WorldDraw draw)//绘制几何图像
        {
            draw.Geometry.Draw(line);
            // Copies from the previous redraw are disposed and replaced, so dbObjColNew holds only
            // the copies for the current point3.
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
            ed.WriteMessage("\n间距为" + dbText.TextString);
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

            Point3d dPoint = p3Res.Value;
            // point2 keeps the raw cursor point, so a cursor that has not moved skips the redraw
            // even when point3 was snapped away from it.
            if (dPoint == this.point2) { return SamplerStatus.NoChange; }

            this.point2 = dPoint;

            vec = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);
            if (fbc > 0)
            {

                // The distance is cut down to a whole multiple of fbc. With fbc 300 and a distance
                // of 1000, 1000/300 truncates to 3, giving 900.
                int ljj2 = (int)(((int)(dPoint.DistanceTo(point1) / fbc)) * fbc);
                point3 = dPoint;
                // When the cursor is more than 0.1 off a multiple, point3 is placed at the snapped
                // distance along the cursor's direction from point1. Otherwise the cursor point is
                // used as it is.
                if (Math.Abs(ljj2 - dPoint.DistanceTo(point1)) > 0.1)
                {
                    double ang = vec.Angle;

                    point3 = Tools.GetPolarPoint(point1, ang, ljj2);

                    dPoint = point3;
                }
                ljj = ljj2;
            }
            else
            {
                point3 = point2;
            }
            line.Dispose();
            line = new Line(point1,dPoint);
            if (fbc > 0)
            {
                dbText.TextString = ((int)(point1.DistanceTo(dPoint))).ToString();
            }
            else
            {
                // Without snapping, the label also shows the direction: vec.Angle passed through
                // hdtod and truncated to an integer.
                dbText.TextString = ((int)(point1.DistanceTo(dPoint))).ToString()+"(<"+ ((int)bratetecData.hdtod(vec.Angle)).ToString()+"°)";
            }
            dbText.Rotation = vec.Angle;
            dbText.Position = bratetecData.GetCenPoint(point1, dPoint);
            dbText.Height = 200;
            dbText.ColorIndex = 2;
            line.ColorIndex = 3;
            return SamplerStatus.OK;
        }
    }
}
