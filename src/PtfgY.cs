/*
 * Drag preview for placing blkRef at the cursor with optional guides. The guides are a rubber-band
 * line from point1, two circles and a square turned by ang. Sampler offers the keywords in strs,
 * sets is_keyword when one is entered, and otherwise rebuilds the guides around the picked point2.
 * WorldDraw shows each guide only when its flag (isDy, isXy, isJx) is set. Callers read is_keyword
 * after the drag to tell a keyword from a point.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Collections.Specialized;
namespace PrilaRen
{
    public class PtfgY : DrawJig
    {
        public double Maxjj;
        public double Minjj;
        public double dblR;
        /// <summary>
        /// When true, Sampler draws no base line and leaves ang as the caller set it.
        /// </summary>
        public bool is_first ;
        /// <summary>
        /// Set by Sampler: true when the last input was a keyword, false when it was a point.
        /// </summary>
        public bool is_keyword = false;
        public Point3d point1 ;

        public double ang;
        public Point3d point2;

        private double dblr;
        Line line1 = new Line();
        Polyline poly = new Polyline();
        public Circle circle1=new Circle();
        public Circle circle2 = new Circle();
        public BlockReference blkRef;
        public string tkm = "";
        BratetecDataBase bratetecData = new BratetecDataBase();
        Database db = HostApplicationServices.WorkingDatabase;
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        Point3d lowerLeft, lowerRight, upperLeft, upperRight;


        /// <summary>  /// 提示前 
        /// /// </summary>   
        public string str;
        /// <summary>
        /// Keywords offered during the drag; it must not be null, as Sampler enumerates it.
        /// </summary>
        public StringCollection strs;

        /// <summary>
        /// Display switches for the square (isJx), circle1 (isDy) and circle2 (isXy).
        /// </summary>
        public bool isJx, isDy, isXy;
        /// <summary>
        /// When not the default ObjectId, this layer is given to line1, circle2 and poly, but not
        /// to circle1.
        /// </summary>
        public ObjectId layerId;
        protected override bool WorldDraw(WorldDraw draw)
        {

            if (line1 != null)
                draw.Geometry.Draw(line1);
            draw.Geometry.Draw(blkRef);
            if (isDy) draw.Geometry.Draw(circle1);
            if (isXy) draw.Geometry.Draw(circle2);
            if (isJx) draw.Geometry.Draw(poly);
            return true;
        }
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {

            JigPromptPointOptions options = new JigPromptPointOptions();
            options.Cursor = CursorType.Crosshair;
            options.Message = str; ;
            foreach (string s in strs)
                options.Keywords.Add(s, s, s, false, true);
            if (!is_first)
            {
                options.BasePoint = point1;
                options.UseBasePoint = true;
            }
                  PromptPointResult result = prompts.AcquirePoint(options);

            // A keyword ends the sample with OK and no change to the geometry.
            if (result.Status == PromptStatus.Keyword)
            {
                is_keyword = true;
                return SamplerStatus.OK;
            }
            if (result.Status == PromptStatus.OK)
            {
                is_keyword = false;
                Point3d pwcs = result.Value;
                if (pwcs == point2)
                    return SamplerStatus.NoChange;
                point2 = pwcs;
                // The line and ang only change when point2 is more than 0.1 from point1. Otherwise
                // the previous line and angle stay, which keeps the square from spinning on a
                // near-zero line.
                if (!is_first && point1.DistanceTo(point2) > .1)
                {
                    line1 = new Line(point1, point2);
                    line1.ColorIndex = 3;
                    ang = line1.Angle;
                    if (layerId != default(ObjectId))
                        line1.LayerId = layerId;
                }
                // circle1's radius is dblR scaled by 1000; circle2's radius is Minjj as given.
                circle1 = new Circle(point2, Vector3d.ZAxis, dblR*1000);
                circle1.ColorIndex = 2;
                circle2 = new Circle(point2, Vector3d.ZAxis, Minjj);
                circle2.ColorIndex = 1;
                if (layerId != default(ObjectId))
                    circle2.LayerId = layerId;
                #region 绘制块
                blkRef.Position = point2;
                // The corner is found by going Maxjj to the right of ang, then Maxjj back, which
                // centres a square of side 2·Maxjj on point2. Example with point2 (0,0), ang 0 and
                // Maxjj 50: the corners are (-50,-50), (50,-50), (50,50) and (-50,50).
                lowerLeft = Tools.GetPolarPoint(point2, ang - Math.PI / 2, Maxjj);
                lowerLeft = Tools.GetPolarPoint(lowerLeft, ang + Math.PI, Maxjj);
                lowerRight = Tools.GetPolarPoint(lowerLeft, ang, 2 * Maxjj);
                upperLeft = Tools.GetPolarPoint(lowerLeft, ang + Math.PI / 2, 2 * Maxjj);
                upperRight = Tools.GetPolarPoint(upperLeft, ang, 2 * Maxjj);
                poly = new Polyline();
                poly.AddVertexAt(0, bratetecData.Point3dto2d(lowerLeft), 0, 0, 0);
                poly.AddVertexAt(1, bratetecData.Point3dto2d(lowerRight), 0, 0, 0);
                poly.AddVertexAt(2, bratetecData.Point3dto2d(upperRight), 0, 0, 0);
                poly.AddVertexAt(3, bratetecData.Point3dto2d(upperLeft), 0, 0, 0);
                poly.AddVertexAt(4, bratetecData.Point3dto2d(lowerLeft), 0, 0, 0);
                poly.ColorIndex = 3;
                if (layerId != default(ObjectId))
                    poly.LayerId = layerId;
                #endregion
                return SamplerStatus.OK;
            }
            // Any status other than a keyword or a point cancels the drag.
            return SamplerStatus.Cancel;
        }
        /// <summary>
        /// 鼠标选择实体，判断选择实体是否在圆之内
        /// </summary>
        /// <param name="Pcen">选择中心</param>
        /// <param name="ptjj"> ptjj选择的大小</param>
        /// <param name="tvb">过滤器</param>
        /// <returns></returns>
        private ObjectIdCollection GetSelectionCrossingCircle(Point3d Pcen, double ptjj, SelectionFilter tvb)
        {
            BratetecEditInput bratetecEditInput = new BratetecEditInput();
            Point3dCollection pColl = new Point3dCollection();
            // Sixteen points at angles π/8 through 2π, on a radius 1.2 times ptjj, form a polygon
            // a little larger than the circle. That polygon is used for a crossing selection with
            // the given filter.
            for (int i = 0; i < 16; i++)
            {
                pColl.Add(Tools.GetPolarPoint(Pcen, Math.PI * (i + 1) / 8, 1.2 * ptjj));
            }
            ObjectIdCollection cen1CircleObjIdCollection = new ObjectIdCollection();
            cen1CircleObjIdCollection = bratetecEditInput.GetSelectionCrossingPolygon(pColl, tvb);
            return cen1CircleObjIdCollection;
        }
    }
}
