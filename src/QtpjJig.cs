/*
 * Shows a live preview of a row of repeated rectangles and circles along the line from a fixed
 * base point to the cursor, during an AutoCAD point drag. The caller sets Point1, the length and
 * width fields and layerId, then runs the jig. Each Sampler call discards the previous preview and
 * rebuilds every entity into CircleList and LineList. WorldDraw then draws those two lists. The
 * entities are only drawn as transient graphics and are never added to a database here.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Collections;
namespace PrilaRen
{
    public class QtpjJig : DrawJig
    {
        /// <summary>
        /// point1 is the fixed start of the run. point2 holds the last accepted cursor point, which
        /// Sampler compares against to skip identical samples; unless the caller sets it, it starts
        /// at the origin.
        /// </summary>
        private Point3d point1, point2;
        /// <summary>
        /// Scratch corners that are overwritten for every rectangle and gap piece built in Sampler.
        /// </summary>
        private Point3d lowerLeft, lowerRight, upperLeft, upperRight;
        /// <summary>
        /// Caller-supplied lengths. Each step along the line is dblDpMaxLen plus dblPjj. dblWidth
        /// and dblJlgWidth are the cross widths of the two shapes, and dblD is both the circle
        /// diameter and the circle spacing.
        /// </summary>
        public double dblDpMaxLen, dblPjj, dblJlgWidth, dblWidth, dblD;
        public ObjectId layerId;
        /// <summary>
        /// After a sample, these fields only reference the most recently built entities, which are
        /// also in LineList. Every line that is drawn lives in the lists, not in these fields.
        /// </summary>
        public Line linex = new Line();
        public Line line1 = new Line();
        public Line line2 = new Line();
        public Line line3 = new Line();
        public Line line4 = new Line();
        public Line line5 = new Line();
        public Line line6 = new Line();
        public Line line7 = new Line();
        /// <summary>
        /// The preview set shared between Sampler, which replaces it, and WorldDraw, which reads
        /// it.
        /// </summary>
        ArrayList CircleList = new ArrayList();
        ArrayList LineList = new ArrayList();
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

        #region
        public Point3d Point1
        {
            get { return point1; }
            set { point1 = value; }
        }
        public Point3d Point2
        {
            get { return point2; }
            set {point2 = value; }
        }
        #endregion
        /// <summary>
        /// Draws exactly what the last successful Sampler left in the lists. Before the first
        /// sample both lists are empty, so nothing is shown.
        /// </summary>
        protected override bool WorldDraw(WorldDraw draw)
        {

            for (int i = 0; i < CircleList.Count; i++)
            {
                draw.Geometry.Draw((Circle)CircleList[i]);
            }
            for (int i = 0; i < LineList.Count; i++)
            {
                draw.Geometry.Draw((Line)LineList[i]);
            }
            return true;
        }

        /// <summary>
        /// Reads the cursor, then lays out segments from point1 toward it. Each segment is a
        /// rectangle with a green axis line and a row of circle pairs, followed by a narrower gap
        /// piece.
        /// </summary>
        protected override Autodesk.AutoCAD.EditorInput.SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions opt = new JigPromptPointOptions("\n请选择另一角点：");
            opt.Cursor = CursorType.Crosshair;

            opt.BasePoint = point1;
            opt.UseBasePoint = true;

            PromptPointResult res = prompts.AcquirePoint(opt);
            // Any non-OK prompt result, such as Esc, ends the drag with Cancel, and the preview
            // built last stays in the lists.
            if (res.Status != PromptStatus.OK) return SamplerStatus.Cancel;
            Point3d tempPoint2;
            tempPoint2 = res.Value;

            // An unchanged cursor returns NoChange, so the whole layout is not rebuilt on every
            // mouse event without movement.
            if (tempPoint2 == point2) return SamplerStatus.NoChange;

            // The old entities are disposed and the lists replaced before rebuilding; otherwise
            // each cursor move would leave undisposed entities behind.
            foreach (Entity ent in CircleList) ent.Dispose();
            foreach (Entity ent in LineList) ent.Dispose();
            CircleList = new ArrayList();
            LineList = new ArrayList();
            point2 = tempPoint2;
            // The direction is taken in the XY plane only (Z is dropped), so ang is the plan angle
            // from point1 to the cursor.
            Vector2d vector = new Autodesk.AutoCAD.Geometry.Point2d(point2.X, point2.Y) - new Autodesk.AutoCAD.Geometry.Point2d(point1.X , point1.Y);
            double ang = vector.Angle;
            double dblLineLen = point2.DistanceTo(point1);
            // Segment count, rounded up so that a partial tail still gets a segment. For example,
            // a length of 25 with dblDpMaxLen 8 and dblPjj 2 gives ceil(2.5) = 3. A zero length
            // gives 0, and nothing is drawn.
            int idp = (int)Math.Ceiling(dblLineLen / (dblDpMaxLen + dblPjj));
            int idd = (int)(dblLineLen / dblD);
            double l = 0;
            for (int i = 0; i < idp; i++)
            {
                // Segment i starts i whole steps from point1 along ang, so the segments never
                // depend on each other's geometry.
                Point3d dPoint = Tools.GetPolarPoint(point1, ang, i * (dblDpMaxLen + dblPjj));
                // Every segment but the last has full length dblDpMaxLen plus a full dblPjj gap.
                // Only the last one is trimmed to the remaining length.
                if (i < idp - 1)
                {
                    l = l + dblDpMaxLen + dblPjj;
                    Point3d dPoint2 = Tools.GetPolarPoint(dPoint, ang, dblDpMaxLen);

                    // The rectangle is centred on the axis from dPoint to dPoint2, with its two
                    // long sides offset by half of dblWidth perpendicular to ang. line1 and line4
                    // close the two ends, and line2 and line3 run along the segment.
                    lowerLeft = Tools.GetPolarPoint(dPoint, ang - Math.PI / 2, dblWidth / 2 );
                    lowerRight = Tools.GetPolarPoint(dPoint, ang + Math.PI / 2, dblWidth / 2 );
                    upperLeft = Tools.GetPolarPoint(dPoint2, ang - Math.PI / 2, dblWidth / 2 );
                    upperRight = Tools.GetPolarPoint(dPoint2, ang + Math.PI / 2, dblWidth / 2 );
                    

                    linex = new Line(dPoint, dPoint2);
                    line1 = new Line(lowerLeft, lowerRight); line1.LayerId = layerId;
                    line2 = new Line(lowerLeft, upperLeft); line2.LayerId = layerId;
                    line3 = new Line(lowerRight, upperRight); line3.LayerId = layerId;
                    line4 = new Line(upperLeft, upperRight); line4.LayerId = layerId;
                    linex.ColorIndex = 3;
                    LineList.Add(linex);
                    LineList.Add(line1);
                    LineList.Add(line2);
                    LineList.Add(line3);
                    LineList.Add(line4);

                    // The gap piece starts where the rectangle ends and runs dblPjj further. It is
                    // dblJlgWidth wide and has only its two long sides plus a centre line (line6),
                    // with no end lines.
                    Point3d dPointLine = Tools.GetPolarPoint(dPoint2, ang, dblPjj);
                    lowerLeft = Tools.GetPolarPoint(dPointLine, ang - Math.PI / 2, dblJlgWidth / 2 );
                    lowerRight = Tools.GetPolarPoint(dPointLine, ang + Math.PI / 2, dblJlgWidth / 2 );
                    upperLeft = Tools.GetPolarPoint(dPoint2, ang - Math.PI / 2, dblJlgWidth / 2 );
                    upperRight = Tools.GetPolarPoint(dPoint2, ang + Math.PI / 2, dblJlgWidth / 2 );

                    line5 = new Line(lowerLeft, upperLeft); line5.LayerId = layerId;
                    line6 = new Line(dPoint2, dPointLine); line6.LayerId = layerId;
                    line7 = new Line(lowerRight, upperRight); line7.LayerId = layerId;

                    LineList.Add(line5);
                    LineList.Add(line6);
                    LineList.Add(line7);

                    //边线，距起点为dblD/2
                    idd = (int)(dblDpMaxLen / dblD);
                    // Pairs of circles, one on each side of the axis at dblD/2 off it, are spaced
                    // dblD apart starting dblD/2 in. For example, dblDpMaxLen 8 and dblD 3 give
                    // (int)(8/3) = 2 pairs, centred at 1.5 and 4.5 along the segment.
                    for (int j = 0; j < idd; j++)
                    {
                        Circle idot = new Circle();
                        Point3d iP = Tools.GetPolarPoint(  dPoint, ang - Math.PI / 2, dblD/2);
                        iP = Tools.GetPolarPoint(iP, ang, j * dblD + dblD / 2);
                        idot.Center = iP;
                        idot.Diameter = dblD;
                        CircleList.Add(idot);
                        idot = new Circle();
                        iP = Tools.GetPolarPoint(dPoint, ang + Math.PI / 2, dblD / 2);
                        iP = Tools.GetPolarPoint(iP, ang, j * dblD + dblD / 2);
                        idot.Center = iP;
                        idot.Diameter = dblD;
                        CircleList.Add(idot);
                    }
                }
                else
                {
                    // Remaining length for the final segment. With length 25, step 10 and i = 2,
                    // jylDp is 5, which is not above 8, so the rectangle is 5 long and no gap
                    // piece is added. With length 29, jylDp is 9, so the rectangle is capped at 8
                    // and a gap piece 1 long follows.
                    double jylDp = dblLineLen - i * (dblDpMaxLen + dblPjj);
                    double jylDpLine = jylDp;
                    if (jylDp > dblDpMaxLen)
                    {
                        jylDpLine = dblDpMaxLen;
                    }
                    Point3d dPoint2 = Tools.GetPolarPoint(dPoint, ang, jylDpLine);
                    lowerLeft = Tools.GetPolarPoint(dPoint, ang - Math.PI / 2, dblWidth / 2 );
                    lowerRight = Tools.GetPolarPoint(dPoint, ang + Math.PI / 2, dblWidth / 2 );
                    upperLeft = Tools.GetPolarPoint(dPoint2, ang - Math.PI / 2, dblWidth / 2 );
                    upperRight = Tools.GetPolarPoint(dPoint2, ang + Math.PI / 2, dblWidth / 2 );
                    linex = new Line(dPoint, dPoint2);
                    line1 = new Line(lowerLeft, lowerRight); line1.LayerId = layerId;
                    line2 = new Line(lowerLeft, upperLeft); line2.LayerId = layerId;
                    line3 = new Line(lowerRight, upperRight); line3.LayerId = layerId;
                    line4 = new Line(upperLeft, upperRight); line4.LayerId = layerId;
                    linex.ColorIndex = 3;

                    LineList.Add(linex);
                    LineList.Add(line1);
                    LineList.Add(line2);
                    LineList.Add(line3);
                    LineList.Add(line4);
                    // The gap piece is only drawn when the remainder runs past a full rectangle,
                    // and its length is just the overflow rather than dblPjj.
                    if (jylDp > dblDpMaxLen)
                    {
                        Point3d dPointLine = Tools.GetPolarPoint(dPoint2, ang, jylDp - dblDpMaxLen);
                        lowerLeft = Tools.GetPolarPoint(dPointLine, ang - Math.PI / 2, dblJlgWidth / 2 );
                        lowerRight = Tools.GetPolarPoint(dPointLine, ang + Math.PI / 2, dblJlgWidth / 2 );
                        upperLeft = Tools.GetPolarPoint(dPoint2, ang - Math.PI / 2, dblJlgWidth / 2 );
                        upperRight = Tools.GetPolarPoint(dPoint2, ang + Math.PI / 2, dblJlgWidth / 2 );

                        line5 = new Line(lowerLeft, upperLeft); line5.LayerId = layerId;
                        line6 = new Line(dPoint2, dPointLine); line6.LayerId = layerId;
                        line7 = new Line(lowerRight, upperRight); line7.LayerId = layerId;

                        LineList.Add(line5);
                        LineList.Add(line6);
                        LineList.Add(line7);

                    }
                    //边线，距起点为dblD/2
                    idd = (int)(jylDpLine / dblD);
                    // Here the circle count comes from the trimmed rectangle length jylDpLine, so
                    // no circles pass the end of a shortened last rectangle.
                    for (int j = 0; j < idd; j++)
                    {
                        Circle idot = new Circle();
                        Point3d iP = Tools.GetPolarPoint(dPoint, ang - Math.PI / 2, dblD/2);
                        iP = Tools.GetPolarPoint(iP, ang, j * dblD + dblD / 2);
                        idot.Center = iP;
                        idot.Diameter = dblD;
                        CircleList.Add(idot);
                        idot = new Circle();
                        iP = Tools.GetPolarPoint(dPoint, ang + Math.PI / 2, dblD / 2);
                        iP = Tools.GetPolarPoint(iP, ang, j * dblD + dblD / 2);
                        idot.Center = iP;
                        idot.Diameter = dblD;
                        CircleList.Add(idot);
                    }
                }
            }

            // OK tells the jig the preview changed, so WorldDraw is called again with the new
            // lists.
            return SamplerStatus.OK;
        }
    }
}
