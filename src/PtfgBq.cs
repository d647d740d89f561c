/*
 * Drag preview that moves blkRef to the cursor and builds a four-sided outline around it. The
 * outline has one band on each side of the insertion point, all turned by ang. Every cursor sample
 * rebuilds the outline from scratch as a single 17-vertex polyline, and WorldDraw draws it with
 * the block. Maxptjj sets how far each band reaches sideways, and Maxhjj sets how far out it
 * reaches.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.GraphicsInterface;
namespace PrilaRen
{
    public class PtfgBq : DrawJig
    {
        /// <summary>
        /// Half the length of each band, measured across its own side of the insertion point.
        /// </summary>
        public double Maxptjj;
        /// <summary>
        /// Outer distance of each band from the insertion point; each band starts at half of this.
        /// </summary>
        public double Maxhjj;
        public Point3d point1;

        public double ang;
        public Point3d point2;

        private double dblr;
        Line line1 = new Line();
        Polyline poly = new Polyline();
        /// <summary>
        /// The block being placed; it must be assigned before the drag, since both Sampler and
        /// WorldDraw use it.
        /// </summary>
        public BlockReference blkRef;
        public string tkm = "";
        BratetecDataBase bratetecData = new BratetecDataBase();
        Database db = HostApplicationServices.WorkingDatabase;
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        Point3d lowerLeft1, lowerRight1, upperLeft1, upperRight1, lowerLeft2, lowerRight2, upperLeft2, upperRight2,
            lowerLeft3, lowerRight3, upperLeft3, upperRight3, lowerLeft4, lowerRight4, upperLeft4, upperRight4;

        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(blkRef);
            draw.Geometry.Draw(poly);
            return true;
        }
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {

            JigPromptPointOptions options = new JigPromptPointOptions();
            options.Cursor = CursorType.Crosshair;
            options.Message = "\n请选择块插入点：";
            PromptPointResult result = prompts.AcquirePoint(options);
            if (result.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;
            Point3d pwcs = result.Value;
            // No base point is set, so there is no rubber-band line. An unchanged cursor point
            // skips the rebuild.
            if (pwcs == point2)
                return SamplerStatus.NoChange;
            point2 = pwcs;
            #region 绘制块
            blkRef.Position = point2;
            // Band 1 lies on the ang + 90° side. Example with point2 (0,0), ang 0, Maxptjj 100 and
            // Maxhjj 40: the left corner starts at (-100,0) and the right at (100,0). The upper
            // corners become (-100,40) and (100,40), and the lower corners move up to (-100,20)
            // and (100,20). That leaves a band from y 20 to 40.
            lowerLeft1 = Tools.GetPolarPoint(point2, ang + Math.PI, Maxptjj);
            lowerRight1 = Tools.GetPolarPoint(lowerLeft1, ang, 2 * Maxptjj);
            upperLeft1 = Tools.GetPolarPoint(lowerLeft1, ang + Math.PI / 2, Maxhjj);
            upperRight1 = Tools.GetPolarPoint(lowerRight1, ang + Math.PI / 2, Maxhjj);
            lowerLeft1 = Tools.GetPolarPoint(lowerLeft1, ang + Math.PI / 2, Maxhjj / 2);
            lowerRight1 = Tools.GetPolarPoint(lowerRight1, ang + Math.PI / 2, Maxhjj / 2);
            // Band 2 is the same construction turned to lie on the ang side. The band's sides run
            // along ang + 90° and ang - 90°, and its depth runs along ang.
            lowerLeft2 = Tools.GetPolarPoint(point2, ang + Math.PI / 2, Maxptjj);
            lowerRight2 = Tools.GetPolarPoint(lowerLeft2, ang - Math.PI / 2, 2 * Maxptjj);
            upperLeft2 = Tools.GetPolarPoint(lowerLeft2, ang, Maxhjj);
            upperRight2 = Tools.GetPolarPoint(lowerRight2, ang, Maxhjj);
            lowerLeft2 = Tools.GetPolarPoint(lowerLeft2, ang, Maxhjj / 2);
            lowerRight2 = Tools.GetPolarPoint(lowerRight2, ang, Maxhjj / 2);
            // Band 3 mirrors band 1 onto the ang - 90° side.
            lowerLeft3 = Tools.GetPolarPoint(point2, ang + Math.PI, Maxptjj);
            lowerRight3 = Tools.GetPolarPoint(lowerLeft3, ang, 2 * Maxptjj);
            upperLeft3 = Tools.GetPolarPoint(lowerLeft3, ang - Math.PI / 2, Maxhjj);
            upperRight3 = Tools.GetPolarPoint(lowerRight3, ang - Math.PI / 2, Maxhjj);
            lowerLeft3 = Tools.GetPolarPoint(lowerLeft3, ang - Math.PI / 2, Maxhjj / 2);
            lowerRight3 = Tools.GetPolarPoint(lowerRight3, ang - Math.PI / 2, Maxhjj / 2);
            // Band 4 mirrors band 2 onto the ang + 180° side.
            lowerLeft4 = Tools.GetPolarPoint(point2, ang + Math.PI / 2, Maxptjj);
            lowerRight4 = Tools.GetPolarPoint(lowerLeft4, ang - Math.PI / 2, 2 * Maxptjj);
            upperLeft4 = Tools.GetPolarPoint(lowerLeft4, ang + Math.PI, Maxhjj);
            upperRight4 = Tools.GetPolarPoint(lowerRight4, ang + Math.PI, Maxhjj);
            lowerLeft4 = Tools.GetPolarPoint(lowerLeft4, ang + Math.PI, Maxhjj / 2);
            lowerRight4 = Tools.GetPolarPoint(lowerRight4, ang + Math.PI, Maxhjj / 2);
            // Vertices go band by band, each traced lower-upper-upper-lower, so the joining
            // segments run between neighbouring bands. Bands 3 and 4 are listed right-to-left to
            // keep that chain going around.
            poly = new Polyline();
            poly.AddVertexAt(0, bratetecData.Point3dto2d(lowerLeft1), 0, 0, 0);
            poly.AddVertexAt(1, bratetecData.Point3dto2d(upperLeft1), 0, 0, 0);
            poly.AddVertexAt(2, bratetecData.Point3dto2d(upperRight1), 0, 0, 0);
            poly.AddVertexAt(3, bratetecData.Point3dto2d(lowerRight1), 0, 0, 0);
            poly.AddVertexAt(4, bratetecData.Point3dto2d(lowerLeft2), 0, 0, 0);
            poly.AddVertexAt(5, bratetecData.Point3dto2d(upperLeft2), 0, 0, 0);
            poly.AddVertexAt(6, bratetecData.Point3dto2d(upperRight2), 0, 0, 0);
            poly.AddVertexAt(7, bratetecData.Point3dto2d(lowerRight2), 0, 0, 0);
            poly.AddVertexAt(8, bratetecData.Point3dto2d(lowerRight3), 0, 0, 0);
            poly.AddVertexAt(9, bratetecData.Point3dto2d(upperRight3), 0, 0, 0);
            poly.AddVertexAt(10, bratetecData.Point3dto2d(upperLeft3), 0, 0, 0);
            poly.AddVertexAt(11, bratetecData.Point3dto2d(lowerLeft3), 0, 0, 0);
            poly.AddVertexAt(12, bratetecData.Point3dto2d(lowerRight4), 0, 0, 0);
            poly.AddVertexAt(13, bratetecData.Point3dto2d(upperRight4), 0, 0, 0);
            poly.AddVertexAt(14, bratetecData.Point3dto2d(upperLeft4), 0, 0, 0);
            poly.AddVertexAt(15, bratetecData.Point3dto2d(lowerLeft4), 0, 0, 0);
            // The last vertex repeats the first, so the outline ends where it started without
            // setting Closed.
            poly.AddVertexAt(16, bratetecData.Point3dto2d(lowerLeft1), 0, 0, 0);
            poly.ColorIndex = 3;
            #endregion
            return SamplerStatus.OK;
          
        }

    }
}
