/*
 * Adds AutoCAD drawing operations to the partial database helper: splitting curves at a picked
 * point, erasing entities, converting hexadecimal handle strings, zooming the current view,
 * managing named views and finding the assembly folder. Most methods work through the class's db
 * and ed fields and open their own transaction on db, committing it when they finish. Several
 * methods create a fresh BratetecDataBase instance (db1) and call helpers on it, so those helpers
 * open transactions nested inside the caller's. The zoom methods differ in how they reach the
 * view: by writing a ViewTableRecord through the editor, by the COM ZoomWindow call, or by sending
 * a ZOOM command string.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using System.Runtime.InteropServices;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Interop;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace PrilaRen
{
    public partial class BratetecDataBase    // 数据库操作类-定义平面图专业相关操作函数
    {
        #region 根据点选和图层打断线
        /// <summary>
        /// Splits every curve lying within one drawing unit of pointKd at its closest point, swaps
        /// the originals for the pieces and updates objIdColXuan in place. The same collection is
        /// returned on every path, including errors, so callers can always reuse the result, but
        /// after a failure partway through it may already hold some changes.
        /// </summary>
        public ObjectIdCollection BreakAtPointCs(Point3d pointKd, ObjectIdCollection objIdColXuan)
        {
            try
            {
                // Holds the split pieces as in-memory objects; they are added to the database only
                // after the originals are erased.
                DBObjectCollection cs = new DBObjectCollection();
                Point3dCollection pnts = new Point3dCollection();
                BratetecEditInput ei = new BratetecEditInput();
                BratetecDataBase db1 = new BratetecDataBase();
                //根据各个点采集相关的线条
                pnts.Add(pointKd);
                // The wildcard matches type names ending in LINE, such as LINE or LWPOLYLINE, plus
                // ARC; any type that is not a Curve is skipped later by the cast.
                TypedValue[] values = {
                        new TypedValue((int)DxfCode.Start, "*Line,Arc")
                    };
                // The crossing window reaches one unit on each side of the pick, so for a pick at
                // (10,20) it runs from (9,19) to (11,21) at the same Z.
                Point3d fromPt = new Point3d(pointKd.X - 1, pointKd.Y - 1, pointKd.Z);
                Point3d toPt = new Point3d(pointKd.X + 1, pointKd.Y + 1, pointKd.Z);
                ObjectIdCollection objIdCol = ei.GetSelectionCrossingWindow(fromPt, toPt, new SelectionFilter(values));
                // No curve near the point means nothing changes and the caller's collection comes
                // back untouched.
                if (objIdCol.Count == 0)
                {
                    ed.WriteMessage("\n未能选中实体");
                    return objIdColXuan;
                }
                //起点所在图元
                string strSblx = "";
                string strZLMW = "";

                //从xrecord初始化 消防图层配置表-返回图层匹配表 
                if (!db1.is_HasNamedDictionary("ZLSZ"))
                {
                    ed.WriteMessage("请先进行消防图层设置");
                    return objIdColXuan;
                }
                ResultBuffer rb = new ResultBuffer();
                ResultBuffer recordInfoNow = db1.GetXrecordinDictionary("ZLSZ");
                // The xrecord is read as a flat array of records, each eight values long, so
                // record i starts at index i*8.
                TypedValue[] vs = recordInfoNow.AsArray();

                //联动块图块的图层
                for (int i = 0; i < 74; i++)
                {
                    // Only records whose first value contains 设备 contribute, and their third value
                    // is taken.
                    if (vs[i * 8].Value.ToString().Contains("设备"))
                    {
                        strSblx = vs[i * 8 + 2].Value.ToString();
                        // Builds a comma-separated list without a leading comma: taking A and then
                        // B gives "A,B".
                        if (strZLMW.Length == 0)
                        {
                            strZLMW += strSblx;
                        }
                        else
                        {
                            strZLMW += ",";
                            strZLMW += strSblx;
                        }
                    }
                }
                ObjectIdCollection endBlockIds = new ObjectIdCollection();
                // The list and the found curves go to GetBlockinEndPoint before anything is split,
                // so the blocks are found against the curves as they were first selected; Tkzq
                // gets them after the commit.
                endBlockIds = ei.GetBlockinEndPoint(objIdCol, strZLMW);

                ObjectIdCollection erase = new ObjectIdCollection();//用来存储打断后多余的线段
                using (Transaction ta = db.TransactionManager.StartTransaction())   //开启事务
                {
                    foreach (ObjectId objId in objIdCol)
                    {
                        DBObjectCollection objs = new DBObjectCollection();
                        // Each curve is opened for write because a successful split leads to
                        // erasing it.
                        var ent = ta.GetObject(objId, OpenMode.ForWrite) as Curve;
                        if (ent != null)
                        {
                            ent.Draw();
                            try
                            {
                                // Resets the single point from the original pick; without this the
                                // loop below would start from the previous curve's projection.
                                pnts[0] = ent.GetClosestPointTo(pointKd, false);
                                DoubleCollection ds = new DoubleCollection();
                                for (int i = 0; i < pnts.Count; i++)
                                {
                                    // Projects onto the curve without extension, so the split
                                    // parameter always lies within the curve's own range.
                                    pnts[i] = ent.GetClosestPointTo(pnts[i], false);
                                    ds.Add(ent.GetParameterAtPoint(pnts[i]));
                                }

                                // One parameter is passed, so an open curve split at an interior
                                // point gives two pieces.
                                var curves = ent.GetSplitCurves(ds);
                                foreach (DBObject item in curves)
                                {
                                    cs.Add(item);
                                }
                                // A curve is queued for erasing only when its split succeeded; a
                                // curve whose split throws is left as it was and kept in
                                // objIdColXuan.
                                erase.Add(objId);
                            }
                            catch
                            {

                            }
                        }
                    }
                    //清除原有图形，将打断后多余的直线擦除
                    if (erase.Count > 0)
                    {
                        // db1 opens a transaction nested inside ta, so these erasures become final
                        // only when ta commits.
                        db1.EraseSeletion(erase);
                        // Removes the erased originals from the caller's collection so it never
                        // points at erased entities.
                        foreach (ObjectId erasedId in erase)
                        {
                            if (objIdColXuan.Contains(erasedId))
                            {
                                objIdColXuan.Remove(erasedId);
                            }
                        }
                    }
                    foreach (object objLine in cs)
                    {
                        Entity ent = objLine as Entity;
                        // Each piece is appended through db1 and its new id is added, so the
                        // collection ends as the untouched ids plus all pieces.
                        objIdColXuan.Add(db1.AppendEntity(ent));
                    }

                    ta.Commit();
                }
                //需要联动块的图块
                ei.Tkzq(endBlockIds, endBlockIds);  // 由磁铁块调整 专业界面线的端点坐标
                return objIdColXuan;
            }
            catch
            {
                // Any failure, including a short xrecord, ends here; changes already made to the
                // collection are kept.
                return objIdColXuan;
            }
        }
        #endregion

        #region 操作ObjectId集
        /// <summary>
        /// 根据选择集里的对象Id删除图元
        /// </summary>
        /// <param name="selSet">选择集</param>
        public void EraseSeletion(SelectionSet selSet)
        {
            // Erases every entity in a selection set inside one transaction.
            using (Transaction ta = db.TransactionManager.StartTransaction()) //开启事务
            {
                // A null selection set throws here, outside the per-entity catch.
                ObjectIdCollection objIdCol = new ObjectIdCollection(selSet.GetObjectIds());
                foreach (ObjectId objId in objIdCol)
                {
                    // Each id has its own try, so an id that is not an entity (a null cast) or
                    // cannot be opened is skipped and the rest are still erased.
                    try
                    {
                        Entity ent = ta.GetObject(objId, OpenMode.ForWrite) as Entity;
                        //根据对象Id来删除图元
                        ent.Erase();
                    }
                    catch
                    { }
                }
                // Committed once at the end, so all successful erasures take effect together.
                ta.Commit();  // 提交事务
            }
        }

        /// <summary>
        /// 根据对象Id集合删除图元
        /// </summary>
        /// <param name="objIdCol">对象Id集合</param>
        public void EraseSeletion(ObjectIdCollection objIdCol)
        {
            // Same as the selection-set overload but takes ids directly; BreakAtPointCs relies on
            // it from inside its own transaction.
            using (Transaction ta = db.TransactionManager.StartTransaction())     //开启事务
            {
                foreach (ObjectId objId in objIdCol)
                {
                    // Failures are silent per id, so callers cannot tell which entities were
                    // actually erased.
                    try
                    {
                        Entity ent = ta.GetObject(objId, OpenMode.ForWrite) as Entity;
                        //根据对象Id来删除图元
                        ent.Erase();
                    }
                    catch
                    { }
                }
                ta.Commit();  // 提交事务
            }
        }

        #endregion

        #region 操作编号和handle

        /// <summary>
        /// 根据句柄返回对应的ObjectId
        /// </summary>
        /// <param name="strHandle"></param>
        /// <returns></returns>
        public ObjectId HandleToID(string strHandle)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The string is parsed as hexadecimal, so "1A3" becomes 419; text that is not hex
                // throws a FormatException to the caller.
                long lHandleValue = Convert.ToInt64(strHandle, 16);//按16进制解析句柄字符串

                Handle hand = new Handle(lHandleValue);

                //获得entityobjectid
                ObjectId id = db.GetObjectId(false, hand, 0);
                trans.Commit();
                return id;
            }
        }

        /// <summary>
        /// 将string类型的句柄转换为handle
        /// </summary>
        /// <param name="strHandle"></param>
        /// <returns></returns>
        public Handle StringToHandle(string strHandle)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Only parses the text, so the returned handle need not belong to any object in
                // the drawing.
                long lHandleValue = Convert.ToInt64(strHandle, 16);
                Handle hand = new Handle(lHandleValue);
                trans.Commit();
                return hand;
            }
        }

        #endregion

        #region 视口操作

        /*****************************************************************************/
        /*                                                                           */
        /*   程序名称：ZoomWindowj(Point3d fromPt, Point3d toPt)          */
        /*   功能：根据给定的起点和终点，在当前视口通过设置ViewTableRecord 动态查看  */
        /*                                                                           */
        /*****************************************************************************/
        /// <summary>
        /// 根据给定的起点和终点，在当前视口通过设置ViewTableRecord动态查看
        /// </summary>
        /// <param name="fromPt"></param>
        /// <param name="toPt"></param>
        public void ZoomWindowj(Point3d fromPt, Point3d toPt)
        {
            // Sets the current view to the window between two points; the view table is opened but
            // the new record is never added to it, so no named view is created.
            using (Transaction ta = db.TransactionManager.StartTransaction())
            {
                ViewTable vt = (ViewTable)ta.GetObject(db.ViewTableId, OpenMode.ForWrite);

                ViewTableRecord vtr = new ViewTableRecord();

                // The centre and size come from GetCenPoint, Point3dto2d and GetWidthHeight, where
                // index 0 is the width and index 1 the height.
                Point3d cenPoint = GetCenPoint(fromPt, toPt);

                vtr.CenterPoint = Point3dto2d(cenPoint);
                vtr.Width = GetWidthHeight(fromPt, toPt)[0];
                vtr.Height = GetWidthHeight(fromPt, toPt)[1];
                ed.SetCurrentView(vtr);
                ta.Commit();
            }
        }

        /*****************************************************************************/
        /*                                                                           */
        /*   程序名称：ZoomWindow3(Point3d fromPt, Point3d toPt)                     */
        /*   功能：根据给定的起点和终点，通过ZOOM命令缩放当前视口                    */
        /*                                                                           */
        /*****************************************************************************/
        /// <summary>
        /// 根据给定的起始坐标和结束坐标缩放到指定范围（ZOOOM_W)
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        public void ZoomWindow3(Point3d pt1, Point3d pt2)
        {
            //采用flatten法，转换为UCS坐标进行处理   
            pt1 = pt1.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
            // The ZOOM command reads typed points in the current UCS, so the WCS points are mapped
            // through the inverse UCS matrix first.
            pt2 = pt2.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());

            // Point3d text has the form "(x,y,z)"; dropping the first and last characters turns
            // "(1,2,0)" into "1,2,0", the form the command line accepts.
            string PT1 = pt1.ToString().Substring(1, pt1.ToString().Length - 2);
            string PT2 = pt2.ToString().Substring(1, pt2.ToString().Length - 2);

            // Builds, for example, "_.ZOOM _W 1,2,0 3,4,0 "; the final space acts as Enter to
            // finish the command.
            string zoomCommand = "_.ZOOM _W " + PT1 + " " + PT2 + " ";

            AcadApplication acadApp = (AcadApplication)Application.AcadApplication;
            // Sent through the COM document, so the zoom runs as a command instead of inside this
            // method's flow.
            acadApp.ActiveDocument.SendCommand(zoomCommand);

            //此指令参数后面的空格是不能省略
        }

        /// <summary>
        /// 根据给定的点集进行平面窗口缩放，使用COM接口(ZoomWindow)
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        public void ZoomWindow(Point3d pt1, Point3d pt2)
        {
            // Zooms through the COM application object, which takes each corner as an array of
            // three doubles.
            AcadApplication acadApp = (AcadApplication)Application.AcadApplication;
            double[] Points1 = { pt1.X, pt1.Y, pt1.Z };
            double[] Points2 = { pt2.X, pt2.Y, pt2.Z };
            acadApp.ZoomWindow(Points1, Points2);
        }

        /// <summary>
        /// 根据图形的整体范围缩放视图(ZOOOM_E）
        /// </summary>
        public void ZoomAll()
        {
            // Zooms to the stored drawing extents without recomputing them first, unlike
            // ZoomExtents; all errors are swallowed.
            using (Transaction ta = db.TransactionManager.StartTransaction())   //开启事务
            {
                try
                {
                    // These are the extents as saved in the database, so they can be stale after
                    // edits.
                    Point3d minPoint = db.Extmin;
                    Point3d maxPoint = db.Extmax;
                    ZoomWindow(minPoint, maxPoint);
                    ta.Commit();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 将对象Id集合的图元全部显示出来
        /// </summary>
        /// <param name="objIdCol"></param>
        public void ZoomObjectIdCol(ObjectIdCollection objIdCol)
        {
            // Zooms to the union of the extents of all given entities.
            using (Transaction ta = db.TransactionManager.StartTransaction()) //开启事务
            {
                // The box starts from the first entity's extents so that an empty default box does
                // not add a spurious point to the union; the first entity is then added a second
                // time, which changes nothing.
                Extents3d extents3d = objIdCol.Count > 0 ? (ta.GetObject(objIdCol[0], OpenMode.ForRead) as Entity).GeometricExtents : new Extents3d();
                foreach (ObjectId objId in objIdCol)
                {
                    // An id that is not an entity gives a null here and throws, and this method
                    // does not catch it.
                    Entity ent = ta.GetObject(objId, OpenMode.ForRead) as Entity;
                    extents3d.AddExtents(ent.GeometricExtents);
                }
                // An empty collection leaves the view unchanged.
                if (objIdCol.Count > 0)
                {
                    ZoomWindow(extents3d.MinPoint, extents3d.MaxPoint);
                }
                ta.Commit();
            }
        }

        /// <summary>
        /// 返回对象Id集合图元的范围角点（最小点和最大点）
        /// </summary>
        /// <param name="objIdCol"></param>
        public Point3dCollection ZoomBj(ObjectIdCollection objIdCol)
        {

            // Returns two points, the minimum then maximum corner of the union, or an empty
            // collection when the input is empty or any step fails.
            Point3dCollection point3ds = new Point3dCollection();
            using (Transaction ta = db.TransactionManager.StartTransaction()) //开启事务
            {
                try
                {
                    // Uses the same first-entity seeding as ZoomObjectIdCol, so the result covers
                    // exactly the given entities.
                    Extents3d extents3d = objIdCol.Count > 0 ? (ta.GetObject(objIdCol[0], OpenMode.ForRead) as Entity).GeometricExtents : new Extents3d();
                    foreach (ObjectId objId in objIdCol)
                    {
                        Entity ent = ta.GetObject(objId, OpenMode.ForRead) as Entity;
                        extents3d.AddExtents(ent.GeometricExtents);
                    }
                    if (objIdCol.Count > 0)
                    {
                        point3ds.Add(extents3d.MinPoint);
                        point3ds.Add(extents3d.MaxPoint);
                    }
                    ta.Commit();
                }
                catch
                {

                }
                return point3ds;
            }
        }

        /// <summary>
        /// 根据CAD内置功能(Zoom Extents)重新计算所有模型，以便更新界限大小
        /// </summary>
        public void ZoomExtents()
        {
            // Recomputes the stored extents before they are read.
            db.UpdateExt(true);
            // An empty drawing leaves Extmax below Extmin, so the drawing limits are used instead.
            if (db.Extmax.X < db.Extmin.X)
            {
                // A default plane is the XY plane at the origin, so the 2D limits become 3D points
                // with Z of 0.
                Plane plane = new Plane();
                Point3d Min = new Point3d(plane, db.Limmin);
                Point3d Max = new Point3d(plane, db.Limmax);
                ZoomWindow(Min, Max);
                return;
            }
            ZoomWindow(db.Extmin, db.Extmax);
        }

        /// <summary>
        /// 根据给定的四个值动态缩放视图
        /// </summary>
        /// <param name="pMin"></param>
        /// <param name="pMax"></param>
        /// <param name="pCenter"></param>
        /// <param name="dFactor"></param>
        public void Zoom(Point3d pMin, Point3d pMax, Point3d pCenter, double dFactor)
        {
            //获取当前的文档和数据库
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // This local db shadows the class field and always refers to the active document's
            // database.
            Database db = doc.Database;
            //获取CVPORT变量的值来处理不同视口的情况
            int cvport = Convert.ToInt32(Application.GetSystemVariable("CVPORT"));
            //处理若输入点为空的情况，若是模型空间，那么最小点和最大点为图形极限，若是图纸空间，那么最小点和最大点为页面极限
            //未考虑的情况：在布局中的视口内双击滚轮实现视图范围缩放
            if (db.TileMode == true)
            {
                if (pMin.Equals(new Point3d()))
                {
                    if (pMax.Equals(new Point3d()))
                    {
                        pMin = db.Extmin;
                        pMax = db.Extmax;
                    }
                }
            }
            else
            {
                // CVPORT of 1 means the paper space layout itself, so the paper extents are used;
                // inside a floating viewport the model extents are used.
                if (cvport == 1) // 在图纸空间时
                {
                    if (pMin.Equals(new Point3d()))
                    {
                        if (pMax.Equals(new Point3d()))
                        {
                            pMin = db.Pextmin;
                            pMax = db.Pextmax;
                        }
                    }
                }
                else
                {
                    if (pMin.Equals(new Point3d()))
                    {
                        if (pMax.Equals(new Point3d()))
                        {
                            pMin = db.Extmin;
                            pMax = db.Extmax;
                        }
                    }
                }
            }
            //开始事务
            using (Transaction ta = db.TransactionManager.StartTransaction())
            {
                //获取当前视区记录
                using (ViewTableRecord curView = doc.Editor.GetCurrentView())
                {
                    Extents3d extents;
                    // Built from the view direction, target and twist, this matrix maps view
                    // coordinates to world coordinates; it is inverted below before being applied
                    // to the corners.
                    Matrix3d WCS2DCS = Matrix3d.PlaneToWorld(curView.ViewDirection);
                    WCS2DCS = Matrix3d.Displacement(curView.Target - Point3d.Origin) * WCS2DCS;
                    WCS2DCS = Matrix3d.Rotation(-curView.ViewTwist, curView.ViewDirection, curView.Target) * WCS2DCS;
                    // A non-zero centre replaces the corners with a box of the current view size
                    // around that centre.
                    if (pCenter.DistanceTo(Point3d.Origin) != 0) //这是按照指定视图中心来解析几个关键的参数
                    {
                        pMin = new Point3d(pCenter.X - curView.Width / 2, pCenter.Y - curView.Height / 2, 0);
                        pMax = new Point3d(curView.Width / 2 + pCenter.X, curView.Height / 2 + pCenter.Y, 0);
                    }
                    using (Line line = new Line(pMin, pMax))
                    {
                        extents = new Extents3d(pMin, pMax);
                    }
                    double dViewRatio;
                    dViewRatio = (curView.Width / curView.Height);
                    // After inversion the matrix maps world points into the view's coordinates,
                    // which is what the view centre and size use.
                    WCS2DCS = WCS2DCS.Inverse();
                    extents.TransformBy(WCS2DCS);
                    double width;
                    double height;
                    Point2d newCenter;

                    if (pCenter.DistanceTo(Point3d.Origin) != 0) //这是按照指定视图中心来把角点坐标设置为原始的视图长宽和中心点坐标
                    {
                        width = curView.Width;
                        height = curView.Height;
                        // With a factor of 0 the centre is treated as a world point and mapped
                        // into view coordinates; with any other factor it is used as given, as
                        // ZoomScale expects when it passes the current view centre.
                        if (dFactor == 0)
                        {
                            pCenter = pCenter.TransformBy(WCS2DCS);
                        }
                        newCenter = new Point2d(pCenter.X, pCenter.Y);
                    }
                    else  //若不指定视图中心点，那么就将视图的中心点和长宽设置为图形的外部边界的长宽和中心点
                    {
                        // With no centre, the view takes the size and middle of the transformed
                        // box.
                        width = extents.MaxPoint.X - extents.MinPoint.X;
                        height = extents.MaxPoint.Y - extents.MinPoint.Y;
                        newCenter = new Point2d((extents.MaxPoint.X + extents.MinPoint.X) * 0.5, (extents.MaxPoint.Y + extents.MinPoint.Y) * 0.5);
                    }
                    // Makes the box tall enough for the view's aspect ratio: width 200, height 50
                    // and ratio 2 give 200 > 100, so height becomes 100.
                    if (width > (height * dViewRatio))
                    {
                        height = width / dViewRatio;
                    }
                    // A factor of 0 keeps the current width and height and only moves the centre;
                    // otherwise both are multiplied by the factor.
                    if (dFactor != 0)  //根据给定值计算新视图的长宽
                    {
                        curView.Height = height * dFactor;
                        curView.Width = width * dFactor;
                    }
                    curView.CenterPoint = newCenter;
                    //设定当前视窗并关闭事务
                    doc.Editor.SetCurrentView(curView);
                }
                ta.Commit();
            }
        }

        /// <summary>
        /// 按照一定的比例缩放视口
        /// </summary>
        /// <param name="dScale"></param>
        public void ZoomScale(double dScale)
        {
            // Zooms about the current view centre: a scale of 2 passes a factor of 0.5, halving
            // the view so objects look twice as large.
            using (ViewTableRecord vtr = Application.DocumentManager.MdiActiveDocument.Editor.GetCurrentView())
            {
                // If the current centre is exactly at the origin, Zoom sees no centre and the two
                // zero corners, so it zooms to the extents and then applies the factor.
                Point3d cenPt = new Point3d(vtr.CenterPoint.X, vtr.CenterPoint.Y, 0);
                Zoom(new Point3d(), new Point3d(), cenPt, 1 / dScale);
            }
        }

        /// <summary>
        /// 根据对象Id集合进行窗口缩放：方法（1）
        /// </summary>
        /// <param name="objIdCol"></param>
        public void ZoomObjectIdCol1(ObjectIdCollection objIdCol)
        {
            // Like ZoomObjectIdCol, but zooms through ZoomWindowk and swallows every error,
            // including ids that are not entities.
            try
            {
                BratetecDataBase db1 = new BratetecDataBase();
                using (Transaction ta = db.TransactionManager.StartTransaction()) //开启事务
                {
                    Extents3d extents3d = objIdCol.Count > 0 ? (ta.GetObject(objIdCol[0], OpenMode.ForRead) as Entity).GeometricExtents : new Extents3d();   //用于作为范围框
                    foreach (ObjectId objId in objIdCol)
                    {
                        Entity ent = ta.GetObject(objId, OpenMode.ForRead) as Entity;
                        extents3d.AddExtents(ent.GeometricExtents);
                    }
                    if (objIdCol.Count > 0)
                    {
                        db1.ZoomWindowk(extents3d.MinPoint, extents3d.MaxPoint);
                    }
                    ta.Commit();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 根据给定的两个角点进行窗口缩放
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        public void ZoomWindowk(Point3d pt1, Point3d pt2)
        {
            //采用flatten法，转换为UCS坐标进行处理   
            try
            {
                // Sets the view to the window between two corners as seen in the current UCS; any
                // failure leaves the view as it was.
                BratetecDataBase db1 = new BratetecDataBase();
                using (Line line = new Line(pt1, pt2)) //辅助线
                {
                    // Z is dropped from both corners before they are transformed.
                    Point3d minPoint = new Point3d(pt1.X, pt1.Y, 0);
                    Point3d maxPoint = new Point3d(pt2.X, pt2.Y, 0);

                    ViewTableRecord vtr = ed.GetCurrentView();//获得当前视口
                    // The centre is the midpoint of the two UCS-transformed corners: corners (0,0)
                    // and (10,4) with the world UCS give (5,2).
                    vtr.CenterPoint = db1.Point3dto2d(minPoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()) + (maxPoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()) - minPoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse())) / 2);

                    // Echoes the new centre to the command line.
                    ed.WriteMessage(vtr.CenterPoint.ToString());

                    // Absolute differences keep the size positive whichever corner is larger, so
                    // the same corners give height 4 and width 10.
                    vtr.Height = Math.Abs(maxPoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y - minPoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y);
                    vtr.Width = Math.Abs(maxPoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X - minPoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X);
                    ed.SetCurrentView(vtr);


                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 根据比例进行缩放
        /// </summary>
        /// <param name="dScale"></param>
        public void ZoomScaled(double dScale)
        {
            // Keeps the current centre and divides both sizes, so a scale of 2 zooms in twice and
            // 0.5 zooms out twice.
            ViewTableRecord vtr = ed.GetCurrentView();
            vtr.Width /= dScale;
            vtr.Height /= dScale;
            ed.SetCurrentView(vtr);
        }

        /// <summary>
        /// 创建命名视图
        /// </summary>
        /// <param name="viewName">视图名称</param>
        /// <param name="fromPt">点一</param>
        /// <param name="toPt">点二</param>
        /// <param name="is_overwrite">是否覆盖</param>
        /// <param name="is_CurrentView">是否设置为当前视图</param>
        /// <returns></returns>
        public ObjectId CreateNamedView(string viewName, Point3d fromPt, Point3d toPt, bool is_overwrite, bool is_CurrentView)
        {
            // Adds or updates a named view covering the window between the two points and returns
            // its id, or ObjectId.Null when the name exists and overwriting is off.
            ObjectId viewId;
            ViewTableRecord vtr = new ViewTableRecord();
            Point3d cenPoint = new Point3d();
            using (Transaction ta = db.TransactionManager.StartTransaction())
            {
                ViewTable vt = (ViewTable)ta.GetObject(db.ViewTableId, OpenMode.ForWrite);
                if (vt.Has(viewName))   //判断是否存在命名视图
                {
                    // Returning here disposes the transaction without a commit, so nothing in the
                    // table changes.
                    if (!is_overwrite)//不覆盖
                    {
                        ed.WriteMessage("\n已存在名为：{0}的视图", new object[] { viewName });
                        viewId = ObjectId.Null;
                        return viewId;
                    }
                    else//覆盖
                    {
                        // Overwriting reuses the existing record and keeps its name; only the
                        // centre and size are replaced.
                        viewId = vt[viewName];
                        vtr = (ViewTableRecord)ta.GetObject(viewId, OpenMode.ForWrite);
                        cenPoint = GetCenPoint(fromPt, toPt);
                        vtr.CenterPoint = Point3dto2d(cenPoint);
                        vtr.Width = GetWidthHeight(fromPt, toPt)[0];
                        vtr.Height = GetWidthHeight(fromPt, toPt)[1];
                    }
                }
                else//添加新的命名视图
                {
                    cenPoint = GetCenPoint(fromPt, toPt);
                    vtr.Name = viewName;
                    vtr.CenterPoint = Point3dto2d(cenPoint);
                    vtr.Width = GetWidthHeight(fromPt, toPt)[0];
                    vtr.Height = GetWidthHeight(fromPt, toPt)[1];
                    // The record must be added to the table before it is registered with the
                    // transaction.
                    viewId = vt.Add(vtr);
                    ta.AddNewlyCreatedDBObject(vtr, true);
                }
                // The record passed to the editor is the one just written, whether it was new or
                // overwritten.
                if (is_CurrentView)
                {
                    ed.SetCurrentView(vtr);
                }
                ta.Commit();
                return viewId;
            }
        }

        /// <summary>
        /// 设置当前存在的视图
        /// </summary>
        /// <param name="objIdCurrent"></param>
        public void SetCurrentNamedView(ObjectId objIdCurrent)
        {
            using (Transaction ta = db.TransactionManager.StartTransaction())
            {
                // Any id that does not open to a ViewTableRecord is ignored silently.
                DBObject dbo = ta.GetObject(objIdCurrent, OpenMode.ForRead);
                // The runtime type name is compared in upper case, so only that exact class
                // matches.
                if (dbo.GetType().Name.ToString().ToUpper() == "VIEWTABLERECORD")
                {
                    ViewTableRecord vtr = dbo as ViewTableRecord;
                    ed.SetCurrentView(vtr);
                }
                ta.Commit();
            }
        }

        /// <summary>
        /// 设置为指定视图
        /// </summary>
        /// <param name="viewName"></param>
        public void SetCurrentNamedView(string viewName)
        {
            using (Transaction ta = db.TransactionManager.StartTransaction())
            {
                ViewTable vt = (ViewTable)ta.GetObject(db.ViewTableId, OpenMode.ForWrite);
                // A missing name only prints a message, and the transaction ends without a commit.
                if (vt.Has(viewName) == false)
                {
                    ed.WriteMessage("\n不存在名为：{0}的视图", new object[] { viewName });
                    return;
                }
                ViewTableRecord vtr = (ViewTableRecord)ta.GetObject(vt[viewName], OpenMode.ForRead);
                ed.SetCurrentView(vtr);
                ta.Commit();
            }
        }

        /// <summary>
        /// 删除命名视图
        /// </summary>
        /// <param name="viewName"></param>
        public void EraseNamedView(string viewName)
        {
            // Erases a named view by name; a missing name leaves the table untouched.
            using (Transaction ta = db.TransactionManager.StartTransaction())
            {
                ViewTable vt = (ViewTable)ta.GetObject(db.ViewTableId, OpenMode.ForWrite);
                if (vt.Has(viewName) == false)
                {
                    ed.WriteMessage("\n不存在名为：{0}的视图", new object[] { viewName });
                    return;
                }
                ViewTableRecord vtr = (ViewTableRecord)ta.GetObject(vt[viewName], OpenMode.ForWrite);
                // Marks the view record erased so it no longer counts as present in the view
                // table.
                vtr.Erase(true);
                ta.Commit();
            }
        }

        #endregion

        #region 文件相关路径操作

        /// <summary>
        /// 获取程序集所在的目录
        /// </summary>
        /// <returns></returns>
        public string GetPathNow()
        {
            // Takes the file path of the executing assembly's first module, so the result is the
            // folder holding the plug-in file rather than the working directory.
            string pathNow = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            pathNow = System.IO.Path.GetDirectoryName(pathNow);
            return pathNow;
        }
        #endregion
    }
}
