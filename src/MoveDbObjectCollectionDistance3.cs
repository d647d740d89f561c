/*
 * Shows an AutoCAD DrawJig that moves a set of entities to a snapped offset from a base point
 * while the user picks a point. Sampler takes each cursor point and sets the direction vec from
 * Point1. When the cursor distance lies within [ptjjm, ptjj], it snaps pointsc to the nearest step
 * ptjjm + k·fbc; otherwise pointsc is the raw cursor point. WorldDraw draws the guide line, a
 * marker at every candidate offset and the distance label, and only in range it also draws
 * displaced copies of dbObjCol, kept in dbObjColNew.
 */
using System;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;

namespace PrilaRen
{
    public class MoveDbObjectCollectionDistance3 : DrawJig
    {
        private Point3d point1;
        public Point3d point2;
        public bool is_Between;
        public Point3d pointsc;
        /// <summary>
        /// ptjjm, ptjj and fbc define the candidate offsets ptjjm, ptjjm+fbc, … up to ptjj. fbc
        /// must be positive for the loops in Sampler to end.
        /// </summary>
        public double ptjj;
        public double ptjjm;
        public double fbc;
        public bool is_visible;

        private Vector2d vec;

        private Point3dCollection point3dCol = new Point3dCollection();
        private ObjectIdCollection objIdCol = new ObjectIdCollection();

        /// <summary>
        /// Every item must be an Entity, because WorldDraw casts each one with as and transforms
        /// the result.
        /// </summary>
        public DBObjectCollection dbObjCol = new DBObjectCollection();
        public DBObjectCollection dbObjColNew = new DBObjectCollection();

        public Line linex = new Line();
        DBText dbText = new DBText();

        Database db = HostApplicationServices.WorkingDatabase;
        BratetecTrans bratetecTrans = new BratetecTrans();
        BratetecDataBase bratetecData = new BratetecDataBase();
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

        public Point3d Point1
        {
            get
            {
                return point1;
            }

            set
            {
                point1 = value;
            }
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(linex);
            // Draws one marker per candidate: a grey construction line through the point at right
            // angles to vec, and a radius-10 circle. Both are disposed immediately since they are
            // rebuilt each draw.
            foreach (Point3d item in point3dCol)
            {
                Xline xline = new Xline();
                xline.BasePoint = item;
                xline.SecondPoint = Tools.GetPolarPoint(item, vec.Angle + Math.PI / 2, 200);
                xline.Color = Color.FromRgb(36, 36, 36);
                draw.Geometry.Draw(xline);
                xline.Dispose();

                Circle circle = new Circle(item, new Vector3d(0, 0, 1), 10);
                circle.ColorIndex = 4;
                draw.Geometry.Draw(circle);
                circle.Dispose();
            }
            if (is_Between)
            {
                // Previous copies are disposed before the new set is built, so dbObjColNew holds
                // only copies for the current pointsc. Here each copy is drawn whatever is_visible
                // holds.
                foreach (DBObject obj in dbObjColNew) obj.Dispose();
                dbObjColNew = new DBObjectCollection();
                foreach (DBObject item in dbObjCol)
                {
                    Entity ent = item as Entity;
                    Entity entNew = ent.GetTransformedCopy(Matrix3d.Displacement(pointsc - point1));
                    dbObjColNew.Add(entNew);
                    {
                        draw.Geometry.Draw(entNew);
                    }
                }
            }
            draw.Geometry.Draw(dbText);

            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions ppo = new JigPromptPointOptions("\n请选择位置：");
            ppo.Cursor = CursorType.RubberBand;
            ppo.BasePoint = point1;
            ppo.UseBasePoint = true;
            PromptPointResult ppr = prompts.AcquirePoint(ppo);

            if (ppr.Status != PromptStatus.OK)
            {
                
                return SamplerStatus.Cancel;
            }

            Point3d pointNew = ppr.Value;

            // An unchanged cursor point returns NoChange, so the jig skips the redraw.
            if (pointNew == point2)
            {
                return SamplerStatus.NoChange;
            }
            else
            {
                point2 = pointNew;
            }

            BratetecDataBase bratetecData = new BratetecDataBase();

            vec = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);

            point3dCol = new Point3dCollection();
            for (double i = ptjjm; i <= ptjj; i += fbc)
            {
                point3dCol.Add(Tools.GetPolarPoint(point1, vec.Angle, i));
            }

            double distance = 0;
            distance = point1.DistanceTo(point2);
            Point3d point3 = new Point3d();

            // With ptjjm 1000, ptjj 2000, fbc 250 and a cursor distance of 1880, the gaps are 880,
            // 630, 380, 130 and 120, so the copies snap to 2000. A distance of 2010 falls outside
            // the range and is not snapped.
            if (distance >= ptjjm && distance <= ptjj)
            {
                is_Between = true;
                double minDst = Math.Abs(distance - ptjjm);
                double spacing = ptjjm;
                for (double i = ptjjm; i <= ptjj; i += fbc)
                {
                    double dst = Math.Abs(distance - i);
                    if (dst < minDst)
                    {
                        minDst = dst;
                        spacing = i;
                    }
                }
                point3 = Tools.GetPolarPoint(point1, vec.Angle, spacing);
                pointNew = point3;

                linex.Dispose();
                linex = new Line(point1, point3);

                dbText.TextString = ((int)spacing).ToString();
                dbText.Rotation = vec.Angle;
                dbText.Position = bratetecData.GetCenPoint(point1, point3);
            }
            else
            {
                is_Between = false;
                linex.Dispose();
                linex = new Line(point1, pointNew);

                // Out of range, the label shows the raw distance truncated, so 2010.6 shows as
                // 2010.
                dbText.TextString = ((int)(point1.DistanceTo(pointNew))).ToString();
                dbText.Rotation = vec.Angle;
                dbText.Position = bratetecData.GetCenPoint(point1, pointNew);
            }

            // pointsc is the snapped point when in range and the raw cursor point otherwise;
            // WorldDraw displaces the copies by pointsc - point1.
            pointsc = pointNew;
            dbText.Height = 200;

            dbText.ColorIndex = 2;
            linex.ColorIndex = 3;
            return SamplerStatus.OK;
        }
    }
}
