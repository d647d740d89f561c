/*
 * Previews an arc while the user picks its end point, for use with the editor's jig drag loop. The
 * caller sets the start point, the layer, a mode flag, and either a center or a middle point
 * before dragging. Each cursor sample rebuilds the arc: mode 0 keeps the given center, and any
 * other mode fits a circle through start, middle and cursor point and writes its center back into
 * the shared center field. WorldDraw then draws whatever arc the last accepted sample left.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace PrilaRen
{
    public class ArcDrawJig : DrawJig
    {
        public Point3d pointqd;
        public Point3d pointzd;
        public Point3d pointCen;
        public Point3d point2;
        public int intType;
        public ObjectId layerId;
       
        /// <summary>
        /// Holds the last valid preview; it is replaced, never edited, on each accepted sample, so
        /// the caller reads its final state after the drag.
        /// </summary>
        public Arc arc1 = new Arc();
        protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
        {
            draw.Geometry.Draw(arc1);
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions("\n请选择圆弧终点：");
            jigOpts.Cursor = CursorType.Crosshair;
            // Mode 0 draws the rubber band from the center; other modes draw it from the middle
            // point.
            if (intType == 0)
            {
                jigOpts.BasePoint = pointCen;
            }
            else
            {
                jigOpts.BasePoint = point2;
            }
            jigOpts.UseBasePoint = true;
            PromptPointResult res = prompts.AcquirePoint(jigOpts);
            if(res.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;
            // An unchanged cursor position needs no redraw, which avoids rebuilding the arc on
            // every idle sample.
            if (res.Value == pointzd)
            {
                return SamplerStatus.NoChange;
            }
            pointzd = res.Value;
            if (intType == 0)
            {
                // A cursor on the start point or the base point would give a zero-length
                // direction, so the sample is ignored and the previous arc stays.
                if (pointzd == pointqd || pointzd == pointCen)
                {
                    return SamplerStatus.NoChange;
                }
            }
            else
            {
                if (pointzd == pointqd || pointzd == point2)
                {
                    return SamplerStatus.NoChange;
                }
            }
            double dblR = 0;
            double dblSangle = 0;
            double dblEangle = 0;
            Vector2d vec;
            Point2d pt2Cen = new Point2d();
            Point2d pt2;
            Point2d pt2qd = new Point2d(pointqd.X, pointqd.Y);
            Point2d pt2zd = new Point2d(pointzd.X, pointzd.Y);
            if (intType == 1)
            {
                pt2 = new Point2d(point2.X, point2.Y);
                Vector2d tempVec1 = pt2qd.GetVectorTo(pt2);
                Vector2d tempVec2 = pt2qd.GetVectorTo(pt2zd);
                // Start, middle and cursor on one line (angle near 0 or pi) define no circle, so
                // such samples are skipped instead of building the three-point arc.
                if (tempVec1.GetAngleTo(tempVec2) < Tolerance.Global.EqualVector || Math.PI - tempVec1.GetAngleTo(tempVec2) < Tolerance.Global.EqualVector)
                {
                    return SamplerStatus.NoChange;
                }
                CircularArc3d totalArc = new CircularArc3d(pointqd, point2, pointzd);
                pointCen = new Point3d(totalArc.Center.X, totalArc.Center.Y, totalArc.Center.Z);
                // Arc runs counterclockwise about +Z, so when the fitted arc turns clockwise its
                // ends are swapped to keep the middle point on the drawn span.
                if (totalArc.Normal.Z < 0) { Point2d pt = pt2qd; pt2qd = pt2zd; pt2zd = pt; }
            }
            pt2Cen = new Point2d(pointCen.X, pointCen.Y);
            vec = pt2qd - pt2Cen;
            // Vector2d.Angle gives the direction from the X axis counterclockwise; for center
            // (0,0), start (10,0) and cursor (0,10) the arc spans 0 to pi/2 with radius 10.
            dblSangle = vec.Angle;
            vec = pt2zd - pt2Cen;
            dblEangle = vec.Angle;
            dblR = pointCen.DistanceTo(pointqd);
            arc1 = new Arc(pointCen, dblR, dblSangle, dblEangle);
            arc1.LayerId = layerId;
            return SamplerStatus.OK;
        }
    }
}
