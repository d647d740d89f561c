/*
 * Previews a dimension between point1 and point2 whose dimension line passes through the cursor at
 * angle ang. Sampler rebuilds three lines for WorldDraw to show: an extension line from each point
 * to the dimension line, and the dimension line between their ends. Angles of exactly 0 and π/2
 * are handled by copying cursor coordinates, and any other angle is solved by line intersection.
 * The caller sets point1, point2 and ang first, and can read PointText after the drag.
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
    public class RotateDimJig:DrawJig
    {
        public RotatedDimension rotateDim = new RotatedDimension();
        public Line line1 = new Line();
        public Line line2 = new Line();
        public Line line3 = new Line();

        Point3d point1;
        Point3d point2;
        /// <summary>
        /// Last cursor position. It serves both as the result the caller reads and as the guard
        /// against repeated samples.
        /// </summary>
        Point3d pointText;
        ObjectId objId;
        double ang;
        
        public Point3d Point1
        {
            get { return point1; }
            set { point1 = value; }
        }

        public Point3d Point2
        {
            get { return point2; }
            set { point2 = value; }
        }

        public Point3d PointText
        {
            get { return pointText; }
            set { pointText = value; }
        }

        public double Ang
        {
            get { return ang; }
            set { ang = value; }
        }
        public ObjectId ObjId
        {
            get { return objId; }
            set { objId = value; }
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(line1);
            draw.Geometry.Draw(line2);
            draw.Geometry.Draw(line3);
            return true;
        }
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions promptOpts = new JigPromptPointOptions("\n请选择尺寸文本的位置：");
            promptOpts.Cursor = CursorType.Crosshair;
            promptOpts.BasePoint = point1;
            promptOpts.UseBasePoint = true;
            PromptPointResult ret = prompts.AcquirePoint(promptOpts);
            if (ret.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }

            Point3d p = ret.Value;
            if (p == pointText)//当前鼠标位置和上次未发生变化
            {
                return SamplerStatus.NoChange;
            }
            else
            {
                pointText = p;
            }
            // Horizontal case: both extension lines run straight to the cursor's Y. Example:
            // point1 (0,0), point2 (100,0) and cursor (50,30) give extension lines ending at
            // (0,30) and (100,30), with the dimension line between them.
            if (ang == 0)
            {
                line1 = new Line(point1, new Point3d(point1.X, pointText.Y, point1.Z));
                line2 = new Line(point2, new Point3d(point2.X, pointText.Y, point2.Z));
                line3 = new Line(
                    new Point3d(point1.X, pointText.Y, point1.Z), new Point3d(point2.X, pointText.Y, point2.Z));
            }
            else if (ang == Math.PI / 2)
            {
                // Vertical case: the extension lines run sideways to the cursor's X.
                line1 = new Line(point1, new Point3d(pointText.X, point1.Y, point1.Z));
                line2 = new Line(point2, new Point3d(pointText.X, point2.Y, point2.Z));
                line3 = new Line(
                    new Point3d(pointText.X, point1.Y, point1.Z), new Point3d(pointText.X, point2.Y, point2.Z));
            }
            else
            {
                Line extLine2;
                Line dimLine;
                // Extension directions are perpendicular to ang, and the dimension line runs along
                // ang from the cursor. The 200 lengths only fix directions, because the
                // intersections below extend both lines.
                Line extLine1 = new Line(point1, point1.GetPolarPoint(ang + Math.PI / 2, 200));
                extLine2 = new Line(point2, Point2.GetPolarPoint(ang + Math.PI / 2, 200));
                dimLine = new Line(pointText, pointText.GetPolarPoint(ang, 200));
                Point3dCollection points = new Point3dCollection();
                extLine1.IntersectWithA(dimLine, Intersect.ExtendBoth, points, 0, 0);
                // If the lines do not meet in exactly one point, the sample is dropped and the
                // last preview is kept.
                if (points.Count != 1)
                {return SamplerStatus.NoChange;}
                line1 = new Line(point1, points[0]);
                Point3d p1 = points[0];
                // The collection is emptied so that the second intersection lands at index 0.
                points.Clear();
                extLine2.IntersectWithA(dimLine, Intersect.ExtendBoth, points, 0, 0);
                extLine2.Dispose(); dimLine.Dispose(); extLine1.Dispose();
                if (points.Count != 1)
                { return SamplerStatus.NoChange; }
                line2 = new Line(point2, points[0]);
                line3 = new Line(p1, points[0]);
            }
            return SamplerStatus.OK;
        }

    }
}
