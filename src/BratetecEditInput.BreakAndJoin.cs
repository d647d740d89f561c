/*
 * Splits curves of the working AutoCAD drawing at given points, and merges two collinear lines
 * into one line that spans their outermost end points. The break methods project each point onto
 * its curve and turn the projections into curve parameters. They call GetSplitCurves and append
 * the pieces through BratetecDataBase, then report the new ids either in a fresh collection or by
 * editing the caller's collection in place. The join methods open both lines in one transaction,
 * refuse pairs that cross or are not collinear, stretch the first line over both and erase the
 * second. The database and editor each instance uses are read once, when the instance is
 * constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;

namespace PrilaRen
{
    public partial class BratetecEditInput
    {
        /// <summary>
        /// Read when the instance is built, so an instance keeps working on the drawing that was
        /// the working database at that moment; BreakAtPointCs and both join methods start their
        /// transactions on it.
        /// </summary>
        Database db = HostApplicationServices.WorkingDatabase;
        /// <summary>
        /// Editor of the document that was active at construction; every message printed by this
        /// class goes to it, even if another document becomes active later.
        /// </summary>
        Editor ed = AcAp.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// Every method here declares a local of the same name, so the method bodies use their own
        /// new BratetecDataBase and not this field.
        /// </summary>
        BratetecDataBase bratetecDB = new BratetecDataBase();
        #region 打断操作
        /// <summary>
        /// 打断核心
        /// </summary>
        /// <param name="objIdColOrign">需要打断的实体</param>
        /// <param name="pointKd">打断点</param>
        public ObjectIdCollection BreakAtPointCs(ObjectIdCollection objIdColOrign, Point3d pointKd)
        {
            // Exceptions not caught by the per-curve handler fall to the outer catch, which
            // returns objIdColOrign in whatever state it had reached, possibly with some ids
            // already removed or added.
            try
            {
                DBObjectCollection objdbColNew = new DBObjectCollection();//新图元集合
                Point3dCollection pointCol = new Point3dCollection();
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecDataBase bratetecDB = new BratetecDataBase();
                // A single-entry collection; slot 0 is overwritten with each curve's own nearest
                // point before splitting, so one curve's projection never carries over to the next
                // curve.
                pointCol.Add(pointKd);
                // Selection filter: entity type names matching "*Line" or "Arc" that carry no
                // extended data registered under "ZyDATA", so geometry tagged that way is never
                // picked for breaking.
                TypedValue[] tV = new TypedValue[4]{ 
                                    new TypedValue((int)DxfCode.Start, "*Line,Arc"),
                                    new TypedValue((int)DxfCode.Operator, "<NOT"),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "ZyDATA"),
                                    new TypedValue((int)DxfCode.Operator,"NOT>") 
                                };
                // A 2 × 2 drawing-unit window centred on the break point; any qualifying curve
                // that crosses the window is picked, even if it does not pass exactly through
                // pointKd. For pointKd (5,5) the window runs from (4,4) to (6,6).
                Point3d P1 = new Point3d(pointKd.X - 1, pointKd.Y - 1, pointKd.Z);
                Point3d P2 = new Point3d(pointKd.X + 1, pointKd.Y + 1, pointKd.Z);
                ObjectIdCollection objIdCol = bratetecEdit.GetSelectionCrossingWindow(P1, P2, new SelectionFilter(tV));
                // Nothing found near the point: the caller's collection comes back untouched and
                // no transaction has been started.
                if (objIdCol.Count == 0)
                {
                    ed.WriteMessage("\n未能选中实体");
                    return objIdColOrign;
                }
                // Ids of originals whose split succeeded; they are erased together after the loop.
                // A curve whose split threw stays in the drawing and in objIdColOrign.
                ObjectIdCollection objTemp = new ObjectIdCollection();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in objIdCol)
                    {
                        DBObjectCollection objdbColTemp = new DBObjectCollection();
                        // Opened for write inside this transaction; objects that are not curves
                        // become null through "as" and are skipped.
                        Curve entOrign = trans.GetObject(objId, OpenMode.ForWrite) as Curve;
                        if (entOrign != null)
                        {
                            entOrign.Draw();
                            try
                            {
                                // Projects the pick point onto this curve without extending it, so
                                // the split point always lies on the curve itself. Example: a line
                                // from (0,0) to (10,0) and pointKd (4,0.5) give (4,0).
                                pointCol[0] = entOrign.GetClosestPointTo(pointKd, false);
                                DoubleCollection doubleCol = new DoubleCollection();
                                // With one point the loop runs once. It re-projects the already
                                // projected point and converts it to the parameter that
                                // GetSplitCurves takes.
                                for (int i = 0; i < pointCol.Count; i++)
                                {
                                    pointCol[i] = entOrign.GetClosestPointTo(pointCol[i], false);
                                    doubleCol.Add(entOrign.GetParameterAtPoint(pointCol[i]));
                                }
                                // For an interior point this yields two pieces that meet at the
                                // projection. The pieces are new objects that are not yet in the
                                // database, so they are only collected here and appended after the
                                // loop.
                                DBObjectCollection tmpColl = entOrign.GetSplitCurves(doubleCol);
                                foreach (DBObject obj in tmpColl)
                                {
                                    objdbColNew.Add(obj);
                                }

                                // The original id is dropped from the caller's list, so the
                                // returned list holds the pieces in its place. Curves whose ids
                                // were not in the list are still split and erased.
                                if (objIdColOrign.Contains(objId))
                                {
                                    objIdColOrign.Remove(objId);
                                }
                                objTemp.Add(objId);
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Originals are erased only after every curve has been processed, so each
                    // GetObject and split inside the loop still sees the original geometry.
                    if (objTemp.Count > 0)
                    {
                        bratetecDB.EraseSeletion(objTemp);
                    }
                    // Each piece is added to the database through AppendEntity; its ObjectId
                    // exists only after that call, and then it goes into the returned collection.
                    foreach (DBObject temobj in objdbColNew)
                    {
                        Entity ETemp = temobj as Entity;
                        bratetecDB.AppendEntity(ETemp);
                        objIdColOrign.Add(ETemp.ObjectId);
                    }
                    // Commit keeps both the erasures and the appended pieces. If an exception
                    // jumps to the outer catch first, the using block ends without a commit and
                    // the transaction is aborted.
                    trans.Commit();
                    return objIdColOrign;//返回成功打断的所有实体集合
                }
            }
            catch
            {
                return objIdColOrign;//返回成功打断的所有实体集合
            }
        }
        /// <summary>
        /// 打断核心
        /// </summary>
        /// <param name="curve">需要打断的实体</param>
        /// <param name="pointKd">打断点</param>
        public ObjectIdCollection BreakAtCurvePointCs(Curve curve, Point3d pointKd)
        {
            // Unlike BreakAtPointCs, the curve comes from the caller and this method opens no
            // transaction of its own. Erase needs the curve open for write, so the caller must
            // have opened it that way in an active transaction.
            DBObjectCollection objdbColNew = new DBObjectCollection();//新图元集合
            DBObjectCollection objdbColTemp = new DBObjectCollection();
            ObjectIdCollection objIdColSplit = new ObjectIdCollection();
            Point3dCollection pointCol = new Point3dCollection();
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            BratetecDataBase bratetecDB = new BratetecDataBase();
            pointCol.Add(pointKd);
            curve.Draw();
            try
            {
                // Same projection as in BreakAtPointCs, without extending the curve; the loop then
                // turns the projected point into a parameter.
                pointCol[0] = curve.GetClosestPointTo(pointCol[0], false);
                DoubleCollection doubleCol = new DoubleCollection();
                for (int i = 0; i < pointCol.Count; i++)
                {
                    pointCol[i] = curve.GetClosestPointTo(pointCol[i], false);
                    doubleCol.Add(curve.GetParameterAtPoint(pointCol[i]));
                }
                DBObjectCollection tmpColl = curve.GetSplitCurves(doubleCol);
                foreach (DBObject obj in tmpColl)
                {
                    objdbColNew.Add(obj);
                }
                // The original is erased before the pieces are appended. If Erase throws, the
                // catch also skips the appending, and the result is empty even though the split
                // pieces were built.
                curve.Erase(true);
                foreach (DBObject temobj in objdbColNew)
                {
                    Entity ETemp = temobj as Entity;
                    bratetecDB.AppendEntity(ETemp);
                    objIdColSplit.Add(ETemp.ObjectId);
                }
            }
            catch
            {
            }
            // Holds only the ids of the new pieces; it is empty when the projection, the split or
            // the erase failed.
            return objIdColSplit;
        }
        /// <summary>
        /// 打断核心
        /// </summary>
        /// <param name="curve">需要打断的实体</param>
        /// <param name="pointCol">打断点集合</param>
        public ObjectIdCollection BreakAtCurvePointCs(Curve curve, Point3dCollection pointCol)
        {
            try
            {
                DBObjectCollection objdbColNew = new DBObjectCollection();//新图元集合
                DBObjectCollection objdbColTemp = new DBObjectCollection();
                ObjectIdCollection objIdColSplit = new ObjectIdCollection();
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecDataBase bratetecDB = new BratetecDataBase();
                // Starting value only; each outer pass of the sort overwrites it with the distance
                // of the point at position i before any comparison is made.
                double dblTemp = -1;
                // Every break point is replaced by its projection before sorting, so the distances
                // below are measured to points that lie on the curve. The caller's pointCol is
                // changed in place, both by this projection and by the reordering.
                for (int i = 0; i < pointCol.Count; i++)
                {
                    pointCol[i] = curve.GetClosestPointTo(pointCol[i], false);
                }
                //排序
                if (curve as Line != null)
                {
                    // Selection-style sort by straight distance from the start point, which grows
                    // steadily along a Line. Example with distances [7,2,5]: when i=0, 2 is
                    // swapped in to give [2,7,5]; when i=1, the pass starts at 7, finds 5 and
                    // swaps, giving [2,5,7].
                    for (int i = 0; i < pointCol.Count - 1; i++)
                    {
                        dblTemp = curve.StartPoint.DistanceTo(pointCol[i]);
                        for (int j = i + 1; j < pointCol.Count; j++)
                        {
                            double dblTestTemp = curve.StartPoint.DistanceTo(pointCol[j]);
                            if (dblTemp == -1)
                            {
                                dblTemp = dblTestTemp;
                            }
                            else
                            {
                                // After a swap, dblTemp holds the value now at position i, so
                                // later j values are compared against the smallest value found so
                                // far in this pass.
                                if (dblTestTemp < dblTemp)
                                {
                                    Point3d pTemp = pointCol[i];
                                    pointCol[i] = pointCol[j];
                                    pointCol[j] = pTemp;
                                    dblTemp = dblTestTemp;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For arcs and other curves, the ordering key is the length along the curve
                    // from its start, found by turning each point into a parameter and then into a
                    // distance. Straight distance from the start point does not grow steadily on a
                    // curve that bends back, such as a nearly closed arc whose far end lies close
                    // to its start.
                    for (int i = 0; i < pointCol.Count - 1; i++)
                    {
                        double dblParam = curve.GetParameterAtPoint(pointCol[i]);
                        dblTemp = curve.GetDistanceAtParameter(dblParam);
                        for (int j = i + 1; j < pointCol.Count; j++)
                        {
                            double dblParamTest = curve.GetParameterAtPoint(pointCol[j]);
                            double dblTestTemp = curve.GetDistanceAtParameter(dblParamTest);
                            if (dblTemp == -1)
                            {
                                dblTemp = dblTestTemp;
                            }
                            else
                            {
                                if (dblTestTemp < dblTemp)
                                {
                                    Point3d pTemp = pointCol[i];
                                    pointCol[i] = pointCol[j];
                                    pointCol[j] = pTemp;
                                    dblTemp = dblTestTemp;
                                }
                            }

                        }
                    }
                }
                curve.Draw();
                try
                {
                    // After sorting, the parameters are added in order along the curve, so
                    // GetSplitCurves receives them in ascending order.
                    DoubleCollection doubleCol = new DoubleCollection();
                    for (int i = 0; i < pointCol.Count; i++)
                    {
                        pointCol[i] = curve.GetClosestPointTo(pointCol[i], false);
                        doubleCol.Add(curve.GetParameterAtPoint(pointCol[i]));
                    }
                    // If splitting throws, the inner catch leaves objdbColNew empty, and the
                    // method then returns an empty collection while the curve stays as it was.
                    DBObjectCollection tmpColl = curve.GetSplitCurves(doubleCol);
                    foreach (DBObject obj in tmpColl)
                    {
                        objdbColNew.Add(obj);
                    }
                }
                catch
                {
                }
                // Every returned piece is appended, however many there are. There is no check for
                // more than one piece, and the original curve is neither erased nor reported, so
                // the caller decides what happens to it.
                foreach (DBObject temobj in objdbColNew)
                {
                    Entity ETemp = temobj as Entity;
                    bratetecDB.AppendEntity(ETemp);
                    objIdColSplit.Add(ETemp.ObjectId);
                }
                return objIdColSplit;//返回成功打断的所有实体集合
            }
            catch
            {
                // A failure outside the inner split handler, such as a projection or parameter
                // lookup throwing, returns an empty collection rather than partial results.
                return new ObjectIdCollection();
            }

        }

        /// <summary>
        /// 打断核心
        /// </summary>
        /// <param name="objIdColOrign">需要打断的实体集合</param>
        /// <param name="curve">被打断的图元</param>
        /// <param name="pointCol">打断点集合</param>
        public ObjectIdCollection BreakAtCurvePointCs(ObjectIdCollection objIdColOrign, Curve curve,Point3dCollection pointCol)
        {
            // Same projection and ordering as the overload above, with one difference: the ids of
            // the pieces are merged into the caller's objIdColOrign, which is edited in place and
            // returned.
            try
            {
                DBObjectCollection objdbColNew = new DBObjectCollection();//新图元集合
                DBObjectCollection objdbColTemp = new DBObjectCollection();
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecDataBase bratetecDB = new BratetecDataBase();
                double dblTemp = -1;
                for (int i = 0; i < pointCol.Count; i++)
                {
                    pointCol[i] = curve.GetClosestPointTo(pointCol[i], false);
                }
                //排序
                if (curve as Line != null)
                {
                    // Ordering by straight distance from the start point for a Line, the same as
                    // in the previous overload.
                    for (int i = 0; i < pointCol.Count - 1; i++)
                    {
                        dblTemp = curve.StartPoint.DistanceTo(pointCol[i]);
                        for (int j = i + 1; j < pointCol.Count; j++)
                        {
                            double dblTestTemp = curve.StartPoint.DistanceTo(pointCol[j]);
                            if (dblTemp == -1)
                            {
                                dblTemp = dblTestTemp;
                            }
                            else
                            {
                                if (dblTestTemp < dblTemp)
                                {
                                    Point3d pTemp = pointCol[i];
                                    pointCol[i] = pointCol[j];
                                    pointCol[j] = pTemp;
                                    dblTemp = dblTestTemp;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Ordering by length along the curve for curves that are not lines, the same
                    // as above.
                    for (int i = 0; i < pointCol.Count - 1; i++)
                    {
                        double dblParam = curve.GetParameterAtPoint(pointCol[i]);
                        dblTemp = curve.GetDistanceAtParameter(dblParam);
                        for (int j = i + 1; j < pointCol.Count; j++)
                        {
                            double dblParamTest = curve.GetParameterAtPoint(pointCol[j]);
                            double dblTestTemp = curve.GetDistanceAtParameter(dblParamTest);
                            if (dblTemp == -1)
                            {
                                dblTemp = dblTestTemp;
                            }
                            else
                            {
                                if (dblTestTemp < dblTemp)
                                {
                                    Point3d pTemp = pointCol[i];
                                    pointCol[i] = pointCol[j];
                                    pointCol[j] = pTemp;
                                    dblTemp = dblTestTemp;
                                }
                            }

                        }
                    }
                }
                curve.Draw();
                try
                {
                    DoubleCollection doubleCol = new DoubleCollection();
                    for (int i = 0; i < pointCol.Count; i++)
                    {
                        pointCol[i] = curve.GetClosestPointTo(pointCol[i], false);
                        doubleCol.Add(curve.GetParameterAtPoint(pointCol[i]));
                    }
                    // Receives the split result, replacing the empty collection created at the
                    // top.
                    objdbColTemp = curve.GetSplitCurves(doubleCol);
                    // Only a real split, with two or more pieces, changes the caller's list. A
                    // single piece means the curve was not cut, and objIdColOrign is returned
                    // unchanged.
                    if (objdbColTemp.Count > 1)
                    {
                        foreach (DBObject obj in objdbColTemp)
                        {
                            objdbColNew.Add(obj);
                        }
                        foreach (DBObject temobj in objdbColNew)
                        {
                            Entity ETemp = temobj as Entity;
                            bratetecDB.AppendEntity(ETemp);
                            objIdColOrign.Add(ETemp.ObjectId);
                        }
                        // The original's id is removed from the list, but the curve itself is not
                        // erased here; it stays in the drawing beside its pieces unless the caller
                        // erases it.
                        objIdColOrign.Remove(curve.ObjectId);
                    }
                }
                catch
                {
                }
                // Also returned when the split threw; in that case the list is exactly as it came
                // in.
                return objIdColOrign;//返回成功打断的所有实体集合
            }
            catch
            {
                return objIdColOrign;//返回成功打断的所有实体集合
            }



        }

        #endregion
        #region 连接操作
        /// <summary>
        /// 连接操作核心
        /// </summary>
        /// <param name="objId1">第一条直线</param>
        /// <param name="objId2">第二条直线</param>
        /// <param name="is_SameLayer">是否只能在相同图层上连接，1为是，0为否</param>
        /// <param name="is_NoEntity">是否连接碰撞到的电线，1为不连接，0为连接</param>
        /// <returns>返回连接后直线的ObjectId，如果失败返回ObjectId.Null</returns>
        public ObjectId ConLineCsReturn(ObjectId objId1, ObjectId objId2, bool is_SameLayer, bool is_NoEntity)
        {
            // Every refusal returns ObjectId.Null, and so does any exception caught below, so
            // callers cannot tell an error apart from a refused join.
            try
            {
                BratetecDataBase bratetecDB = new BratetecDataBase();
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecTrans bratetecTrans = new BratetecTrans();
                Autodesk.AutoCAD.DatabaseServices.Line line1, line2;
                string strLayer1 = "", strLayer2 = "";
                ObjectId objIdNull = ObjectId.Null;
                // One transaction covers both lines. Every early return below leaves it without a
                // commit, which aborts it, so the drawing changes only when a join completes.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // Each id must be non-null and must open as a Line. Anything else, a polyline
                    // for example, prints a message and returns Null.
                    if (objId1 == ObjectId.Null)
                    {
                        ed.WriteMessage("\n您未选中直线");
                        return objIdNull;
                    }
                    line1 = (Entity)trans.GetObject(objId1, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Line;
                    if (line1 == null)
                    {
                        ed.WriteMessage("\n您未选中直线");
                        return objIdNull;
                    }
                    strLayer1 = line1.Layer;
                    if (objId2 == ObjectId.Null)
                    {
                        ed.WriteMessage("\n您未选中直线");
                        return objIdNull;
                    }
                    line2 = (Entity)trans.GetObject(objId2, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Line;
                    if (line2 == null)
                    {
                        ed.WriteMessage("\n您未选中直线");
                        return objIdNull;
                    }
                    strLayer2 = line2.Layer;
                    // With is_SameLayer set, lines on different layers are refused without any
                    // message.
                    if (is_SameLayer && strLayer1 != strLayer2)
                    {
                        return objIdNull;
                    }
                    else
                    {
                        Point3dCollection p3dCol = new Point3dCollection();
                        // Both lines are extended for the intersection test. The method goes on to
                        // the join only if p3dCol stays empty; any intersection point found ends
                        // it with Null.
                        Tools.IntersectWithA(line1, line2, Intersect.ExtendBoth, p3dCol, 0, 0);
                        if (p3dCol.Count == 0)
                        {
                            Point3d P1 = line1.StartPoint;
                            Point3d P2 = line1.EndPoint;
                            Point3d P3 = line2.StartPoint;
                            Point3d P4 = line2.EndPoint;
                            // v1 is line1's direction, from P2 to P1, and v2 and v3 join P1 and P3
                            // in both senses, all taken from the Point3dto2d results. If P3 lies
                            // on line1's infinite line, v2 or v3 has line1's direction, which
                            // tells collinear lines apart from lines that are only parallel.
                            Vector2d v1 = new Vector2d(bratetecDB.Point3dto2d(P1).X - bratetecDB.Point3dto2d(P2).X, bratetecDB.Point3dto2d(P1).Y - bratetecDB.Point3dto2d(P2).Y);
                            Vector2d v2 = new Vector2d(bratetecDB.Point3dto2d(P1).X - bratetecDB.Point3dto2d(P3).X, bratetecDB.Point3dto2d(P1).Y - bratetecDB.Point3dto2d(P3).Y);
                            Vector2d v3 = new Vector2d(bratetecDB.Point3dto2d(P3).X - bratetecDB.Point3dto2d(P1).X, bratetecDB.Point3dto2d(P3).Y - bratetecDB.Point3dto2d(P1).Y);
                            double dblAngle1 = v1.Angle;
                            // Folds an angle into the range 0 to π in whole steps of π, so a
                            // direction and its reverse compare as equal. Example: an angle of
                            // 3π/2, pointing down, becomes π/2, the same as a line pointing up.
                            for (; dblAngle1 < 0L; dblAngle1 += Math.PI) { }
                            for (; dblAngle1 > Math.PI; dblAngle1 -= Math.PI) { }
                            double dblAngle2 = v2.Angle;
                            for (; dblAngle2 < 0L; dblAngle2 += Math.PI) { }
                            for (; dblAngle2 > Math.PI; dblAngle2 -= Math.PI) { }
                            double dblAngle3 = v3.Angle;
                            for (; dblAngle3 < 0L; dblAngle3 += Math.PI) { }
                            for (; dblAngle3 > Math.PI; dblAngle3 -= Math.PI) { }
                            // Collinearity test with a tolerance of 0.01 radian; parallel lines
                            // that are offset sideways fail it and return Null.
                            if (Math.Abs(dblAngle1 - dblAngle2) <= 0.01 || Math.Abs(dblAngle1 - dblAngle3) <= 0.01)
                            {
                                // Finds the farthest pair among the four end points by testing all
                                // six pairs, starting from line1's own length. A pair replaces the
                                // current best only when it is strictly longer, so ties keep the
                                // earlier pair. PSE and PEE become the ends of the merged line,
                                // and PNoUse and PNoUse2 become the two inner ends that bound the
                                // gap.
                                double dblMax = P1.DistanceTo(P2);
                                Point3d PSE = P1;
                                Point3d PEE = P2;
                                // If line1 alone is the longest pair, as when line2 lies inside
                                // line1, no branch below runs and PNoUse and PNoUse2 keep this
                                // default of (0,0,0).
                                Point3d PNoUse = new Point3d();
                                Point3d PNoUse2 = new Point3d();

                                // Example: line1 (0,0)-(4,0) and line2 (6,0)-(10,0) give P1P2=4,
                                // P1P3=6, P1P4=10, P2P3=2, P2P4=6 and P3P4=4. P1-P4 wins, so the
                                // merged line spans (0,0)-(10,0) and the inner ends are (4,0) and
                                // (6,0).
                                if (P1.DistanceTo(P3) > dblMax)
                                {
                                    dblMax = P1.DistanceTo(P3);
                                    PSE = P1;
                                    PEE = P3;
                                    PNoUse = P2;
                                    PNoUse2 = P4;
                                }
                                if (P1.DistanceTo(P4) > dblMax)
                                {
                                    dblMax = P1.DistanceTo(P4);
                                    PSE = P1;
                                    PEE = P4;
                                    PNoUse = P2;
                                    PNoUse2 = P3;
                                }

                                if (P2.DistanceTo(P3) > dblMax)
                                {
                                    dblMax = P2.DistanceTo(P3);
                                    PSE = P2;
                                    PEE = P3;
                                    PNoUse = P1;
                                    PNoUse2 = P4;
                                }
                                if (P2.DistanceTo(P4) > dblMax)
                                {
                                    dblMax = P2.DistanceTo(P4);
                                    PSE = P2;
                                    PEE = P4;
                                    PNoUse = P1;
                                    PNoUse2 = P3;
                                }

                                if (P3.DistanceTo(P4) > dblMax)
                                {
                                    dblMax = P3.DistanceTo(P4);
                                    PSE = P3;
                                    PEE = P4;
                                    PNoUse = P1;
                                    PNoUse2 = P2;
                                }
                                // Without the entity check the join is unconditional: line1 is
                                // stretched over the farthest pair and line2 is erased.
                                if (!is_NoEntity)
                                {
                                    line1.StartPoint = PSE;
                                    line1.EndPoint = PEE;
                                    line2.Erase(true);
                                }
                                else
                                {
                                    // Filter for the check at the inner ends: type names matching
                                    // "*Line", Insert, Arc or Circle, excluding anything that
                                    // carries "ZyDATA" extended data.
                                    TypedValue[] tV = new TypedValue[6]{
                                            new TypedValue((int)DxfCode.Operator, "<AND"),
                                            new TypedValue((int)DxfCode.Start, "*Line,Insert,Arc,Circle"),
                                            new TypedValue((int)DxfCode.Operator, "<NOT"),
                                            new TypedValue((int)DxfCode.ExtendedDataRegAppName, "ZyDATA"),
                                            new TypedValue((int)DxfCode.Operator, "NOT>"),
                                            new TypedValue((int)DxfCode.Operator,"AND>")
                                        };

                                    int intNumInPoint = bratetecEdit.GetEntNuminPoint(PNoUse, tV, true);
                                    int intNumInPoint2 = bratetecEdit.GetEntNuminPoint(PNoUse2, tV, true);

                                    // The join goes ahead only when GetEntNuminPoint reports
                                    // exactly one such entity at each inner end. Any other count
                                    // at either end refuses the join and leaves both lines as they
                                    // were.
                                    if (intNumInPoint == 1 && intNumInPoint2 == 1)
                                    {
                                        line1.StartPoint = PSE;
                                        line1.EndPoint = PEE;
                                        line2.Erase(true);
                                    }
                                    else
                                    {
                                        return objIdNull;
                                    }
                                }
                            }
                            else
                            {
                                return objIdNull;
                            }
                        }
                        else
                        {
                            return objIdNull;
                        }
                        // Reached only after one of the two join branches has run; the commit
                        // keeps line1's new ends and the erasure of line2.
                        trans.Commit();
                    }

                }
                // line1's id remains valid after the transaction is closed; it identifies the
                // merged line.
                return line1.ObjectId;
            }
            catch
            {
                return ObjectId.Null;
            }
        }
        /// <summary>
        /// 连接操作核心
        /// </summary>
        /// <param name="objId1">第一条直线</param>
        /// <param name="objId2">第二条直线</param>
        /// <param name="dblMax">两条直线之间允许的最大间距</param>
        /// <param name="is_SameLayer">是否只能在相同图层上连接，1为是，0为否</param>
        /// <param name="is_NoEntity">是否连接碰撞到的电线，1为不连接，0为连接</param>
        /// <returns>返回连接后直线的ObjectId，如果失败返回ObjectId.Null</returns>
        public ObjectId ConLineCsReturn(ObjectId objId1, ObjectId objId2, double dblMax, bool is_SameLayer, bool is_NoEntity)
        {
            // Same flow as the overload above, with dblMax added as an upper limit on the gap
            // between the two inner end points.
            try
            {
                BratetecDataBase bratetecDB = new BratetecDataBase();
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecTrans bratetecTrans = new BratetecTrans();
                Autodesk.AutoCAD.DatabaseServices.Line line1, line2;
                string strLayer1 = "", strLayer2 = "";
                ObjectId objIdNull = ObjectId.Null;
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    if (objId1 == ObjectId.Null)
                    {
                        ed.WriteMessage("\n您未选中直线");
                        return objIdNull;
                    }
                    line1 = (Entity)trans.GetObject(objId1, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Line;
                    if (line1 == null)
                    {
                        ed.WriteMessage("\n您未选中直线");
                        return objIdNull;
                    }
                    strLayer1 = line1.Layer;
                    if (objId2 == ObjectId.Null)
                    {
                        ed.WriteMessage("\n您未选中直线");
                        return objIdNull;
                    }
                    line2 = (Entity)trans.GetObject(objId2, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Line;
                    if (line2 == null)
                    {
                        ed.WriteMessage("\n您未选中直线");
                        return objIdNull;
                    }
                    strLayer2 = line2.Layer;
                    if (is_SameLayer && strLayer1 != strLayer2)
                    {
                        return objIdNull;
                    }
                    else
                    {
                        Point3dCollection p3dCol = new Point3dCollection();
                        Tools.IntersectWithA(line1, line2, Intersect.ExtendBoth, p3dCol, 0, 0);
                        if (p3dCol.Count == 0)
                        {
                            Point3d P1 = line1.StartPoint;
                            Point3d P2 = line1.EndPoint;
                            Point3d P3 = line2.StartPoint;
                            Point3d P4 = line2.EndPoint;
                            Vector2d v1 = new Vector2d(bratetecDB.Point3dto2d(P1).X - bratetecDB.Point3dto2d(P2).X, bratetecDB.Point3dto2d(P1).Y - bratetecDB.Point3dto2d(P2).Y);
                            Vector2d v2 = new Vector2d(bratetecDB.Point3dto2d(P1).X - bratetecDB.Point3dto2d(P3).X, bratetecDB.Point3dto2d(P1).Y - bratetecDB.Point3dto2d(P3).Y);
                            Vector2d v3 = new Vector2d(bratetecDB.Point3dto2d(P3).X - bratetecDB.Point3dto2d(P1).X, bratetecDB.Point3dto2d(P3).Y - bratetecDB.Point3dto2d(P1).Y);
                            double dblAngle1 = v1.Angle;
                            for (; dblAngle1 < 0L; dblAngle1 += Math.PI) { }
                            for (; dblAngle1 > Math.PI; dblAngle1 -= Math.PI) { }
                            double dblAngle2 = v2.Angle;
                            for (; dblAngle2 < 0L; dblAngle2 += Math.PI) { }
                            for (; dblAngle2 > Math.PI; dblAngle2 -= Math.PI) { }
                            double dblAngle3 = v3.Angle;
                            for (; dblAngle3 < 0L; dblAngle3 += Math.PI) { }
                            for (; dblAngle3 > Math.PI; dblAngle3 -= Math.PI) { }
                            if (Math.Abs(dblAngle1 - dblAngle2) <= 0.01 || Math.Abs(dblAngle1 - dblAngle3) <= 0.01)
                            {
                                // Holds the longest pair length found so far; it is kept apart
                                // from the dblMax parameter, which limits the gap instead.
                                double dblMaxTemp = P1.DistanceTo(P2);
                                Point3d PSE = P1;
                                Point3d PEE = P2;
                                Point3d PNoUse = new Point3d();
                                Point3d PNoUse2 = new Point3d();

                                if (P1.DistanceTo(P3) > dblMaxTemp)
                                {
                                    dblMaxTemp = P1.DistanceTo(P3);
                                    PSE = P1;
                                    PEE = P3;
                                    PNoUse = P2;
                                    PNoUse2 = P4;
                                }
                                if (P1.DistanceTo(P4) > dblMaxTemp)
                                {
                                    dblMaxTemp = P1.DistanceTo(P4);
                                    PSE = P1;
                                    PEE = P4;
                                    PNoUse = P2;
                                    PNoUse2 = P3;
                                }

                                if (P2.DistanceTo(P3) > dblMaxTemp)
                                {
                                    dblMaxTemp = P2.DistanceTo(P3);
                                    PSE = P2;
                                    PEE = P3;
                                    PNoUse = P1;
                                    PNoUse2 = P4;
                                }
                                if (P2.DistanceTo(P4) > dblMaxTemp)
                                {
                                    dblMaxTemp = P2.DistanceTo(P4);
                                    PSE = P2;
                                    PEE = P4;
                                    PNoUse = P1;
                                    PNoUse2 = P3;
                                }

                                if (P3.DistanceTo(P4) > dblMaxTemp)
                                {
                                    dblMaxTemp = P3.DistanceTo(P4);
                                    PSE = P3;
                                    PEE = P4;
                                    PNoUse = P1;
                                    PNoUse2 = P2;
                                }

                                // The dblMax limit applies only in the entity-checked branch. With
                                // is_NoEntity false, collinear lines merge whatever the size of
                                // their gap.
                                if (!is_NoEntity)
                                {
                                    line1.StartPoint = PSE;
                                    line1.EndPoint = PEE;
                                    line2.Erase(true);
                                }
                                else
                                {
                                    // Gap test on the inner ends. With line1 (0,0)-(4,0) and line2
                                    // (6,0)-(10,0) the gap is 2, so a dblMax of 1.5 refuses the
                                    // join, while a dblMax of 2 or more lets it go on to the
                                    // entity check.
                                    if (PNoUse.DistanceTo(PNoUse2) > dblMax)
                                    {
                                        return objIdNull;
                                    }
                                    TypedValue[] tV = new TypedValue[6]{
                                            new TypedValue((int)DxfCode.Operator, "<AND"),
                                            new TypedValue((int)DxfCode.Start, "*Line,Insert,Arc,Circle"),
                                            new TypedValue((int)DxfCode.Operator, "<NOT"),
                                            new TypedValue((int)DxfCode.ExtendedDataRegAppName, "ZyDATA"),
                                            new TypedValue((int)DxfCode.Operator, "NOT>"),
                                            new TypedValue((int)DxfCode.Operator,"AND>")
                                        };

                                    int intNumInPoint = bratetecEdit.GetEntNuminPoint(PNoUse, tV, true);
                                    int intNumInPoint2 = bratetecEdit.GetEntNuminPoint(PNoUse2, tV, true);

                                    if (intNumInPoint == 1 && intNumInPoint2 == 1)
                                    {
                                        line1.StartPoint = PSE;
                                        line1.EndPoint = PEE;
                                        line2.Erase(true);
                                    }
                                    else
                                    {
                                        return objIdNull;
                                    }
                                }
                            }
                            else
                            {
                                return objIdNull;
                            }

                        }
                        else
                        {
                            return objIdNull;
                        }
                        // Reached only when a join branch has modified both lines; without this
                        // commit the edits would be discarded when the transaction is disposed.
                        trans.Commit();
                    }

                }
                return line1.ObjectId;
            }
            catch
            {
                return ObjectId.Null;
            }
        }
        #endregion 连接操作
        #region 其他
        /// <summary>
        /// 模拟Esc命令
        /// </summary>
        public void sendEsccommand()
        {
            try
            {
                // Gets the running application's COM automation object and sends two escape
                // characters to the active document's command line, cancelling any active prompt.
                // Any failure, such as having no active document, is swallowed.
                Autodesk.AutoCAD.Interop.AcadApplication acadApp = (Autodesk.AutoCAD.Interop.AcadApplication)AcAp.AcadApplication;
                acadApp.ActiveDocument.SendCommand("\x1b\x1b");
            }
            catch { }
        }
        #endregion
    }
}
