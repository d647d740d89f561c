/*
 * Finds or counts drawing entities that meet at a given point. The counting and collecting methods
 * open a 2×2 crossing window centred on the point and keep only ids that are also in the caller's
 * scope collection. A Line or Arc is accepted only when one of its ends lies within 0.1 of the
 * point, and inserts can be added through a previous-selection query filtered on the point as
 * group 10. The block lookups filter on entity type or block name, layer and exact point, run once
 * for a curve's start point and once for its end point, and merge the two id sets without
 * duplicates. Each public method catches any exception and returns a count so far or an empty
 * collection.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;

namespace PrilaRen
{
    public partial class BratetecEditInput
    {

        #region "在一个范围内对指定类型实体选择集并统计数量"
        /// <summary>
        /// 在一个范围内对指定类型实体选择集并统计线条数量
        /// </summary>
        public int GetEntNuminPoint(Point3d p1, Point3d p2, ObjectIdCollection objIdColFw, Point3d pointOrign, TypedValue[] tvs, bool is_IncludeBlock)
        {
            // Selection calls go through a fresh instance, while the transaction below uses this
            // instance's db.
            BratetecEditInput me = new BratetecEditInput();
            BratetecDataBase md = new BratetecDataBase();
            // Running count. The catch returns it as is, so a failure partway through reports only
            // the matches found before the exception.
            int index = 0;

            try
            {

                // The window reaches 1 unit each way in X and Y at the point's Z. For a point at
                // (10, 20, 0) it runs from (9, 19, 0) to (11, 21, 0), so anything crossing that
                // square is a candidate before the finer end check.
                Point3d pointLeft = new Point3d(pointOrign.X - 1, pointOrign.Y - 1, pointOrign.Z);
                Point3d pointRight = new Point3d(pointOrign.X + 1, pointOrign.Y + 1, pointOrign.Z);
                // tvs decides which entity types become candidates at all. Types other than Line
                // and Arc can pass it but are not counted below.
                ObjectIdCollection objIdColAll = me.GetSelectionCrossingWindow(pointLeft, pointRight, new SelectionFilter(tvs));

                ObjectIdCollection objIdColWindow = new ObjectIdCollection();//统计选择窗口中的线条

                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in objIdColAll)
                    {
                        // Only candidates that also belong to objIdColFw count. Entities outside
                        // the caller's scope are ignored even if they cross the window.
                        if (objIdColFw.Contains(objId))
                        {
                            // Opened read-only, since the method only reads geometry.
                            Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForRead);
                            if (ent is Line)
                            {
                                Line line = ent as Line;
                                // An end within 0.1 counts. Against (10, 20, 0), a line from
                                // (10.05, 20, 0) to (30, 20, 0) gives 0.05 and adds one. A line
                                // with both ends near the point still adds only one because the
                                // test is an OR.
                                if (line.StartPoint.DistanceTo(pointOrign) <= 0.1 || line.EndPoint.DistanceTo(pointOrign) <= 0.1)
                                {
                                    index += 1;
                                }
                            }
                            else if (ent is Arc)
                            {
                                Arc arc = ent as Arc;
                                // Arcs use the same 0.1 end tolerance. A closed-looking arc whose
                                // start and end both sit at the point still counts once.
                                if (arc.StartPoint.DistanceTo(pointOrign) <= 0.1 || arc.EndPoint.DistanceTo(pointOrign) <= 0.1)
                                {
                                    index += 1;
                                }
                            }
                        }
                    }
                    // Commit closes the read-only transaction before the block query runs.
                    trans.Commit();
                }

                // Inserts are counted separately from the line and arc pass. Group 10 of an insert
                // is its insertion point, so only blocks inserted exactly at pointOrign match,
                // with no 0.1 tolerance.
                if (is_IncludeBlock)
                {
                    TypedValue tvInsert = new TypedValue((int)DxfCode.Start, "Insert");
                    TypedValue tvPoint = new TypedValue((int)DxfCode.XCoordinate, pointOrign);
                    TypedValue[] tvs1 = new TypedValue[2] { tvInsert, tvPoint };
                    // p1, p2 and objIdColFw are passed to this lookup. The line and arc pass above
                    // uses objIdColFw but not p1 or p2.
                    ObjectIdCollection objIdColBlock1 = me.GetSelectionPrevious(p1, p2, objIdColFw, new SelectionFilter(tvs1));
                    // Adds the raw number of matching inserts. An insert is never also a Line or
                    // Arc, so nothing is counted twice across the two passes.
                    index += objIdColBlock1.Count;
                }

                return index;
            }
            catch
            {
                return index;
            }
        }
        #endregion

        #region "统计管道端点数量，不包含空管端点"
        /// <summary>
        /// 在一个范围内对指定类型实体选择集并统计线条数量
        /// </summary>
        public int GetEntNuminPointNRiser(Point3d p1, Point3d p2, ObjectIdCollection objIdColFw, Point3d pointOrign, TypedValue[] tvs, bool is_IncludeBlock)
        {
            // Same flow as GetEntNuminPoint. Only the insert filter below differs.
            BratetecEditInput me = new BratetecEditInput();
            BratetecDataBase md = new BratetecDataBase();
            // Returned from the catch too, so an exception yields the partial count.
            int index = 0;

            try
            {

                // Same 2×2 window around the point: ±1 in X and Y, at the point's Z.
                Point3d pointLeft = new Point3d(pointOrign.X - 1, pointOrign.Y - 1, pointOrign.Z);
                Point3d pointRight = new Point3d(pointOrign.X + 1, pointOrign.Y + 1, pointOrign.Z);
                ObjectIdCollection objIdColAll = me.GetSelectionCrossingWindow(pointLeft, pointRight, new SelectionFilter(tvs));

                ObjectIdCollection objIdColWindow = new ObjectIdCollection();//统计选择窗口中的线条

                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in objIdColAll)
                    {
                        // Scope check against objIdColFw, as in the counting method above.
                        if (objIdColFw.Contains(objId))
                        {
                            Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForRead);
                            if (ent is Line)
                            {
                                Line line = ent as Line;
                                // Line ends within 0.1 of the point add one, whichever end
                                // matches.
                                if (line.StartPoint.DistanceTo(pointOrign) <= 0.1 || line.EndPoint.DistanceTo(pointOrign) <= 0.1)
                                {
                                    index += 1;
                                }
                            }
                            else if (ent is Arc)
                            {
                                Arc arc = ent as Arc;
                                // Arc ends use the same 0.1 tolerance.
                                if (arc.StartPoint.DistanceTo(pointOrign) <= 0.1 || arc.EndPoint.DistanceTo(pointOrign) <= 0.1)
                                {
                                    index += 1;
                                }
                            }
                        }
                    }
                    trans.Commit();
                }

                // When is_IncludeBlock is false, only lines and arcs are counted.
                if (is_IncludeBlock)
                {
                    TypedValue tvInsert = new TypedValue((int)DxfCode.Start, "Insert");
                    // The <NOT and NOT> pair wraps the block-name test. Inserts whose name matches
                    // any of the comma-separated names are left out, while the type and point
                    // tests outside the pair still apply.
                    TypedValue tvNotStart = new TypedValue((int)DxfCode.Operator, "<NOT");
                    TypedValue tvValue = new TypedValue((int)DxfCode.BlockName, "riser,riserzyx,dzgdsj,dzgdxj,zwg");
                    TypedValue tvNotEnd = new TypedValue((int)DxfCode.Operator, "NOT>");
                    TypedValue tvPoint = new TypedValue((int)DxfCode.XCoordinate, pointOrign);
                    // Order matters to the filter: the type test comes first, the negated name
                    // group sits between its operator markers, and the exact-point test comes
                    // last.
                    TypedValue[] tvs1 = new TypedValue[5] { tvInsert, tvNotStart, tvValue, tvNotEnd, tvPoint };
                    ObjectIdCollection objIdColBlock1 = me.GetSelectionPrevious(p1, p2, objIdColFw, new SelectionFilter(tvs1));
                    // Only inserts that survive the name exclusion add to the count.
                    index += objIdColBlock1.Count;
                }

                return index;
            }
            catch
            {
                return index;
            }
        }
        #endregion

        #region "在一个范围内对指定类型实体选择集"
        /// <summary>
        /// 在一个范围内对指定类型实体选择集并在一个群图元内统计线条数量
        /// </summary>
        public ObjectIdCollection GetEntinPoint(Point3d p1, Point3d p2, ObjectIdCollection objIdColFw, Point3d pointOrign, TypedValue[] tvs, bool is_IncludeBlock)
        {
            BratetecEditInput me = new BratetecEditInput();
            BratetecDataBase md = new BratetecDataBase();
            // Result collection. Every add below checks Contains first, so each id appears at most
            // once.
            ObjectIdCollection objIdColWindow = new ObjectIdCollection();

            try
            {
                // The candidate window is the same 2×2 square around pointOrign as in the counting
                // methods.
                Point3d pointLeft = new Point3d(pointOrign.X - 1, pointOrign.Y - 1, pointOrign.Z);
                Point3d pointRight = new Point3d(pointOrign.X + 1, pointOrign.Y + 1, pointOrign.Z);
                ObjectIdCollection objIdColAll = me.GetSelectionCrossingWindow(pointLeft, pointRight, new SelectionFilter(tvs));

                ObjectIdCollection objIdCol = new ObjectIdCollection();//统计选择窗口中的线条

                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in objIdColAll)
                    {
                        // Ids outside objIdColFw are dropped before any geometry is read.
                        if (objIdColFw.Contains(objId))
                        {
                            Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForRead);
                            if (ent is Line)
                            {
                                Line line = ent as Line;
                                // Same 0.1 end test as the counting version, but the matching id
                                // is collected instead of counted.
                                if (line.StartPoint.DistanceTo(pointOrign) <= 0.1 || line.EndPoint.DistanceTo(pointOrign) <= 0.1)
                                {
                                    // The duplicate check matters here only if the crossing
                                    // selection returns the same id twice.
                                    if (!objIdColWindow.Contains(objId))
                                    {
                                        objIdColWindow.Add(objId);
                                    }
                                }
                            }
                            else if (ent is Arc)
                            {
                                Arc arc = ent as Arc;
                                // Arcs with an end within 0.1 of the point are collected the same
                                // way.
                                if (arc.StartPoint.DistanceTo(pointOrign) <= 0.1 || arc.EndPoint.DistanceTo(pointOrign) <= 0.1)
                                {
                                    if (!objIdColWindow.Contains(objId))
                                    {
                                        objIdColWindow.Add(objId);
                                    }
                                }
                            }
                        }
                    }
                    trans.Commit();
                }

                // Inserts at exactly pointOrign are merged into the same collection, so callers
                // get lines, arcs and blocks together.
                if (is_IncludeBlock)
                {
                    TypedValue tvInsert = new TypedValue((int)DxfCode.Start, "Insert");
                    TypedValue tvPoint = new TypedValue((int)DxfCode.XCoordinate, pointOrign);
                    TypedValue[] tvs1 = new TypedValue[2] { tvInsert, tvPoint };
                    ObjectIdCollection objIdColBlock1 = me.GetSelectionPrevious(p1, p2, objIdColFw, new SelectionFilter(tvs1));
                    foreach (ObjectId objId in objIdColBlock1)
                    {
                        // Skips inserts already present so the merged result stays free of
                        // duplicates.
                        if (!objIdColWindow.Contains(objId))
                        {
                            objIdColWindow.Add(objId);
                        }
                    }
                }

                return objIdColWindow;
            }
            catch
            {
                // Unlike the counting methods, a failure discards anything collected so far and
                // yields an empty collection.
                return new ObjectIdCollection();
            }
        }
        #endregion

        #region "在一个点处对指定类型实体的统计"
        /// <summary>
        /// 在一个范围内对指定类型实体的统计
        /// </summary>
        public ObjectIdCollection GetEntinPoint(Point3d pointOrign, TypedValue[] tvs)
        {
            try
            {
                BratetecEditInput me = new BratetecEditInput();
                BratetecDataBase md = new BratetecDataBase();

                Point3d pointLeft = new Point3d(pointOrign.X - 1, pointOrign.Y - 1, pointOrign.Z);
                Point3d pointRight = new Point3d(pointOrign.X + 1, pointOrign.Y + 1, pointOrign.Z);
                // No scope and no end tolerance. This returns every entity crossing the 2×2 window
                // that passes tvs, so a line that merely passes through the square is included
                // even if neither end is near the point.
                return me.GetSelectionCrossingWindow(pointLeft, pointRight, new SelectionFilter(tvs));
            }
            catch
            {
                return new ObjectIdCollection();
            }
        }

        /// <summary>
        /// 已有给定范围，对指定类型实体选择集并统计线条数量
        /// </summary>
        public ObjectIdCollection GetEntinPoint(ObjectIdCollection objIdColFw, Point3d pointOrign, TypedValue[] tvs)
        {
            try
            {
                BratetecEditInput me = new BratetecEditInput();
                BratetecDataBase md = new BratetecDataBase();
                Point3d pointLeft = new Point3d(pointOrign.X - 1, pointOrign.Y - 1, pointOrign.Z);
                Point3d pointRight = new Point3d(pointOrign.X + 1, pointOrign.Y + 1, pointOrign.Z);
                // Candidates come from the same 2×2 window around pointOrign, filtered by tvs.
                ObjectIdCollection objIdColAll = me.GetSelectionCrossingWindow(pointLeft, pointRight, new SelectionFilter(tvs));

                ObjectIdCollection objIdColWindow = new ObjectIdCollection();//统计选择窗口中的线条
                // Keeps the ids that are both in the window result and in objIdColFw. There is no
                // type or end-point check and no transaction, so no entity is opened.
                foreach (ObjectId objId in objIdColAll)
                {
                    if (objIdColFw.Contains(objId))
                    {
                        objIdColWindow.Add(objId);
                    }
                }

                return objIdColWindow;
            }
            catch
            {
                return new ObjectIdCollection();
            }
        }
        #endregion

        #region "在一个点处对指定块名和类型实体的统计"
        /// <summary>
        /// 在一个点处对指定块名和类型实体的统计
        /// </summary>
        public int GetNamedBlockNuminPoint(Point3d pointOrign, string blockName)
        {
            BratetecEditInput me = new BratetecEditInput();
            BratetecDataBase md = new BratetecDataBase();
            int index = 0;

            try
            {
                TypedValue tvInsert = new TypedValue((int)DxfCode.Start, "Insert");
                TypedValue tvName = new TypedValue((int)DxfCode.BlockName, blockName);
                TypedValue tvPoint = new TypedValue((int)DxfCode.XCoordinate, pointOrign);
                TypedValue[] tvs = new TypedValue[3] { tvInsert, tvName, tvPoint };
                // GetSelectionAll takes no window, so a match can come from anywhere in the
                // drawing as long as the insert has this block name and its insertion point equals
                // pointOrign exactly.
                index = me.GetSelectionAll(new SelectionFilter(tvs)).Count;

                return index;
            }
            catch
            {
                // On failure the count stays at 0, because the assignment above never completed.
                return index;
            }
        }
        #endregion

        #region "在一个点处对指定块名和类型实体的选择集"
        /// <summary>
        /// 在一个点处对指定块名和类型实体的选择集
        /// </summary>
        public ObjectIdCollection GetNamedBlockinPoint(Point3d pointOrign, string blockName)
        {
            try
            {
                BratetecEditInput me = new BratetecEditInput();
                BratetecDataBase md = new BratetecDataBase();
                TypedValue tvInsert = new TypedValue((int)DxfCode.Start, "Insert");
                TypedValue tvName = new TypedValue((int)DxfCode.BlockName, blockName);
                TypedValue tvPoint = new TypedValue((int)DxfCode.XCoordinate, pointOrign);
                TypedValue[] tvs = new TypedValue[3] { tvInsert, tvName, tvPoint };
                // Same filter as GetNamedBlockNuminPoint, but it returns the ids rather than their
                // count.
                return me.GetSelectionAll(new SelectionFilter(tvs));
            }
            catch
            {
                return new ObjectIdCollection();
            }
        }
        #endregion



        /// <summary>
        /// 在一个点处对直线的统计
        /// </summary>
        public int GetLineNuminPoint(Point3d pointOrign)
        {
            BratetecEditInput me = new BratetecEditInput();
            BratetecDataBase md = new BratetecDataBase();
            int index = 0;

            try
            {
                TypedValue tvLine = new TypedValue((int)DxfCode.Start, "Line");
                // For a Line, group 10 is its start point. This counts lines that start exactly at
                // pointOrign; a line that only ends there is not counted.
                TypedValue tvPoint = new TypedValue((int)DxfCode.XCoordinate, pointOrign);
                TypedValue[] tvs = new TypedValue[2] { tvLine, tvPoint };
                // Searches the whole drawing with no scope collection.
                index = me.GetSelectionAll(new SelectionFilter(tvs)).Count;

                return index;
            }
            catch
            {
                return index;
            }
        }



        #region "根据端点查询块"
        /// <summary>
        /// 对头尾端点进行查询判别
        /// </summary>
        public ObjectIdCollection GetBlockinEndPoint(Point3d p1, Point3d p2, ObjectIdCollection objIdCol, string layerName)
        {
            try
            {
                BratetecEditInput me = new BratetecEditInput();
                BratetecDataBase md = new BratetecDataBase();

                // Merged result across all curves in objIdCol.
                ObjectIdCollection objIdColBlock = new ObjectIdCollection();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in objIdCol)
                    {
                        // Ids that are not curves come back as null through the as cast and are
                        // skipped rather than throwing.
                        Curve curve = trans.GetObject(objId, OpenMode.ForRead) as Curve;
                        if (curve != null)
                        {
                            // Each curve's query is limited to the p1-p2 crossing window by the
                            // Curve overload below.
                            ObjectIdCollection idColBlock = GetBlockinEndPoint(p1, p2, curve, layerName);
                            foreach (ObjectId objId2 in idColBlock)
                            {
                                // Two curves sharing an end would both report the block at that
                                // end. This check keeps it once.
                                if (!objIdColBlock.Contains(objId2))
                                {
                                    objIdColBlock.Add(objId2);
                                }
                            }
                        }
                    }
                }
                return objIdColBlock;
            }
            catch
            {
                return new ObjectIdCollection();
            }
        }
        /// <summary>
        /// 对头尾端点进行查询判别
        /// </summary>
        public ObjectIdCollection GetBlockinEndPoint(Point3d p1, Point3d p2, Curve curve, string layerName)
        {
            try
            {
                BratetecEditInput me = new BratetecEditInput();
                BratetecDataBase md = new BratetecDataBase();

                // Both ends are read up front, and each is queried separately, because a selection
                // filter holds only one group 10 point.
                Point3d startPt = curve.StartPoint;
                Point3d endPt = curve.EndPoint;
                TypedValue tvInsert = new TypedValue((int)DxfCode.Start, "Insert");
                TypedValue tvLayer = new TypedValue((int)DxfCode.LayerName, layerName);
                TypedValue tvPoint = new TypedValue((int)DxfCode.XCoordinate, startPt);
                TypedValue[] tvs = new TypedValue[3] { tvInsert, tvLayer, tvPoint };
                // The start-point query is restricted to entities crossing the p1-p2 window and
                // matches only inserts on layerName placed exactly at startPt.
                ObjectIdCollection objIdColBlock = me.GetSelectionCrossingWindow(p1, p2, new SelectionFilter(tvs));
                // The first result collection is reused as the merged output, so only the
                // end-point results need a duplicate check.
                tvPoint = new TypedValue((int)DxfCode.XCoordinate, endPt);
                tvs = new TypedValue[3] { tvInsert, tvLayer, tvPoint };
                // The end-point query runs with the same window, type and layer.
                ObjectIdCollection objIdColBlock2 = me.GetSelectionCrossingWindow(p1, p2, new SelectionFilter(tvs));
                foreach (ObjectId objId2 in objIdColBlock2)
                {
                    // If start and end coincide, as with a closed curve, both queries return the
                    // same blocks, and this check keeps each once.
                    if (!objIdColBlock.Contains(objId2))
                    {
                        objIdColBlock.Add(objId2);
                    }
                }

                return objIdColBlock;
            }
            catch
            {
                return new ObjectIdCollection();
            }
        }
        /// <summary>
        /// 对头尾端点进行查询判别
        /// </summary>
        public ObjectIdCollection GetBlockinEndPoint(ObjectIdCollection objIdCol, string layerName, string blockName)
        {
            try
            {
                BratetecEditInput me = new BratetecEditInput();
                BratetecDataBase md = new BratetecDataBase();

                ObjectIdCollection objIdColBlock = new ObjectIdCollection();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in objIdCol)
                    {
                        Curve curve = trans.GetObject(objId, OpenMode.ForRead) as Curve;
                        if (curve != null)
                        {
                            // Delegates to the Curve overload that filters on block name. That
                            // overload searches the whole drawing rather than a window.
                            ObjectIdCollection idColBlock = GetBlockinEndPoint(curve, layerName, blockName);
                            foreach (ObjectId objId2 in idColBlock)
                            {
                                // Blocks touching several curves in objIdCol are added only once.
                                if (!objIdColBlock.Contains(objId2))
                                {
                                    objIdColBlock.Add(objId2);
                                }
                            }
                        }
                    }
                }
                // This result covers every curve in objIdCol, and each block appears only once.
                return objIdColBlock;
            }
            catch
            {
                return new ObjectIdCollection();
            }
        }
        /// <summary>
        /// 对头尾端点进行查询判别
        /// </summary>
        public ObjectIdCollection GetBlockinEndPoint(ObjectIdCollection objIdCol, string layerName)
        {
            try
            {
                BratetecEditInput me = new BratetecEditInput();
                BratetecDataBase md = new BratetecDataBase();

                ObjectIdCollection objIdColBlock = new ObjectIdCollection();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in objIdCol)
                    {
                        // Non-curve ids are skipped, as in the windowed overload.
                        Curve curve = trans.GetObject(objId, OpenMode.ForRead) as Curve;
                        if (curve != null)
                        {
                            // Delegates to the whole-drawing Curve overload, which matches by
                            // insert type and layer.
                            ObjectIdCollection idColBlock = GetBlockinEndPoint(curve, layerName);
                            foreach (ObjectId objId2 in idColBlock)
                            {
                                // Merges without duplicates across curves.
                                if (!objIdColBlock.Contains(objId2))
                                {
                                    objIdColBlock.Add(objId2);
                                }
                            }
                        }
                    }
                }
                return objIdColBlock;
            }
            catch
            {
                return new ObjectIdCollection();
            }
        }
        /// <summary>
        /// 对头尾端点进行查询判别
        /// </summary>
        public ObjectIdCollection GetBlockinEndPoint(Curve curve, string layerName, string blockName)
        {
            try
            {
                BratetecEditInput me = new BratetecEditInput();
                BratetecDataBase md = new BratetecDataBase();

                Point3d startPt = curve.StartPoint;
                Point3d endPt = curve.EndPoint;
                // This filter has no entity-type entry. It matches on block name, layer and a
                // group 10 value equal to the start point.
                TypedValue tvName = new TypedValue((int)DxfCode.BlockName, blockName);
                TypedValue tvLayer = new TypedValue((int)DxfCode.LayerName, layerName);
                TypedValue tvPoint = new TypedValue((int)DxfCode.XCoordinate, startPt);
                TypedValue[] tvs = new TypedValue[3] { tvName, tvLayer, tvPoint };
                // Whole-drawing search for entities at the curve's start point.
                ObjectIdCollection objIdColBlock = me.GetSelectionAll(new SelectionFilter(tvs));
                tvPoint = new TypedValue((int)DxfCode.XCoordinate, endPt);
                tvs = new TypedValue[3] { tvName, tvLayer, tvPoint };
                // A second whole-drawing search with the same name and layer at the end point.
                ObjectIdCollection objIdColBlock2 = me.GetSelectionAll(new SelectionFilter(tvs));
                foreach (ObjectId objId2 in objIdColBlock2)
                {
                    // Blocks found at both ends are kept once.
                    if (!objIdColBlock.Contains(objId2))
                    {
                        objIdColBlock.Add(objId2);
                    }
                }

                return objIdColBlock;
            }
            catch
            {
                return new ObjectIdCollection();
            }
        }
        /// <summary>
        /// 对头尾端点进行查询判别
        /// </summary>
        public ObjectIdCollection GetBlockinEndPoint(Curve curve, string layerName)
        {
            try
            {
                BratetecEditInput me = new BratetecEditInput();
                BratetecDataBase md = new BratetecDataBase();

                Point3d startPt = curve.StartPoint;
                Point3d endPt = curve.EndPoint;
                TypedValue tvInsert = new TypedValue((int)DxfCode.Start, "Insert");
                TypedValue tvLayer = new TypedValue((int)DxfCode.LayerName, layerName);
                TypedValue tvPoint = new TypedValue((int)DxfCode.XCoordinate, startPt);
                TypedValue[] tvs = new TypedValue[3] { tvInsert, tvLayer, tvPoint };
                // Whole-drawing search with no p1-p2 window, unlike the windowed Curve overload
                // above.
                ObjectIdCollection objIdColBlock = me.GetSelectionAll(new SelectionFilter(tvs));
                tvPoint = new TypedValue((int)DxfCode.XCoordinate, endPt);
                tvs = new TypedValue[3] { tvInsert, tvLayer, tvPoint };
                // The end-point query uses the same type and layer filter.
                ObjectIdCollection objIdColBlock2 = me.GetSelectionAll(new SelectionFilter(tvs));
                foreach (ObjectId objId2 in objIdColBlock2)
                {
                    // The start-point results already hold any block at both ends, so it is not
                    // added twice.
                    if (!objIdColBlock.Contains(objId2))
                    {
                        objIdColBlock.Add(objId2);
                    }
                }

                return objIdColBlock;
            }
            catch
            {
                return new ObjectIdCollection();
            }
        }
        /// <summary>
        /// 对头尾端点进行查询判别
        /// </summary>
        public ObjectIdCollection GetBlockinEndPoint(Line line, string layerName)
        {
            try
            {
                BratetecEditInput me = new BratetecEditInput();
                BratetecDataBase md = new BratetecDataBase();

                // Matches the Curve overload step for step. A Line argument binds here rather than
                // to the Curve overload because Line is the more specific type.
                Point3d startPt = line.StartPoint;
                Point3d endPt = line.EndPoint;
                TypedValue tvInsert = new TypedValue((int)DxfCode.Start, "Insert");
                TypedValue tvLayer = new TypedValue((int)DxfCode.LayerName, layerName);
                TypedValue tvPoint = new TypedValue((int)DxfCode.XCoordinate, startPt);
                TypedValue[] tvs = new TypedValue[3] { tvInsert, tvLayer, tvPoint };
                // Inserts on layerName exactly at the line's start point, from anywhere in the
                // drawing.
                ObjectIdCollection objIdColBlock = me.GetSelectionAll(new SelectionFilter(tvs));
                tvPoint = new TypedValue((int)DxfCode.XCoordinate, endPt);
                tvs = new TypedValue[3] { tvInsert, tvLayer, tvPoint };
                // The same filter is repeated for the end point.
                ObjectIdCollection objIdColBlock2 = me.GetSelectionAll(new SelectionFilter(tvs));
                foreach (ObjectId objId2 in objIdColBlock2)
                {
                    // Keeps each block once when it sits at both ends.
                    if (!objIdColBlock.Contains(objId2))
                    {
                        objIdColBlock.Add(objId2);
                    }
                }

                return objIdColBlock;
            }
            catch
            {
                return new ObjectIdCollection();
            }
        }
        #endregion
    }
}
