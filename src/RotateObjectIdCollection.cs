/*
 * Turns ent2 about point1 to follow the cursor and draws a guide line from point1 to the cursor.
 * On each new cursor position, Sampler calls Rotate with the previous ang2 negated and then with
 * the new direction angle, so ang2 holds the turn last applied. An ang2 of 0 at the start matches
 * an entity that has not yet been turned.
 */
using System;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;

namespace PrilaRen
{
    public class RotateObjectIdCollection:DrawJig
    {

        private Line line = new Line();
        public ObjectIdCollection objIdColR = new ObjectIdCollection();
        private BratetecDataBase bratetecData = new BratetecDataBase();
        Database db = HostApplicationServices.WorkingDatabase;
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

        BratetecTrans bratetecTrans = new BratetecTrans();



        public Point3d point1;
        private Point3d point2;
        public double ang2;
        public Entity ent2;

        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(line);
            draw.Geometry.Draw(ent2);


            return true;
        }
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions promptOpts = new JigPromptPointOptions("\n请选择另一角点：");
            promptOpts.Cursor = CursorType.Crosshair;
            promptOpts.BasePoint = point1;
            promptOpts.UseBasePoint = true;
            PromptPointResult ret = prompts.AcquirePoint(promptOpts);
            if (ret.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }

            Point3d p = ret.Value;
            if (p == point2)//当前鼠标位置和上次未发生变化
            {
                return SamplerStatus.NoChange;
            }
            else
            {

                // The previous turn is applied with its sign flipped before the new one, so ent2
                // does not pile up angles across samples.
                bratetecTrans.Rotate(ent2, point1, -1 * ang2, false);



                point2 = p;
                Vector2d vx = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);
                // Direction from point1 to the cursor, from Vector2d.Angle, in the range 0 to 2π
                // measured from the X axis.
                ang2 = vx.Angle;
                line = new Line(point1, point2);

                bratetecTrans.Rotate(ent2, point1, ang2, false);
                // Writes hdtod of the new angle to the command line on every move.
                ed.WriteMessage(bratetecData.hdtod(ang2).ToString() + "\n");

            }
            return SamplerStatus.OK;
        }

    }
}
