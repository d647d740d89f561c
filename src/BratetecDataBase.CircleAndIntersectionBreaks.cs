/*
 * Collects break points for lines, polylines and arcs in an AutoCAD drawing and passes them to the
 * break helpers of BratetecEditInput. The points are either centers of circles found in a crossing
 * window, or places where the selected curves cross one another. Each method builds or receives an
 * id set and narrows it with a DXF filter through GetSelectionPrevious. The id set returned by
 * BreakAtPointCs or BreakAtCurvePointCs becomes the result. The intersection methods test every
 * curve against every other inside one transaction, and erase split originals only after all pairs
 * are done. The overload taking is_Lg also handles pairs that do not meet in 3D: it intersects
 * adjusted copies, traces each hit vertically to both originals, and calls InsertRiser with their
 * two heights.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;

namespace PrilaRen
{
    public partial class BratetecDataBase
    {
        /// <summary>
        /// 批量 制定圆弧或直线 在圆心处打断 生成ObjectIdCollection
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public ObjectIdCollection BreakAtCirCleCenterCsFq(Point3d point1, Point3d point2)
        {
            // The crossing-window set is searched for circles and is also the set handed to
            // BreakAtPointCs. It is what gets returned when no circle is found or anything throws.
            BratetecEditInput op = new BratetecEditInput();
            ObjectIdCollection objectIdCollection = op.GetSelectionCrossingWindow(point1, point2);
            ObjectIdCollection objectIdCollectionBreak = new ObjectIdCollection();
            try
            {
                // DXF group 0 set to Circle keeps only circle entities from the window set, so
                // lines and arcs in it are not treated as centers.
                TypedValue typedValue1 = new TypedValue((int)DxfCode.Start, "Circle");
                TypedValue[] filList = new TypedValue[1] { typedValue1 };
                ObjectIdCollection objectIdCollection1 = op.GetSelectionPrevious(objectIdCollection, new SelectionFilter(filList));
                foreach (ObjectId objId in objectIdCollection1)
                {
                    Point3d p1 = new Point3d();
                    // A short transaction per circle only reads the center out; nothing is opened
                    // for write, so committing it changes nothing in the drawing.
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        p1 = ((Circle)transaction.GetObject(objId, OpenMode.ForRead)).Center;
                        transaction.Commit();
                    }
                    // Each pass starts again from the unchanged window set and overwrites
                    // objectIdCollectionBreak. With two circles A and B, the value returned is the
                    // one from breaking at B's center.
                    objectIdCollectionBreak = op.BreakAtPointCs(objectIdCollection, p1);
                }
                // Zero circles means BreakAtPointCs was never called, so the window set is
                // returned as selected.
                if (objectIdCollection1.Count == 0)
                {
                    return objectIdCollection;
                }
                else
                {
                    return objectIdCollectionBreak;
                }
            }
            catch
            {
                // Any exception, including a failed cast or a failure inside the break helper,
                // yields the window set.
                return objectIdCollection;
            }
        }
        /// <summary>
        /// 制定圆弧或直线 在圆心处打断  生成ObjectIdCollection
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="tvs1"></param>
        /// <returns></returns>
        public ObjectIdCollection BreakAtCirCleCenterCsFq(Point3d point1, Point3d point2, TypedValue[] tvs1)
        {
            // Same flow as the overload above, except that tvs1 filters the crossing-window
            // selection before circles are picked out of it.
            BratetecEditInput op = new BratetecEditInput();
            ObjectIdCollection objectIdCollection = op.GetSelectionCrossingWindow(point1, point2,tvs1);
            ObjectIdCollection objectIdCollectionBreak = new ObjectIdCollection();
            try
            {
                TypedValue typedValue1 = new TypedValue((int)DxfCode.Start, "Circle");
                TypedValue[] filList = new TypedValue[1] { typedValue1 };
                // The circle filter runs on the already filtered set, so a circle excluded by tvs1
                // gives no break point.
                ObjectIdCollection objectIdCollection1 = op.GetSelectionPrevious(objectIdCollection, new SelectionFilter(filList));
                foreach (ObjectId objId in objectIdCollection1)
                {
                    Point3d p1 = new Point3d();
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        p1 = ((Circle)transaction.GetObject(objId, OpenMode.ForRead)).Center;
                        transaction.Commit();
                    }
                    // As above, only the result of the last circle in the loop survives to be
                    // returned.
                    objectIdCollectionBreak = op.BreakAtPointCs(objectIdCollection, p1);
                }
                if (objectIdCollection1.Count == 0)
                {
                    return objectIdCollection;
                }
                else
                {
                    return objectIdCollectionBreak;
                }
            }
            catch
            {
                return objectIdCollection;
            }
        }
        /// <summary>
        /// 多线平齐  使用objectIdCollection集中 直线或圆弧 在相交重合点处打断 生成ObjectIdCollection
        /// </summary>
        /// <param name="objIdSelOrign"></param>
        /// <returns></returns>
        public ObjectIdCollection BreakAtIntersectCs(ObjectIdCollection objIdSelOrign)
        {
            try
            {
                ObjectIdCollection objectIdCollectionBreak = new ObjectIdCollection();
                BratetecEditInput op = new BratetecEditInput();
                BratetecDataBase zyDataBase = new BratetecDataBase();
                // The group 0 wildcard matches entity type names ending in LINE, or ARC. The <NOT
                // ... NOT> pair drops entities carrying XData registered under ZyDATA, so those
                // are neither broken nor used as cutters.
                TypedValue typedValue1 = new TypedValue((int)DxfCode.Start, "*Line,Arc");
                TypedValue typedValue11 = new TypedValue((int)DxfCode.Operator, "<NOT");
                TypedValue typedValue2 = new TypedValue((int)DxfCode.ExtendedDataRegAppName, "ZyDATA");
                TypedValue typedValue21 = new TypedValue((int)DxfCode.Operator, "NOT>");
                TypedValue[] filList = new TypedValue[4] { typedValue1, typedValue11, typedValue2, typedValue21 };
                ObjectIdCollection objectIdColl1 = op.GetSelectionPrevious(objIdSelOrign, new SelectionFilter(filList));
                // No candidate curves means nothing to break, so the input comes back unchanged.
                if (objectIdColl1.Count == 0)
                {
                    return objIdSelOrign;
                }
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    
                    objectIdCollectionBreak = new ObjectIdCollection();
                    // Pairs are tested in both orders, i with j and j with i, so each curve
                    // collects its own crossing points; with n curves this is n×(n−1) intersection
                    // calls.
                    for (int i = 0; i < objectIdColl1.Count; i++)
                    {
                        Point3dCollection p3dcoll1 = new Point3dCollection();
                        // Opened for write because its endpoint Z values may be rewritten just
                        // below.
                        Curve curve1 = (Curve)transaction.GetObject(objectIdColl1[i], OpenMode.ForWrite);
                        // Endpoint Z is rounded to 4 decimals, e.g. 1200.00003 becomes 1200.0, so
                        // that curves differing only by tiny Z noise can be found as crossing. If
                        // a setter throws, the curve is used as it is.
                        try
                        {
                            // 测试 修改Z轴坐标
                            curve1.StartPoint = new Point3d(curve1.StartPoint.X, curve1.StartPoint.Y, Math.Round(curve1.StartPoint.Z, 4));
                            curve1.EndPoint = new Point3d(curve1.EndPoint.X, curve1.EndPoint.Y, Math.Round(curve1.EndPoint.Z, 4));
                        }
                        catch
                        {
                        }
                        for (int j = 0; j < objectIdColl1.Count; j++)
                        {
                            // A curve is never intersected with itself.
                            if (j != i)
                            {
                                Point3dCollection p3dcoll2 = new Point3dCollection();
                                // The partner gets the same Z rounding, and opening it for write
                                // lets the setter run.
                                Entity ent2 = (Entity)transaction.GetObject(objectIdColl1[j], OpenMode.ForWrite);
                                Curve curve2 = ent2 as Curve;
                                try
                                {
                                    // 测试 修改Z轴坐标
                                    curve2.StartPoint = new Point3d(curve2.StartPoint.X, curve2.StartPoint.Y, Math.Round(curve2.StartPoint.Z, 4));
                                     curve2.EndPoint = new Point3d(curve2.EndPoint.X, curve2.EndPoint.Y, Math.Round(curve2.EndPoint.Z, 4));
                                }
                                catch
                                {
                                }
                                // OnBothOperands keeps only points lying on both curves as drawn,
                                // without extending either one.
                                Tools.IntersectWithA(curve1, ent2, Intersect.OnBothOperands, p3dcoll2, 0, 0);
                                foreach (Point3d p3 in p3dcoll2)
                                {
                                    // Several partners can cross at the same spot, e.g. three
                                    // lines meeting at one node. The check keeps one copy of the
                                    // point so the curve is not asked to break twice there.
                                    if (!p3dcoll1.Contains(p3))
                                    {
                                        p3dcoll1.Add(p3);
                                    }
                                }
                            }
                        }
                        // Break counts are compared before and after the call. If the returned set
                        // grew, curve1 was split and its id is queued for erasure. If not, curve1
                        // stays in the drawing.
                        if (p3dcoll1.Count > 0)
                        {
                            //删除线生成的新线
                            int objNumBreor = objIdSelOrign.Count;
                            // The returned set replaces objIdSelOrign, so later breaks and the
                            // final result work on the updated ids.
                            objIdSelOrign = op.BreakAtCurvePointCs(objIdSelOrign, curve1, p3dcoll1);
                            if (objIdSelOrign.Count > objNumBreor)
                            {
                                objectIdCollectionBreak.Add(objectIdColl1[i]);
                            }
                            
                        }

                    }
                    // Erasure waits until every pair is tested, so later passes still open and
                    // intersect curves that were already split earlier in the loop.
                    if (objectIdCollectionBreak.Count > 0)
                    {
                        zyDataBase.EraseSeletion(objectIdCollectionBreak);
                    }

                    // Committing keeps the Z rounding made on every candidate curve. If an
                    // exception is thrown first, the transaction is disposed uncommitted and those
                    // edits are discarded.
                    transaction.Commit();
                    return objIdSelOrign;
                }
            }
            catch
            {
                return objIdSelOrign;
            }
        }
        /// <summary>
        /// 管线打断归位 生成ObjectIdCollection
        /// </summary>
        /// <param name="objIdSelOrign"></param>
        /// <param name="blxs"></param>
        /// <param name="insertbs"></param>
        /// <param name="blockLayerId"></param>
        /// <returns></returns>
        public ObjectIdCollection BreakAtIntersectCs(ObjectIdCollection objIdSelOrign,bool is_Lg, double blxs, double insertbs, ObjectId blockLayerId)
        {
            try
            {
                ObjectIdCollection objectIdCollectionBreak = new ObjectIdCollection();
                BratetecEditInput op = new BratetecEditInput();
                BratetecDataBase zyDataBase = new BratetecDataBase();
                TypedValue typedValue1 = new TypedValue((int)DxfCode.Start, "*Line,Arc");
                TypedValue typedValue11 = new TypedValue((int)DxfCode.Operator, "<NOT");
                TypedValue typedValue2 = new TypedValue((int)DxfCode.ExtendedDataRegAppName, "ZyDATA");
                TypedValue typedValue21 = new TypedValue((int)DxfCode.Operator, "NOT>");
                BratetecTrans bratetecTrans = new BratetecTrans();
                TypedValue[] filList = new TypedValue[4] { typedValue1, typedValue11, typedValue2, typedValue21 };
                ObjectIdCollection objectIdColl1 = op.GetSelectionPrevious(objIdSelOrign, new SelectionFilter(filList));
                if (objectIdColl1.Count == 0)
                {
                    return objIdSelOrign;
                }
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    // A block named riser must exist before any break. If it is missing, it is
                    // fetched with CopyFromOtherDwg. On failure the method returns before
                    // committing, so nothing in this transaction is kept.
                    BlockTable ft = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForWrite);
                    bool hasFitting = ft.Has("riser");
                    if (!hasFitting)
                    {
                        if (!zyDataBase.CopyFromOtherDwg("riser"))
                        {
                            return objIdSelOrign;
                        }
                    }
                    objectIdCollectionBreak = new ObjectIdCollection();
                    for (int i = 0; i < objectIdColl1.Count; i++)
                    {
                        Point3dCollection p3dcoll1 = new Point3dCollection();
                        Curve curve1 = (Curve)transaction.GetObject(objectIdColl1[i], OpenMode.ForWrite);
                        string pipeType = "";
                        // PIPETYPE is read from curve1's XData as an ASCII string. Curves without
                        // it fall back to a fixed type name, which is passed to every riser placed
                        // for this curve.
                        object obj  = zyDataBase.GetXData(objectIdColl1[i], "PIPETYPE", (int)DxfCode.ExtendedDataAsciiString);
                        if (obj == null)
                        {
                            pipeType = "镀锌钢管";
                        }
                        else
                        {
                            pipeType = obj.ToString();
                        }
                        
                        // Same 4-decimal Z rounding as in the simpler overload; a throwing setter
                        // is ignored.
                        try
                        {
                            // 测试 修改Z轴坐标
                            curve1.StartPoint = new Point3d(curve1.StartPoint.X, curve1.StartPoint.Y, Math.Round(curve1.StartPoint.Z, 4));
                            curve1.EndPoint = new Point3d(curve1.EndPoint.X, curve1.EndPoint.Y, Math.Round(curve1.EndPoint.Z, 4));
                        }
                        catch
                        {
                        }
                        for (int j = 0; j < objectIdColl1.Count; j++)
                        {
                            if (j != i)
                            {
                                Point3dCollection p3dcoll2 = new Point3dCollection();
                                Entity ent2 = (Entity)transaction.GetObject(objectIdColl1[j], OpenMode.ForWrite);
                                Curve curve2 = ent2 as Curve;
                                try
                                {
                                    // 测试 修改Z轴坐标
                                    curve2.StartPoint = new Point3d(curve2.StartPoint.X, curve2.StartPoint.Y, Math.Round(curve2.StartPoint.Z, 4));
                                    curve2.EndPoint = new Point3d(curve2.EndPoint.X, curve2.EndPoint.Y, Math.Round(curve2.EndPoint.Z, 4));
                                }
                                catch
                                {
                                }
                                // True 3D crossings are collected first, exactly as in the
                                // overload without risers.
                                Tools.IntersectWithA(curve1, ent2, Intersect.OnBothOperands, p3dcoll2, 0, 0);
                                foreach (Point3d p3 in p3dcoll2)
                                {
                                    if (!p3dcoll1.Contains(p3))
                                    {
                                        p3dcoll1.Add(p3);
                                    }
                                }
                                // The riser search runs only when is_Lg is set and this pair has
                                // no 3D crossing. The & evaluates both sides but gives the same
                                // result as && here.
                                if (p3dcoll2.Count == 0 & is_Lg)
                                {
                                    // A pair is skipped when both curves are level within 0.01 and
                                    // curve1's start lies within 0.01 of curve2's end height, e.g.
                                    // both near Z 3.000 and 3.005.
                                    if (Math.Abs(curve1.StartPoint.Z - curve1.EndPoint.Z) <= 0.01)
                                    {
                                        if (Math.Abs(curve2.StartPoint.Z - curve2.EndPoint.Z) <= 0.01)
                                        {
                                            if (Math.Abs(curve1.StartPoint.Z - curve2.EndPoint.Z) <= 0.01)
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                    //复制
                                    ObjectId objectIdTs1 = Tools.Copy(curve1);
                                    // Temporary copies made by Tools.Copy are adjusted instead of
                                    // the originals. Lines and polylines get each endpoint passed
                                    // through PointZto0, and arcs are moved by Move from their
                                    // center to PointZto0 of that center. Any other curve type is
                                    // left as copied.
                                    Curve curveTs1 = transaction.GetObject(objectIdTs1, OpenMode.ForWrite) as Curve;
                                    if (curveTs1 as Line != null)
                                    {
                                        curveTs1.StartPoint = zyDataBase.PointZto0(curveTs1.StartPoint);
                                        curveTs1.EndPoint = zyDataBase.PointZto0(curveTs1.EndPoint);
                                    }
                                    else
                                    {
                                        Arc arc = curveTs1 as Arc;
                                        if (arc != null)
                                        {
                                            bratetecTrans.Move(curveTs1, arc.Center, zyDataBase.PointZto0(arc.Center));
                                        }
                                        else
                                        {
                                            Polyline pl = curveTs1 as Polyline;
                                            if (pl != null)
                                            {
                                                curveTs1.StartPoint = zyDataBase.PointZto0(curveTs1.StartPoint);
                                                curveTs1.EndPoint = zyDataBase.PointZto0(curveTs1.EndPoint);
                                            }
                                        }
                                    }
                                    // curve2's copy gets the same treatment by type as curve1's
                                    // copy above.
                                    ObjectId objectIdTs2 = Tools.Copy(curve2);
                                    Curve curveTs2 = transaction.GetObject(objectIdTs2, OpenMode.ForWrite) as Curve;
                                    if (curveTs2 as Line != null)
                                    {
                                        curveTs2.StartPoint = zyDataBase.PointZto0(curveTs2.StartPoint);
                                        curveTs2.EndPoint = zyDataBase.PointZto0(curveTs2.EndPoint);
                                    }
                                    else
                                    {
                                        Arc arc = curveTs2 as Arc;
                                        if (arc != null)
                                        {
                                            bratetecTrans.Move(curveTs2, arc.Center, zyDataBase.PointZto0(arc.Center));

                                        }
                                        else
                                        {
                                            Polyline pl = curveTs2 as Polyline;
                                            if (pl != null)
                                            {
                                                curveTs2.StartPoint = zyDataBase.PointZto0(curveTs2.StartPoint);
                                                curveTs2.EndPoint = zyDataBase.PointZto0(curveTs2.EndPoint);
                                            }
                                        }
                                    }
                                    Point3dCollection p3dcoll3 = new Point3dCollection();
                                    // The two adjusted copies are intersected on both operands.
                                    // Each hit is then replaced by the closest point on curveTs1
                                    // without extension, so every point lies on that copy.
                                    Tools.IntersectWithA(curveTs2, curveTs1, Intersect.OnBothOperands, p3dcoll3, 0, 0);
                                    for (int k = 0; k < p3dcoll3.Count; k++)
                                    {
                                        p3dcoll3[k] = curveTs1.GetClosestPointTo(p3dcoll3[k], false);
                                    }
                                    Point3dCollection p3dcoll4 = new Point3dCollection();
                                    Point3dCollection p3dcoll5 = new Point3dCollection();
                                    foreach (Point3d p in p3dcoll3)
                                    {
                                        p3dcoll4.Clear();
                                        p3dcoll5.Clear();
                                        // From each point a segment runs to Z 200 at the same X
                                        // and Y. ExtendBoth treats it and the curve as unbounded,
                                        // so it finds the point of curve1 and of curve2 that share
                                        // that X and Y, whatever their heights.
                                        Line l1 = new Line(p, new Point3d(p.X, p.Y,  200));
                                        Tools.IntersectWithA(l1, curve1, Intersect.ExtendBoth, p3dcoll4, 0, 0);
                                        Tools.IntersectWithA(l1, curve2, Intersect.ExtendBoth, p3dcoll5, 0, 0);
                                        // A riser is placed only when each original yields exactly
                                        // one point; more or fewer hits skip this point.
                                        if (p3dcoll4.Count == 1 && p3dcoll5.Count == 1)
                                        {
                                            // InsertRiser always receives the lower Z first and
                                            // the higher Z second, each scaled by blxs/1000, and
                                            // always curve2's point as base. For example, curve1
                                            // at Z 3000 and curve2 at Z 1000 with blxs 1 give 1
                                            // and 3.
                                            if (p3dcoll4[0].Z > p3dcoll5[0].Z)
                                            {
                                                zyDataBase.InsertRiser(p3dcoll5[0].Z * blxs / 1000, p3dcoll4[0].Z * blxs / 1000, p3dcoll5[0], "25", blockLayerId, blxs, insertbs, pipeType);
                                            }
                                            else
                                            {
                                                zyDataBase.InsertRiser(p3dcoll4[0].Z * blxs / 1000, p3dcoll5[0].Z * blxs / 1000, p3dcoll5[0], "25", blockLayerId, blxs, insertbs, pipeType);
                                            }
                                            // The point on curve1 is added to its break points, so
                                            // curve1 is later split at the foot of the vertical
                                            // line.
                                            if (!p3dcoll1.Contains(p3dcoll4[0]))
                                            {
                                                p3dcoll1.Add(p3dcoll4[0]);
                                            }
                                        }
                                    }
                                    // The copies exist only for this test and are erased before
                                    // the next pair, so none of them remain in the drawing.
                                    curveTs1.Erase(true);
                                    curveTs2.Erase(true);
                                }
                            }
                        }
                        // Break points from both 3D crossings and riser positions go to
                        // BreakAtCurvePointCs together, and a grown id set marks curve1 for
                        // erasure.
                        if (p3dcoll1.Count > 0)
                        {
                            //删除线生成的新线
                            int objNumBreor = objIdSelOrign.Count;
                            objIdSelOrign = op.BreakAtCurvePointCs(objIdSelOrign, curve1, p3dcoll1);
                            if (objIdSelOrign.Count > objNumBreor)
                            {
                                objectIdCollectionBreak.Add(objectIdColl1[i]);
                            }
                        }

                    }
                    // As in the simpler overload, split originals are erased only after every
                    // pair, including riser checks, has been processed.
                    if (objectIdCollectionBreak.Count > 0)
                    {
                        zyDataBase.EraseSeletion(objectIdCollectionBreak);
                    }

                    // Committing keeps the Z rounding and whatever the riser inserts and breaks
                    // added within this transaction.
                    transaction.Commit();
                    return objIdSelOrign;
                }
            }
            catch
            {
                return objIdSelOrign;
            }
        }
        /// <summary>
        /// 多线平齐  生成ObjectIdCollection
        /// </summary>
        /// <param name="point3"></param>
        /// <param name="point4"></param>
        /// <returns></returns>
        public ObjectIdCollection BreakAtIntersectCsFq(Point3d point3, Point3d point4)
        {
            // Same breaking pass as the single-argument BreakAtIntersectCs, but the input is a
            // crossing selection between point3 and point4. That selection, updated by each break,
            // is what comes back.
            BratetecEditInput op = new BratetecEditInput();
            ObjectIdCollection objIdSelOrign = op.GetSelectionCrossingWindow(point3, point4);
            try
            {
                ObjectIdCollection objectIdCollectionBreak = new ObjectIdCollection();
                BratetecDataBase zyDataBase = new BratetecDataBase();
                // Same type filter and ZyDATA exclusion as the other intersection methods.
                TypedValue typedValue1 = new TypedValue((int)DxfCode.Start, "*Line,Arc");
                TypedValue typedValue11 = new TypedValue((int)DxfCode.Operator, "<NOT");
                TypedValue typedValue2 = new TypedValue((int)DxfCode.ExtendedDataRegAppName, "ZyDATA");
                TypedValue typedValue21 = new TypedValue((int)DxfCode.Operator, "NOT>");
                TypedValue[] filList = new TypedValue[4] { typedValue1, typedValue11, typedValue2, typedValue21 };
                ObjectIdCollection objectIdColl1 = op.GetSelectionPrevious(objIdSelOrign, new SelectionFilter(filList));
                if (objectIdColl1.Count == 0)
                {
                    return objIdSelOrign;
                }
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {

                    objectIdCollectionBreak = new ObjectIdCollection();
                    // Each curve is tested against every other candidate, and its distinct
                    // crossing points are gathered in p3dcoll1.
                    for (int i = 0; i < objectIdColl1.Count; i++)
                    {
                        Point3dCollection p3dcoll1 = new Point3dCollection();
                        Curve curve1 = (Curve)transaction.GetObject(objectIdColl1[i], OpenMode.ForWrite);
                        // Z rounding to 4 decimals again precedes intersection; setter failures
                        // are ignored.
                        try
                        {
                            // 测试 修改Z轴坐标
                            curve1.StartPoint = new Point3d(curve1.StartPoint.X, curve1.StartPoint.Y, Math.Round(curve1.StartPoint.Z, 4));
                            curve1.EndPoint = new Point3d(curve1.EndPoint.X, curve1.EndPoint.Y, Math.Round(curve1.EndPoint.Z, 4));
                        }
                        catch
                        {
                        }
                        for (int j = 0; j < objectIdColl1.Count; j++)
                        {
                            if (j != i)
                            {
                                Point3dCollection p3dcoll2 = new Point3dCollection();
                                Entity ent2 = (Entity)transaction.GetObject(objectIdColl1[j], OpenMode.ForWrite);
                                Curve curve2 = ent2 as Curve;
                                try
                                {
                                    // 测试 修改Z轴坐标
                                    curve2.StartPoint = new Point3d(curve2.StartPoint.X, curve2.StartPoint.Y, Math.Round(curve2.StartPoint.Z, 4));
                                    curve2.EndPoint = new Point3d(curve2.EndPoint.X, curve2.EndPoint.Y, Math.Round(curve2.EndPoint.Z, 4));
                                }
                                catch
                                {
                                }
                                Tools.IntersectWithA(curve1, ent2, Intersect.OnBothOperands, p3dcoll2, 0, 0);
                                foreach (Point3d p3 in p3dcoll2)
                                {
                                    if (!p3dcoll1.Contains(p3))
                                    {
                                        p3dcoll1.Add(p3);
                                    }
                                }
                            }
                        }
                        if (p3dcoll1.Count > 0)
                        {
                            //删除线生成的新线
                            int objNumBreor = objIdSelOrign.Count;
                            // The window set is replaced by the helper's result, so the next
                            // curve's break sees ids created by earlier breaks.
                            objIdSelOrign = op.BreakAtCurvePointCs(objIdSelOrign, curve1, p3dcoll1);
                            if (objIdSelOrign.Count > objNumBreor)
                            {
                                objectIdCollectionBreak.Add(objectIdColl1[i]);
                            }

                        }

                    }
                    // Split originals are erased only after the loop, as in the other overloads.
                    if (objectIdCollectionBreak.Count > 0)
                    {
                        zyDataBase.EraseSeletion(objectIdCollectionBreak);
                    }

                    // On an exception the catch returns objIdSelOrign as last reassigned, and the
                    // uncommitted transaction is discarded.
                    transaction.Commit();
                    return objIdSelOrign;
                }
            }
            catch
            {
                return objIdSelOrign;
            }
        }
    }
}
