/*
 * Finds the points where pipe curves inside a crossing window meet, and breaks the curves at those
 * points. With the elevation option on, it also inserts riser blocks where two curves cross in
 * plan but sit at different heights. Each break method selects by window and narrows the result to
 * line-type and arc entities without ZyDATA extended data. For every curve it then gathers
 * intersection points against every other selected curve and passes them to BreakAtCurvePointCs,
 * whose returned id collection replaces the selection. Split originals are erased after the loop,
 * in the same transaction that is committed at the end. GetIntersectPointCs runs the same pairwise
 * test read-only and returns only the distinct points.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;
using System;

namespace PrilaRen
{
    public partial class BratetecDataBase
    {
        /// <summary>
        /// 求交点并打断管线
        /// </summary>
        public ObjectIdCollection BreakAtIntersectCsFq(Point3d point3, Point3d point4, bool is_Lg, double blxs,double insertbs, ObjectId blockLayerId)
        {
            // The window selection is returned on every exit path, so callers get a usable id
            // collection even when nothing is broken. is_Lg turns on the height check that inserts
            // risers, blxs scales the heights passed to InsertRiser, and insertbs and blockLayerId
            // are passed through to it unchanged.
            BratetecEditInput bratetecEditInput = new BratetecEditInput();
            ObjectIdCollection objIdSel = bratetecEditInput.GetSelectionCrossingWindow(point3, point4);
            try
            {
                ObjectIdCollection objsId = new ObjectIdCollection();
                BratetecDataBase dB = new BratetecDataBase();
                // The type filter keeps entities whose DXF name matches *Line or Arc; the wildcard
                // matches any type name ending in LINE, such as LINE or LWPOLYLINE. The NOT group
                // then drops any entity carrying extended data registered under ZyDATA.
                TypedValue tv_1 = new TypedValue((int)DxfCode.Start, "*Line,Arc");
                TypedValue tv_2 = new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "<NOT");
                TypedValue tv_3 = new TypedValue((int)DxfCode.ExtendedDataRegAppName, "ZyDATA");
                TypedValue tv_4 = new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "NOT>");
                BratetecTrans bratetecTrans = new BratetecTrans();
                TypedValue[] tvs = new TypedValue[] { tv_1, tv_2, tv_3, tv_4 };

                // Only this filtered subset takes part in intersecting and breaking. When it is
                // empty, nothing is changed and the raw window selection is returned.
                ObjectIdCollection objIdPrevSel = bratetecEditInput.GetSelectionPrevious(objIdSel, new SelectionFilter(tvs));
                if (objIdPrevSel.Count == 0) return objIdSel;

                using (Transaction trans2 = db.TransactionManager.StartTransaction())
                {
                    // The riser block must be present before any InsertRiser call. When it is
                    // missing and cannot be copied in, the method returns before touching any
                    // curve, and leaving the using block without Commit aborts the transaction.
                    BlockTable bt = (BlockTable)trans2.GetObject(db.BlockTableId, OpenMode.ForWrite);
                    if (!bt.Has("riser"))
                    {
                        if (!dB.CopyFromOtherDwg("riser"))
                            return objIdSel;
                    }
                    objsId = new ObjectIdCollection();
                    // Outer loop: pts gathers every point at which curve1 must be split. Each pair
                    // is visited twice, as (i,j) and (j,i), so both curves of a crossing collect
                    // their own break points. objIdPrevSel is never updated, so later passes still
                    // test against the original curves, not the new pieces.
                    for (int i = 0; i < objIdPrevSel.Count; i++)
                    {
                        Point3dCollection pts = new Point3dCollection();
                        // The cast throws for a non-curve entity. The outer catch then returns the
                        // selection, and the transaction is rolled back.
                        Curve curve1 = (Curve)trans2.GetObject(objIdPrevSel[i], OpenMode.ForWrite);
                        string pipeType = "";
                        // The PIPETYPE string is handed to every InsertRiser call made for this
                        // curve. Curves without it use the fixed default pipe type below.
                        object pipeTypeXData = dB.GetXData(objIdPrevSel[i], "PIPETYPE", (int)DxfCode.ExtendedDataAsciiString);
                        if (pipeTypeXData == null)
                        {
                            pipeType = "镀锌钢管";
                        }
                        else
                        {
                            pipeType = pipeTypeXData.ToString();
                        }

                        try
                        {
                            // Rounding endpoint heights to 4 decimals makes near-equal heights
                            // compare as equal, e.g. 2999.99999 becomes 3000.0. The rounded value
                            // is written back to the curve itself. If setting an endpoint throws,
                            // the empty catch leaves the curve unchanged and the method continues.
                            curve1.StartPoint = new Point3d(
                                curve1.StartPoint.X,
                                curve1.StartPoint.Y,
                                Math.Round(curve1.StartPoint.Z, 4));
                            curve1.EndPoint = new Point3d(
                                curve1.EndPoint.X,
                                curve1.EndPoint.Y,
                                Math.Round(curve1.EndPoint.Z, 4));
                        }
                        catch { }

                        for (int j = 0; j < objIdPrevSel.Count; j++)
                        {
                            if (j == i) continue;

                            Point3dCollection pts2 = new Point3dCollection();
                            // ent2 is used as the intersection operand. curve2 is the same object
                            // viewed as a Curve and is null for a non-curve; the rounding below
                            // then throws and is swallowed, but a later read of curve2 would reach
                            // the outer catch.
                            Entity ent2 = (Entity)trans2.GetObject(objIdPrevSel[j], OpenMode.ForWrite);
                            Curve curve2 =
                                ent2 as Curve;
                            try
                            {
                                curve2.StartPoint = new Point3d(
                               curve2.StartPoint.X,
                                curve2.StartPoint.Y,
                                Math.Round(curve2.StartPoint.Z, 4));
                                curve2.EndPoint = new Point3d(
                                    curve2.EndPoint.X,
                                    curve2.EndPoint.Y,
                                    Math.Round(curve2.EndPoint.Z, 4));
                            }
                            catch { }
                            // OnBothOperands keeps only points that lie on both real curves, never
                            // on their extensions.
                            Tools.IntersectWithA(
                                        curve1,
                                        ent2,
                                        Intersect.OnBothOperands,
                                        pts2);
                            // A point shared with several other curves is added once, so
                            // BreakAtCurvePointCs receives each break point a single time.
                            foreach (Point3d p in pts2)
                            {
                                if (!pts.Contains(p))
                                    pts.Add(p);
                            }

                            // 如果两条线不相交，需要判断立面是否相交
                            if (pts2.Count == 0 & is_Lg)
                            {
                                // The height check is skipped when both curves are level (endpoint
                                // Z difference at most 0.01) and curve1's start lies within 0.01
                                // of curve2's end height. Example: heights 1000/1000 and
                                // 1000/1000.005 are skipped; 1000/1000 and 3000/3000 go on to the
                                // plan test.
                                if (Math.Abs((curve1.StartPoint.Z - curve1.EndPoint.Z)) <= 0.01 && Math.Abs((curve2.StartPoint.Z - curve2.EndPoint.Z)) <= 0.01 && Math.Abs((curve1.StartPoint.Z - curve2.EndPoint.Z)) <= 0.01)
                                    continue;
                                // Temporary copies are made so that the real curves keep their
                                // heights. Each copy is pressed onto Z = 0 so that the crossing
                                // can be found as seen in plan.
                                ObjectId flatCopyId1 = Tools.Copy(curve1);
                                Curve flatCurve1 = trans2.GetObject(
                                    flatCopyId1, OpenMode.ForWrite) as Curve;
                                // Lines and polylines are flattened by setting their endpoints to
                                // Z = 0. Arcs are moved as a whole so that the centre lands on Z =
                                // 0. Any other curve type keeps its heights.
                                if (flatCurve1 as Line != null)
                                {
                                    flatCurve1.StartPoint =
                                        dB.PointZto0(flatCurve1.StartPoint);
                                    flatCurve1.EndPoint =
                                        dB.PointZto0(flatCurve1.EndPoint);
                                }
                                else
                                {
                                    Arc arc = flatCurve1 as Arc;
                                    if (arc != null)
                                    {
                                        bratetecTrans.Move(flatCurve1, arc.Center,
                                        dB.PointZto0(arc.Center));
                                    }
                                    else
                                    {
                                        Polyline pl = flatCurve1 as Polyline;
                                        if (pl != null)
                                        {
                                            flatCurve1.StartPoint =
                                        dB.PointZto0(flatCurve1.StartPoint);
                                            flatCurve1.EndPoint =
                                        dB.PointZto0(flatCurve1.EndPoint);
                                        }
                                    }
                                }
                                // The second copy gets the same treatment, so both operands lie in
                                // the Z = 0 plane before they are intersected.
                                ObjectId flatCopyId2 = Tools.Copy(ent2);
                                Curve flatCurve2 = trans2.GetObject(
                                    flatCopyId2, OpenMode.ForWrite) as Curve;
                                if (flatCurve2 as Line != null)
                                {
                                    flatCurve2.StartPoint =
                                        dB.PointZto0(flatCurve2.StartPoint);
                                    flatCurve2.EndPoint =
                                        dB.PointZto0(flatCurve2.EndPoint);
                                }
                                else
                                {
                                    Arc arc = flatCurve2 as Arc;
                                    if (arc != null)
                                    {
                                        bratetecTrans.Move(flatCurve2, arc.Center,
                                        dB.PointZto0(arc.Center));
                                    }
                                    else
                                    {
                                        Polyline pl = flatCurve2 as Polyline;
                                        if (pl != null)
                                        {
                                            flatCurve2.StartPoint =
                                        dB.PointZto0(flatCurve2.StartPoint);
                                            flatCurve2.EndPoint =
                                        dB.PointZto0(flatCurve2.EndPoint);
                                        }
                                    }
                                }
                                Point3dCollection picks1 =
                                    new Point3dCollection();
                                // picks1 receives the plan crossing points of the two flattened
                                // copies. It stays empty when the curves do not cross in plan
                                // either.
                                Tools.IntersectWithA(
                                       flatCurve2,
                                       flatCurve1, Intersect.OnBothOperands, picks1);

                                for (int k = 0; k < picks1.Count; k++)
                                {
                                    // Each crossing point is replaced by the nearest point on
                                    // flatCurve1 itself, with no extension. The vertical probe
                                    // below therefore starts on curve1's plan path.
                                    picks1[k] = flatCurve1.GetClosestPointTo(picks1[k], false);
                                }
                                Point3dCollection picks2 =
                                   new Point3dCollection();
                                Point3dCollection picks3 =
                                    new Point3dCollection();
                                foreach (Point3d pts3 in picks1)
                                {
                                    picks2.Clear();
                                    picks3.Clear();
                                    // Vertical probe through the plan point. With ExtendBoth the
                                    // line acts as unbounded, so the end at Z 200 only sets the
                                    // direction. Intersecting it with the original curves gives
                                    // the 3D point on each curve above or below the plan point.
                                    Line line = new Line(pts3, new Point3d(pts3.X, pts3.Y, 200));
                                    Tools.IntersectWithA(
                                        line,
                                         curve1, Intersect.ExtendBoth, picks2);

                                    Tools.IntersectWithA(
                                         line,
                                          ent2, Intersect.ExtendBoth, picks3);
                                    // A riser is placed only when the probe hits each original
                                    // curve exactly once. Zero or several hits skip this plan
                                    // point.
                                    if (picks2.Count == 1 && picks3.Count == 1)
                                    {
                                        // InsertRiser takes the lower height first and the higher
                                        // second, both scaled by blxs / 1000. Example: curve1 at Z
                                        // 3000, ent2 at Z 1000 and blxs 1 give 1.0 and 3.0. The
                                        // riser always goes at ent2's point, and the size argument
                                        // is fixed at 25.
                                        if (picks2[0].Z > picks3[0].Z)
                                        {
                                            dB.InsertRiser(picks3[0].Z * blxs / 1000.0, picks2[0].Z * blxs / 1000.0, picks3[0], "25", blockLayerId, blxs, insertbs, pipeType);
                                        }
                                        else
                                        {
                                            dB.InsertRiser(picks2[0].Z * blxs / 1000.0, picks3[0].Z * blxs / 1000.0, picks3[0], "25", blockLayerId, blxs, insertbs, pipeType);
                                        }
                                        // The hit on curve1 becomes a break point, so curve1 is
                                        // split where the riser meets it.
                                        if (!pts.Contains(picks2[0]))
                                            pts.Add(picks2[0]);
                                    }
                                }
                                // The flattened copies only serve as probes and are erased before
                                // the next pair.
                                flatCurve1.Erase(true);
                                flatCurve2.Erase(true);
                            }
                        }
                        // A returned count above countTemp is taken to mean that curve1 was split,
                        // and its id is queued for erasure. Example: 5 ids before and 7 after
                        // queue it; 5 after does not.
                        if (pts.Count > 0)
                        {
                            int countTemp = objIdSel.Count;
                            objIdSel =
                                bratetecEditInput.BreakAtCurvePointCs(
                                objIdSel, curve1, pts);
                            if (objIdSel.Count > countTemp)
                            {
                                objsId.Add(objIdPrevSel[i]);
                            }
                        }
                    }
                    // Originals are erased only after the loop, because every later pass still
                    // opens and intersects them through objIdPrevSel.
                    if (objsId.Count > 0)
                        dB.EraseSeletion(objsId);
                    // Commit keeps the changes made through trans2, such as the rounded heights
                    // and the erased copies. The returned collection is the one last produced by
                    // BreakAtCurvePointCs.
                    trans2.Commit();
                    return objIdSel;
                }
            }
            catch
            {
                // On any failure, objIdSel is returned as last assigned. Changes made through
                // trans2 are dropped, because the transaction is disposed without Commit.
                return objIdSel;
            }
        }
        public ObjectIdCollection BreakAtIntersectCsFq(Point3d point3, Point3d point4, TypedValue[] tvs1)
        {
            // Variant without height checking: tvs1 narrows the window selection, and curves are
            // broken only where the intersection call reports them meeting. No riser block is
            // needed or inserted, and no pipe type is read.
            BratetecEditInput bratetecEditInput = new BratetecEditInput();
            ObjectIdCollection objIdSel = bratetecEditInput.GetSelectionCrossingWindow(point3, point4, tvs1);
            try
            {
                ObjectIdCollection objsId = new ObjectIdCollection();
                BratetecDataBase dB = new BratetecDataBase();
                TypedValue tv_1 = new TypedValue((int)DxfCode.Start, "*Line,Arc");
                TypedValue tv_2 = new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "<NOT");
                TypedValue tv_3 = new TypedValue((int)DxfCode.ExtendedDataRegAppName, "ZyDATA");
                TypedValue tv_4 = new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "NOT>");
                TypedValue[] tvs = new TypedValue[] { tv_1, tv_2, tv_3, tv_4 };

                // Same ZyDATA exclusion as the other break methods, applied on top of the tvs1
                // selection. An empty result leaves the drawing untouched.
                ObjectIdCollection objIdPrevSel = bratetecEditInput.GetSelectionPrevious(objIdSel, new SelectionFilter(tvs));
                if (objIdPrevSel.Count == 0) return objIdSel;

                using (Transaction trans2 = db.TransactionManager.StartTransaction())
                {
                    // No block table check is made here, because this variant never inserts a
                    // block.
                    objsId = new ObjectIdCollection();
                    for (int i = 0; i < objIdPrevSel.Count; i++)
                    {
                        Point3dCollection pts = new Point3dCollection();

                        Curve curve1 = (Curve)trans2.GetObject(objIdPrevSel[i], OpenMode.ForWrite);

                        try
                        {
                            // Heights are rounded to 4 decimals and written back, as in the first
                            // overload. A failure to set an endpoint is ignored.
                            curve1.StartPoint = new Point3d(
                                curve1.StartPoint.X,
                                curve1.StartPoint.Y,
                                Math.Round(curve1.StartPoint.Z, 4));
                            curve1.EndPoint = new Point3d(
                                curve1.EndPoint.X,
                                curve1.EndPoint.Y,
                                Math.Round(curve1.EndPoint.Z, 4));
                        }
                        catch { }

                        for (int j = 0; j < objIdPrevSel.Count; j++)
                        {
                            if (j == i) continue;

                            Point3dCollection pts2 = new Point3dCollection();

                            // Each other curve in the subset is intersected with curve1. Visiting
                            // pairs in both orders gives each curve its own break points.
                            Entity ent2 = (Entity)trans2.GetObject(objIdPrevSel[j], OpenMode.ForWrite);
                            Curve curve2 =
                                ent2 as Curve;
                            try
                            {
                                curve2.StartPoint = new Point3d(
                               curve2.StartPoint.X,
                                curve2.StartPoint.Y,
                                Math.Round(curve2.StartPoint.Z, 4));
                                curve2.EndPoint = new Point3d(
                                    curve2.EndPoint.X,
                                    curve2.EndPoint.Y,
                                    Math.Round(curve2.EndPoint.Z, 4));
                            }
                            catch { }
                            Tools.IntersectWithA(
                                        curve1,
                                        ent2,
                                        Intersect.OnBothOperands,
                                      pts2);
                            foreach (Point3d p in pts2)
                            {
                                if (!pts.Contains(p))
                                    pts.Add(p);
                            }
                        }
                        // Only curves with at least one point reach BreakAtCurvePointCs. A grown
                        // id count queues the original for erasure.
                        if (pts.Count > 0)
                        {
                            int countTemp = objIdSel.Count;
                            objIdSel =
                                bratetecEditInput.BreakAtCurvePointCs(
                                objIdSel, curve1, pts);
                            if (objIdSel.Count > countTemp)
                            {
                                objsId.Add(objIdPrevSel[i]);
                            }
                        }
                    }
                    // Split originals are erased after every pair has been tested, since the loops
                    // keep opening them by id.
                    if (objsId.Count > 0)
                        dB.EraseSeletion(objsId);
                    trans2.Commit();
                    return objIdSel;
                }
            }
            catch
            {
                // Any exception returns the selection as last assigned, with trans2 rolled back.
                return objIdSel;
            }
        }
        public ObjectIdCollection BreakAtIntersectCsFq(Point3d point3, Point3d point4, TypedValue[] tvs1, bool is_Lg, double blxs, double insertbs, ObjectId blockLayerId)
        {
            BratetecEditInput bratetecEditInput = new BratetecEditInput();
            // Combines the other two overloads: tvs1 narrows the window selection as in the
            // plan-only variant, while the riser and height logic follows the first overload step
            // by step.
            ObjectIdCollection objIdSel = bratetecEditInput.GetSelectionCrossingWindow(point3, point4, tvs1);
            try
            {
                ObjectIdCollection objsId = new ObjectIdCollection();
                BratetecDataBase dB = new BratetecDataBase();
                TypedValue tv_1 = new TypedValue((int)DxfCode.Start, "*Line,Arc");
                TypedValue tv_2 = new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "<NOT");
                TypedValue tv_3 = new TypedValue((int)DxfCode.ExtendedDataRegAppName, "ZyDATA");
                TypedValue tv_4 = new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "NOT>");
                BratetecTrans bratetecTrans = new BratetecTrans();
                TypedValue[] tvs = new TypedValue[] { tv_1, tv_2, tv_3, tv_4 };

                ObjectIdCollection objIdPrevSel = bratetecEditInput.GetSelectionPrevious(objIdSel, new SelectionFilter(tvs));
                if (objIdPrevSel.Count == 0) return objIdSel;

                using (Transaction trans2 = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)trans2.GetObject(db.BlockTableId, OpenMode.ForWrite);
                    // The riser block is loaded before any curve is touched. If it cannot be
                    // copied in, the method exits with the window selection and nothing changed.
                    if (!bt.Has("riser"))
                    {
                        if (!dB.CopyFromOtherDwg("riser"))
                            return objIdSel;
                    }
                    objsId = new ObjectIdCollection();
                    for (int i = 0; i < objIdPrevSel.Count; i++)
                    {
                        Point3dCollection pts = new Point3dCollection();
                        Curve curve1 = (Curve)trans2.GetObject(objIdPrevSel[i], OpenMode.ForWrite);
                        string pipeType = "";
                        // The pipe type is read per curve, so each riser carries the type of the
                        // curve it was found on, with the fixed default for curves lacking
                        // PIPETYPE.
                        object pipeTypeXData = dB.GetXData(objIdPrevSel[i], "PIPETYPE", (int)DxfCode.ExtendedDataAsciiString);
                        if (pipeTypeXData == null)
                        {
                            pipeType = "镀锌钢管";
                        }
                        else
                        {
                            pipeType = pipeTypeXData.ToString();
                        }

                        try
                        {
                            curve1.StartPoint = new Point3d(
                                curve1.StartPoint.X,
                                curve1.StartPoint.Y,
                                Math.Round(curve1.StartPoint.Z, 4));
                            curve1.EndPoint = new Point3d(
                                curve1.EndPoint.X,
                                curve1.EndPoint.Y,
                                Math.Round(curve1.EndPoint.Z, 4));
                        }
                        catch { }

                        for (int j = 0; j < objIdPrevSel.Count; j++)
                        {
                            if (j == i) continue;

                            Point3dCollection pts2 = new Point3dCollection();
                            Entity ent2 = (Entity)trans2.GetObject(objIdPrevSel[j], OpenMode.ForWrite);
                            Curve curve2 =
                                ent2 as Curve;
                            try
                            {
                                curve2.StartPoint = new Point3d(
                               curve2.StartPoint.X,
                                curve2.StartPoint.Y,
                                Math.Round(curve2.StartPoint.Z, 4));
                                curve2.EndPoint = new Point3d(
                                    curve2.EndPoint.X,
                                    curve2.EndPoint.Y,
                                    Math.Round(curve2.EndPoint.Z, 4));
                            }
                            catch { }
                            Tools.IntersectWithA(
                                        curve1,
                                        ent2,
                                        Intersect.OnBothOperands,
                                        pts2);
                            foreach (Point3d p in pts2)
                            {
                                if (!pts.Contains(p))
                                    pts.Add(p);
                            }

                            // 如果两条线不相交，需要判断立面是否相交
                            if (pts2.Count == 0 & is_Lg)
                            {
                                // Level pairs at one shared height, within 0.01 for each test, are
                                // not probed for a riser.
                                if (Math.Abs((curve1.StartPoint.Z - curve1.EndPoint.Z)) <= 0.01 && Math.Abs((curve2.StartPoint.Z - curve2.EndPoint.Z)) <= 0.01 && Math.Abs((curve1.StartPoint.Z - curve2.EndPoint.Z)) <= 0.01)
                                    continue;
                                // The flat copies let a plan crossing be found between curves that
                                // miss each other in 3D. Example: a line at Z 1000 over a line at
                                // Z 3000 crossing in plan gives one point here.
                                ObjectId flatCopyId1 = Tools.Copy(curve1);
                                Curve flatCurve1 = trans2.GetObject(
                                    flatCopyId1, OpenMode.ForWrite) as Curve;
                                if (flatCurve1 as Line != null)
                                {
                                    flatCurve1.StartPoint =
                                        dB.PointZto0(flatCurve1.StartPoint);
                                    flatCurve1.EndPoint =
                                        dB.PointZto0(flatCurve1.EndPoint);
                                }
                                else
                                {
                                    Arc arc = flatCurve1 as Arc;
                                    if (arc != null)
                                    {
                                        bratetecTrans.Move(flatCurve1, arc.Center,
                                        dB.PointZto0(arc.Center));
                                    }
                                    else
                                    {
                                        Polyline pl = flatCurve1 as Polyline;
                                        if (pl != null)
                                        {
                                            flatCurve1.StartPoint =
                                        dB.PointZto0(flatCurve1.StartPoint);
                                            flatCurve1.EndPoint =
                                        dB.PointZto0(flatCurve1.EndPoint);
                                        }
                                    }
                                }
                                ObjectId flatCopyId2 = Tools.Copy(ent2);
                                Curve flatCurve2 = trans2.GetObject(
                                    flatCopyId2, OpenMode.ForWrite) as Curve;
                                if (flatCurve2 as Line != null)
                                {
                                    flatCurve2.StartPoint =
                                        dB.PointZto0(flatCurve2.StartPoint);
                                    flatCurve2.EndPoint =
                                        dB.PointZto0(flatCurve2.EndPoint);
                                }
                                else
                                {
                                    Arc arc = flatCurve2 as Arc;
                                    if (arc != null)
                                    {
                                        bratetecTrans.Move(flatCurve2, arc.Center,
                                        dB.PointZto0(arc.Center));
                                    }
                                    else
                                    {
                                        Polyline pl = flatCurve2 as Polyline;
                                        if (pl != null)
                                        {
                                            flatCurve2.StartPoint =
                                        dB.PointZto0(flatCurve2.StartPoint);
                                            flatCurve2.EndPoint =
                                        dB.PointZto0(flatCurve2.EndPoint);
                                        }
                                    }
                                }
                                Point3dCollection picks1 =
                                    new Point3dCollection();
                                Tools.IntersectWithA(
                                       flatCurve2,
                                       flatCurve1, Intersect.OnBothOperands, picks1);

                                for (int k = 0; k < picks1.Count; k++)
                                {
                                    picks1[k] = flatCurve1.GetClosestPointTo(picks1[k], false);
                                }
                                Point3dCollection picks2 =
                                   new Point3dCollection();
                                Point3dCollection picks3 =
                                    new Point3dCollection();
                                foreach (Point3d pts3 in picks1)
                                {
                                    picks2.Clear();
                                    picks3.Clear();
                                    // The probe runs vertically through the plan point. Its hits
                                    // on curve1 and ent2 give the two heights joined by the riser.
                                    Line line = new Line(pts3, new Point3d(pts3.X, pts3.Y, 200));
                                    Tools.IntersectWithA(
                                        line,
                                         curve1, Intersect.ExtendBoth, picks2);

                                    Tools.IntersectWithA(
                                         line,
                                          ent2, Intersect.ExtendBoth, picks3);
                                    // Exactly one hit per curve is required; a probe touching a
                                    // curve several times or not at all places nothing.
                                    if (picks2.Count == 1 && picks3.Count == 1)
                                    {
                                        if (picks2[0].Z > picks3[0].Z)
                                        {
                                            // Lower height first, higher second, each times blxs /
                                            // 1000. Example: heights 500 and 2500 with blxs 2 give
                                            // 1.0 and 5.0.
                                            dB.InsertRiser(picks3[0].Z * blxs / 1000.0, picks2[0].Z * blxs / 1000.0, picks3[0], "25", blockLayerId, blxs, insertbs, pipeType);
                                        }
                                        else
                                        {
                                            dB.InsertRiser(picks2[0].Z * blxs / 1000.0, picks3[0].Z * blxs / 1000.0, picks3[0], "25", blockLayerId, blxs, insertbs, pipeType);
                                        }
                                        if (!pts.Contains(picks2[0]))
                                            pts.Add(picks2[0]);
                                    }
                                }
                                flatCurve1.Erase(true);
                                flatCurve2.Erase(true);
                            }
                        }
                        if (pts.Count > 0)
                        {
                            int countTemp = objIdSel.Count;
                            objIdSel =
                                bratetecEditInput.BreakAtCurvePointCs(
                                objIdSel, curve1, pts);
                            // A larger returned count is the only sign used that curve1 was split.
                            if (objIdSel.Count > countTemp)
                            {
                                objsId.Add(objIdPrevSel[i]);
                            }
                        }
                    }
                    if (objsId.Count > 0)
                        dB.EraseSeletion(objsId);
                    trans2.Commit();
                    return objIdSel;
                }
            }
            catch
            {
                // On failure the selection is returned as last assigned, and trans2 is disposed
                // without Commit.
                return objIdSel;
            }
        }

        public Point3dCollection GetIntersectPointCs(ObjectIdCollection objIdSel)
        {
            // Read-only counterpart of the break methods: it returns the distinct points where any
            // two entities in objIdSel meet, and writes nothing.
            ObjectIdCollection objsId = new ObjectIdCollection();
            BratetecEditInput bratetecEditInput = new BratetecEditInput();
            BratetecDataBase dB = new BratetecDataBase();
            TypedValue tv_1 = new TypedValue((int)DxfCode.Start, "*Line,Arc");
            TypedValue[] tvs = new TypedValue[] { tv_1 };
            // 创建相交点几何集
            Point3dCollection pts = new Point3dCollection();
            try
            {
               
                // The transaction is never committed. It only reads, so the abort on disposal
                // loses nothing.
                using (Transaction trans2 = db.TransactionManager.StartTransaction())
                {
                    objsId = new ObjectIdCollection();
                    for (int i = 0; i < objIdSel.Count; i++)
                    {
                        // Every id must open as a Curve. A non-curve makes the cast throw, and the
                        // catch returns the points found up to then.
                        Curve curve1 = (Curve)trans2.GetObject(objIdSel[i], OpenMode.ForRead);
                        for (int j = 0; j < objIdSel.Count; j++)
                        {
                            if (j == i) continue;

                            Point3dCollection pts2 = new Point3dCollection();
                            Entity ent2 = (Entity)trans2.GetObject(objIdSel[j], OpenMode.ForRead);
                            // Each pair is tested in both orders. The duplicate points this yields
                            // are dropped below.
                            Tools.IntersectWithA(
                                        curve1,
                                        ent2,
                                        Intersect.OnBothOperands,
                                        pts2);
                            // Points are added only if not already present, so each meeting point
                            // appears once however many curves share it.
                            foreach (Point3d p in pts2)
                            {
                                if (!pts.Contains(p))
                                    pts.Add(p);
                            }
                        }
                    }
                    return pts;
                }
            }
            catch
            {
                // A failure part-way returns the points collected so far instead of throwing.
                return pts;
            }
        }
    }
}
