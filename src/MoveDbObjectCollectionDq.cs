/*
 * Drag preview for moving a set of entities from point1 in a constrained direction. Sampler slides
 * the cursor along angle ang onto the line through point1 that is perpendicular to ang, giving
 * point2. When fbc is above zero, it also cuts the distance down to a whole multiple of fbc,
 * giving point3. WorldDraw then draws the guide line, a copy of every dbObjCol entity shifted by
 * point3 - point1, and the distance text. The latest copies stay in dbObjColNew after each redraw.
 * Sampler must run before WorldDraw, because WorldDraw only reads the line, point3 and text that
 * Sampler set.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.ApplicationServices.Core;
namespace PrilaRen
{
    public class MoveDbObjectCollectionDq : DrawJig
    {
        /// <summary>
        /// Base point of the move: the guide line, the preview displacement and the distance text
        /// are all measured from it.
        /// </summary>
        public Point3d point1;
        Point3d point2;
        Line line = new Line();
        public DBObjectCollection dbObjCol = new DBObjectCollection();
        public DBObjectCollection dbObjColNew = new DBObjectCollection();
        DBText dbText = new DBText();
        BratetecDataBase bratetecData = new BratetecDataBase();
        Database db = HostApplicationServices.WorkingDatabase;
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        BratetecTrans bratetecTrans = new BratetecTrans();
        /// <summary>
        /// Snap step: above zero, the dragged distance is cut to a multiple of it; zero or below,
        /// the projected point is used as is and the text adds an angle.
        /// </summary>
        public double fbc;
        public double ljj;
        public double ang;
        public Vector2d vec;
        public Point3d point3;
        /// <summary>
        /// The copies from the previous redraw are disposed and replaced, so dbObjColNew holds only
        /// the copies for the current point3. Every dbObjCol item is treated as an Entity.
        /// </summary>
        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(line);
            foreach (DBObject obj in dbObjColNew) obj.Dispose();
            dbObjColNew = new DBObjectCollection();
            foreach (var item in dbObjCol)
            {
                Entity ent = item as Entity;
                Entity ent1;
                Matrix3d matrix = Matrix3d.Displacement(point3 - point1);
                ent1 = ent.GetTransformedCopy(matrix);


                dbObjColNew.Add(ent1);
                draw.Geometry.Draw(ent1);
            }
            draw.Geometry.Draw(dbText);
            // Writes the distance text to the command line on every redraw.
            ed.WriteMessage("\n间距为" + dbText.TextString);
            return true;
        }
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {

            JigPromptPointOptions options = new JigPromptPointOptions();
            options.Cursor = CursorType.Crosshair;
            options.BasePoint = point1;
            options.UseBasePoint = true;
            options.Message = "\n请选择第二点坐标：";
            PromptPointResult result = prompts.AcquirePoint(options);
            if (result.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;
            Point3d pwcs = result.Value;
            // A 100-unit helper line through the cursor at angle ang gives ProjectLine the
            // direction to slide along.
            Line lpre = new Line(pwcs, Tools.GetPolarPoint(pwcs, ang, 100));
            pwcs = ProjectLine(point1, lpre);
            lpre.Dispose();
            // An unchanged projected point skips the rebuild and the redraw.
            if (pwcs == point2)
                return SamplerStatus.NoChange;
            point2 = pwcs;

            vec = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);
            if (fbc > 0)
            {
                // Both int casts truncate. Example: with distance 1234 and fbc 100, 1234/100 is
                // 12.34, which becomes 12, then 1200, so jj = 1200.
                int jj = (int)((int)(pwcs.DistanceTo(point1) / fbc) * fbc);
                point3 = pwcs;
                // point3 is moved back along point1→point2 to the snapped length only when the
                // snapped length differs from the real one by more than 0.1; otherwise the
                // projected point is kept.
                if (Math.Abs(jj - pwcs.DistanceTo(point1)) > .1)
                {
                    double ja = vec.Angle;
                    point3 = Tools.GetPolarPoint(point1, ja, jj);
                    pwcs = point3;
                }
                ljj = jj;

            }
            else
            {
                point3 = point2;
            }
            line.Dispose();
            line = new Line(point1, pwcs);
            if (fbc > 0)
                dbText.TextString = ((int)(point1.DistanceTo(pwcs))).ToString();
            else
                dbText.TextString = ((int)(point1.DistanceTo(pwcs))).ToString() + "(<" + ((int)bratetecData.hdtod(vec.Angle)) + "°)";
            dbText.Rotation = vec.Angle;
            dbText.Position = bratetecData.GetCenPoint(point1, pwcs);
            dbText.Height = 200;
            dbText.ColorIndex = 2;
            line.ColorIndex = 3;
            return SamplerStatus.OK;
          
        }
        /// <summary>
        /// Intersects line1, extended both ways, with a line through pointOrg perpendicular to
        /// line1. The result is the foot reached by sliding along line1. When there is not exactly
        /// one intersection, pointOrg itself is returned.
        /// </summary>
        private Point3d ProjectLine(Point3d pointOrg, Line line1)
        {
            BratetecDataBase bratetecData = new BratetecDataBase();
            Vector2d vec = bratetecData.Point3dto2d(line1.EndPoint) - bratetecData.Point3dto2d(line1.StartPoint);
            Line line2 = new Line(Tools.GetPolarPoint(pointOrg, vec.Angle + Math.PI / 2, 100), pointOrg);
            Point3dCollection pts = new Point3dCollection();
            Tools.IntersectWithA(line1, line2, Intersect.ExtendBoth, pts, 0, 0);
            line2.Dispose();
            if (pts.Count == 1)
                return pts[0];
            else
                return pointOrg;
        }
    }
}
