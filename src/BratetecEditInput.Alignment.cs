/*
 * Moves block references and circles onto the nearest line or arc and splits that curve at the new
 * position. It runs either over one selection window (Ptdzfq) or cell by cell over a grid
 * (PtdzfqZd, which zooms to each cell and then calls Ptdzfq). The other methods are geometric
 * helpers: a reference point for an entity, projecting a point onto a line, the foot of a
 * perpendicular from plain coordinates, counting intersections between two curves, and counting
 * line/arc endpoints and block inserts at a point. Methods that read the drawing open their own
 * transaction on the shared db field. Most catch every exception and return a fallback value or
 * stop without a message.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;

namespace PrilaRen
{
   partial class BratetecEditInput
    {
        /// <summary>
        /// 喷孔对正
        /// </summary>
        /// <param name="jingdu">选择框半径</param>
        public void Ptdzfq(double jingdu,Point3d point1,Point3d point2)
        {
            // For every block or circle crossing the point1–point2 window, the method finds the
            // closest Line or Arc inside a square of half-side jingdu around its position. It
            // moves the entity onto that curve and splits the curve there. Any exception ends the
            // whole loop silently: jets already handled keep their committed changes, and the jet
            // in progress is rolled back when its uncommitted transaction is disposed.
            try
            {
                BratetecDataBase bratetecDataBase = new BratetecDataBase();
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecTrans bratetecTrans = new BratetecTrans();

                // Group code 0 with a comma-separated list matches either entity type, so only
                // block references and circles are picked.
                TypedValue[] tvs = new TypedValue[1] { new TypedValue(0, "Insert,Circle") };

                ObjectIdCollection objIdCol_jet = bratetecEdit.GetSelectionCrossingWindow( point1, point2, new SelectionFilter(tvs));
                // Nothing to align: a message is written and no transaction is started.
                if (objIdCol_jet.Count == 0)
                {
                    ed.WriteMessage("\n未选中范围");
                    return;
                }
                foreach (ObjectId objId in objIdCol_jet)
                {
                    // There is one transaction per jet, so each move and split is committed before
                    // the next jet's neighbour search runs. That search therefore sees the split
                    // pieces rather than the erased original.
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        #region 获取objId位置及一定范围内的线段
                        Point3d pointJet = new Point3d();
                        Point3d pointf = new Point3d();
                        Point3d pointb = new Point3d();

                        Entity ent = (Entity)(trans.GetObject(objId, OpenMode.ForWrite));
                        BlockReference bkr = ent as BlockReference;
                        Circle circle = new Circle();
                        if (bkr != null)//块
                        {
                            pointJet = bkr.Position;
                        }
                        else//圆
                        {
                            // The selection filter only admits inserts and circles, so an entity
                            // that is not a block reference is a circle here.
                            circle = ent as Circle;
                            pointJet = circle.Center;
                        }

                        // Example: jingdu 5 and a jet at (100,50) give a search square from
                        // (95,45) to (105,55). A curve only has to cross this square, so its
                        // closest point can lie up to about 7.07 (the square's corner distance)
                        // away.
                        pointf = new Point3d(pointJet.X - jingdu, pointJet.Y - jingdu, pointJet.Z);
                        pointb = new Point3d(pointJet.X + jingdu, pointJet.Y + jingdu, pointJet.Z);

                        // The tvs array is reused, now holding the filter for the candidate
                        // curves.
                        tvs = new TypedValue[1] { new TypedValue(0, "Line,Arc") };
                        ObjectIdCollection ObjIdCol_other = bratetecEdit.GetSelectionCrossingWindow( pointf, pointb, new SelectionFilter(tvs));
                        double distance = 0;
                        double mindistance = 0;
                        ObjectId objId_min = new ObjectId();
                        Point3d pointMid = new Point3d();
                        Entity ent_2_min = null;
                        // Keeps the curve whose closest point is nearest to the jet. A Null
                        // objId_min means no candidate yet, and on equal distances the first one
                        // found stays.
                        foreach (ObjectId objId_other in ObjIdCol_other)
                        {
                            Entity ent_2 = (Entity)(trans.GetObject(objId_other, OpenMode.ForWrite));
                            Curve curve = ent_2 as Curve;
                            Point3d point = new Point3d();
                            if (curve != null)
                            {
                                // Passing false means no extension, so the point lies on the curve
                                // itself; for a jet beyond a line's end, the line's endpoint is
                                // returned.
                                point = curve.GetClosestPointTo(pointJet, false);
                                distance = point.DistanceTo(pointJet);
                                if (objId_min == ObjectId.Null)
                                {
                                    mindistance = distance;
                                    pointMid = point;
                                    objId_min = objId_other;
                                    ent_2_min = ent_2;
                                }
                                else if (distance < mindistance)
                                {
                                    mindistance = distance;
                                    pointMid = point;
                                    objId_min = objId_other;
                                    ent_2_min = ent_2;
                                }
                            }
                        }
                        #endregion

                        #region 进行开断操作
                        // When no curve crosses the search square, the jet is not moved and
                        // nothing is split, but the transaction is still committed.
                        if (objId_min != ObjectId.Null)
                        {
                            Point3dCollection ptCol = new Point3dCollection();
                            ptCol.Add(pointMid);
                            // The jet is moved from its own position to pointMid, which becomes
                            // the shared end of the two pieces produced below.
                            bratetecTrans.Move(objId, pointJet, pointMid);

                            Line line = ent_2_min as Line;
                            DBObjectCollection objCol = new DBObjectCollection();
                            Arc arc = new Arc();
                            if (line != null)
                            {
                                DoubleCollection doubleCol = new DoubleCollection();
                                for (int i = 0; i < ptCol.Count; i++)
                                {
                                    // ptCol holds the single point pointMid, so this loop runs
                                    // once and snaps that point onto the line again.
                                    ptCol[i] = line.GetClosestPointTo(ptCol[i], false);
                                    doubleCol.Add(line.StartPoint.DistanceTo(ptCol[i]));
                                }


                                // When GetSplitCurves throws, the line is cut by hand with new
                                // Line objects between the start point, the split points and the
                                // end point.
                                try
                                {
                                    objCol = line.GetSplitCurves(ptCol);
                                }
                                catch
                                {
                                    // With one point, i is both 0 and Count-1, so two lines are
                                    // added: start→point and point→end. The i>0 branch only
                                    // matters when there are several points.
                                    for (int i = 0; i < ptCol.Count; i++)
                                    {
                                        if (i == 0)
                                        {
                                            objCol.Add(new Line(line.StartPoint, ptCol[0]));
                                        }
                                        if (i == ptCol.Count - 1)
                                        {
                                            objCol.Add(new Line(ptCol[ptCol.Count - 1], line.EndPoint));
                                        }
                                        if (i > 0)
                                        {
                                            objCol.Add(new Line(ptCol[i - 1], ptCol[i]));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                arc = ent_2_min as Arc;
                                DoubleCollection doubleCol_A = new DoubleCollection();
                                for (int i = 0; i < ptCol.Count; i++)
                                {
                                    ptCol[i] = arc.GetClosestPointTo(ptCol[i], false);
                                    doubleCol_A.Add(arc.StartPoint.DistanceTo(ptCol[i]));
                                }
                                // Arcs have no fallback, so an exception here reaches the outer
                                // catch and stops processing of all remaining jets.
                                objCol = arc.GetSplitCurves(ptCol);
                            }
                            // A result of only one piece leaves the original curve in place. The
                            // original is replaced only when it was really divided.
                            if (objCol.Count > 1)
                            {
                                foreach (DBObject objSplit in objCol)
                                {
                                    Entity entSplit = objSplit as Entity;
                                    if (entSplit != null)
                                    {
                                        // Each piece becomes a new database entity and takes
                                        // layer, colour, linetype and the other general entity
                                        // properties from the original curve.
                                        bratetecDataBase.AppendEntity(entSplit);
                                        if (line != null)
                                        {
                                            entSplit.SetPropertiesFrom(line);
                                        }
                                        else
                                        {
                                            entSplit.SetPropertiesFrom(arc);
                                        }
                                    }
                                }
                                if (line != null)
                                {
                                    // The original is erased so only the pieces remain at its
                                    // place.
                                    line.Erase(true);
                                }
                                else
                                {
                                    arc.Erase(true);
                                }
                            }
                        }
                        // Committed even when nothing was found, so the jet's write-opened
                        // entities are closed normally.
                        trans.Commit();

                    }
                }
                #endregion
            }
            catch
            {
            }
        }
       /// <param name="znkd_rows"></param>
       /// <param name="znkd_cols"></param>
       /// <param name="zd_jingdu"></param>
        public void PtdzfqZd(Point3d point1,Point3d point2,int znkd_rows, int znkd_cols,double zd_jingdu)
        {
            // Splits the point1–point2 rectangle into rows×cols cells and runs Ptdzfq on each cell
            // in turn, with a third of zd_jingdu as the search half-size. Rows step along Y and
            // columns along X, starting from point1.
            try
            {
                BratetecDataBase bratetecDataBase = new BratetecDataBase();
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecTrans bratetecTrans = new BratetecTrans();
                // This message is written before any cell is processed.
                ed.WriteMessage("\n成功完成智能开断，正在进行喷头对正处理...");
                int rows = znkd_rows;
                int  cols = znkd_cols;

                double x_orig = point1.X;
                double y_orig=point1.Y;
                double x_last = point2.X;
                double y_last = point2.Y;


                // Example: point1 (0,0), point2 (300,200), rows 2 and cols 3 give rows_y 100 and
                // cols_x 100. When point2 lies left of or below point1 the steps are negative.
                // With rows or cols 0 the division gives infinity or NaN, but the matching loop
                // runs zero times, so only the final zoom happens.
                double rows_y = (y_last - y_orig) / rows; double cols_x = (x_last - x_orig) / cols;

                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        // In the example, cell i=1, j=2 spans (200,100) to (300,200). Neighbouring
                        // cells share their border lines.
                        Point3d point3 = new Point3d(x_orig + j * cols_x, y_orig + i * rows_y, point1.Z);
                        Point3d point4 = new Point3d(x_orig + (j + 1) * cols_x, y_orig + (i + 1) * rows_y, point1.Z);
                       // The view is zoomed to each cell before Ptdzfq runs its window selections
                       // on it.
                       bratetecDataBase.ZoomWindow(point3, point4);
                            // Example: zd_jingdu 30 gives a search half-size of 10 around each
                            // jet.
                            bratetecEdit.Ptdzfq(zd_jingdu / 3, point3, point4);
                    }
                }
                // Returns the view to the whole processed area.
                bratetecDataBase.ZoomWindow(point1, point2);
                ed.WriteMessage("\n成功完成图纸处理工作！");
            }
            catch
            {
            }
        }

        #region 对调用接口进行判断处理
        /// <summary>
        /// 获取对象坐标
        /// </summary>
        public Point3d GetObjIdPoint(ObjectId objId)
        {
            // Returns a block's insertion position, a circle's centre or an ellipse's centre. Any
            // other entity type, or any failure, yields the origin (0,0,0), which callers cannot
            // tell apart from an entity really at the origin.
            try
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    Entity ent = (Entity)(trans.GetObject(objId, OpenMode.ForRead));
                    BlockReference bkr = ent as BlockReference;
                    Point3d point = new Point3d();
                    try
                    {
                        if (bkr != null)//块
                        {
                            point = bkr.Position;
                        }
                        else
                        {
                            Circle circle = ent as Circle;
                            if (circle != null)//圆
                            {
                                point = circle.Center;
                            }
                            else
                            {
                                Ellipse ellipse = ent as Ellipse;
                                if (ellipse != null)//椭圆
                                {
                                    point = ellipse.Center;
                                }
                            }
                        }
                        // The transaction is only read from; it is committed before returning.
                        trans.Commit();
                        return point;
                    }
                    catch
                    {
                        // An exception while reading returns whatever point was already set, or
                        // the origin.
                        return point;
                    }

                }
            }
            catch
            {
                return new Point3d();
            }
        }
        public Point3d ProjectLine(Point3d pointOrg, Line line1)
        {
            // Finds the foot of the perpendicular from pointOrg onto line1's infinite line. It
            // builds a helper line through pointOrg at right angles to line1 and intersects the
            // two with both lines extended.
            try
            {
                BratetecDataBase bratetecDataBase = new BratetecDataBase();
                // Direction of line1 in the XY plane; adding π/2 to its angle gives the
                // perpendicular direction. Example: line1 from (0,0) to (10,0) has angle 0, the
                // helper runs at π/2, and pointOrg (4,3) projects to (4,0).
                Vector2d vector_xd_2d = bratetecDataBase.Point3dto2d(line1.EndPoint) - bratetecDataBase.Point3dto2d(line1.StartPoint);
                // The helper runs 100 units from pointOrg along the perpendicular. Its second end
                // is pointOrg with Z set to 0.
                Line line2 = new Line(Tools.GetPolarPoint(pointOrg, vector_xd_2d.Angle + Math.PI / 2, 100), new Point3d(pointOrg.X, pointOrg.Y, 0));
                Point3dCollection intPts = new Point3dCollection();
                Tools.IntersectWithA(line1, line2, Intersect.ExtendBoth, intPts, 0, 0);
                // No intersection, for example when the call fails to find one, or more than one
                // both return pointOrg unchanged.
                if (intPts.Count == 1)
                {
                    return intPts[0];
                }
                else
                {
                    return pointOrg;
                }
            }
            catch
            {
                return pointOrg;
            }
        }
        /// <summary>
        /// Same projection as ProjectLine, but both the helper line and a copy of line1 are placed
        /// at pointOrg's Z. Both lines then lie in the plane z = pointOrg.Z, and the result carries
        /// pointOrg's elevation.
        /// </summary>
        public Point3d ProjectLineB(Point3d pointOrg, Line line1)
        {
            try
            {
                BratetecDataBase bratetecDataBase = new BratetecDataBase();
                Vector2d vector_xd_2d = bratetecDataBase.Point3dto2d(line1.EndPoint) - bratetecDataBase.Point3dto2d(line1.StartPoint);
                Point3d point = Tools.GetPolarPoint(pointOrg, vector_xd_2d.Angle + Math.PI / 2, 100);
                point = new Point3d(point.X, point.Y, pointOrg.Z);
                Line line2 = new Line(point, pointOrg);
                Point3d p3ds_xd = line1.StartPoint;
                p3ds_xd = new Point3d(p3ds_xd.X, p3ds_xd.Y, pointOrg.Z);
                Point3d p3de_xd = line1.EndPoint;
                p3de_xd = new Point3d(p3de_xd.X, p3de_xd.Y, pointOrg.Z);
                // This temporary copy is not added to the database, and line1 itself is left
                // unchanged.
                Line line = new Line(p3ds_xd, p3de_xd);
                Point3dCollection intPts = new Point3dCollection();
                Tools.IntersectWithA(line, line2, Intersect.ExtendBoth, intPts, 0, 0);
                if (intPts.Count == 1)
                {
                    return intPts[0];
                }
                else
                {
                    return pointOrg;
                }
            }
            catch
            {
                return pointOrg;
            }
        }
        /// <summary>
        /// (x1,y1)和(x2,y2)为两点确定的直线
        /// 根据点(x3,y3)向这条直线作垂线后，得到垂足点(x,y) 
        /// </summary>
        public void Chuid(double x1, double y1, double x2, double y2, double x3, double y3, out double xpoint, out double ypoint, out double chuli, out double pl)
        {
            // Computes the foot (xpoint, ypoint) of the perpendicular from (x3,y3), its length
            // chuli, and pl, the distance from (x1,y1) to the foot along the line. On an exception
            // all four outputs are 0.
            try
            {
                double k = 0;
                // The 0.1 tolerance is an absolute coordinate difference, not a slope. A line
                // moving 0.09 in X while rising 1000 is treated as vertical, with foot (x1,y3); a
                // near-horizontal line gets foot (x3,y1).
                if (Math.Abs(x1 - x2) < 0.1)//y轴平行线
                {
                    xpoint = x1;
                    ypoint = y3;
                }
                else if (Math.Abs(y1 - y2) < 0.1)
                {
                    //先判断k=0的情况
                    xpoint = x3;
                    ypoint = y1;

                }
                else
                {
                    // Solves y1 + k(x−x1) = y3 − (x−x3)/k, the line and the perpendicular through
                    // (x3,y3). Example: (0,0),(2,2) and point (2,0) give k 1, xpoint (2+0+0−0)/2 =
                    // 1 and ypoint 1.
                    k = (y2 - y1) / (x2 - x1);
                    xpoint = (x3 / k + k * x1 + y3 + (-1) * y1) / (k + (double)1 / k);
                    ypoint = y1 + k * (xpoint - x1);
                }
                // Continuing the example: chuli = √((0−1)²+(2−1)²) ≈ 1.414 and pl = √(1+1) ≈
                // 1.414.
                chuli = Math.Sqrt((y3 - ypoint) * (y3 - ypoint) + (x3 - xpoint) * (x3 - xpoint));
                pl = Math.Sqrt((y1 - ypoint) * (y1 - ypoint) + (x1 - xpoint) * (x1 - xpoint));
            }
            catch
            {
                xpoint = 0;
                ypoint = 0;
                chuli = 0;
                pl = 0;
            }
        }
        /// <summary>
        /// 判断两线段是不是像黑线反应器或者气缸附件1（之类的线段能形成交点，个数是1个，需要判断这种情况）
        /// </summary>
        public int GetNumjd(Entity ent1, Entity ent2)
        {
            // Returns 1 when two curves meet end to end and their free ends are farther apart than
            // curve1's endpoint-to-endpoint distance. Otherwise it returns the number of points
            // Tools.IntersectWithA finds with both entities extended. Entities that are not curves
            // skip the endpoint checks.
            try
            {
                Point3dCollection point3dCol = new Point3dCollection();
                Curve curve_1 = ent1 as Curve;
                Curve curve_2 = ent2 as Curve;
                if (curve_1 != null && curve_2 != null)
                {
                    Point3d start1 = new Point3d();
                    Point3d end1 = new Point3d();
                    Point3d start2 = new Point3d();
                    Point3d end2 = new Point3d();
                    start1 = curve_1.StartPoint;
                    end1 = curve_1.EndPoint;
                    start2 = curve_2.StartPoint;
                    end2 = curve_2.EndPoint;
                    // Example: line1 (0,0)-(10,0) and line2 (0,0)-(0,10) share a start. end1 to
                    // end2 is about 14.14, which exceeds 10, so the result is 1.
                    if (start1.DistanceTo(start2) <= 0.1)
                    {

                            if (end1.DistanceTo(end2) > end1.DistanceTo(start1))
                            {
                                return 1;
                            }
                    }
                    else if (start1.DistanceTo(end2) <= 0.1)
                    {
                        if (end1.DistanceTo(start2) > end1.DistanceTo(start1))
                        {
                            return  1;
                        }
                    }
                    // This is a separate if, not an else: the end1 checks run even when a start1
                    // match did not return.
                    if (end1.DistanceTo(start2) <= 0.1)
                    {
                        if (start1.DistanceTo(end2) > end1.DistanceTo(start1))
                        {
                            return 1;
                        }
                    }
                    else if (end1.DistanceTo(end2) <= 0.1)
                    {
                        if (start1.DistanceTo(start2) > end1.DistanceTo(start1))
                        {
                            return 1;
                        }
                    }
                }
                // Reached when no endpoint pair matched or the free ends were close, for example
                // line2 (0,0)-(3,0) against the line above, whose free ends are only 7 apart.
                Tools.IntersectWithA(ent1, ent2, Intersect.ExtendBoth, point3dCol, 0, 0);
                return point3dCol.Count; ;
            }
            catch
            {
                // Any exception counts as no intersection.
                return 0;
            }
        }


        /// <summary>
        /// 选中一定半径内的点
        /// </summary>
        public int GetEntNuminPoint(Point3d pointOrign, TypedValue[] tvs, bool is_IncludeBlock)
        {
            // These helpers are created outside the try, so an exception here reaches the caller
            // instead of returning a count.
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            BratetecDataBase bratetecDataBase = new BratetecDataBase();
            int i = 0;
            try
            {
                // Search square of ±1 drawing unit around pointOrign. Only entities crossing it
                // are candidates.
                Point3d p1 = new Point3d(pointOrign.X - 1, pointOrign.Y - 1, pointOrign.Z);
                Point3d p2 = new Point3d(pointOrign.X + 1, pointOrign.Y + 1, pointOrign.Z);
                ObjectIdCollection objIdCol_fw = bratetecEdit.GetSelectionCrossingWindow( p1, p2, new SelectionFilter(tvs));
                ObjectIdCollection objIdCol_block = new ObjectIdCollection();



                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    #region 统计端点在该点上的线段和弧
                    // Counts lines and arcs that have an endpoint within 0.1 of pointOrign. Other
                    // types allowed by tvs are read but not counted, and a curve with both ends
                    // near the point counts once.
                    foreach (ObjectId objId in objIdCol_fw)
                    {

                        Entity entity = (Entity)(trans.GetObject(objId, OpenMode.ForRead));
                        Line lineXD = entity as Line;
                        if (lineXD != null)//线段
                        {
                            if (lineXD.StartPoint.DistanceTo(pointOrign) <= 0.1 || lineXD.EndPoint.DistanceTo(pointOrign) <= 0.1)
                            {
                                i++;
                            }
                        }
                        else
                        {
                            Arc arc = entity as Arc;
                            if (arc != null)//弧
                            {
                                if (arc.StartPoint.DistanceTo(pointOrign) <= 0.1 || arc.EndPoint.DistanceTo(pointOrign) <= 0.1)
                                {
                                    i++;
                                }
                            }
                        }
                    }
                    trans.Commit();
                    #endregion
                }
                // Adds block references whose insertion point (group code 10) equals pointOrign,
                // searched over the whole drawing. Example: two lines ending at the point plus one
                // such block return 3.
                if (is_IncludeBlock)
                {
                    TypedValue tv1 = new TypedValue(0, "Insert");
                    TypedValue tv2 = new TypedValue(10, pointOrign);
                    TypedValue[] tvs_block = new TypedValue[2] { tv1, tv2 };
                    objIdCol_block = bratetecEdit.GetSelectionAll(new SelectionFilter(tvs_block));
                    i = i + objIdCol_block.Count;
                }
                return i;
            }
            catch
            {
                // On an exception, the count gathered so far is returned.
                return i;
            }
        }
        /// <summary>
        /// 选中一定半径内的点
        /// </summary>
        public int GetEntNuminPoint(Point3d p1,Point3d p2,Point3d pointOrign, TypedValue[] tvs,  bool is_IncludeBlock)
        {
            // Same endpoint count as the overload above. Here p1 and p2 bound only the block
            // search, while the line/arc search still uses the ±1 square.
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            BratetecDataBase bratetecDataBase = new BratetecDataBase();
            int i = 0;
            try
            {
                Point3d point1 = new Point3d(pointOrign.X - 1, pointOrign.Y - 1, pointOrign.Z);
                Point3d point2 = new Point3d(pointOrign.X + 1, pointOrign.Y + 1, pointOrign.Z);
                ObjectIdCollection objIdCol_fw = bratetecEdit.GetSelectionCrossingWindow(point1, point2, new SelectionFilter(tvs));
                ObjectIdCollection objIdCol_block = new ObjectIdCollection();



                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    #region 统计端点在该点上的线段和弧
                    foreach (ObjectId objId in objIdCol_fw)
                    {

                        Entity entity = (Entity)(trans.GetObject(objId, OpenMode.ForRead));
                        Line lineXD = entity as Line;
                        if (lineXD != null)//线段
                        {
                            if (lineXD.StartPoint.DistanceTo(pointOrign) <= 0.1 || lineXD.EndPoint.DistanceTo(pointOrign) <= 0.1)
                            {
                                i++;
                            }
                        }
                        else
                        {
                            Arc arc = entity as Arc;
                            if (arc != null)//弧
                            {
                                if (arc.StartPoint.DistanceTo(pointOrign) <= 0.1 || arc.EndPoint.DistanceTo(pointOrign) <= 0.1)
                                {
                                    i++;
                                }
                            }
                        }
                    }
                    trans.Commit();
                    #endregion
                }
                if (is_IncludeBlock)
                {
                    TypedValue tv1 = new TypedValue(0, "Insert");
                    TypedValue tv2 = new TypedValue(10, pointOrign);
                    TypedValue[] tvs_block = new TypedValue[2] { tv1, tv2 };
                    // The block inserts at pointOrign are counted only inside the p1–p2 window.
                    objIdCol_block = bratetecEdit.GetSelectionWindow(p1,p2,new SelectionFilter(tvs_block));
                    i = i + objIdCol_block.Count;
                }
                return i;
            }
            catch
            {
                return i;
            }
        }
        /// <summary>
        /// 综风洁净版选中一定半径内的点
        /// </summary>
        public int GetEntNuminPoint(ObjectIdCollection objIdColFw, Point3d pointOrign, TypedValue[] tvs, bool is_IncludeBlock)
        {
            // Like the first overload, but a line or arc counts only when its id is also in
            // objIdColFw.
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            BratetecDataBase bratetecDataBase = new BratetecDataBase();
            int i = 0;
            try
            {
                Point3d p1 = new Point3d(pointOrign.X - 1, pointOrign.Y - 1, pointOrign.Z);
                Point3d p2 = new Point3d(pointOrign.X + 1, pointOrign.Y + 1, pointOrign.Z);
                ObjectIdCollection objIdCol_fw = bratetecEdit.GetSelectionCrossingWindow(p1, p2, new SelectionFilter(tvs));
                ObjectIdCollection objIdCol_block = new ObjectIdCollection();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    #region 统计端点在该点上的线段和弧
                    foreach (ObjectId objId in objIdCol_fw)
                    {
                        // Entities outside objIdColFw are not even opened, so they neither count
                        // nor cause read errors.
                        if (objIdColFw.Contains(objId))
                        {
                            Entity entity = (Entity)(trans.GetObject(objId, OpenMode.ForRead));
                            Line lineXD = entity as Line;
                            if (lineXD != null)//线段
                            {
                                if (lineXD.StartPoint.DistanceTo(pointOrign) <= 0.1 || lineXD.EndPoint.DistanceTo(pointOrign) <= 0.1)
                                {
                                    i++;
                                }
                            }
                            else
                            {
                                Arc arc = entity as Arc;
                                if (arc != null)//弧
                                {
                                    if (arc.StartPoint.DistanceTo(pointOrign) <= 0.1 || arc.EndPoint.DistanceTo(pointOrign) <= 0.1)
                                    {
                                        i++;
                                    }
                                }
                            }
                        }

                    }
                    trans.Commit();
                    #endregion
                }
                if (is_IncludeBlock)
                {
                    TypedValue tv1 = new TypedValue(0, "Insert");
                    TypedValue tv2 = new TypedValue(10, pointOrign);
                    TypedValue[] tvs_block = new TypedValue[2] { tv1, tv2 };
                    // The block filter is applied through GetSelectionPrevious together with
                    // objIdColFw rather than over the drawing or a window.
                    objIdCol_block = bratetecEdit.GetSelectionPrevious(objIdColFw, new SelectionFilter(tvs_block));
                    i = i + objIdCol_block.Count;
                }
                return i;
            }
            catch
            {
                return i;
            }
        }
        #endregion

    }
}
