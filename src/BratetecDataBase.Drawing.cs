using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Colors;
using Acap = Autodesk.AutoCAD.ApplicationServices.Application;

namespace PrilaRen
{
    public partial class BratetecDataBase
    {
        /// <summary>
        /// Win32 SetFocus gives keyboard focus to hwnd and returns the handle that had focus
        /// before, or zero.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern IntPtr SetFocus(IntPtr hwnd);
        public Point2d Point3dto2d(Point3d point3d)
        {
            // Z is dropped; the result is the projection onto the XY plane.
            return new Point2d(point3d.X, point3d.Y);
        }
        public Point3d PointZto0(Point3d point3d)
        {
            return new Point3d(point3d.X, point3d.Y, 0);
        }
        //求线段的中点
        public Point3d GetCenPoint(Point3d point1, Point3d point2)
        {
            // Example: (0,0,0) and (10,20,4) give (5,10,2).
            Point3d pt = new Point3d((point1.X + point2.X)/2, (point1.Y+point2.Y)/2, (point1.Z+point2.Z)/2);
            return pt;
        }

        //获取圆弧中点
        public Point3d GetArcCenPoint(ObjectId objId)
        {
            Arc arc;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                arc = (Arc)trans.GetObject(objId, OpenMode.ForRead);
                double len = arc.Length;
                len = len / 2;

                // The distance is measured along the arc from its start point, so half the length
                // gives the midpoint on the curve, not the chord midpoint. Example: radius 10,
                // angles 0 to π, length 10π, half 5π, point at center + (0, 10).
                double param = arc.GetParameterAtDistance(len);
                Point3d pointTemp = arc.GetPointAtParameter(param);
                trans.Commit();

                // Point3d is a value, so it stays valid after the transaction is disposed.
                return pointTemp;
            }
        }
        //获取圆弧中点
        public Point3d GetArcCenPoint(Arc arc)
        {
            double len = arc.Length;
            len = len / 2;

            // Same rule as above; the caller keeps arc open while this runs.
            double param = arc.GetParameterAtDistance(len);
            Point3d pointTemp = arc.GetPointAtParameter(param);

            return pointTemp;
        }
        //获取圆弧上指定弧长处的点
        public Point3d GetArcCenPoint(ObjectId objId, double arcl)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Arc arc = (Arc)trans.GetObject(objId, OpenMode.ForRead);

                // arcl is the distance along the arc from its start point and must lie between 0
                // and the arc length.
                double param = arc.GetParameterAtDistance(arcl);
                Point3d pointTemp = arc.GetPointAtParameter(param);
                trans.Commit();

                return pointTemp;
            }
        }
        //获取圆弧上指定弧长处的点
        public Point3d GetArcCenPoint(Arc arc, double arcl)
        {
            // The arc must still be open for read, inside a transaction or not yet added to a
            // database.
            double param = arc.GetParameterAtDistance(arcl);
            Point3d pointTemp = arc.GetPointAtParameter(param);

            return pointTemp;
        }
        //两定点获取矩形长宽
        public double[] GetWidthHeight(Point3d point1, Point3d point2)
        {
            double[] doubles = new double[2];
            double dw, dh;
            // Absolute differences make corner order irrelevant and Z is ignored. Example: (0,0)
            // and (30,-20) give [30, 20].
            dw = Math.Abs(point1.X - point2.X);
            dh = Math.Abs(point1.Y - point2.Y);

            doubles[0] = dw;
            doubles[1] = dh;
            return doubles;
        }
        /// <summary>
        /// 角度转弧度
        /// </summary>
        /// <param name="jd"></param>
        /// <returns></returns>
        public double dtohd(double jd)
        {
            // Example: 90 degrees gives π/2.
            return jd * Math.PI / 180;
        }
        /// <summary>
        /// 弧度转角度
        /// </summary>
        /// <param name="hd"></param>
        /// <returns></returns>
        public double hdtod(double hd)
        {
            // Example: π gives 180.
            return hd * 180 / Math.PI;
        }
        //向模型空间添加图元
        /// <summary>
        /// 向模型空间添加图元
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public ObjectId AppendEntity(Entity ent)
        {

            //开启事务
            ObjectId entId;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //打开模型空间
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                // CurrentSpaceId means the entity lands in whichever space is current, not
                // necessarily model space.
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                //模型空间添加图元
                entId = btr.AppendEntity(ent);
                // After this call the transaction owns ent. It must be a new object not yet in any
                // database, and callers should keep only the returned id.
                trans.AddNewlyCreatedDBObject(ent, true);
                //提交释放
                trans.Commit();

                //返回图元Id
                return entId;
            }
        }
        /// <summary>
        /// 绘制直线
        /// </summary>
        /// <param name="pointStart">起点坐标</param>
        /// <param name="pointEnd">终点坐标</param>
        /// <returns></returns>
        /// <example>返回一条CAD直线
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     Point3d pt2 = new Point3d(100, 100, 0);
        ///     ObjectId lineId = AddLine2p(pt1, pt2);
        ///  </code>
        /// </example> 
        public ObjectId AddLine2p(Point3d pointStart, Point3d pointEnd)
        {
            //创建直线
            Line line = new Line(pointStart, pointEnd);
            ObjectId lineId = AppendEntity(line);

            return lineId;
        }
        /// <summary>
        /// 绘制圆
        /// </summary>
        /// <param name="cenPoint">圆心坐标</param>
        /// <param name="radius">半径</param>
        /// <returns></returns>
        /// <example>返回一个圆
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     double radius = 50;
        ///     ObjectId cirId = AddCircle(pt1， 50);
        ///  </code>
        /// </example> 
        public ObjectId AddCirclecr(Point3d cenPoint, double radius)
        {
            //创建圆
            Circle circle = new Circle(cenPoint, Vector3d.ZAxis, radius);
            // A Z-axis normal puts the circle in a plane parallel to WCS XY through cenPoint.
            ObjectId circleId = AppendEntity(circle);

            return circleId;
        }
        /// <summary>
        /// 绘制圆（顺时针或逆时针）
        /// </summary>
        /// <param name="cenPoint">圆心坐标</param>
        /// <param name="vec">方向</param>
        /// <param name="radius">半径</param>
        /// <returns></returns>
        /// <example>返回一个圆
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     Vector3d vec = new Vector3d(0, 0, 0);
        ///     ObjectId cirId = AddCircle(pt1， vec， 50);
        ///  </code>
        /// </example> 
        public ObjectId AddCirclecvr(Point3d cenPoint, Vector3d vec, double radius)
        {
            //创建圆
            Circle circle = new Circle(cenPoint, vec, radius);
            // vec is the circle's normal; it fixes the plane and the direction about which the
            // circle runs.
            ObjectId circleId = AppendEntity(circle);

            return circleId;
        }
        /// <summary>
        /// 绘制圆(三点法)
        /// </summary>
        /// <param name="point1">点1坐标</param>
        /// <param name="point2">点2坐标</param>
        /// <param name="point3">点3坐标</param>
        /// <returns></returns>
        /// <example>返回一个圆
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     Point3d pt2 = new Point3d(10, 10, 0);
        ///     Point3d pt3 = new Point3d(0, 20, 0);
        ///     ObjectId cirId = AddCircle(pt1， pt2， pt3);
        ///  </code>
        /// </example> 
        public ObjectId AddCirclecvr(Point3d point1, Point3d point2, Point3d point3)
        {
            Point2d ptt1 = Point3dto2d(point1);
            Point2d ptt2 = Point3dto2d(point2);
            Point2d ptt3 = Point3dto2d(point3);
            Vector2d v1 = ptt1.GetVectorTo(ptt2);
            Vector2d v2 = ptt1.GetVectorTo(ptt3);
            // An angle between the two chords near 0 or near π means the three points, projected
            // onto XY, lie on one line and no circle passes through them. Nothing is added and
            // ObjectId.Null is returned. Z plays no part in this test.
            if (v1.GetAngleTo(v2) < Tolerance.Global.EqualVector || Math.PI - v1.GetAngleTo(v2) < Tolerance.Global.EqualVector)
            {
                return ObjectId.Null;
            }
            CircularArc3d ca3d = new CircularArc3d(point1, point2, point3);
            Point3d pt = new Point3d(ca3d.Center.X, ca3d.Center.Y, ca3d.Center.Z);

            double rad = ca3d.Radius;
            // The circle always gets the Z axis as normal, even when the three points span a
            // tilted plane; only the fitted center and radius are carried over.
            Circle circle = new Circle(pt, Vector3d.ZAxis, rad);

            ObjectId circleId = AppendEntity(circle);

            return circleId;
        }
        /// <summary>
        /// 绘制圆弧
        /// </summary>
        /// <param name="cenPoint">圆心坐标</param>
        /// <param name="vec">方向</param>
        /// <param name="radius">半径</param>
        /// <param name="startAngle">开始角度（水平方向为起始，逆时针旋转）</param>
        /// <param name="endAngle">结束角度（水平方向为起始，逆时针旋转）</param>
        /// <returns></returns>
        /// <example>返回一个圆
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     Vector3d vec = new Vector3d(0, 0, 0);
        ///     
        ///     ObjectId arcId = AddArc(pt1， vec， 50, Math.PI, 0);
        ///  </code>
        /// </example> 
        /// 

        public ObjectId AddArc(Point3d cenPoint, Vector3d vec, double radius, double startAngle, double endAngle)
        {
            //创建圆弧
            Arc arc = new Arc(cenPoint, vec, radius, startAngle, endAngle);
            ObjectId arcId = AppendEntity(arc);

            return arcId;
        }
        /// <summary>
        /// 绘制圆弧
        /// </summary>
        /// <param name="cenPoint">圆心坐标</param>
        /// <param name="radius">半径</param>
        /// <param name="startAngle">开始角度（水平方向为起始，逆时针旋转）</param>
        /// <param name="endAngle">结束角度（水平方向为起始，逆时针旋转）</param>
        /// <returns></returns>
        /// <example>返回一个圆弧
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     
        ///     
        ///     ObjectId arcId = AddArc(pt1， 50, Math.PI, 0);
        ///  </code>
        /// </example> 
        public ObjectId AddArc(Point3d cenPoint, double radius, double startAngle, double endAngle)
        {
            //创建圆弧
            Vector3d vec = Vector3d.ZAxis;
            // Angles are in radians, counterclockwise about +Z. Example: start π and end 0 sweep
            // from π through 3π/2 to 2π, the lower half circle.
            Arc arc = new Arc(cenPoint, vec, radius, startAngle, endAngle);
            ObjectId arcId = AppendEntity(arc);

            return arcId;
        }
        /// <summary>
        /// 绘制圆弧
        /// </summary>
        /// <param name="cenPoint">圆心</param>
        /// <param name="startPoint">起始点</param>
        /// <param name="endPoint">结束点</param>
        /// <returns></returns>
        /// <example>返回一个圆
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     Point3d pt2 = new Point3d(10, 10, 0);
        ///     Point3d pt3 = new Point3d(0, 20, 0);
        ///     ObjectId arcId = AddArc(pt1， pt2， pt3);
        ///  </code>
        /// </example> 
        public ObjectId AddArc(Point3d cenPoint, Point3d startPoint, Point3d endPoint)
        {

            double stAng, enAng, rad;
            Vector2d vecSt = Point3dto2d(startPoint) - Point3dto2d(cenPoint);
            stAng = vecSt.Angle;
            // Angles come from the XY projection, measured counterclockwise from the X axis in [0,
            // 2π). The radius is the 3D distance to startPoint, so endPoint only sets the end
            // angle and need not lie on the circle. Example: center (0,0), start (10,0), end
            // (0,10) give angles 0 and π/2 and a radius-10 quarter arc.
            enAng = (Point3dto2d(endPoint) - Point3dto2d(cenPoint)).Angle;
            rad = startPoint.DistanceTo(cenPoint);
            //创建圆弧
            Arc arc = new Arc(cenPoint, Vector3d.ZAxis, rad, stAng, enAng);
            ObjectId arcId = AppendEntity(arc);

            return arcId;
        }
        /// <summary>
        /// 绘制圆弧(三点)
        /// </summary>
        /// <param name="point1">点1坐标</param>
        /// <param name="point2">点2坐标</param>
        /// <param name="point3">点3坐标</param>
        /// <returns></returns>
        /// <example>返回一个圆
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     Point3d pt2 = new Point3d(10, 10, 0);
        ///     Point3d pt3 = new Point3d(0, 20, 0);
        ///     ObjectId arcId = AddArc3d(pt1， pt2， pt3);
        ///  </code>
        /// </example> 
        public ObjectId AddArc3d(Point3d point1, Point3d point2, Point3d point3)
        {
            Point2d ptt1 = Point3dto2d(point1);
            Point2d ptt2 = Point3dto2d(point2);
            Point2d ptt3 = Point3dto2d(point3);
            Vector2d v1 = ptt1.GetVectorTo(ptt2);
            Vector2d v2 = ptt1.GetVectorTo(ptt3);
            // Same collinearity guard as the three-point circle; a straight triple returns
            // ObjectId.Null without touching the database.
            if (v1.GetAngleTo(v2) < Tolerance.Global.EqualVector || Math.PI - v1.GetAngleTo(v2) < Tolerance.Global.EqualVector)
            {
                return ObjectId.Null;
            }

            CircularArc3d ca3d = new CircularArc3d(point1, point2, point3);
            Point3d pt = new Point3d(ca3d.Center.X, ca3d.Center.Y, ca3d.Center.Z);
            double rad = ca3d.Radius;

            // An Arc always runs counterclockwise about its normal from start angle to end angle.
            // When the three points wind clockwise the fitted normal points down (Z < 0), so start
            // and end are swapped to draw the same arc counterclockwise about +Z. point2 only
            // picks the circle and the side of the arc.
            ObjectId arcId = ca3d.Normal.Z > 0 ? AddArc(pt, point1, point3) : AddArc(pt, point3, point1);
            return arcId;
        }
        /// <summary>
        /// 绘制椭圆
        /// </summary>
        /// <param name="cenPoint">椭圆中心</param>
        /// <param name="vecNormal">法线方向</param>
        /// <param name="vec"></param>
        /// <param name="radiusRatio"></param>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <returns></returns>
        /// <example>返回一个椭圆
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     Vector3d vecn = new Vector3d(0, 0, 0);
        ///     Vector3d vec = new Vector3d(0, 0, 0);
        ///     
        ///     ObjectId arcId = AddEllipse(pt1，vecn，vec， 0.5, 0, Math.PI * 2);
        ///  </code>
        /// </example> 
        public ObjectId AddEllipse(Point3d cenPoint, Vector3d vecNormal, Vector3d vec, double radiusRatio, double startAngle, double endAngle)
        {
            //绘制椭圆
            Ellipse ellipse;

            // The Ellipse constructor takes a ratio of minor to major axis no greater than 1;
            // larger ratios go through the inverted branch.
            if (radiusRatio <= 1)
            {
                ellipse = new Ellipse(cenPoint, vecNormal, vec, radiusRatio, startAngle, endAngle);
            }
            else
            {
                // Example: a ratio of 2 becomes 0.5.
                radiusRatio = 1 / radiusRatio;
                //这是用来变化法向的代码
                vecNormal = vecNormal.RotateBy(Math.PI / 2, vecNormal).DivideBy(radiusRatio);
                ellipse = new Ellipse(cenPoint, vecNormal, vec, radiusRatio, startAngle, endAngle);
                // Only in this branch is the ellipse mapped through the current UCS matrix, so its
                // inputs act as UCS coordinates here.
                ellipse.TransformBy(ed.CurrentUserCoordinateSystem);
            }
            ObjectId ellipseId = AppendEntity(ellipse);
            return ellipseId;
        }
        /// <summary>
        /// 绘制椭圆
        /// </summary>
        /// <param name="cenPoint">椭圆圆心</param>
        /// <param name="vec">长半轴方向</param>
        /// <param name="radiusRatio">长短轴比值</param>
        /// <returns></returns>
        /// <example>返回一个椭圆
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     Vector3d vec = new Vector3d(0, 0, 0);
        ///     ObjectId ellipseId = AddEllipse(pt1，vec, 0.5);
        ///  </code>
        /// </example> 
        public ObjectId AddEllipse(Point3d cenPoint, Vector3d vec, double radiusRatio)
        {
            //绘制椭圆
            Ellipse ellipse;
            Vector3d vecNormal = Vector3d.ZAxis;      //法线方向（椭圆平面所在角度）
            double startAngle = 0;
            // Start 0 and end 2π give a closed, full ellipse.
            double endAngle = Math.PI * 2;

            if (radiusRatio <= 1)
            {
                ellipse = new Ellipse(cenPoint, vecNormal, vec, radiusRatio, startAngle, endAngle);
            }
            else
            {
                radiusRatio = 1 / radiusRatio;
                //这是用来变化法向的代码
                vecNormal = vecNormal.RotateBy(Math.PI / 2, vecNormal).DivideBy(radiusRatio);
                ellipse = new Ellipse(cenPoint, vecNormal, vec, radiusRatio, startAngle, endAngle);
            }
            ObjectId ellipseId = AppendEntity(ellipse);
            return ellipseId;
        }
        /// <summary>
        /// 绘制椭圆
        /// </summary>
        /// <param name="cenPoint">椭圆圆心</param>
        /// <param name="lenAxisPoint">长半轴上一点</param>
        /// <param name="radiusRatio">长短轴比值</param>
        /// <returns></returns>
        /// <example>返回一个椭圆
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);//中心点
        ///     Point3d pt2 = new Point3d(10, 10, 0);//长半轴上的点
        ///     ObjectId ellipseId = AddEllipse(pt1，pt2, 0.5);
        ///  </code>
        /// </example> 
        public ObjectId AddEllipse(Point3d cenPoint, Point3d lenAxisPoint, double radiusRatio)
        {
            //绘制椭圆
            Ellipse ellipse;
            // The length of this vector is the major radius. Example: center (0,0,0), axis point
            // (10,10,0) and ratio 0.5 give a major radius of about 14.14 and a minor radius of
            // about 7.07.
            Vector3d vec = cenPoint.GetVectorTo(lenAxisPoint);
            Vector3d vecNormal = Vector3d.ZAxis;      //法线方向（椭圆平面所在角度）
            double startAngle = 0;
            double endAngle = Math.PI * 2;

            if (radiusRatio <= 1)
            {
                ellipse = new Ellipse(cenPoint, vecNormal, vec, radiusRatio, startAngle, endAngle);
            }
            else
            {
                radiusRatio = 1 / radiusRatio;
                //这是用来变化法向的代码
                vecNormal = vecNormal.RotateBy(Math.PI / 2, vecNormal).DivideBy(radiusRatio);
                ellipse = new Ellipse(cenPoint, vecNormal, vec, radiusRatio, startAngle, endAngle);
            }
            ObjectId ellipseId = AppendEntity(ellipse);
            return ellipseId;
        }

        /// <summary>
        /// 绘制样条曲线
        /// </summary>
        /// <param name="pts">数据点坐标</param>
        /// <param name="order">曲线阶数，取值1～26</param>
        /// <param name="fitTolerence">拓扑误差</param>
        /// <returns></returns>
        /// <example>返回一条样条曲线
        ///  <code>
        ///     Point3dCollection pts = new Point3dCollection();
        ///     pts.Add(new Point3d(0, 0, 0));
        ///     pts.Add(new Point3d(10, 30, 0));
        ///     pts.Add(new Point3d(20, 20, 0));
        ///     pts.Add(new Point3d(30, 30, 0));
        ///     pts.Add(new Point3d(40, 0, 0));
        ///     ObjectId splineId = AddSpline(pts, 4, 0);
        ///  </code>
        /// </example> 
        public ObjectId AddSpline(Point3dCollection pts, int order, double fitTolerence)
        {
            //创建样条曲线
            Spline spline = new Spline(pts, order, fitTolerence);
            ObjectId splineId = AppendEntity(spline);

            return splineId;
        }
        /// <summary>
        /// 绘制聚合线
        /// </summary>
        /// <param name="pts">聚合线顶点的坐标</param>
        /// <param name="width">聚合线线宽</param>
        /// <returns></returns>
        /// <example>返回一条聚合线
        ///  <code>
        ///     Point2dCollection pts = new Point2dCollection();
        ///     pts.Add(new Point2d(0, 0));
        ///     pts.Add(new Point2d(10, 30));
        ///     pts.Add(new Point2d(20, 20));
        ///     pts.Add(new Point2d(30, 30));
        ///     pts.Add(new Point2d(40, 0));
        ///     ObjectId polyLineId = AddPolyLine(pts,5);
        ///  </code>
        /// </example> 
        public ObjectId AddPolyLine(Point2dCollection pts, double width)
        {
            int count = pts.Count;
            // The count is only a capacity hint; vertices are still added one by one below.
            Polyline pl = new Polyline(count);
            for (int i = 0; i < count; ++i)
            {
                // Inserting at i appends, since i vertices already exist. Bulge 0 gives straight
                // segments, and equal start and end widths give a constant width. The polyline is
                // left open.
                pl.AddVertexAt(i, pts[i], 0, width, width);
            }

            ObjectId polyLineId = AppendEntity(pl);
            return polyLineId;
        }
        /// <summary>
        /// 绘制矩形
        /// </summary>
        /// <param name="lowLeft">左下角坐标</param>
        /// <param name="upperRight">右上角坐标</param>
        /// <param name="width">矩形线宽</param>
        /// <returns></returns>
        /// <example>返回一个矩形
        ///  <code>
        ///     ObjectId rectId = AddRectangle(lowLeft,upperRight,5);
        ///  </code>
        /// </example> 
        public ObjectId AddRectangle(Point2d lowLeft, Point2d upperRight, double width)
        {
            Polyline rectangle = new Polyline(4);
            // Vertex order is lower-left, upper-left, upper-right, lower-right. This winds
            // clockwise when the corners are given as named; swapped corners still close but
            // reverse the winding.
            rectangle.AddVertexAt(0, lowLeft, 0, width, width);
            rectangle.AddVertexAt(1, new Point2d(lowLeft.X, upperRight.Y), 0, width, width);
            rectangle.AddVertexAt(2, upperRight, 0, width, width);
            rectangle.AddVertexAt(3, new Point2d(upperRight.X, lowLeft.Y), 0, width, width);
            // Closed adds the fourth edge from the last vertex back to the first.
            rectangle.Closed = true;
            ObjectId rectangleId = AppendEntity(rectangle);
            return rectangleId;
        }

        #region 文本
        /// <summary>
        /// 文字注释
        /// </summary>
        /// <param name="position">文字位置</param>
        /// <param name="textString">文字内容</param>
        /// <param name="height">文字高度</param>
        /// <param name="oblique1">文字旋转角度</param>
        /// <returns></returns>
        public ObjectId AddText(Point3d position, string textString, double height, double oblique1)
        {
            //创建Text对象
            DBText text = new DBText();
            text.Position = position;
            text.TextString = textString;
            text.Height = height;
            ObjectId objId = AppendEntity(text);

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                text = (DBText)trans.GetObject(objId, OpenMode.ForWrite);
                // oblique1 is applied as the text rotation in radians, not as an oblique angle.
                // The text is reopened by id after appending, and the id returned stays the same.
                text.Rotation = oblique1;
                trans.Commit();
            }

            return objId;
        }
        /// <summary>
        /// 多行文字注释
        /// </summary>
        /// <param name="location">文字位置</param>
        /// <param name="textString">文字内容</param>
        /// <param name="height">文字高度</param>
        /// <param name="width">文字宽度</param>
        /// <returns></returns>
        public ObjectId AddMText(Point3d location, string textString, double height, double width)
        {
            //创建MText对象
            MText mtext = new MText();
            mtext.Location = location;
            mtext.Contents = textString;
            mtext.TextHeight = height;
            // Width is the wrap width; 0 means no wrapping.
            mtext.Width = width;
            ObjectId objId = AppendEntity(mtext);
            return objId;
        }
        #endregion
        #region 图案填充
        /// <summary>
        /// 绘制图案填充
        /// </summary>
        /// <param name="objIds">选择的边界图元</param>
        /// <param name="patType">填充类型</param>
        /// <param name="patName">填充的名称</param>
        /// <param name="patternAngle">图案填充的角度</param>
        /// <param name="patternScale">图案填充比例</param>
        /// <returns></returns>
        /// <example>返回图案填充Id
        ///  <code>
        ///     Point3d pt1 = new Point3d(0, 0, 0);
        ///     
        ///     ObjectId arcId = AddHatch(objIds, HatchPatternType.CustomDefined, "yuan", 0, 1);
        ///  </code>
        /// </example> 
        public ObjectId AddHatch(ObjectIdCollection objIds, HatchPatternType patType, string patName, double patternAngle, double patternScale)
        {
            ObjectId objId;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //创建填充实体
                Hatch hatch = new Hatch();
                hatch.HatchObjectType = HatchObjectType.HatchObject;

                //打开模型空间块表
                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Entities go into the current space, which may be model space or a paper-space
                // layout.
                BlockTableRecord btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                // The hatch is made database-resident before pattern, associativity and loops are
                // set. Associative loops refer to boundary objects by id, which needs the hatch
                // already in the database.
                objId = btr.AppendEntity(hatch);
                trans.AddNewlyCreatedDBObject(hatch, true);

                // 设置角度和比例
                hatch.PatternAngle = patternAngle;
                // PatternAngle is in radians; the scale multiplies the pattern's defined spacing.
                hatch.PatternScale = patternScale;

                //设置图案参数
                hatch.SetHatchPattern(patType, patName);
                hatch.Associative = true;

                // 添加关联图元
                for (int i = 0; i < objIds.Count; ++i)
                {
                    // Each boundary id becomes its own loop at index i, so every id must be a
                    // closed boundary. An empty collection inserts no loops.
                    hatch.InsertLoopAt(i, HatchLoopTypes.Default, new ObjectIdCollection(new ObjectId[] { objIds[i] }));
                }
                // 创建图案填充
                trans.Commit();
            }
            return objId;
        }
        /// <summary>
        /// 绘制渐变填充
        /// </summary>
        /// <param name="objIds">选择的关联图元</param>
        /// <param name="gradientType">渐变类型</param>
        /// <param name="hColor1">首色</param>
        /// <param name="hColor2">尾色</param>
        /// <param name="gradientName">渐变模式名</param>
        /// <param name="gradientAngle">渐变角度</param>
        /// <returns></returns>
        /// <example>返回填充Id
        ///  <code>
        ///     ObjectId arcId = AddHatch(objIds, GradientPatternType.PreDefinedGradient, color1, color2, "LINEAR", 45);
        ///  </code>
        /// </example> 
        public ObjectId AddHatch(ObjectIdCollection objIds, GradientPatternType gradientType, Color hColor1, Color hColor2, string gradientName, double gradientAngle)
        {
            ObjectId objId;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //创建填充实体
                Hatch hatch = new Hatch();
                hatch.HatchObjectType = HatchObjectType.GradientObject;

                //打开模型空间块表
                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                objId = btr.AppendEntity(hatch);
                trans.AddNewlyCreatedDBObject(hatch, true);

                //创建渐变色集合
                GradientColor color1 = new GradientColor(hColor1, 0.0f);
                GradientColor color2 = new GradientColor(hColor2, 1.0f);
                //创建渐变颜色集合
                GradientColor[] list = { color1, color2 };
                hatch.SetGradientColors(list);

                //设置渐变填充方式
                hatch.SetGradient(gradientType, gradientName);
                // Angle in radians, like PatternAngle.
                hatch.GradientAngle = gradientAngle;
                hatch.Associative = true;

                // 添加填充渐变关联区域
                for (int i = 0; i < objIds.Count; ++i)
                {
                    // As with the pattern hatch, each id becomes a separate loop in the order
                    // given.
                    hatch.InsertLoopAt(i, HatchLoopTypes.Default, new ObjectIdCollection(new ObjectId[] { objIds[i] }));
                }
                // 创建渐变填充
                trans.Commit();
            }
            return objId;
        }
        #endregion
        #region 图层操作
        /// <summary>
        /// 新建图层
        /// </summary>
        /// <param name="layerName">新建图层名称</param>
        /// <param name="is_Clayer">是否设置新建图层为当前层</param>
        /// <returns></returns>
        public ObjectId CreateLayer(string layerName, bool is_Clayer)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);   //获得LayerTable
                LayerTableRecord ltr = new LayerTableRecord();  //创建LayerTableRecord
                ObjectId objId = new ObjectId();                //LayerTableRecord的ObjectId
                // An existing layer is returned as found; only the current-layer setting may
                // change.
                if (lt.Has(layerName))//判断是否存在
                {
                    objId = lt[layerName];  //得到相应名字的ObjectId
                    if (is_Clayer)  //是否设置为当前层
                    {
                        db.Clayer = objId;
                    }
                    return objId;   //返回已有图层的ObjectId                
                }
                else
                {
                    ltr.Name = layerName;   //赋值layerName给LayerTable.Name
                    objId = lt.Add(ltr);    //添加新建图层，返回ObjectId
                    trans.AddNewlyCreatedDBObject(ltr, true);   //更新数据库
                    if (is_Clayer)  //是否设置为当前层
                    {
                        // objId is valid right after Add, so the new layer can become current
                        // before commit.
                        db.Clayer = objId;
                    }
                    trans.Commit();
                    return objId;   //返回刚建立图层的ObjectId   
                }
            }
        }
        /// <summary>
        /// 新建并修改颜色图层
        /// </summary>
        /// <param name="layerName">图层名</param>
        /// <param name="layerColor">图层颜色</param>
        /// <param name="is_Clayer">是否为为当前层</param>
        /// <returns></returns>
        public ObjectId CreateLayer(string layerName, Color layerColor, bool is_Clayer)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);   //获得LayerTable
                LayerTableRecord ltr = new LayerTableRecord();
                ObjectId objId = new ObjectId();
                if (lt.Has(layerName)) //判断是否存在
                {
                    objId = lt[layerName];  //得到相应名字的ObjectId
                    if (is_Clayer)  //是否设置为当前层
                    {
                        db.Clayer = objId;
                    }
                    // For an existing layer layerColor is ignored; only new layers get the color.
                    return objId;   //返回已有图层的ObjectId                  
                }
                else
                {
                    ltr.Name = layerName;   //赋值layerName给LayerTable.Name
                    ltr.Color = layerColor; //设置图层颜色
                    objId = lt.Add(ltr);    //添加新建图层，返回ObjectId
                    trans.AddNewlyCreatedDBObject(ltr, true);   //更新数据库
                    if (is_Clayer)  //是否设置为当前层
                    {
                        db.Clayer = objId;
                    }
                    trans.Commit();
                    return objId;   //返回刚建立图层的ObjectId   
                }
            }
        }
        /// <summary>
        /// 获得图层
        /// </summary>
        /// <param name="layerName">图层名字</param>
        /// <param name="is_Clayer">是否为当前层</param>
        /// <returns></returns>
        public ObjectId GetLayer(string layerName, bool is_Clayer)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);   //获得LayerTable
                ObjectId objId = new ObjectId();
                foreach (ObjectId Id in lt)
                {
                    // The string comparison is case-sensitive, while Has elsewhere matches layer
                    // names without regard to case. With no match the default ObjectId, equal to
                    // ObjectId.Null, is returned.
                    if (((LayerTableRecord)Id.GetObject(OpenMode.ForRead)).Name == layerName)  //当图层名字相符合的时候
                    {
                        objId = Id;
                        if (is_Clayer)  //是否设置为当前层
                        {
                            db.Clayer = objId;
                        }
                    }
                }
                trans.Commit();
                return objId;

            }
        }
        /// <summary>
        /// 删除图层
        /// </summary>
        /// <param name="layerName">删除图层的名字</param>
        public void DelLayer(string layerName)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);   //获得LayerTable
                if (!lt.Has(layerName))
                {
                    ed.WriteMessage("\n没有名字为:{0} 的图层", layerName);
                    return;
                }
                // The current layer cannot be erased, so it is refused here with a message.
                if (((LayerTableRecord)trans.GetObject(db.Clayer, OpenMode.ForRead)).Name == layerName)
                {
                    ed.WriteMessage("\n不能删除当前层");
                    return;
                }
                ObjectId objId = lt[layerName];
                LayerTableRecord record = (LayerTableRecord)trans.GetObject(objId, OpenMode.ForWrite);
                // IsUsed is only current after GenerateUsageData has run, so this call must come
                // before the check below.
                lt.GenerateUsageData();   //计算层使用情况
                if (record.IsUsed)   //判断该层上是否有图元 
                {
                    ed.WriteMessage("\n图层存在其他图元,不能删除!");
                    return;
                }
                // Reached only for an existing, non-current layer that nothing references.
                record.Erase(true);
                trans.Commit();
            }
        }
        #endregion
        #region 字体样式
        /// <summary>
        /// 建立字体样式
        /// </summary>
        /// <param name="styleName">字体样式名字</param>
        /// <param name="fileName">字体选用字体库中字体</param>
        /// <param name="bigFontName">大字体类型</param>
        /// <param name="is_bigfont">是否使用大字体</param>
        /// <param name="is_Textstyle">是否使用字体样式</param>
        /// <returns>返回该字体ObjectId</returns>
        public ObjectId CreateTextStyle(string styleName, string fileName, string bigFontName, bool is_bigfont, bool is_Textstyle)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                TextStyleTable tst = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite);//获取字体样式表
                TextStyleTableRecord tstr = new TextStyleTableRecord();
                ObjectId objId;
                // An existing style keeps its own font files; fileName and bigFontName only apply
                // to a new style, though the style may still become current below.
                if (tst.Has(styleName))
                {
                    ed.WriteMessage("\n已存在名字为：{0}的字体", styleName);
                    objId = tst[styleName];
                }
                else
                {
                    tstr.Name = styleName;
                    tstr.FileName = fileName;
                    if (is_bigfont)
                    {
                        // The big font file is set only when is_bigfont is true; otherwise
                        // bigFontName is ignored.
                        tstr.BigFontFileName = bigFontName;
                    }

                    objId = tst.Add(tstr);
                    trans.AddNewlyCreatedDBObject(tstr, true);
                }

                if (is_Textstyle)
                {
                    db.Textstyle = objId;//设置字体
                }
                trans.Commit();
                return objId;
            }
        }
        /// <summary>
        /// 得到某种字体的ObjectId
        /// </summary>
        /// <param name="styleName">字体名称</param>
        /// <param name="is_Textstyle">是否使用该字体</param>
        /// <returns></returns>
        public ObjectId GetTextStyle(string styleName, bool is_Textstyle)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                TextStyleTable tst = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite);//获取字体样式表
                ObjectId objId;
                if (tst.Has(styleName))
                {
                    objId = tst[styleName];
                    if (is_Textstyle)
                    {
                        db.Textstyle = objId;//设置字体
                    }
                }
                else
                {
                    ed.WriteMessage("\n不存在名字为：{0}的字体", styleName);
                    // A missing style yields ObjectId.Null after the message, and the current
                    // style stays as it was.
                    objId = ObjectId.Null;
                }
                return objId;
            }
        }
        #endregion


    }
}
