/*
 * Gathers drawing entities that join end to end from a seed entity, orders lines and points along
 * one axis, and places evenly spaced points between two points. CljCs puts the seed's points and
 * id into two collections and calls cha again and again over an index range of those points until
 * cha returns two equal indexes; chaSameRow returns its k3 and k4 as the index range of the points
 * it appends during the call. The Paixu methods fill parallel output collections (sort key, item
 * and, for lines, length) by insertion sort, keyed on Y when the angle is within 0.1 rad of π/2
 * and on X otherwise. Cxbz works out point spacing and margins, keeps given points that lie
 * outside the segment, shifts the new points by a remainder of fbc, and sorts everything with
 * PaixuPoint2. Each method swallows exceptions, and all but Cxbz open a transaction on db.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System;

namespace PrilaRen
{
    public partial class BratetecEditInput
    {
        /// <summary>
        /// 处理相同行线条
        /// </summary>
        public void chaSameRow(int k1, int k2, double ang, Point3dCollection point3dCol, ObjectIdCollection objIdCol,out int k3, out int k4)
        {
            BratetecDataBase bratetecData = new BratetecDataBase();
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            int k;
            // k walks the caller's range [k1, k2). k3 and k4 both start at k2 because new points
            // are appended at the end of point3dCol. k4 grows by one for each appended point, so
            // on return [k3, k4) holds exactly the points this call added, and k3 == k4 means it
            // added none.
            k = k1;
            k3 = k2;
            k4 = k2;
           
            try
            {
                // Folds ang into [0, 2π). Adding π while negative and then taking off 2π gives,
                // for example, -0.5 → 2.6416.
                while (ang < 0)
                {
                    ang = ang + Math.PI;
                }
                while (ang >= 2 * Math.PI)
                {
                    ang = ang - 2 * Math.PI;
                }
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // k2 is fixed on entry, so points appended during this loop are not scanned
                    // now; they make up the [k3, k4) range for the next call.
                    for (; k < k2; k++)
                    {
                        Point3d pointk = new Point3d();
                        pointk = point3dCol[k];
                        // A ±0.1 crossing window around the current point catches any entity that
                        // passes through it or ends near it.
                        Point3d point1 = new Point3d(pointk.X-0.1, pointk.Y-0.1, pointk.Z);
                        Point3d point2 = new Point3d(pointk.X + 0.1, pointk.Y + 0.1, pointk.Z);
                        ObjectIdCollection ids = bratetecEdit.GetSelectionCrossingWindow(point1, point2);
                        ids = bratetecEdit.GetDistinctObjIdCol(ids, objIdCol);
                        foreach (ObjectId item in ids)
                        {
                            // Ids already in objIdCol are skipped, so each entity is collected at
                            // most once even when several points reach it.
                            if (!objIdCol.Contains(item))
                            {
                                // Opened ForWrite because a matched entity has Erase called on it
                                // further down.
                                Entity ent = trans.GetObject(item, OpenMode.ForWrite) as Entity;
                                Autodesk.AutoCAD.DatabaseServices.Line line = ent as Autodesk.AutoCAD.DatabaseServices.Line;
                                if (line != null)
                                {
                                    double ang1 = line.Angle;
                                    // ang1 is folded the same way as ang, so both lie in [0, 2π)
                                    // before they are compared.
                                    while (ang1 < 0)
                                    {
                                        ang1 = ang1 + Math.PI;
                                    }
                                    while (ang1 >= 2 * Math.PI)
                                    {
                                        ang1 = ang1 - 2 * Math.PI;
                                    }
                                    //角度偏差
                                    if (Math.Abs(ang-ang1)<=0.01||Math.Abs(Math.Abs(ang - ang1)-Math.PI) <= 0.01 || Math.Abs(Math.Abs(ang - ang1) - 2*Math.PI) <= 0.01)
                                    {
                                        // This is reached only for lines parallel to ang within
                                        // 0.01 rad in either direction, meaning the difference is
                                        // near 0, π or 2π. For example, ang 0.5 and a reversed
                                        // line at 3.6416 differ by 3.1416. c counts the far
                                        // endpoints appended for this line and is 0 or 1.
                                        int c = 0;
                                        Point3d pp = line.StartPoint;
                                        // The line is collected only when one of its endpoints
                                        // lies within 0.1 of the current point. Its other endpoint
                                        // is then appended as a new point to follow. A parallel
                                        // line that touches the point only in its middle is left
                                        // out.
                                        if (pp.DistanceTo(pointk) <= 0.1)
                                        {
                                            objIdCol.Add(item);
                                            ent.Erase(false);
                                            point3dCol.Add(line.EndPoint);
                                            c++;
                                        }
                                        else
                                        {
                                            pp = line.EndPoint;
                                            if (pp.DistanceTo(pointk) <= 0.1)
                                            {
                                                objIdCol.Add(item);
                                                ent.Erase(false);
                                                point3dCol.Add(line.StartPoint);
                                                c++;
                                            }
                                        }
                                        // Moves the end of the new-point range forward by the
                                        // number of points this line appended.
                                        k4 = k4 + c;
                                    }
                                }
                                else
                                {
                                    //块是否
                                    BlockReference bk = ent as BlockReference;
                                    // A block reference or circle is collected only if
                                    // point3dCol.Contains reports its insertion point or centre.
                                    // This differs from the 0.1 distance test used in the second
                                    // pass below.
                                    if (bk != null)
                                    {
                                        if (point3dCol.Contains(bk.Position))
                                        {
                                            objIdCol.Add(item);
                                            ent.Erase(false);
                                        }
                                    }
                                    else
                                    {
                                        Autodesk.AutoCAD.DatabaseServices.Circle circle = ent as Autodesk.AutoCAD.DatabaseServices.Circle;
                                        if (circle != null && point3dCol.Contains(circle.Center))
                                        {
                                            objIdCol.Add(item);
                                            ent.Erase(false);
                                        }
                                    }
                                }
                            }
                        }
                        //处理框选取的圆和块
                        TypedValue[] arrayOfTypedValues = new TypedValue[]
                        {
                            new TypedValue(0,"Insert,Circle"),
                        };
                        // Second pass over a much larger ±400 window. It is filtered on DXF group
                        // code 0 (entity type) to Insert and Circle, but only entities within 0.1
                        // of the current point are collected.
                        point1 = new Point3d(pointk.X - 400, pointk.Y - 400, pointk.Z);
                        point2 = new Point3d(pointk.X + 400, pointk.Y + 400, pointk.Z);
                        ids = bratetecEdit.GetSelectionCrossingWindow(point1, point2, new SelectionFilter(arrayOfTypedValues));
                        foreach (ObjectId item in ids)
                        {
                            if (!objIdCol.Contains(item))
                            {
                                // The selection filter means only block references and circles
                                // reach here.
                                Entity ent = trans.GetObject(item, OpenMode.ForWrite) as Entity;
                                //块是否
                                BlockReference bk = ent as BlockReference;
                                if (bk != null)
                                {
                                    if (pointk.DistanceTo(bk.Position) <= 0.1)
                                    {
                                        objIdCol.Add(item);
                                        ent.Erase(false);
                                    }
                                }
                                else
                                {
                                    Autodesk.AutoCAD.DatabaseServices.Circle circle = ent as Autodesk.AutoCAD.DatabaseServices.Circle;
                                    if (circle != null && pointk.DistanceTo(circle.Center) <= 0.1)
                                    {
                                        objIdCol.Add(item);
                                        ent.Erase(false);
                                    }
                                }
                            }
                        }
                    }
                    // Commit is reached only when nothing has thrown. If something throws, the
                    // empty catch ends the method, and whatever was added to objIdCol and
                    // point3dCol up to then stays in the caller's collections.
                    trans.Commit();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 按角度穿线（2015.6.12）
        /// </summary>
        /// <param name="objId">初始对象</param>
        /// <param name="pointViewMin">视图大窗口起始点</param>
        /// <param name="pointViewMax">视图大窗口终止点</param>
        /// <param name="blxsz">桥线设置</param>
        public ObjectIdCollection CljCs(ObjectId objId, Point3d pointViewMin, Point3d pointViewMax, double blxsz)
        {
            BratetecDataBase bratetecData = new BratetecDataBase();
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            ObjectIdCollection objIdCol = new ObjectIdCollection();
            try
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The seed's type decides which points start the trace. Lines and arcs give
                    // both endpoints (k2 = 2), while block references and circles give one point
                    // (k2 = 1).
                    Entity ent = trans.GetObject(objId, OpenMode.ForRead) as Entity;
                    Autodesk.AutoCAD.DatabaseServices.Line line = ent as Autodesk.AutoCAD.DatabaseServices.Line;
                    Point3dCollection point3dCol = new Point3dCollection();
                    int k, k2, k3, k4;
                    k = 0;
                    k2 = 0;
                    k3 = 0;
                    k4 = 0;
                    if (line != null)
                    {
                        objIdCol.Add(objId);
                        point3dCol.Add(line.StartPoint);
                        point3dCol.Add(line.EndPoint);
                        k2 = k + 2;
                        // The first cha call covers the seed points [0, k2). Each later call gets
                        // back the k3, k4 pair that cha returned, and the loop ends once they are
                        // equal. If cha never returns equal values, this loop does not end.
                        cha(k, k2, point3dCol, objIdCol, pointViewMin, pointViewMax, blxsz,out k3,out k4 );
                        while (k3 != k4)
                        {
                            cha(k3, k4, point3dCol, objIdCol, pointViewMin, pointViewMax, blxsz, out k3, out k4);
                        }
                    }
                    else
                    {
                        Autodesk.AutoCAD.DatabaseServices.Arc arc = ent as Autodesk.AutoCAD.DatabaseServices.Arc;
                        if (arc != null)
                        {
                            // The arc branch works like the line branch: two seed points, its
                            // start and end, at indexes 0 and 1.
                            objIdCol.Add(objId);
                            point3dCol.Add(arc.StartPoint);
                            point3dCol.Add(arc.EndPoint);
                            k2 = k + 2;
                            cha(k, k2, point3dCol, objIdCol, pointViewMin, pointViewMax, blxsz, out k3, out k4);
                            while (k3 != k4)
                            {
                                cha(k3, k4, point3dCol, objIdCol, pointViewMin, pointViewMax, blxsz, out k3, out k4);
                            }
                        }
                        else
                        {
                            //块是否
                            BlockReference bk = ent as BlockReference;
                            if (bk != null)
                            {
                                string blockName = bk.Name.ToLower();
                                // A block reference is seeded by its single insertion point.
                                objIdCol.Add(objId);
                                point3dCol.Add(bk.Position);
                                k2 = k + 1;
                                cha(k, k2, point3dCol, objIdCol, pointViewMin, pointViewMax, blxsz, out k3, out k4);
                                while (k3 != k4)
                                {
                                    cha(k3, k4, point3dCol, objIdCol, pointViewMin, pointViewMax, blxsz, out k3, out k4);
                                }
                            }
                            else
                            {
                                Autodesk.AutoCAD.DatabaseServices.Circle circle = ent as Autodesk.AutoCAD.DatabaseServices.Circle;
                                if (circle != null)
                                {
                                    objIdCol.Add(objId);
                                    point3dCol.Add(circle.Center);
                                    k2 = k + 1;
                                    cha(k, k2, point3dCol, objIdCol, pointViewMin, pointViewMax, blxsz, out k3, out k4);
                                    while (k3 != k4)
                                    {
                                        cha(k3, k4, point3dCol, objIdCol, pointViewMin, pointViewMax, blxsz, out k3, out k4);
                                    }
                                }
                                else
                                {
                                        // Any other entity type gets a message saying only lines,
                                        // arcs, circles or blocks may be chosen. The return skips
                                        // Commit, and the collection comes back holding no ids.
                                        ed.WriteMessage("\n实体类型不对（只能选择线、弧、圆或图块）");
                                        return objIdCol;
                                }
                            }
                        }
                    }
                    trans.Commit();
                }
                // On success, objIdCol holds the seed id followed by every id that cha added.
                return objIdCol;
            }
            catch (Exception ex)
            {
                // On an exception, the ids collected so far are returned and the transaction is
                // disposed without being committed.
                return objIdCol;
            }
        }

        /// <summary>
        /// Sorts the lines in objIdCol by the position of their GetCenPoint result. Index i of
        /// xPaixu (key), objIdCol2 (id) and xPaixuLength (length) all describe the same line.
        /// pointMin and pointMax get the lowest and highest endpoints along the chosen axis.
        /// </summary>
        public void PaixuObjectId(ObjectIdCollection objIdCol, double ang, out DoubleCollection xPaixu, out DoubleCollection xPaixuLength, out ObjectIdCollection objIdCol2, out Point3d pointMin, out Point3d pointMax)
        {
            BratetecDataBase bratetecData = new BratetecDataBase();
            xPaixu = new DoubleCollection();
            xPaixuLength = new DoubleCollection();
            objIdCol2 = new ObjectIdCollection();
            pointMin = new Point3d();
            pointMax = new Point3d();
            try
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId item in objIdCol)
                    {
                        // Every id has to be a Line. Any other type casts to null, the next member
                        // access throws, and the catch leaves the outputs only partly filled.
                        Autodesk.AutoCAD.DatabaseServices.Line line = trans.GetObject(item, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Line;
                        Point3d pointStart = new Point3d();
                        Point3d pointEnd = new Point3d();
                        Point3d pointCen = new Point3d();
                        pointStart = line.StartPoint;
                        pointEnd = line.EndPoint;
                        int k = 0;
                        pointCen = bratetecData.GetCenPoint(pointStart, pointEnd);
                        // ang is used as given, without folding, so only values within 0.1 of π/2
                        // sort by Y. A value such as 3π/2 sorts by X.
                        if (Math.Abs(ang - Math.PI / 2) < 0.1)
                        {
                            // The first line sets pointMin and pointMax from its own endpoints,
                            // with the lower one along the axis going to pointMin.
                            if (objIdCol2.Count == 0)
                            {
                                objIdCol2.Add(item);
                                xPaixu.Add(pointCen.Y);
                                xPaixuLength.Add(line.Length);
                                if (pointStart.Y < pointEnd.Y)
                                {
                                    pointMin = pointStart;
                                    pointMax = pointEnd;
                                }
                                else
                                {
                                    pointMin = pointEnd;
                                    pointMax = pointStart;
                                }
                            }
                            else
                            {
                                // After that, each line's lower endpoint is compared only with
                                // pointMin and its higher endpoint only with pointMax.
                                if (pointStart.Y < pointEnd.Y)
                                {
                                    if (pointStart.Y < pointMin.Y)
                                    {
                                        pointMin = pointStart;
                                    }
                                    if (pointEnd.Y > pointMax.Y)
                                    {
                                        pointMax = pointEnd;
                                    }
                                }
                                else
                                {
                                    if (pointEnd.Y < pointMin.Y)
                                    {
                                        pointMin = pointEnd;
                                    }
                                    if (pointStart.Y > pointMax.Y)
                                    {
                                        pointMax = pointStart;
                                    }
                                }
                                // Inserts before the first stored key that is strictly greater. k
                                // records that the insert happened, so the remaining passes do
                                // nothing even though Count has grown. For example, keys [2,5,9]
                                // with a new key of 5 become [2,5,5,9], so equal keys keep their
                                // arrival order.
                                for (int a = 1; a <= objIdCol2.Count; a++)
                                {
                                    if (k == 0)
                                    {
                                        if (pointCen.Y < xPaixu[a - 1])
                                        {
                                            xPaixu.Insert(a - 1, pointCen.Y);
                                            objIdCol2.Insert(a - 1, item);
                                            xPaixuLength.Insert(a - 1, line.Length);
                                            k = 1;
                                        }
                                    }
                                }
                                // No larger key was found, so the line goes at the end.
                                if (k == 0)
                                {
                                    xPaixu.Add(pointCen.Y);
                                    objIdCol2.Add(item);
                                    xPaixuLength.Add(line.Length);
                                }
                            }
                        }
                        else
                        {
                            // Same scheme as above, but keyed on midpoint X and tracking the
                            // extremes along X.
                            if (objIdCol2.Count == 0)
                            {
                                objIdCol2.Add(item);
                                xPaixu.Add(pointCen.X);
                                xPaixuLength.Add(line.Length);
                                if (pointStart.X < pointEnd.X)
                                {
                                    pointMin = pointStart;
                                    pointMax = pointEnd;
                                }
                                else
                                {
                                    pointMin = pointEnd;
                                    pointMax = pointStart;
                                }
                            }
                            else
                            {
                                if (pointStart.X < pointEnd.X)
                                {
                                    if (pointStart.X < pointMin.X)
                                    {
                                        pointMin = pointStart;
                                    }
                                    if (pointEnd.X > pointMax.X)
                                    {
                                        pointMax = pointEnd;
                                    }
                                }
                                else
                                {
                                    if (pointEnd.X < pointMin.X)
                                    {
                                        pointMin = pointEnd;
                                    }
                                    if (pointStart.X > pointMax.X)
                                    {
                                        pointMax = pointStart;
                                    }
                                }
                                for (int a = 1; a <= objIdCol2.Count; a++)
                                {
                                    if (k == 0)
                                    {
                                        if (pointCen.X < xPaixu[a - 1])
                                        {
                                            xPaixu.Insert(a - 1, pointCen.X);
                                            objIdCol2.Insert(a - 1, item);
                                            xPaixuLength.Insert(a - 1, line.Length);
                                            k = 1;
                                        }
                                    }
                                }
                                if (k == 0)
                                {
                                    xPaixu.Add(pointCen.X);
                                    objIdCol2.Add(item);
                                    xPaixuLength.Add(line.Length);
                                }
                            }
                        }
                    }
                    trans.Commit();
                }
            }
            catch { }
        }

        /// <summary>
        /// Orders points by their raw world X or Y using the same insertion sort as PaixuObjectId.
        /// xPaixu holds the keys and pointColPx the points, at matching indexes.
        /// </summary>
        public void PaixuPoint2(Point3dCollection pointCol, double ang, out DoubleCollection xPaixu, out Point3dCollection pointColPx)
        {
            BratetecDataBase bratetecData = new BratetecDataBase();
            xPaixu = new DoubleCollection();
            pointColPx = new Point3dCollection();
            try
            {
                // Folds ang into [0, π] by taking off π while it is above π and adding π while it
                // is negative. So 3π/2 becomes π/2 and sorts by Y, unlike in PaixuObjectId.
                while (ang > Math.PI)
                {
                    ang =  ang- Math.PI;
                }
                while (ang < 0)
                {
                    ang = ang + Math.PI;
                }
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (Point3d item in pointCol)
                    {
                        int k = 0;
                        if (Math.Abs(ang - Math.PI / 2) < 0.1)
                        {
                            if (pointColPx.Count == 0)
                            {
                                pointColPx.Add(item);
                                xPaixu.Add(item.Y);
                            }
                            else
                            {
                                for (int a = 1; a <= pointColPx.Count; a++)
                                {
                                    if (k == 0)
                                    {
                                        // A strict less-than means a point is placed after any
                                        // stored point with an equal key, which keeps ties in
                                        // input order.
                                        if (item.Y < xPaixu[a - 1])
                                        {
                                            xPaixu.Insert(a - 1, item.Y);
                                            pointColPx.Insert(a - 1, item);
                                            k = 1;
                                        }
                                    }
                                }
                                // A point with the largest key so far is appended.
                                if (k == 0)
                                {
                                    xPaixu.Add(item.Y);
                                    pointColPx.Add(item);
                                }
                            }
                        }
                        else
                        {
                            if (pointColPx.Count == 0)
                            {
                                // In the X branch the first point is stored key-first, but both
                                // collections still start with that same point.
                                xPaixu.Add(item.X);
                                pointColPx.Add(item);
                            }
                            else
                            {
                                for (int a = 1; a <= pointColPx.Count; a++)
                                {
                                    if (k == 0)
                                    {
                                        if (item.X < xPaixu[a - 1])
                                        {
                                            xPaixu.Insert(a - 1, item.X);
                                            pointColPx.Insert(a - 1, item);
                                            k = 1;
                                        }
                                    }
                                }
                                if (k == 0)
                                {
                                    xPaixu.Add(item.X);
                                    pointColPx.Add(item);
                                }
                            }
                        }
                    }
                    trans.Commit();
                }
            }
            catch { }
        }

        /// <summary>
        /// Works like PaixuPoint2, but each key is the point's coordinate after transforming it by
        /// the inverse of the editor's current UCS matrix, i.e. its user-coordinate X or Y. The
        /// points stored in pointColPx keep their original coordinates.
        /// </summary>
        public void PaixuPoint(Point3dCollection pointCol, double ang, out DoubleCollection xPaixu, out Point3dCollection pointColPx)
        {
            BratetecDataBase bratetecData = new BratetecDataBase();
            xPaixu = new DoubleCollection();
            pointColPx = new Point3dCollection();
            try
            {
                while (ang > Math.PI)
                {
                    ang =  ang- Math.PI;
                }
                while (ang < 0)
                {
                    ang = ang + Math.PI;
                }
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (Point3d item in pointCol)
                    {
                        int k = 0;
                        // The axis is still chosen from ang; only the key values are taken in user
                        // coordinates.
                        if (Math.Abs(ang - Math.PI / 2) < 0.1)
                        {
                            if (pointColPx.Count == 0)
                            {
                                pointColPx.Add(item);
                                xPaixu.Add(item.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y);
                            }
                            else
                            {
                                for (int a = 1; a <= pointColPx.Count; a++)
                                {
                                    if (k == 0)
                                    {
                                        // The transformed Y is recomputed for each comparison, and
                                        // for the insert, rather than being stored once per point.
                                        if (item.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y < xPaixu[a - 1])
                                        {
                                            xPaixu.Insert(a - 1, item.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y);
                                            pointColPx.Insert(a - 1, item);
                                            k = 1;
                                        }
                                    }
                                }
                                if (k == 0)
                                {
                                    xPaixu.Add(item.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y);
                                    pointColPx.Add(item);
                                }
                            }
                        }
                        else
                        {
                            if (pointColPx.Count == 0)
                            {
                                xPaixu.Add(item.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X);
                                pointColPx.Add(item);
                            }
                            else
                            {
                                for (int a = 1; a <= pointColPx.Count; a++)
                                {
                                    if (k == 0)
                                    {
                                        if (item.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X < xPaixu[a - 1])
                                        {
                                            xPaixu.Insert(a - 1, item.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X);
                                            pointColPx.Insert(a - 1, item);
                                            k = 1;
                                        }
                                    }
                                }
                                if (k == 0)
                                {
                                    xPaixu.Add(item.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X);
                                    pointColPx.Add(item);
                                }
                            }
                        }
                    }
                    trans.Commit();
                }
            }
            catch { }
        }

        /// <summary>
        /// For each consecutive pair of points in pointHxpx1, picks the first line in objIdCol
        /// whose endpoints match that pair. The outputs follow pointHxpx1's order rather than a
        /// sorted order, and the key is always the midpoint Y.
        /// </summary>
        public void PaixuObjectIdHx(ObjectIdCollection objIdCol, Point3dCollection pointHxpx1, out DoubleCollection xPaixu, out DoubleCollection xPaixuLength, out ObjectIdCollection objIdCol2)
        {
            BratetecDataBase bratetecData = new BratetecDataBase();
            xPaixu = new DoubleCollection();
            xPaixuLength = new DoubleCollection();
            objIdCol2 = new ObjectIdCollection();
            try
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // b stops at Count - 2 so that b + 1 is always a valid index. With fewer than
                    // two points the loop does not run and the outputs stay empty.
                    for (int b = 0; b <= pointHxpx1.Count - 2; b++)
                    {
                        for (int a = 0; a <= objIdCol.Count - 1; a++)
                        {
                            ObjectId item = objIdCol[a];
                            // A non-Line id yields null here, and the next access throws into the
                            // empty catch.
                            Autodesk.AutoCAD.DatabaseServices.Line line = trans.GetObject(item, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Line;
                            Point3d pointS = new Point3d();
                            Point3d pointE = new Point3d();
                            Point3d point3d = new Point3d();
                            // The endpoints go through PointZto0 before comparison, and the
                            // midpoint is taken from those results.
                            pointS = bratetecData.PointZto0(line.StartPoint);
                            pointE = bratetecData.PointZto0(line.EndPoint);
                            point3d = bratetecData.GetCenPoint(pointS, pointE);
                            // A line matches when its endpoints lie within 0.1 of the two points
                            // in either order.
                            if (pointS.DistanceTo(pointHxpx1[b]) < 0.1 && pointE.DistanceTo(pointHxpx1[b + 1]) < 0.1 || pointS.DistanceTo(pointHxpx1[b + 1]) < 0.1 && pointE.DistanceTo(pointHxpx1[b]) < 0.1)
                            {
                                objIdCol2.Add(item);
                                xPaixu.Add(point3d.Y);
                                xPaixuLength.Add(line.Length);
                                // Pushing a past the end leaves the inner loop, so each pair gives
                                // at most one line. A pair with no match gives nothing, so the
                                // outputs can be shorter than the number of pairs.
                                a = objIdCol.Count + 1;
                            }
                        }
                    }
                    trans.Commit();
                }
            }
            catch { }
        }
        #region 刻度尺算法
        /// <summary>
        /// Lays out points along point1→point2 with spacing based on maxl, minl, minb and fbc. It
        /// merges them with the points in point3dCol2 that lie outside the segment and returns all
        /// of them sorted along the axis chosen from ang.
        /// </summary>
        public Point3dCollection Cxbz(Point3dCollection point3dCol2, Point3d point1, Point3d point2, double ang, double maxl, double minl, double minb, double fbc)
        {
            try
            {
                BratetecDataBase bratetecData = new BratetecDataBase();
                ObjectIdCollection objIdCol = new ObjectIdCollection();
                Point3dCollection point3dCol3 = new Point3dCollection();
                ObjectIdCollection objIdCol2 = new ObjectIdCollection();
                double spacing = 0, margin = 0;
                int spaces = 0;
                int total = 0;
                Point3d pointD = new Point3d();
                Point3d pointD2 = new Point3d();
                Point3d point4 = new Point3d(point1.X, point1.Y, point1.Z);
                double x1 = point1.X;
                double y1 = point1.Y;
                double x2 = point2.X;
                double y2 = point2.Y;
                double x3 = point1.X;
                double y3 = point1.Y;
                // total is the distance truncated to an int. Because of that, total / spaces below
                // is integer division.
                total = (int)(point1.DistanceTo(point2));
                double minlg = 0;
                spacing = maxl;
                int k = 0;
                // The first try uses spacing maxl and as many whole intervals as fit.
                spaces = (int)(total / spacing);
                // When the intervals do not divide total exactly, one more interval is added,
                // spacing is rounded down to a multiple of fbc, and the leftover is split into two
                // margins. For example, total 2500, maxl 1000 and fbc 50 give spaces 3, then
                // 2500/3 = 833 → 800, margin (2500 - 1600)/2 = 450, and spaces back to 2.
                if (spaces * spacing != total)
                {
                    spaces = spaces + 1;
                    spacing = (int)(total / spaces / fbc) * fbc;
                    margin = (total - (spaces - 1) * spacing) / 2;
                    spaces = spaces - 1;
                    // Spacing is widened one fbc step at a time while it is below minl or the
                    // margin exceeds maxl/2. This continues only while the margin stays above
                    // minb.
                    while ((spacing < minl || margin > maxl / 2) && margin > minb)
                    {
                        spacing = spacing + fbc;
                        spaces = (int)(total / spacing);
                        margin = (total - spaces * spacing) / 2;
                    }
                    k = 0;
                    // If the margin has dropped below minb and a spacing one fbc shorter is still
                    // at least minl, the last k intervals are shortened, using the smallest k
                    // whose total fits in total - 2*minb. For example, total 2000, spacing 650,
                    // three spaces, fbc 50 and minb 100 run 1950, 1900, 1850, 1800, giving k = 3
                    // and margin 100.
                    if (margin < minb && (spacing - fbc >= minl))
                    {
                        minlg = k * (spacing - fbc) + (spaces - k) * spacing;
                        while (minlg > (total - 2 * minb))
                        {
                            k++;
                            minlg = k * (spacing - fbc) + (spaces - k) * spacing;
                        }
                        margin = (total - minlg) / 2;
                    }
                }
                else
                {
                    // When the division is exact, margin is half a spacing, so the points fall at
                    // interval midpoints.
                    margin = spacing / 2;
                }
                if (spaces > 0)
                {
                    if (spaces * spacing != total)
                    {
                        // The margin is recomputed from total - spaces*spacing + k*fbc, which
                        // equals total minus the shortened length, then halved and rounded down to
                        // a multiple of 10.
                        margin = (int)((total - spaces * spacing + k * fbc) / 2 / 10) * 10;
                        Vector2d vec1 = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);
                        point4 = Tools.GetPolarPoint(point1, vec1.Angle, margin);
                        // Produces spaces + 1 points: the first spaces - k intervals use the full
                        // spacing and the last k use spacing - fbc. The first pass adds pointD
                        // before pointD2, so with the 2500 example the collection holds 1250, 450,
                        // 2050.
                        for (int a = 0; a < spaces; a++)
                        {
                            if (a < (spaces - k))
                            {
                                pointD = Tools.GetPolarPoint(point1, vec1.Angle, margin + (a + 1) * spacing);
                                pointD2 = Tools.GetPolarPoint(point1, vec1.Angle, margin + a * spacing);
                            }
                            else
                            {
                                pointD = Tools.GetPolarPoint(point1, vec1.Angle, margin + (spaces - k) * spacing + (a + 1 - (spaces - k)) * (spacing - fbc));
                                pointD2 = Tools.GetPolarPoint(point1, vec1.Angle, margin + (spaces - k) * spacing + (a - (spaces - k)) * (spacing - fbc));
                            }
                            if (point3dCol3.Count == 0)
                            {
                                point3dCol3.Add(pointD);
                                point3dCol3.Add(pointD2);
                            }
                            else
                            {
                                point3dCol3.Add(pointD);
                            }
                        }
                    }
                    else
                    {
                        Vector2d vec1 = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);
                        point4 = Tools.GetPolarPoint(point1, vec1.Angle, margin);
                        // With an exact division, one interval is dropped and the points sit at
                        // margin + a*spacing. For example, 3000 with spacing 1000 gives 500, 1500
                        // and 2500. A single interval leaves only the point at margin.
                        spaces = spaces - 1;
                        if (spaces == 0)
                        {
                            point3dCol3.Add(point4);
                        }
                        for (int a = 0; a < spaces; a++)
                        {
                            pointD = Tools.GetPolarPoint(point1, vec1.Angle, margin + (a + 1) * spacing);
                            pointD2 = Tools.GetPolarPoint(point1, vec1.Angle, margin + a * spacing);
                            if (point3dCol3.Count == 0)
                            {
                                point3dCol3.Add(pointD);
                                point3dCol3.Add(pointD2);
                            }
                            else
                            {
                                point3dCol3.Add(pointD);
                            }
                        }
                    }
                }
                else
                {
                    // With no intervals, a single point sits at half of total, rounded down to a
                    // multiple of 10. For example, 875 gives 437, then 430.
                    margin = (int)(total / 2 / 10) * 10;
                    Vector2d vec1 = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);
                    point4 = Tools.GetPolarPoint(point1, vec1.Angle, margin);
                    point3dCol3.Add(point4);
                }
                Point3dCollection point3dColhc = new Point3dCollection();
                int kk = 0;
                // An input point is kept if it lies behind point1, meaning its direction from
                // point1 is opposite to point2's within 0.1 rad. It is also kept if it points the
                // same way and is farther from point1 than point2 is. Points between the two, or
                // off that direction, are dropped.
                foreach (Point3d point31 in point3dCol2)
                {
                    Vector2d vec2 = bratetecData.Point3dto2d(point31) - bratetecData.Point3dto2d(point1);
                    double hd2 = vec2.Angle;
                    // Both angles are folded into [0, 2π) before they are compared.
                    while (hd2 < 0)
                    {
                        hd2 = hd2 + 2 * Math.PI;
                    }
                    while (hd2 >= 2 * Math.PI)
                    {
                        hd2 = hd2 - 2 * Math.PI;
                    }
                    Vector2d vec22 = bratetecData.Point3dto2d(point2) - bratetecData.Point3dto2d(point1);
                    double hd22 = vec22.Angle;
                    while (hd22 < 0)
                    {
                        hd22 = hd22 + 2 * Math.PI;
                    }
                    while (hd22 >= 2 * Math.PI)
                    {
                        hd22 = hd22 - 2 * Math.PI;
                    }
                    if (Math.Abs(Math.Abs(hd2 - hd22) - Math.PI) < 0.1)
                    {
                        point3dColhc.Add(point31);
                    }
                    else
                    {
                        //在大门子外面
                        if (Math.Abs(hd2 - hd22) < 0.1 && point31.DistanceTo(point1) > point1.DistanceTo(point2))
                        {
                            point3dColhc.Add(point31);
                        }
                    }

                }
                // ld1 is the distance between the first generated point and the first input point,
                // after both go through PointZto0. ld2 rounds it down to a multiple of fbc. If
                // point3dCol2 is empty, this indexing throws, and the catch returns an empty
                // collection.
                double ld1 = bratetecData.PointZto0(point3dCol3[0]).DistanceTo(bratetecData.PointZto0(point3dCol2[0]));
                int ld2 = (int)((int)(ld1 / fbc) * fbc);
                // Each generated point is passed to GetPolarPoint with the angle from the first
                // input point toward point3dCol3[0] and the distance ld2 - ld1, which is zero or
                // negative. For example, ld1 1234 and fbc 50 give ld2 1200 and a distance of -34.
                // Each point keeps its own Z.
                foreach (Point3d point5 in point3dCol3)
                {
                    Vector2d vec1 = bratetecData.Point3dto2d(point3dCol3[0]) - bratetecData.Point3dto2d(point3dCol2[0]);
                    Point3d point31 = Tools.GetPolarPoint(point5, vec1.Angle, ld2 - ld1);
                    point31 = new Point3d(point31.X, point31.Y, point5.Z);
                    point3dColhc.Add(point31);
                }
                DoubleCollection xpaixu = new DoubleCollection();
                Point3dCollection xpaixu2 = new Point3dCollection();
                // Kept input points and shifted new points are sorted together by raw X or Y
                // through PaixuPoint2.
                PaixuPoint2(point3dColhc, ang, out xpaixu, out xpaixu2);
                point3dCol2 = new Point3dCollection();
                foreach (Point3d point31 in xpaixu2)
                {
                    // Every returned point is given point1's Z, whatever Z it had before.
                    point3dCol2.Add(new Point3d(point31.X, point31.Y, point1.Z));
                }
                return point3dCol2;
            }
            catch
            {
                 // Any exception in the layout or the merge returns an empty collection instead of
                 // a partial one.
                 return new Point3dCollection();
            }
        }
        #endregion
    }
}
