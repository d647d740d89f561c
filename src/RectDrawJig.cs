/*
 * Two jigs that preview a rectangle while the user drags its opposite corner from a fixed Point1.
 * Each jig also shows a green diagonal from Point1 to the cursor. RectDrawJig builds the rectangle
 * with edges parallel to the X and Y axes. RectDrawJig2 builds the rectangle in a frame turned
 * back by Ang, then hands each edge to BratetecTrans.Rotate with Ang about Point1, and it
 * publishes the side lengths and the unrotated corner. In both jigs, Sampler replaces the five
 * line fields, and WorldDraw draws them.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
namespace PrilaRen
{
    public class RectDrawJig : DrawJig
    {
        private Point3d point1, point2;
        private Point3d lowerLeft, lowerRight, upperLeft, upperRight;
        public ObjectId layerId;
        public Line linex = new Line();
        public Line line1 = new Line();
        public Line line2 = new Line();
        public Line line3 = new Line();
        public Line line4 = new Line();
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
        /// Draws the five current line fields. Before the first accepted sample these are empty
        /// default lines.
        /// </summary>
        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(linex);
            draw.Geometry.Draw(line1);
            draw.Geometry.Draw(line2);
            draw.Geometry.Draw(line3);
            draw.Geometry.Draw(line4);
            return true;
        }

        protected override Autodesk.AutoCAD.EditorInput.SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions opt = new JigPromptPointOptions("\n请选择另一角点：");
            opt.Cursor = CursorType.Crosshair;

            opt.BasePoint = point1;
            opt.UseBasePoint = true;

            PromptPointResult res = prompts.AcquirePoint(opt);
            if (res.Status != PromptStatus.OK) return SamplerStatus.Cancel;
            Point3d tempPoint2;
            tempPoint2 = res.Value;

            // point2 is updated before the degenerate check below, so a zero-width or zero-height
            // sample still counts as the latest point.
            if (tempPoint2 == point2) return SamplerStatus.NoChange;
            point2 = res.Value;
            double x1 = point1.X;
            double x2 = point2.X;
            double y1 = point1.Y;
            double y2 = point2.Y;
            // A cursor level with or directly above point1 would give a flat rectangle. NoChange
            // keeps the previous preview instead.
            if (x1 == x2 || y1 == y2) return SamplerStatus.NoChange;
            double xMax, xMin;
            if (x1 > x2)
            {
                xMax = x1;
                xMin = x2;
            }
            else
            {
                xMax = x2;
                xMin = x1;
            }
            double yMax, yMin;
            if (y1 > y2)
            {
                yMax = y1;
                yMin = y2;
            }
            else
            {
                yMax = y2;
                yMin = y1;
            }
            // Corners come from the min and max of the two points, so either drag direction works.
            // For example, point1 (5,1) and cursor (2,4) give the corners (2,1), (5,1), (2,4) and
            // (5,4), all at point1's Z.
            lowerLeft = new Point3d(xMin, yMin, point1.Z);
            lowerRight = new Point3d(xMax, yMin, point1.Z);
            upperLeft = new Point3d(xMin, yMax, point1.Z);
            upperRight = new Point3d(xMax, yMax, point1.Z);
            
            // The previous lines are disposed before being replaced, so each accepted sample
            // leaves no undisposed entities.
            linex.Dispose(); line1.Dispose(); line2.Dispose(); line3.Dispose(); line4.Dispose();
            linex = new Line(point1, point2);
            line1 = new Line(lowerLeft, lowerRight); line1.LayerId = layerId;
            line2 = new Line(lowerLeft, upperLeft); line2.LayerId = layerId;
            line3 = new Line(lowerRight, upperRight); line3.LayerId = layerId;
            line4 = new Line(upperLeft, upperRight); line4.LayerId = layerId;
            linex.ColorIndex = 3;
            return SamplerStatus.OK;
        }
    }
    /// <summary>
    /// Rotated variant of the rectangle jig. Ang must be set before the drag, and xLen, yLen and
    /// point3 are read back afterwards.
    /// </summary>
    public class RectDrawJig2 : DrawJig
    {
        private Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        private Point3d point1, point2;
        private Point3d lowerLeft, lowerRight, upperLeft, upperRight;
        private double ang;
        /// <summary>
        /// Width and height of the rectangle measured in the frame turned back by Ang, which are
        /// refreshed on each accepted sample.
        /// </summary>
        public double xLen, yLen;
        /// <summary>
        /// The cursor point mapped into the frame turned back by Ang. It is the opposite corner
        /// used to build the rectangle before rotation.
        /// </summary>
        public Point3d point3;
        public ObjectId layerId;
        public Line linex = new Line();
        public Line line1 = new Line();
        public Line line2 = new Line();
        public Line line3 = new Line();
        public Line line4 = new Line();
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
        public double Ang
        {
            get { return ang; }
            set { ang = value; }
        }
        #endregion
        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(linex);
            draw.Geometry.Draw(line1);
            draw.Geometry.Draw(line2);
            draw.Geometry.Draw(line3);
            draw.Geometry.Draw(line4);
            return true;
        }

        protected override Autodesk.AutoCAD.EditorInput.SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions opt = new JigPromptPointOptions("\n请选择另一角点：");
            opt.Cursor = CursorType.Crosshair;

            opt.BasePoint = point1;
            opt.UseBasePoint = true;

            PromptPointResult res = prompts.AcquirePoint(opt);
            if (res.Status != PromptStatus.OK) return SamplerStatus.Cancel;
            Point3d tempPoint2;
            tempPoint2 = res.Value;

            if (tempPoint2 == point2) return SamplerStatus.NoChange;
            point2 = res.Value;
            // point3 keeps the cursor's distance from point1 but takes the direction angle minus
            // ang. For example, with a direction of 0.8 rad and ang 0.3, point3 is placed from
            // point1 at 0.5 rad over the same length.
            double len = point2.DistanceTo(Point1);
            BratetecDataBase bratetecData = new BratetecDataBase();
            Vector2d vector = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);
            point3 = Tools.GetPolarPoint(point1, vector.Angle - ang, len);
            double x1 = point1.X;
            double x2 = point3.X;
            double y1 = point1.Y;
            double y2 = point3.Y;
            // Degeneracy is tested on point3, not on the cursor. A cursor lying along ang or
            // perpendicular to it therefore returns NoChange and keeps the old preview.
            if (x1 == x2 || y1 == y2) return SamplerStatus.NoChange;
            double xMax, xMin;
            if (x1 > x2)
            {
                xMax = x1;
                xMin = x2;
            }
            else
            {
                xMax = x2;
                xMin = x1;
            }
            double yMax, yMin;
            if (y1 > y2)
            {
                yMax = y1;
                yMin = y2;
            }
            else
            {
                yMax = y2;
                yMin = y1;
            }
            // Side lengths are taken before rotation, so they are the true edge lengths of the
            // rotated rectangle.
            xLen = xMax - xMin;
            yLen = yMax - yMin;
            lowerLeft = new Point3d(xMin, yMin, point1.Z);
            lowerRight = new Point3d(xMax, yMin, point1.Z);
            upperLeft = new Point3d(xMin, yMax, point1.Z);
            upperRight = new Point3d(xMax, yMax, point1.Z);
            BratetecTrans trans = new BratetecTrans();
            linex.Dispose(); line1.Dispose(); line2.Dispose(); line3.Dispose(); line4.Dispose();
            // The diagonal joins point1 to the real cursor point2 and is not rotated, unlike the
            // four edges.
            linex = new Line(point1, point2);
            linex.LayerId = layerId;
            line1 = new Line(lowerLeft, lowerRight); line1.LayerId = layerId;
            // Each edge is built around point1 in the turned-back frame, then passed to Rotate
            // with ang about point1. This puts the rectangle in line with ang.
            trans.Rotate(line1, point1, ang, false);
            line2 = new Line(lowerLeft, upperLeft); line2.LayerId = layerId;
            trans.Rotate(line2, point1, ang, false);
            line3 = new Line(lowerRight, upperRight); line3.LayerId = layerId;
            trans.Rotate(line3, point1, ang, false);
            line4 = new Line(upperLeft, upperRight); line4.LayerId = layerId;
            trans.Rotate(line4, point1, ang, false);
            linex.ColorIndex = 3;
            return SamplerStatus.OK;
        }
    }
}
