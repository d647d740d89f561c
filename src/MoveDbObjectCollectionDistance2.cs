/*
 * Previews a row of equally spaced copies of a set of entities, running from a base point towards
 * pointDest, as an AutoCAD DrawJig. Sampler snaps the cursor distance from Point1 to the nearest
 * step ptjjm + k·fbc within [ptjjm, ptjj]. It then fills point3dCol2 with further positions at
 * whole multiples of that spacing that fit within the distance to pointDest, and measures the gap
 * left after the last one. WorldDraw draws the markers, guide line and labels, rebuilds the output
 * collections and the displaced copies for every position, and writes the column count and
 * distances to the command line.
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
    public class MoveDbObjectCollectionDistance2 : DrawJig
    {
        private Point3d point1;
        public Point3d point2;
        public Point3d pointsc;
        /// <summary>
        /// point4 is the last placed position, and dist2 is its distance to pointDest, which the
        /// second label shows.
        /// </summary>
        private Point3d point4;
        private double dist2;
        public bool is_between;
        public bool is_visible;

        /// <summary>
        /// These output lists are rebuilt on every draw. They hold construction lines and circles
        /// for each placed position, and point3dOutput holds the matching points in the same order:
        /// first pointsc, then each point of point3dCol2.
        /// </summary>
        public DBObjectCollection objIdColOutput = new DBObjectCollection();
        public DBObjectCollection objidColOutputCircle = new DBObjectCollection();
        public Vector2d vec;
        public double ptjj;
        public double ptjjm;
        public double fbc;
        public Point3d pointDest;
        double ang;
        public double distMax;
        public double ljj;

        private Point3dCollection point3dCol = new Point3dCollection();
        private ObjectIdCollection objIdCol = new ObjectIdCollection();
        private Point3dCollection point3dCol2 = new Point3dCollection();
        public Point3dCollection point3dOutput = new Point3dCollection();

        public DBObjectCollection dbObjCol = new DBObjectCollection();
        public DBObjectCollection dbObjColNew = new DBObjectCollection();

        public Line linex = new Line();
        DBText dbText = new DBText();

        Database db = HostApplicationServices.WorkingDatabase;
        BratetecDataBase bratetecData = new BratetecDataBase();
        BratetecTrans bratetecTrans = new BratetecTrans();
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

            // Objects from the previous draw are disposed and the lists emptied before refilling,
            // so the collections reflect only the latest sample. Outside the range they stay
            // empty.
            foreach (DBObject obj in objIdColOutput) obj.Dispose();
            objIdColOutput.Clear();
            point3dOutput = new Point3dCollection();
            foreach (DBObject obj in objidColOutputCircle) obj.Dispose();
            objidColOutputCircle.Clear();

            if (is_between)
            {
                Xline xlineOut = new Xline();
                xlineOut.BasePoint = pointsc;
                xlineOut.SecondPoint = Tools.GetPolarPoint(pointsc, vec.Angle + Math.PI / 2, 200);
                xlineOut.Color = Color.FromRgb(36, 36, 36);
                objIdColOutput.Add(xlineOut);
                point3dOutput.Add(pointsc);

                Circle circleOut = new Circle(pointsc, new Vector3d(0, 0, 1), 50);
                circleOut.ColorIndex = 4;
                objidColOutputCircle.Add(circleOut);

                // All copies, for pointsc and for each further position, go into one dbObjColNew,
                // and the previous set is disposed first.
                foreach (DBObject obj in dbObjColNew) obj.Dispose();
                dbObjColNew = new DBObjectCollection();
                foreach (DBObject item in dbObjCol)
                {
                    Entity ent = item as Entity;
                    Entity entNew = ent.GetTransformedCopy(Matrix3d.Displacement(pointsc - point1));
                    dbObjColNew.Add(entNew);
                    if (is_visible)
                    {
                        draw.Geometry.Draw(entNew);
                    }
                }
                // The further positions get the same grey perpendicular line and a radius-50
                // circle as pointsc. These objects are kept in the output lists instead of being
                // disposed after drawing.
                foreach (Point3d p in point3dCol2)
                {
                    Xline xline = new Xline();
                    xline.BasePoint = p;
                    xline.SecondPoint = Tools.GetPolarPoint(p, vec.Angle + Math.PI / 2, 200);
                    xline.Color = Color.FromRgb(36, 36, 36);
                    draw.Geometry.Draw(xline);
                    objIdColOutput.Add(xline);
                    point3dOutput.Add(p);

                    Circle circle = new Circle(p, new Vector3d(0, 0, 1), 50);
                    circle.ColorIndex = 4;
                    objidColOutputCircle.Add(circle);
                    draw.Geometry.Draw(circle);

                    foreach (DBObject item in dbObjCol)
                    {
                        Entity ent = item as Entity;
                        // Each further copy is shifted by p - point1, so with spacing 1500 the
                        // copies sit 3000, 4500, … from their originals along vec.
                        Entity entNew = ent.GetTransformedCopy(Matrix3d.Displacement(p - point1));
                        dbObjColNew.Add(entNew);
                        if (is_visible)
                        {
                            draw.Geometry.Draw(entNew);
                        }
                    }
                }
                
                // The second label shows the gap dist2 truncated to an integer, placed by
                // GetCenPoint between point4 and pointDest.
                DBText dbText2 = new DBText();
                dbText2.TextString = ((int)dist2).ToString();
                dbText2.Rotation = vec.Angle;
                dbText2.Position = bratetecData.GetCenPoint(point4, pointDest);
                dbText2.Height = 200;
                dbText2.ColorIndex = 2;
                draw.Geometry.Draw(dbText2);

                // The message counts point3dCol2 plus the first position pointsc and repeats both
                // label strings. It is written on every redraw.
                ed.WriteMessage("\n共"
                    + (point3dCol2.Count + 1).ToString()
                    + "列;列间距为"
                    + dbText.TextString
                    + ";距边墙间距为"
                    + dbText2.TextString
                    );
                dbText2.Dispose();
            }
            draw.Geometry.Draw(dbText);
            if (!is_between)
            {
                ed.WriteMessage("\n列间距为" + dbText.TextString);
            }
            return true;
        }
        
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // distMax is recomputed on each sample as the distance from Point1 to pointDest, so
            // pointDest must be set before the jig runs.
            distMax = pointDest.DistanceTo(point1);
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
            if (pointNew == point2)
            {
                return SamplerStatus.NoChange;
            }
            else
            {
                point2 = pointNew;
            }

            vec = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);

            // Candidate markers are placed along vec at every offset from ptjjm to ptjj and
            // recomputed on each sample.
            point3dCol = new Point3dCollection();
            for (double i = ptjjm; i <= ptjj; i += fbc)
            {
                point3dCol.Add(Tools.GetPolarPoint(point1, vec.Angle, i));
            }

            double distance = 0;
            distance = point1.DistanceTo(point2);
            Point3d point3 = new Point3d();

            // Snaps the distance to the nearest of ptjjm, ptjjm+fbc, … up to ptjj. Ties keep the
            // smaller offset, and fbc must be positive for the loop to end.
            if (distance >= ptjjm && distance <= ptjj)
            {
                is_between = true;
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
                ljj = spacing;
                point3 = Tools.GetPolarPoint(point1, vec.Angle, spacing);
                pointNew = point3;
                pointsc = point3;
                linex.Dispose();
                linex = new Line(point1, point3);
                point3dCol2 = new Point3dCollection();
                // Counts the further positions after the first. With distMax 5200 and spacing
                // 1500, 5200/1500 truncates to 3, giving numDistAdd 2 and further points at 3000
                // and 4500. A distMax under twice the spacing gives 0 or less and no further
                // points.
                int numDistAdd = ((int)(distMax / spacing)) - 1;
                for (int i = 1; i <= numDistAdd; i++)
                {
                    point3dCol2.Add(Tools.GetPolarPoint(point1, vec.Angle, (i + 1) * spacing));
                }
                // Without further points the gap is measured from the first position; otherwise it
                // is measured from the last one. For example, measuring from 4500 leaves 700 when
                // pointDest lies on the line at 5200.
                if (numDistAdd <= 0)
                {
                    point4 = point3;
                    dist2 = point4.DistanceTo(pointDest);
                }
                else
                {
                    point4 = point3dCol2[numDistAdd - 1];
                    dist2 = point4.DistanceTo(pointDest);
                }

                dbText.TextString = ((int)spacing).ToString();
                dbText.Rotation = vec.Angle;
                dbText.Position = bratetecData.GetCenPoint(point1, point3);
            }
            else
            {
                // Out of range, pointsc follows the raw cursor and point3dCol2 is emptied, so
                // WorldDraw draws only the line, the markers and the spacing label.
                is_between = false;
                linex.Dispose();
                linex = new Line(point1, pointNew);
                pointsc = pointNew;

                dbText.TextString = ((int)point1.DistanceTo(pointNew)).ToString();
                dbText.Rotation = vec.Angle;
                dbText.Position = bratetecData.GetCenPoint(point1, pointNew);
                point3dCol2 = new Point3dCollection();
            }

            dbText.Height = 200;
            dbText.ColorIndex = 2;
            linex.ColorIndex = 3;
            return SamplerStatus.OK;
        }
    }
}
