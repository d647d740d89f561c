/*
 * Sorts the block references, circles and ellipses in a selection into columns, ordered left to
 * right, and orders the members of each column bottom to top. Each entity's insertion point or
 * center is carried along the direction ang1 + π/2 onto a reference line through the current UCS
 * origin at angle ang1. The UCS X of that meeting point is the entity's column key. A first pass
 * builds an ascending array of distinct keys, where keys within 0.1 of a stored one merge into it.
 * A second pass recomputes each key, finds its slot in that finished array and inserts the
 * ObjectId into that column by its UCS Y. Both passes share the key array x, the column array and
 * the per-column counts, and entities of any other type are skipped in both.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;

namespace PrilaRen
{
    public partial class BratetecEditInput
    {

        //根据角度,对objId进行排序  Ang:起始线向量角度  
        //返回：按自左向右，objId数组；排序个数；
        /// <summary>
        /// objIdCol队列,根据首段线段角度,按自左向右排序,排序后分组
        /// </summary>
        /// <param name="objIdCol">被选中且数字化的点或者辅助点集合</param>
        /// <param name="Ang">AutoCAD中导线基线角度</param>
        /// <param name="ang1">首段导线与基线夹角</param>
        /// <param name="objIdNum">排序后objId个数</param>
        /// <param name="iPaixu">排序后ObjId组个数</param>
        /// <returns>排序后ObjId，排序后ObjId个数，ObjId组个数</returns>
        public ObjectIdCollection[] XPaixuAngObjectId2
            (ObjectIdCollection objIdCol, double Ang, double ang1,
            out int[] objIdNum, out int iPaixu)
        {
            // Column k holds the entities whose key is x[k]. Collections are created only when
            // their first member arrives in the second pass, so slots at or beyond iPaixu stay
            // null. The fixed size of 1000 caps the number of distinct keys; going past it throws
            // inside the try and ends in the catch.
            ObjectIdCollection[] columns = new ObjectIdCollection[1000];
            // Column keys in UCS X, kept ascending. Only the first iPaixu slots hold keys, and
            // index k here lines up with index k of columns and objIdNum.
            double[] x = new double[1000];
            // Member count per column. A zero count also marks a column whose collection has not
            // been created yet.
            objIdNum = new int[1000];
            // Count of distinct keys so far; at the end it is the number of columns returned.
            iPaixu = 0;

            // Any exception raised in here, from opening objects, from the intersection or from
            // the fixed-size arrays, falls through to the catch, which returns with iPaixu set to
            // 0.
            try
            {
                // Objects are only opened ForRead, so the transaction is used for reading and is
                // committed after both passes.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //首段导线垂线
                    Line LnChuixian = new Line();
                    //首段导线
                    Line LnLine1 = new Line();
                    // Reused by both passes for the block reference type test.
                    BlockReference bkTest;
                    // First pass: only key values are collected here and no ObjectId is stored.
                    // Every key must be known before columns are filled, because inserting a new
                    // key into x shifts the index of each larger key by one.
                    foreach (ObjectId objIdM in objIdCol)
                    {
                        // Becomes 1 when this entity's key is already present in x, which skips
                        // the insertion below.
                        int iM = 0;
                        // Holds a copy of x taken before the insertion, so shifted slots can read
                        // their former neighbours.
                        double[] xtemp = new double[1000];
                        // Opened only to test its type and read its position; nothing is modified.
                        Entity ent = (Entity)trans.GetObject(objIdM, OpenMode.ForRead);
                        // The block reference, circle and ellipse branches compute the key in the
                        // same way and differ only in which point they read. A change to the key
                        // must be repeated in every branch of both passes, or the second pass will
                        // look up keys that the first pass never stored.
                        bkTest = ent as BlockReference;
                        if (bkTest != null)//引用块，即全站仪数据点
                        {
                            Point3d pt;
                            // The insertion point of the block is the point being keyed.
                            pt = bkTest.Position;
                            // Overwritten at once by the transformed point.
                            Point3d cpt = new Point3d(0.0, 0.0, 0.0);
                            //转换到自定义坐标系下的坐标,仅保留Z轴
                            cpt = pt.TransformBy
                                (ed.CurrentUserCoordinateSystem.Inverse());
                            // Dropping UCS X and Y keeps only the entity's elevation. Back in
                            // world coordinates, this is the UCS origin raised to the entity's
                            // height, so every reference line passes over the same origin and the
                            // keys of different entities can be compared.
                            cpt = new Point3d
                                (0.0, 0.0, cpt.Z);
                            //还原至世界坐标系
                            Point3d cpt1 = cpt.TransformBy
                                (ed.CurrentUserCoordinateSystem);
                            //在垂直方向Ang100处建点                     
                            Point3d cptR = Tools.GetPolarPoint
                                (cpt1, ang1, 100);

                            // The reference line's end takes the UCS X and Y of the polar point
                            // and the UCS Z of its start, so the line stays in a plane parallel to
                            // the UCS XY plane at the entity's elevation.
                            Point3d pts11 = cpt1;//垂线起始点
                            //转换到自定义坐标系下的坐标,仅保留Z轴
                            Point3d cptR1 = cptR.TransformBy
                                (ed.CurrentUserCoordinateSystem.Inverse());
                            //垂线目标点
                            Point3d pts21 = new Point3d(cptR1.X, cptR1.Y, 
                                cpt1.TransformBy(ed.CurrentUserCoordinateSystem.
                                Inverse()).Z);

                            //垂线
                            LnChuixian = new Line(pts11, pts21.TransformBy
                                (ed.CurrentUserCoordinateSystem));

                            //在pt点处刷个平行于互为垂直方向的导线                     
                            Point3d cptR2 = Tools.GetPolarPoint
                                (pt, ang1 + Math.PI / 2, 100);
                            // The second line starts at the entity itself and points a quarter
                            // turn from ang1. It is flattened in the same way, to pt's own UCS
                            // elevation.
                            Point3d pts12 = pt;//导线起始点
                            //转换到自定义坐标系下的坐标,仅保留Z轴
                            Point3d cptR12 = cptR2.TransformBy
                                (ed.CurrentUserCoordinateSystem.Inverse());
                            //导线目标点
                            Point3d pts22 = new Point3d(cptR12.X, cptR12.Y, 
                                pt.TransformBy(ed.CurrentUserCoordinateSystem.
                                Inverse()).Z);

                            // Both lines are temporary objects built only for the intersection.
                            // They are never added to the database.
                            LnLine1 = new Line(pts12, pts22.TransformBy
                                (ed.CurrentUserCoordinateSystem));

                            //获取垂线与导线交点
                            Point3dCollection ptCol = new Point3dCollection();
                            // ExtendBoth treats the two 100-unit segments as infinite lines, so
                            // the meeting point is found even when it lies far beyond either
                            // segment. Example, assuming an identity UCS, ang1 = 0 and
                            // Tools.GetPolarPoint measuring from the X axis in the XY plane: an
                            // entity at (12.3, 7, 0) gives a reference line along X and a vertical
                            // line through the entity, which meet at (12.3, 0, 0), so the key is
                            // 12.3.
                            Tools.IntersectWithA(LnChuixian, LnLine1, Intersect
                                .ExtendBoth, ptCol, 0L, 0L);
                            // The temporary lines are released once their intersection has been
                            // collected.
                            LnChuixian.Dispose();
                            LnLine1.Dispose();
                            // Only the first intersection is used; two crossing straight lines
                            // give a single point.
                            Point3d point3D = ptCol[0];

                            //根据绘图横坐标从小到大对ObjId进行排序
                            //只比较横坐标相等情况
                            for (int i = 0; i < iPaixu; i++)
                            {
                                // Keys within 0.1 drawing units of a stored key count as the same
                                // column. For example, 12.30 and 12.38 merge, while 12.30 and
                                // 12.45 do not. The stored value stays the first key seen for that
                                // column and is not averaged.
                                if (Math.Abs(x[i] - point3D.TransformBy
                                    (ed.CurrentUserCoordinateSystem.Inverse())
                                    .X) <= 0.1)
                                {
                                    //表示已找到该点横坐标值
                                    iM = 1;
                                    // Pushing i past iPaixu ends the search at the first match.
                                    i = iPaixu + 1;
                                }
                            }
                            //未找到该点横坐标值,横坐标排序
                            if (iM == 0)
                            {
                                // Snapshot the current keys before any slot is overwritten.
                                for (int i = 0; i < iPaixu; i++)
                                {
                                    // Only the first iPaixu slots are copied; the rest of xtemp
                                    // stays unused.
                                    xtemp[i] = x[i];
                                }
                                // Becomes 1 at the first stored key larger than the new one, which
                                // is where the new key goes.
                                int n1 = 0;
                                // With no stored keys, the new key simply takes slot 0.
                                if (iPaixu > 0)
                                {
                                    // Keeps x ascending. The first stored key larger than the new
                                    // one is replaced by the new key, and each later slot takes
                                    // its predecessor from the snapshot, shifting right by one.
                                    // Example: x = [1, 5, 9] and new key 4: slot 1 becomes 4, slot
                                    // 2 becomes 5, and after the loop slot 3 becomes 9, giving [1,
                                    // 4, 5, 9].
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        //大于待插入坐标
                                        //但xtemp数组仍保持原次序
                                        if (x[i] > point3D.TransformBy
                                           (ed.CurrentUserCoordinateSystem
                                            .Inverse()).X)
                                        {
                                            // The insertion point is the first slot, in ascending
                                            // order, whose key exceeds the new one.
                                            if (n1 == 0)//首次发现大于插入坐标值
                                            {                                        
                                                // The new key takes the slot of the first larger
                                                // key; that key moves one slot right in the next
                                                // step.
                                                x[i] = point3D.
                                                TransformBy
                                                (ed.CurrentUserCoordinateSystem
                                                .Inverse()).X;
                                                // Later larger slots now shift instead of taking the
                                                // new key.
                                                n1 = 1;
                                            }
                                            else
                                                x[i] = xtemp[i - 1];
                                        }
                                    }
                                    // If a shift happened, the former last key moves into the new
                                    // last slot. Otherwise the new key is the largest and is
                                    // appended.
                                    if (n1 == 1)
                                        x[iPaixu] = xtemp[iPaixu - 1];
                                    else
                                        x[iPaixu] = point3D.TransformBy
                                           (ed.CurrentUserCoordinateSystem
                                           .Inverse()).X;
                                }
                                else
                                {
                                    // First key of the selection.
                                    x[0] = point3D.TransformBy
                                           (ed.CurrentUserCoordinateSystem
                                           .Inverse()).X;
                                }
                                // The count grows only for keys that are new, so entities merged
                                // into an existing key add no column.
                                iPaixu = iPaixu + 1;
                            }
                        }
                        else
                        {
                            //圆心点
                            Circle circle = ent as Circle;
                            // Circles are keyed by their center. The projection and the sorted
                            // insertion are the same as for block references.
                            if (circle != null)//圆形引用符号，像对方向上的点
                            {
                                Point3d pt;
                                // The center of the circle is the point being keyed.
                                pt = circle.Center;
                                Point3d cpt = new Point3d(0.0, 0.0, 0.0);
                                //转换到自定义坐标系下的坐标,仅保留Z轴
                                cpt = pt.TransformBy
                                    (ed.CurrentUserCoordinateSystem.Inverse());
                                // Keep only the UCS elevation of the center, which places the
                                // reference line's start at the origin raised to that height.
                                cpt = new Point3d
                                    (0.0, 0.0, cpt.Z);
                                Point3d cpt1 = cpt.TransformBy
                                    (ed.CurrentUserCoordinateSystem);
                                //在垂直方向Ang100处建点                     
                                Point3d cptR = Tools.GetPolarPoint
                                    (cpt1, ang1, 100);

                                Point3d pts11 = cpt1;
                                //转换到自定义坐标系下的坐标,仅保留Z轴
                                Point3d cptR1 = cptR.TransformBy
                                    (ed.CurrentUserCoordinateSystem.Inverse());
                                // Flatten the reference line's end to the start's UCS elevation.
                                Point3d pts21 = new Point3d(cptR1.X, cptR1.Y,
                                    cpt1.TransformBy(ed.CurrentUserCoordinateSystem.
                                    Inverse()).Z);

                                LnChuixian = new Line(pts11, pts21.TransformBy
                                    (ed.CurrentUserCoordinateSystem));

                                //在pt点处刷个平行于互为垂直方向的导线                     
                                Point3d cptR2 = Tools.GetPolarPoint(pt, 
                                    ang1 + Math.PI / 2, 100);
                                // Line from the center, a quarter turn from ang1, used to carry
                                // the center onto the reference line.
                                Point3d pts12 = pt;
                                //转换到自定义坐标系下的坐标,仅保留Z轴
                                Point3d cptR12 = cptR2.TransformBy
                                    (ed.CurrentUserCoordinateSystem.Inverse());
                                Point3d pts22 = new Point3d(cptR12.X, cptR12.Y, 
                                    pt.TransformBy(ed.CurrentUserCoordinateSystem.
                                    Inverse()).Z);

                                LnLine1 = new Line(pts12, pts22.TransformBy
                                    (ed.CurrentUserCoordinateSystem));

                                //获取垂线与导线交点
                                Point3dCollection ptCol = new Point3dCollection();
                                // Both lines are treated as unbounded, so the meeting point is
                                // found wherever it lies along them.
                                Tools.IntersectWithA(LnChuixian, LnLine1, Intersect
                                    .ExtendBoth, ptCol, 0L, 0L);
                                // Release the temporary lines.
                                LnChuixian.Dispose();
                                LnLine1.Dispose();
                                Point3d point3D = ptCol[0];

                                //根据绘图横坐标从小到大对ObjId进行排序
                                //只比较横坐标相等情况
                                for (int i = 0; i < iPaixu; i++)
                                {
                                    // Same 0.1 tolerance on UCS X as for block references, so
                                    // circles and blocks at nearly the same key share a column.
                                    if (Math.Abs(x[i] - point3D.TransformBy
                                        (ed.CurrentUserCoordinateSystem.Inverse())
                                        .X) <= 0.1)
                                    {
                                        //表示已找到该点横坐标值
                                        iM = 1;
                                        i = iPaixu + 1;
                                    }
                                }
                                //未找到该点横坐标值,横坐标排序
                                if (iM == 0)
                                {
                                    // Snapshot before shifting, as in the block reference branch.
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        xtemp[i] = x[i];
                                    }
                                    int n1 = 0;
                                    if (iPaixu > 0)
                                    {
                                        // Same shift-right insertion, which keeps x ascending.
                                        for (int i = 0; i < iPaixu; i++)
                                        {
                                            //大于待插入坐标
                                            //但xtemp数组仍保持原次序
                                            if (x[i] > point3D.TransformBy
                                                    (ed.CurrentUserCoordinateSystem
                                                    .Inverse()).X)
                                            {
                                                if (n1 == 0)//首次发现大于插入坐标值
                                                {
                                                    x[i] = point3D.TransformBy
                                                    (ed.CurrentUserCoordinateSystem
                                                    .Inverse()).X;
                                                    n1 = 1;
                                                }
                                                else
                                                    x[i] = xtemp[i - 1];
                                            }
                                        }
                                        // Move the former last key up, or append the new key when
                                        // it is the largest.
                                        if (n1 == 1)
                                            x[iPaixu] = xtemp[iPaixu - 1];
                                        else
                                            x[iPaixu] = point3D.TransformBy
                                                    (ed.CurrentUserCoordinateSystem
                                                    .Inverse()).X;
                                    }
                                    else
                                    {
                                        x[0] = point3D.TransformBy
                                                    (ed.CurrentUserCoordinateSystem
                                                    .Inverse()).X;
                                    }
                                    // One more distinct key.
                                    iPaixu = iPaixu + 1;
                                }
                            }
                            else
                            {
                                //椭圆参考点
                                Ellipse elli = ent as Ellipse;
                                // Ellipses are keyed by their center. Entities that are not block
                                // references, circles or ellipses fall past this test and are
                                // ignored.
                                if (elli != null)//椭圆引用符号，引出方向上的点
                                {
                                    Point3d pt;
                                    // The center of the ellipse is the point being keyed.
                                    pt = elli.Center;
                                    Point3d cpt = new Point3d(0.0, 0.0, 0.0);
                                    //转换到自定义坐标系下的坐标,仅保留Z轴
                                    cpt = pt.TransformBy
                                        (ed.CurrentUserCoordinateSystem.Inverse());
                                    // Only the center's UCS elevation is kept, for the start of
                                    // the reference line.
                                    cpt = new Point3d
                                        (0.0, 0.0, cpt.Z);
                                    Point3d cpt1 = cpt.TransformBy
                                        (ed.CurrentUserCoordinateSystem);
                                    //在垂直方向Ang100处建点                     
                                    Point3d cptR = Tools.GetPolarPoint
                                        (cpt1, ang1, 100);

                                    Point3d pts11 = cpt1;
                                    //转换到自定义坐标系下的坐标,仅保留Z轴
                                    Point3d cptR1 = cptR.TransformBy
                                        (ed.CurrentUserCoordinateSystem.Inverse());
                                    Point3d pts21 = new Point3d(cptR1.X, cptR1.Y,
                                        cpt1.TransformBy(ed.CurrentUserCoordinateSystem.
                                        Inverse()).Z);

                                    LnChuixian = new Line(pts11, pts21.TransformBy
                                        (ed.CurrentUserCoordinateSystem));

                                    //在pt点处刷个平行于互为垂直方向的导线                     
                                    Point3d cptR2 = Tools.GetPolarPoint(pt, 
                                                    ang1 + Math.PI / 2, 100);
                                    Point3d pts12 = pt;
                                    //转换到自定义坐标系下的坐标,仅保留Z轴
                                    Point3d cptR12 = cptR2.TransformBy
                                        (ed.CurrentUserCoordinateSystem.Inverse());
                                    Point3d pts22 = new Point3d(cptR12.X, cptR12.Y, 
                                        pt.TransformBy(ed.CurrentUserCoordinateSystem.
                                        Inverse()).Z);

                                    LnLine1 = new Line(pts12, pts22.TransformBy
                                        (ed.CurrentUserCoordinateSystem));

                                    //获取垂线与导线交点
                                    Point3dCollection ptCol = new Point3dCollection();
                                    // Extended intersection of the reference line and the line
                                    // through the center.
                                    Tools.IntersectWithA(LnChuixian, LnLine1, Intersect
                                        .ExtendBoth, ptCol, 0L, 0L);
                                    LnChuixian.Dispose();
                                    LnLine1.Dispose();
                                    // The meeting point; its UCS X is the key.
                                    Point3d point3D = ptCol[0];

                                    //根据绘图横坐标从小到大对ObjId进行排序
                                    //只比较横坐标相等情况
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        // A key within 0.1 of a stored one joins that column.
                                        if (Math.Abs(x[i] - point3D.TransformBy
                                            (ed.CurrentUserCoordinateSystem.Inverse())
                                            .X) <= 0.1)
                                        {
                                            //表示已找到该点横坐标值
                                            iM = 1;
                                            i = iPaixu + 1;
                                        }
                                    }
                                    //未找到该点横坐标值,横坐标排序
                                    if (iM == 0)
                                    {
                                        for (int i = 0; i < iPaixu; i++)
                                        {
                                            xtemp[i] = x[i];
                                        }
                                        int n1 = 0;
                                        if (iPaixu > 0)
                                        {
                                            // Ordered insertion into x, identical to the other two
                                            // branches.
                                            for (int i = 0; i < iPaixu; i++)
                                            {
                                                //大于待插入坐标
                                                //但xtemp数组仍保持原次序
                                                if (x[i] > point3D.TransformBy
                                                    (ed.CurrentUserCoordinateSystem
                                                    .Inverse()).X)
                                                {
                                                    if (n1 == 0)//首次发现大于插入坐标值
                                                    {
                                                        x[i] = point3D.
                                                        TransformBy
                                                            (ed.CurrentUserCoordinateSystem
                                                            .Inverse()).X;
                                                        n1 = 1;
                                                    }
                                                    else
                                                        x[i] = xtemp[i - 1];
                                                }
                                            }
                                            // Finish the shift, or append.
                                            if (n1 == 1)
                                                x[iPaixu] = xtemp[iPaixu - 1];
                                            else
                                                x[iPaixu] = point3D.TransformBy
                                                    (ed.CurrentUserCoordinateSystem
                                                    .Inverse()).X;
                                        }
                                        else
                                        {
                                            x[0] = point3D.TransformBy
                                                    (ed.CurrentUserCoordinateSystem
                                                    .Inverse()).X;
                                        }
                                        // New column key recorded.
                                        iPaixu = iPaixu + 1;
                                    }
                                }
                            }
                        }
                    }//x排序结束


                    //对线状要素objId进行排序

                    //根据绘图横坐标从小到大对ObjId进行排序
                    //只比较横坐标相等情况
                    foreach (ObjectId objIdM in objIdCol)
                    {
                        // Second pass: every entity is placed into a column. iM starts at 0 and is
                        // replaced by the index of the matching key.
                        int iM = 0;
                        // Reopened read-only. The key is computed exactly as in the first pass, so
                        // it matches a key stored there.
                        Entity ent = (Entity)trans.GetObject(objIdM, OpenMode.ForRead);
                        bkTest = ent as BlockReference;
                        if (bkTest != null)//引用块，即全站仪数据点
                        {
                            Point3d pt;
                            // The insertion point; its UCS Y also orders the block within its
                            // column.
                            pt = bkTest.Position;
                            Point3d cpt = new Point3d(0.0, 0.0, 0.0);
                            //转换到自定义坐标系下的坐标,仅保留Z轴
                            cpt = pt.TransformBy
                                (ed.CurrentUserCoordinateSystem.Inverse());
                            cpt = new Point3d
                                (0.0, 0.0, cpt.Z);
                            //还原至世界坐标系
                            Point3d cpt1 = cpt.TransformBy
                                (ed.CurrentUserCoordinateSystem);
                            //在垂直方向Ang100处建点                     
                            Point3d cptR = Tools.GetPolarPoint
                                (cpt1, ang1, 100);

                            Point3d pts11 = cpt1;
                            //转换到自定义坐标系下的坐标,仅保留Z轴
                            Point3d cptR1 = cptR.TransformBy
                                (ed.CurrentUserCoordinateSystem.Inverse());
                            Point3d pts21 = new Point3d(cptR1.X, cptR1.Y,
                                cpt1.TransformBy(ed.CurrentUserCoordinateSystem.
                                Inverse()).Z);

                            LnChuixian = new Line(pts11, pts21.TransformBy
                                (ed.CurrentUserCoordinateSystem));

                            //在pt点处刷个平行于互为垂直方向的导线                     
                            Point3d cptR2 = Tools.GetPolarPoint(pt, 
                                            ang1 + Math.PI / 2, 100);
                            // Line from the entity at a quarter turn from ang1, as in the first
                            // pass.
                            Point3d pts12 = pt;
                            //转换到自定义坐标系下的坐标,仅保留Z轴
                            Point3d cptR12 = cptR2.TransformBy
                                (ed.CurrentUserCoordinateSystem.Inverse());
                            Point3d pts22 = new Point3d(cptR12.X, cptR12.Y, 
                                pt.TransformBy(ed.CurrentUserCoordinateSystem.
                                Inverse()).Z);

                            LnLine1 = new Line(pts12, pts22.TransformBy
                                (ed.CurrentUserCoordinateSystem));

                            //获取垂线与导线交点
                            Point3dCollection ptCol = new Point3dCollection();
                            // Same extended intersection as in the first pass, which gives the
                            // same key.
                            Tools.IntersectWithA(LnChuixian, LnLine1, Intersect
                                .ExtendBoth, ptCol, 0L, 0L);
                            LnChuixian.Dispose();
                            LnLine1.Dispose();
                            // Keeps the entity's own position, because pt is overwritten just
                            // below. Ordering within the column uses this original position, not
                            // the projected point.
                            Point3d pt1 = new Point3d(0.0, 0.0, 0.0);
                            pt1 = pt;
                            // The meeting point; its UCS X locates the column.
                            Point3d point3D = ptCol[0];
                            //变换点坐标
                            pt = new Point3d(point3D.TransformBy
                                (ed.CurrentUserCoordinateSystem.Inverse()).X,
                                point3D.TransformBy
                                (ed.CurrentUserCoordinateSystem.Inverse()).Y,
                                point3D.TransformBy
                                (ed.CurrentUserCoordinateSystem.Inverse()).Z)
                                .TransformBy(ed.CurrentUserCoordinateSystem);


                            //寻找具有横坐标值相等项
                            for (int i = 0; i < iPaixu; i++)
                            {
                                // The first pass either merged this key into a stored key within
                                // 0.1 or stored it, and stored keys are never removed, so a slot
                                // within tolerance exists. The lowest index that matches wins.
                                if (Math.Abs(x[i] - point3D.TransformBy
                                    (ed.CurrentUserCoordinateSystem.Inverse())
                                    .X) <= 0.1)
                                {
                                    // Remember the column slot and end the search.
                                    iM = i;
                                    i = iPaixu + 1;
                                }
                            }

                            //该横坐标对应点Ydata排序
                            int n1 = 0; Point3d ptTemp;
                            // Insertion sort by UCS Y: the first member higher than the new entity
                            // is pushed right by inserting in front of it. n1 allows only one
                            // insertion while the loop runs on over the enlarged count. Example:
                            // members at Y 2, 5 and 8 and a new entity at Y 5 go to index 2,
                            // before 8, so equal heights keep selection order.
                            for (int i = 0; i < objIdNum[iM]; i++)
                            {
                                //点云横坐标点
                                ptTemp = GetObjIdPoint
                                    (columns[iM][i]);
                                // Compares, in UCS Y, the point that GetObjIdPoint returns for the
                                // existing member with the original position of the new entity.
                                if (ptTemp.TransformBy
                                    (ed.CurrentUserCoordinateSystem.Inverse()).Y >
                                    pt1.TransformBy
                                    (ed.CurrentUserCoordinateSystem.Inverse()).Y
                                    && n1 == 0)
                                {
                                    // Insert before the first higher member, which keeps the
                                    // column ascending in Y.
                                    columns[iM].Insert(i, objIdM);
                                    n1 = 1;
                                    objIdNum[iM] = objIdNum[iM] + 1;
                                }
                            }
                            // A zero count means the column has no collection yet. The loop above
                            // did not run, so no null collection was indexed.
                            if (objIdNum[iM] == 0)
                            {
                                // The column's collection is created by its first member.
                                columns[iM] = new ObjectIdCollection();
                                columns[iM].Add(objIdM);
                                objIdNum[iM] = objIdNum[iM] + 1;
                            }
                            else if (n1 == 0)
                            {
                                // No member is higher, so append at the end; the index equal to
                                // the count is the end position.
                                columns[iM].Insert(objIdNum[iM], objIdM);
                                objIdNum[iM] = objIdNum[iM] + 1;
                            }
                        }
                        else
                        {
                            //圆形引用符号，高低程线坐标
                            Circle circle = ent as Circle;
                            // Circles are placed into columns by their center, with the same key
                            // and Y ordering as block references.
                            if (circle != null)//圆形引用符号，像对方向上的点
                            {
                                Point3d pt;
                                // The center is both the point projected for the key and the point
                                // ordered by Y.
                                pt = circle.Center;
                                Point3d cpt = new Point3d(0.0, 0.0, 0.0);
                                //转换到自定义坐标系下的坐标,仅保留Z轴
                                cpt = pt.TransformBy
                                    (ed.CurrentUserCoordinateSystem.Inverse());
                                cpt = new Point3d
                                    (0.0, 0.0, cpt.Z);
                                Point3d cpt1 = cpt.TransformBy
                                    (ed.CurrentUserCoordinateSystem);
                                //在垂直方向Ang100处建点                     
                                Point3d cptR = Tools.GetPolarPoint
                                    (cpt1, ang1, 100);

                                Point3d pts11 = cpt1;
                                //转换到自定义坐标系下的坐标,仅保留Z轴
                                Point3d cptR1 = cptR.TransformBy
                                    (ed.CurrentUserCoordinateSystem.Inverse());
                                Point3d pts21 = new Point3d(cptR1.X, cptR1.Y,
                                    cpt1.TransformBy(ed.CurrentUserCoordinateSystem.
                                    Inverse()).Z);

                                // Rebuild the reference line exactly as in the first pass so the
                                // key matches.
                                LnChuixian = new Line(pts11, pts21.TransformBy
                                    (ed.CurrentUserCoordinateSystem));

                                //在pt点处刷个平行于互为垂直方向的导线                     
                                Point3d cptR2 = Tools.GetPolarPoint(pt, ang1 + Math.PI / 2, 100);
                                Point3d pts12 = pt;
                                //转换到自定义坐标系下的坐标,仅保留Z轴
                                Point3d cptR12 = cptR2.TransformBy
                                    (ed.CurrentUserCoordinateSystem.Inverse());
                                Point3d pts22 = new Point3d(cptR12.X, cptR12.Y, 
                                    pt.TransformBy(ed.CurrentUserCoordinateSystem.
                                    Inverse()).Z);

                                LnLine1 = new Line(pts12, pts22.TransformBy
                                    (ed.CurrentUserCoordinateSystem));

                                //获取垂线与导线交点
                                Point3dCollection ptCol = new Point3dCollection();
                                // Extended intersection, giving the key.
                                Tools.IntersectWithA(LnChuixian, LnLine1, Intersect
                                    .ExtendBoth, ptCol, 0L, 0L);
                                LnChuixian.Dispose();
                                LnLine1.Dispose();
                                // Keep the center for Y ordering before pt is overwritten.
                                Point3d pt1 = new Point3d(0.0, 0.0, 0.0);
                                pt1 = pt;
                                Point3d point3D = ptCol[0];
                                //变换点坐标
                                pt = new Point3d(point3D.TransformBy
                                            (ed.CurrentUserCoordinateSystem.Inverse()).X,
                                                    point3D.TransformBy
                                            (ed.CurrentUserCoordinateSystem.Inverse()).Y,
                                                    point3D.TransformBy
                                            (ed.CurrentUserCoordinateSystem.Inverse()).Z)
                                            .TransformBy(ed.CurrentUserCoordinateSystem);



                                //寻找具有横坐标值相等项
                                for (int i = 0; i < iPaixu; i++)
                                {
                                    // Find the column slot whose stored key is within 0.1 of this
                                    // key.
                                    if (Math.Abs(x[i] - point3D.TransformBy
                                        (ed.CurrentUserCoordinateSystem.Inverse())
                                        .X) <= 0.1)
                                    {
                                        iM = i;
                                        i = iPaixu + 1;
                                    }
                                }

                                //该横坐标对应点Ydata排序
                                int n1 = 0; Point3d ptTemp;
                                // Insert before the first member whose UCS Y exceeds the center's
                                // Y.
                                for (int i = 0; i < objIdNum[iM]; i++)
                                {
                                    //点云横坐标点
                                    ptTemp = GetObjIdPoint
                                        (columns[iM][i]);
                                    if (ptTemp.TransformBy
                                        (ed.CurrentUserCoordinateSystem.Inverse()).Y >
                                        pt1.TransformBy
                                        (ed.CurrentUserCoordinateSystem.Inverse()).Y
                                        && n1 == 0)
                                    {
                                        columns[iM].Insert(i, objIdM);
                                        n1 = 1;
                                        objIdNum[iM] = objIdNum[iM] + 1;
                                    }
                                }
                                // First member: create the collection.
                                if (objIdNum[iM] == 0)
                                {
                                    columns[iM] = new ObjectIdCollection();
                                    columns[iM].Add(objIdM);
                                    objIdNum[iM] = objIdNum[iM] + 1;
                                }
                                else if (n1 == 0)
                                {
                                    // Highest so far: append.
                                    columns[iM].Insert(objIdNum[iM], objIdM);
                                    objIdNum[iM] = objIdNum[iM] + 1;
                                }
                            }
                            else
                            {
                                //椭圆形引用符号,引出线位置
                                Ellipse elli = ent as Ellipse;
                                // Ellipses are placed by their center, with the same key and Y
                                // ordering. Entities of any other type are skipped again here.
                                if (elli != null)//椭圆引用符号，引出方向上的点
                                {
                                    Point3d pt;
                                    // Ellipse center, used for both the key and the Y order.
                                    pt = elli.Center;
                                    Point3d cpt = new Point3d(0.0, 0.0, 0.0);
                                    //转换到自定义坐标系下的坐标,仅保留Z轴
                                    cpt = pt.TransformBy
                                        (ed.CurrentUserCoordinateSystem.Inverse());
                                    cpt = new Point3d
                                        (0.0, 0.0, cpt.Z);
                                    Point3d cpt1 = cpt.TransformBy
                                        (ed.CurrentUserCoordinateSystem);
                                    //在垂直方向Ang100处建点                     
                                    Point3d cptR = Tools.GetPolarPoint
                                        (cpt1, ang1, 100);

                                    Point3d pts11 = cpt1;
                                    //转换到自定义坐标系下的坐标,仅保留Z轴
                                    Point3d cptR1 = cptR.TransformBy
                                        (ed.CurrentUserCoordinateSystem.Inverse());
                                    Point3d pts21 = new Point3d(cptR1.X, cptR1.Y,
                                        cpt1.TransformBy(ed.CurrentUserCoordinateSystem.
                                        Inverse()).Z);

                                    LnChuixian = new Line(pts11, pts21.TransformBy
                                        (ed.CurrentUserCoordinateSystem));

                                    //在pt点处刷个平行于互为垂直方向的导线                     
                                    Point3d cptR2 = Tools.GetPolarPoint(pt, 
                                                    ang1 + Math.PI / 2, 100);
                                    Point3d pts12 = pt;
                                    //转换到自定义坐标系下的坐标,仅保留Z轴
                                    Point3d cptR12 = cptR2.TransformBy
                                        (ed.CurrentUserCoordinateSystem.Inverse());
                                    Point3d pts22 = new Point3d(cptR12.X, cptR12.Y, pt.TransformBy(ed.CurrentUserCoordinateSystem.
                                        Inverse()).Z);

                                    LnLine1 = new Line(pts12, pts22.TransformBy
                                        (ed.CurrentUserCoordinateSystem));

                                    //获取垂线与导线交点
                                    Point3dCollection ptCol = new Point3dCollection();
                                    // Same extended intersection as in the first pass.
                                    Tools.IntersectWithA(LnChuixian, LnLine1, Intersect
                                        .ExtendBoth, ptCol, 0L, 0L);
                                    LnChuixian.Dispose();
                                    LnLine1.Dispose();
                                    // Preserve the center for Y comparison.
                                    Point3d pt1 = new Point3d(0.0, 0.0, 0.0);
                                    pt1 = pt;
                                    Point3d point3D = ptCol[0];
                                    //变换点坐标
                                    pt = new Point3d(point3D.TransformBy
                                                (ed.CurrentUserCoordinateSystem.Inverse()).X,
                                                        point3D.TransformBy
                                                (ed.CurrentUserCoordinateSystem.Inverse()).Y,
                                                        point3D.TransformBy
                                                (ed.CurrentUserCoordinateSystem.Inverse()).Z)
                                                .TransformBy(ed.CurrentUserCoordinateSystem);



                                    //寻找具有横坐标值相等项
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        // Locate the column slot whose key is within 0.1 of this
                                        // key.
                                        if (Math.Abs(x[i] - point3D.TransformBy
                                            (ed.CurrentUserCoordinateSystem.Inverse())
                                            .X) <= 0.1)
                                        {
                                            iM = i;
                                            i = iPaixu + 1;
                                        }
                                    }

                                    //该横坐标对应点Ydata排序
                                    int n1 = 0; 
                                    Point3d ptTemp;
                                    // Ordered insertion by UCS Y into the column.
                                    for (int i = 0; i < objIdNum[iM]; i++)
                                    {
                                        //点云横坐标点
                                        ptTemp = GetObjIdPoint
                                            (columns[iM][i]);
                                        if (ptTemp.TransformBy
                                            (ed.CurrentUserCoordinateSystem.Inverse()).Y >
                                            pt1.TransformBy
                                            (ed.CurrentUserCoordinateSystem.Inverse()).Y
                                            && n1 == 0)
                                        {
                                            columns[iM].Insert(i, objIdM);
                                            n1 = 1;
                                            objIdNum[iM] = objIdNum[iM] + 1;
                                        }
                                    }
                                    // Create the column on its first member.
                                    if (objIdNum[iM] == 0)
                                    {
                                        columns[iM] = new ObjectIdCollection();
                                        columns[iM].Add(objIdM);
                                        objIdNum[iM] = objIdNum[iM] + 1;
                                    }
                                    else if (n1 == 0)
                                    {
                                        // Append when no member is higher.
                                        columns[iM].Insert(objIdNum[iM], objIdM);
                                        objIdNum[iM] = objIdNum[iM] + 1;
                                    }
                                }
                            }
                        }
                    }//y排序结束


                    // Runs only after both passes succeed. Nothing was written, since every object
                    // was opened ForRead.
                    trans.Commit();//提交打开事务
                }
                // The first iPaixu collections are in ascending key order and each is ascending in
                // UCS Y. objIdNum gives each column's size.
                return columns;//返回排序后要素队列
            }
            catch
            {
                // On any failure the caller sees zero columns. columns and objIdNum keep whatever
                // was filled before the exception, and the using block disposes the transaction
                // without a commit.
                iPaixu = 0;
                // Returns the partly filled array, which a caller that honours iPaixu = 0 does not
                // read.
                return columns;
            }
        }
    }
}
