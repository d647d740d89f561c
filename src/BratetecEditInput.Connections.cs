using System;
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace PrilaRen
{
    public partial class BratetecEditInput
    {
        /// <summary>
        /// 查找未连接的断开点//选择的是line、arc
        /// </summary>
        /// <param name="objIdColzq">需要检查的对航点集合</param>
        /// <param name="objIdDd">窜行井objId</param>
        /// <returns></returns>
        public int CkdCs(ObjectIdCollection objIdColzq, ObjectId objIdDd, bool is_Valve)
        {
            // Reports the ends of the checked entities that meet no end of any other checked
            // entity. After a point pick, each such end is joined to the picked point with a new
            // line. Returns the number of lines drawn, 0 when there are none or on any exception,
            // and -1 when no point is picked.
            try
            {
                BratetecDataBase mm = new BratetecDataBase();
                BratetecEditInput me = new BratetecEditInput();


                ObjectIdCollection objIdColck = new ObjectIdCollection();
                ObjectIdCollection objIdCol1 = new ObjectIdCollection();
                ObjectIdCollection objIdCol2 = new ObjectIdCollection();

                Point3dCollection pt3dCol = new Point3dCollection();
                ObjectIdCollection objIdCol3 = new ObjectIdCollection();
                Point3dCollection pt3dCol3 = new Point3dCollection();
                ObjectId lnId = ObjectId.Null;

                // In a DXF code 0 filter, "Insert" is the type name of block references. A comma
                // separates alternatives.
                TypedValue tvCh = new TypedValue(0, "Insert,Circle,Line,Arc");
                TypedValue[] tvCh2 = new TypedValue[] { tvCh };



                objIdColck = me.GetSelectionPrevious(objIdColzq, new SelectionFilter(tvCh2));

                // From here on, tvCh2 filters lines only. The crossing search in the valve branch
                // uses it.
                tvCh = new TypedValue(0, "Line");
                tvCh2 = new TypedValue[] { tvCh };
                ObjectIdCollection objIdCol4 = new ObjectIdCollection();
                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in objIdColck)
                    {
                        Entity ent = (Entity)ts.GetObject(id, OpenMode.ForRead);
                        Circle cir = ent as Circle;
                        if (cir != null)
                        {
                            // pt3dCol3 and objIdCol3 stay index-aligned. A circle or block gives
                            // one point, so its id is added once. A line or arc gives two points,
                            // so its id is added twice.
                            pt3dCol3.Add(cir.Center);
                            objIdCol3.Add(id);

                        }
                        else
                        {
                            BlockReference br = ent as BlockReference;
                            if (br != null)
                            {
                                pt3dCol3.Add(br.Position);
                                objIdCol3.Add(id);
                            }
                            else
                            {
                                Line line = ent as Line;
                                if (line != null)
                                {
                                    // lnId ends as the last Line visited. The new connecting lines
                                    // copy its layer and linetype. With no Line among the checked
                                    // entities, they are left as mm.AddLine2p made them.
                                    lnId = id;
                                    pt3dCol3.Add(line.StartPoint);
                                    pt3dCol3.Add(line.EndPoint);
                                    objIdCol3.Add(id);
                                    objIdCol3.Add(id);
                                }
                                else
                                {
                                    Arc arc = ent as Arc;
                                    if (arc != null)
                                    {
                                        pt3dCol3.Add(arc.StartPoint);
                                        pt3dCol3.Add(arc.EndPoint);
                                        objIdCol3.Add(id);
                                        objIdCol3.Add(id);
                                    }

                                }
                            }
                        }

                    }
                    ts.Commit();
                }



                pt3dCol.Clear();
                objIdCol1.Clear();

                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    for (int jj = 0; jj < pt3dCol3.Count; jj++)
                    {
                        ObjectId oid1 = objIdCol3[jj];
                        Handle hd1 = oid1.Handle;

                        Point3d pt3 = pt3dCol3[jj];
                        double x1 = pt3.X;
                        double y1 = pt3.Y;
                        double z1 = pt3.Z;
                        int is_have = 0;
                        for (int ii = 0; ii < pt3dCol3.Count; ii++)
                        {

                            ObjectId oid2 = objIdCol3[ii];
                            Handle hd2 = oid2.Handle;

                            // Ends of the same entity never count as a connection. A line's own
                            // two ends do not join it to itself, even when they coincide.
                            if (hd1 != hd2)
                            {
                                Point3d pte = pt3dCol3[ii];
                                double x2 = pte.X;
                                double y2 = pte.Y;
                                double z2 = pte.Z;
                                // A per-axis box, not a distance. (0,0,0) and (0.01,0.01,0) match
                                // although they are about 0.0141 apart.
                                if (Math.Abs(x1 - x2) <= 0.01 && Math.Abs(y1 - y2) <= 0.01 && Math.Abs(z1 - z2) <= 0.01)
                                {
                                    // Ends the inner loop at the first match.
                                    ii = pt3dCol3.Count;
                                    is_have = 1;
                                }
                            }
                        }

                        // objIdDd is never reported, even when unconnected.
                        if (is_have == 0 && oid1 != objIdDd)
                        {
                            if (is_Valve == false)
                            {
                                pt3dCol.Add(pt3dCol3[jj]);
                                objIdCol1.Add(objIdCol3[jj]);
                            }
                            else
                            {
                                // In valve mode, an unconnected end of a line, arc or circle is
                                // always reported.
                                BlockReference br = ts.GetObject(objIdCol3[jj], OpenMode.ForRead) as BlockReference;
                                if (br == null)
                                {
                                    pt3dCol.Add(pt3dCol3[jj]);
                                    objIdCol1.Add(objIdCol3[jj]);
                                    continue;
                                }
                                else
                                {
                                    string lengthText = "";
                                    try
                                    {
                                        // A missing attribute is treated as an empty length.
                                        lengthText = mm.GetAtt(objIdCol3[jj], "当量管长(M)");
                                    }
                                    catch
                                    {
                                        lengthText = "";
                                    }
                                    // Blocks whose name contains "valve", or which carry an
                                    // equivalent pipe length, are reported only if no line crosses
                                    // the ±1 square around their position.
                                    if (!br.Name.Contains("valve") && lengthText == "")
                                    {
                                        pt3dCol.Add(pt3dCol3[jj]);
                                        objIdCol1.Add(objIdCol3[jj]);
                                        continue;
                                    }
                                    else
                                    {
                                        ObjectIdCollection linesNear = me.GetSelectionCrossingWindow(new Point3d(pt3dCol3[jj].X - 1, pt3dCol3[jj].Y - 1, pt3dCol3[jj].Z),
                           new Point3d(pt3dCol3[jj].X + 1, pt3dCol3[jj].Y + 1, pt3dCol3[jj].Z), new SelectionFilter(tvCh2));
                                        if (linesNear.Count == 0)
                                        {
                                            pt3dCol.Add(pt3dCol3[jj]);
                                            objIdCol1.Add(objIdCol3[jj]);
                                            continue;
                                        }
                                    }
                                }
                            }

                        }

                    }
                    ts.Commit();
                }

                // Nothing unconnected: return without asking for a point.
                if (objIdCol1.Count == 0)
                {
                    return 0;
                }

                ed.WriteMessage("共找到{0}个断点", objIdCol1.Count);

                ArrayList arL = new ArrayList();
                arL = me.GetPoint("\n请选择插入点：");
                // A one-element result means no point was picked. Otherwise element 1 holds the
                // point.
                if (arL.Count == 1)
                {
                    ed.WriteMessage("\n未选中插入点");
                    return -1;
                }
                Point3d insertPt = (Point3d)arL[1];


                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    // All new lines end at the same picked point, one per reported end. A line
                    // with both ends free gets two.
                    foreach (Point3d ptt in pt3dCol)
                    {
                        ObjectId objId2 = mm.AddLine2p(ptt, insertPt);
                        // A failure while styling one line leaves it as created and does not stop
                        // the rest. It is still counted.
                        try
                        {
                            if (lnId != ObjectId.Null)
                            {
                                Line ln = (Line)ts.GetObject(lnId, OpenMode.ForRead);
                                Entity ent1 = ts.GetObject(objId2, OpenMode.ForWrite) as Entity;
                                ent1.Layer = ln.Layer;
                                ent1.LinetypeId = ln.LinetypeId;
                                ent1.ColorIndex = 2;
                            }
                        }
                        catch
                        { }

                        objIdCol2.Add(objId2);
                    }

                    ts.Commit();
                }
                return pt3dCol.Count;
            }
            catch
            {
                // Any exception, including one after lines were committed, is reported as 0.
                return 0;
            }



        }
        /// <summary>
        /// 从选中的实体开始，逐级查找与之相连的实体。
        /// </summary>
        /// <param name="pointViewMin">查找范围的最小角点</param>
        /// <param name="pointViewMax">查找范围的最大角点</param>
        /// <param name="blxsz">比例系数</param>
        /// <returns>找到的实体集合</returns>
        public ObjectIdCollection CljA(Point3d pointViewMin, Point3d pointViewMax, double blxsz)
        {
            // Collects the network connected to one picked line, arc, block or circle. Each
            // connected entity is added once and handed to cha for expansion. The view current at
            // entry is restored on every exit.
            ObjectIdCollection objIdcol_out = new ObjectIdCollection();
            ViewTableRecord vctr = new ViewTableRecord();
            vctr = ed.GetCurrentView();
            try
            {
                BratetecDataBase mm = new BratetecDataBase();
                BratetecEditInput me = new BratetecEditInput();

                ObjectId objId1 = me.GetEntity("\n请选择与要延伸到边界一侧最近端的喷头");
                if (objId1 == ObjectId.Null)
                {
                    ed.WriteMessage("\n未能选中实体");
                    ed.SetCurrentView(vctr);
                    return objIdcol_out;
                }
                // The drawing is zoomed to its extents before the window searches in cha. The
                // saved view is put back at the end.
                mm.ZoomAll();

                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    Entity ent1 = ts.GetObject(objId1, OpenMode.ForRead) as Entity;
                    Line line1 = ent1 as Line;
                    Point3dCollection pt3dCol = new Point3dCollection();
                    // k..k2 is the range of points cha expands first. k3 and k4 receive the next
                    // range.
                    int k = 0;
                    int k2 = 0;
                    int k3 = 0;
                    int k4 = 0;
                    if (line1 != null)
                    {
                        objIdcol_out.Add(objId1);
                        pt3dCol.Add(line1.StartPoint);
                        pt3dCol.Add(line1.EndPoint);
                        // A line or arc seeds both ends (k2 = 2). A block or circle seeds one
                        // point (k2 = 1).
                        k2 = 0 + 2;
                        cha(k, k2, pt3dCol, objIdcol_out, pointViewMin, pointViewMax, blxsz, out k3, out k4);

                    }
                    else
                    {
                        Arc arc1 = ent1 as Arc;
                        if (arc1 != null)
                        {
                            objIdcol_out.Add(objId1);
                            pt3dCol.Add(arc1.StartPoint);
                            pt3dCol.Add(arc1.EndPoint);
                            k2 = 0 + 2;
                            cha(k, k2, pt3dCol, objIdcol_out, pointViewMin, pointViewMax, blxsz, out k3, out k4);

                        }
                        else
                        {
                            BlockReference br = ent1 as BlockReference;
                            if (br != null)
                            {
                                objIdcol_out.Add(objId1);
                                pt3dCol.Add(br.Position);
                                k2 = 0 + 1;
                                cha(k, k2, pt3dCol, objIdcol_out, pointViewMin, pointViewMax, blxsz, out k3, out k4);

                            }
                            else
                            {
                                Circle cir = ent1 as Circle;
                                if (cir != null)
                                {
                                    objIdcol_out.Add(objId1);
                                    pt3dCol.Add(cir.Center);
                                    k2 = 0 + 1;
                                    cha(k, k2, pt3dCol, objIdcol_out, pointViewMin, pointViewMax, blxsz, out k3, out k4);

                                }
                                else
                                {
                                    ed.WriteMessage("\n实体类型不对（只能选择线、弧、圆或图块）");
                                    ed.SetCurrentView(vctr);
                                    return objIdcol_out;
                                }

                            }

                        }

                    }
                    // Breadth-first growth. Each pass expands the points in [k3, k4) and appends
                    // newly reached ends after k4. The loop ends when a pass adds no point.
                    // Example: a seed line gives points 0..1. If three lines meet those ends, pass
                    // one returns k3 = 2, k4 = 5, and the next pass expands points 2..4.
                    while (k3 != k4)
                    {
                        cha(k3, k4, pt3dCol, objIdcol_out, pointViewMin, pointViewMax, blxsz, out k3, out k4);
                    }

                    ed.WriteMessage("\n共选择了{0}个实体", objIdcol_out.Count);
                    me.GetSelectionPrevious(objIdcol_out);
                    ts.Commit();
                }
            }
            catch
            { }


            // Also reached after an exception, so the view is restored and whatever was collected
            // so far is returned.
            ed.SetCurrentView(vctr);

            return objIdcol_out;
        }
        /// <summary>
        /// Expands the points point3dCol[k1..k2). Every entity touching one of them within 0.1 is
        /// added to objIdCol, and its free ends are appended to point3dCol. On return, k3 is the
        /// old k2 and k4 is the new point count, so k3 == k4 means nothing new was reached.
        /// </summary>
        public void cha(int k1, int k2, Point3dCollection point3dCol, ObjectIdCollection objIdCol, Point3d pointViewMin, Point3d pointViewMax, double blxsz, out int k3, out int k4)
        {
            BratetecDataBase mm = new BratetecDataBase();
            BratetecEditInput me = new BratetecEditInput();

            int i = k1;
            // k3 marks where the next pass starts. k4 grows by one per queued point.
            k3 = k2;
            k4 = k2;

            try
            {

                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    for (; i < k2; i++)
                    {

                        Point3d pt3d2;
                        pt3d2 = new Point3d();
                        pt3d2 = point3dCol[i];
                        Point3d minPt2, maxPt2;
                        // A ±0.1 square at the point's own Z, matching the 0.1 distance tolerance
                        // used below.
                        minPt2 = new Point3d(pt3d2.X - 0.1, pt3d2.Y - 0.1, pt3d2.Z);
                        maxPt2 = new Point3d(pt3d2.X + 0.1, pt3d2.Y + 0.1, pt3d2.Z);
                        ObjectIdCollection objIdCol13 = new ObjectIdCollection();
                        objIdCol13 = me.GetSelectionCrossingWindow(minPt2, maxPt2);//获取与圆相交的实体
                        TypedValue tvPoly13 = new TypedValue((int)DxfCode.BlockName, "riser,dzgdsj,dzgdxj,zwg");
                        TypedValue[] tpPoly13 = new TypedValue[] { tvPoly13 };


                        // Block references named riser, dzgdsj, dzgdxj or zwg anywhere in the
                        // given window are added as candidates. The condition is that their
                        // position, passed through mm.PointZto0, lies within 0.1 of this point
                        // passed through the same call. The Z-independent test reaches risers
                        // whose ends sit at another height.
                        foreach (ObjectId oid2 in me.GetSelectionWindow(pointViewMin, pointViewMax, new SelectionFilter(tpPoly13)))
                        {

                            if (!objIdCol13.Contains(oid2))
                            {

                                BlockReference br = (BlockReference)ts.GetObject(oid2, OpenMode.ForRead);
                                Point3d aa = mm.PointZto0(br.Position);
                                if (aa.DistanceTo(mm.PointZto0(pt3d2)) <= 0.1)
                                {
                                    objIdCol13.Add(oid2);
                                }

                            }

                        }
                        foreach (ObjectId oid2 in objIdCol13)
                        {
                            // objIdCol is both the result and the visited set. An entity already
                            // in it is never expanded again, so the loop in CljA ends once no new
                            // ends turn up.
                            if (!objIdCol.Contains(oid2))
                            {

                                Entity ent1 = (Entity)ts.GetObject(oid2, OpenMode.ForWrite);
                                Line lin1 = ent1 as Line;
                                Point3d aa;
                                if (lin1 != null)
                                {
                                    aa = lin1.StartPoint;
                                    if (aa.DistanceTo(pt3d2) <= 0.1)
                                    {
                                        objIdCol.Add(oid2);
                                        ent1.Erase(false);
                                        // Only the far end is queued, because the near end is the
                                        // point being expanded.
                                        point3dCol.Add(lin1.EndPoint);
                                        k4 = k4 + 1;
                                    }
                                    else
                                    {
                                        aa = lin1.EndPoint;
                                        if (aa.DistanceTo(pt3d2) <= 0.1)
                                        {
                                            objIdCol.Add(oid2);
                                            ent1.Erase(false);
                                            point3dCol.Add(lin1.StartPoint);
                                            k4 = k4 + 1;
                                        }
                                    }
                                }
                                else
                                {
                                    Arc arc1 = ent1 as Arc;
                                    if (arc1 != null)
                                    {
                                        aa = arc1.Center;
                                        if (arc1.StartPoint.DistanceTo(pt3d2) <= 0.1 || arc1.EndPoint.DistanceTo(pt3d2) <= 0.1)
                                        {
                                            objIdCol.Add(oid2);
                                            ent1.Erase(false);
                                            // Both arc ends are queued whichever end matched. The
                                            // matched end is expanded again, but finds the arc
                                            // already in objIdCol.
                                            point3dCol.Add(arc1.StartPoint);
                                            point3dCol.Add(arc1.EndPoint);
                                            k4 = k4 + 2;
                                        }
                                    }
                                    else
                                    {
                                        BlockReference br = ent1 as BlockReference;
                                        if (br != null)
                                        {
                                            string blockname = br.Name.ToLower();
                                            if (blockname == "riser" || blockname == "dzgdsj" || blockname == "dzgdxj" || blockname == "zwg")
                                            {
                                                // double.Parse throws on an empty or non-numeric
                                                // attribute. The outer catch then ends the whole
                                                // pass. Ids and points added before that stay in
                                                // objIdCol and point3dCol, and k4 keeps its count.
                                                double startHeight = double.Parse(mm.GetAtt(br, "起点标高(M)"));
                                                double endHeight = double.Parse(mm.GetAtt(br, "终点标高(M)"));

                                                // Risers keep their two ends in the elevation
                                                // attributes, in metres. Z is elevation × 1000 /
                                                // blxsz, so 3.0 m with blxsz 1 gives Z 3000, and
                                                // with blxsz 2 gives Z 1500. X and Y come from the
                                                // block position.
                                                Point3d riserStart = new Point3d(br.Position.X, br.Position.Y, startHeight * 1000 / blxsz);
                                                Point3d riserEnd = new Point3d(br.Position.X, br.Position.Y, endHeight * 1000 / blxsz);
                                                // A riser reached at one end queues its other end,
                                                // so the search carries on at the other elevation.
                                                if (riserStart.DistanceTo(pt3d2) <= 0.1)
                                                {
                                                    objIdCol.Add(oid2);
                                                    ent1.Erase(false);
                                                    point3dCol.Add(riserEnd);
                                                    k4 = k4 + 1;
                                                }
                                                else
                                                {
                                                    if (riserEnd.DistanceTo(pt3d2) <= 0.1)
                                                    {
                                                        objIdCol.Add(oid2);
                                                        ent1.Erase(false);
                                                        point3dCol.Add(riserStart);
                                                        k4 = k4 + 1;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Other blocks are leaves. They are added when their
                                                // insertion point is within 0.1, but queue no new
                                                // point.
                                                if (br.Position.DistanceTo(pt3d2) <= 0.1)
                                                {
                                                    objIdCol.Add(oid2);
                                                }
                                            }

                                            ent1.Erase(false);

                                        }
                                        else
                                        {
                                            Circle cir1 = ent1 as Circle;
                                            if (cir1 != null)
                                            {
                                                aa = cir1.Center;
                                                if (aa.DistanceTo(pt3d2) <= 0.1)
                                                {
                                                    objIdCol.Add(oid2);
                                                }
                                                ent1.Erase(false);
                                            }


                                        }

                                    }
                                }
                            }
                        }

                        // Second sweep. Block references and circles in a ±400 window are added
                        // only if their insertion point or centre lies within 0.1 of this point in
                        // 3D. They queue no points, so growth stops at them.
                        TypedValue tvPoly = new TypedValue((int)DxfCode.Start, "Insert,Circle");
                        TypedValue tv13 = new TypedValue((int)DxfCode.XCoordinate, pt3d2);
                        TypedValue[] tpPoly = new TypedValue[] { tvPoly };
                        minPt2 = new Point3d(pt3d2.X - 400, pt3d2.Y - 400, pt3d2.Z);
                        maxPt2 = new Point3d(pt3d2.X + 400, pt3d2.Y + 400, pt3d2.Z);
                        ObjectIdCollection objIdCol13_1 = me.GetSelectionCrossingWindow(minPt2, maxPt2, new SelectionFilter(tpPoly));
                        foreach (ObjectId oid2 in objIdCol13_1)
                        {
                            if (!objIdCol.Contains(oid2))
                            {

                                Entity ent = (Entity)ts.GetObject(oid2, OpenMode.ForWrite);
                                BlockReference br = ent as BlockReference;
                                if (br != null)
                                {
                                    if (pt3d2.DistanceTo(br.Position) <= 0.1)
                                    {
                                        objIdCol.Add(oid2);
                                        ent.Erase(false);
                                    }
                                }
                                else
                                {
                                    Circle cir = ent as Circle;
                                    if (cir != null)
                                    {
                                        if (pt3d2.DistanceTo(cir.Center) <= 0.1)
                                        {
                                            objIdCol.Add(oid2);
                                            ent.Erase(false);
                                        }
                                    }
                                }


                            }
                        }

                    }

                    // If an exception skips this commit, the transaction is disposed without
                    // committing. The Erase calls of this pass are then not kept, even though the
                    // ids were already added to objIdCol.
                    ts.Commit();

                    return;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same contract as cha: k1..k2 is the range to expand, and k3/k4 are the next range. It
        /// uses only the two searches around each point, with no riser blocks and no height scale.
        /// </summary>
        public void cha3(int k1, int k2, Point3dCollection point3dCol, ObjectIdCollection objIdCol, out int k3, out int k4)
        {
            BratetecDataBase mm2 = new BratetecDataBase();
            int i = k1;
            BratetecEditInput me = new BratetecEditInput();
            k3 = k2;
            k4 = k2;
            try
            {
                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    for (; i < k2; i++)
                    {

                        Point3d pt3d2;
                        pt3d2 = new Point3d();
                        pt3d2 = point3dCol[i];
                        Point3d minPt2, maxPt2;
                        minPt2 = new Point3d(pt3d2.X - 0.1, pt3d2.Y - 0.1, pt3d2.Z);
                        maxPt2 = new Point3d(pt3d2.X + 0.1, pt3d2.Y + 0.1, pt3d2.Z);

                        ObjectIdCollection objIdCol13 = new ObjectIdCollection();
                        objIdCol13 = me.GetSelectionCrossingWindow(minPt2, maxPt2);//获取与圆相交的实体
                        foreach (ObjectId oid2 in objIdCol13)
                        {
                            if (!objIdCol.Contains(oid2))
                            {

                                Entity ent1 = (Entity)ts.GetObject(oid2, OpenMode.ForWrite);
                                Line lin1 = ent1 as Line;

                                if (lin1 != null)
                                {
                                    Point3d aa = lin1.StartPoint;
                                    if (aa.DistanceTo(pt3d2) <= 0.1)
                                    {
                                        objIdCol.Add(oid2);
                                        ent1.Erase(false);
                                        point3dCol.Add(lin1.EndPoint);
                                        k4 = k4 + 1;
                                    }
                                    else
                                    {
                                        aa = lin1.EndPoint;
                                        if (aa.DistanceTo(pt3d2) <= 0.1)
                                        {
                                            objIdCol.Add(oid2);
                                            ent1.Erase(false);
                                            point3dCol.Add(lin1.StartPoint);
                                            k4 = k4 + 1;
                                        }
                                    }
                                }
                                else
                                {
                                    Arc arc1 = ent1 as Arc;
                                    if (arc1 != null)
                                    {
                                        Point3d aa = arc1.Center;
                                        if (arc1.StartPoint.DistanceTo(pt3d2) <= 0.1 || arc1.EndPoint.DistanceTo(pt3d2) <= 0.1)
                                        {
                                            objIdCol.Add(oid2);
                                            ent1.Erase(false);
                                            point3dCol.Add(arc1.StartPoint);
                                            point3dCol.Add(arc1.EndPoint);
                                            k4 = k4 + 2;
                                        }
                                    }
                                    else
                                    {
                                        BlockReference br = ent1 as BlockReference;
                                        if (br != null)
                                        {
                                            Point3d aa = br.Position;
                                            if (aa.DistanceTo(pt3d2) <= 0.1)
                                            {
                                                objIdCol.Add(oid2);

                                            }


                                            ent1.Erase(false);

                                        }
                                        else
                                        {
                                            Circle cir1 = ent1 as Circle;
                                            if (cir1 != null)
                                            {
                                                Point3d aa = cir1.Center;
                                                if (aa.DistanceTo(pt3d2) <= 0.1)
                                                {
                                                    objIdCol.Add(oid2);
                                                }
                                                ent1.Erase(false);
                                            }


                                        }

                                    }
                                }
                            }
                        }

                        TypedValue tvPoly = new TypedValue((int)DxfCode.Start, "Insert,Circle");
                        TypedValue tv13 = new TypedValue((int)DxfCode.XCoordinate, pt3d2);
                        TypedValue[] tpPoly = new TypedValue[] { tvPoly };
                        minPt2 = new Point3d(pt3d2.X - 400, pt3d2.Y - 400, pt3d2.Z);
                        maxPt2 = new Point3d(pt3d2.X + 400, pt3d2.Y + 400, pt3d2.Z);
                        ObjectIdCollection objIdCol13_1 = me.GetSelectionCrossingWindow(minPt2, maxPt2, new SelectionFilter(tpPoly));//获取与圆相交的实体
                        foreach (ObjectId oid2 in objIdCol13_1)
                        {
                            if (!objIdCol.Contains(oid2))
                            {

                                Entity ent = (Entity)ts.GetObject(oid2, OpenMode.ForWrite);
                                BlockReference br = ent as BlockReference;
                                if (br != null)
                                {
                                    if (pt3d2.DistanceTo(br.Position) <= 0.1)
                                    {
                                        objIdCol.Add(oid2);
                                        ent.Erase(false);
                                    }
                                }
                                else
                                {
                                    Circle cir = ent as Circle;
                                    if (cir != null)
                                    {
                                        if (pt3d2.DistanceTo(cir.Center) <= 0.1)
                                        {
                                            objIdCol.Add(oid2);
                                            ent.Erase(false);
                                        }
                                    }
                                }


                            }
                        }

                    }

                    ts.Commit();
                    return;
                }
            }
            catch
            { }
        }
    }
}
