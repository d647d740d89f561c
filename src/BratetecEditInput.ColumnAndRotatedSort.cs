/*
 * Groups the block references, circles and ellipses of a selection into columns and returns each
 * column as an ObjectIdCollection sorted along the column. Both methods make two passes inside one
 * transaction. The first pass builds a sorted array of column key values, and any entity whose key
 * lies within jd of an existing key is snapped onto that key through bratetecTrans.Move. The
 * second pass runs only after every key is known, because inserting a key shifts the indexes of
 * the keys after it; it puts each entity into the group whose key it matches, ordered by its other
 * coordinate. XPaixuObjectId2 keys on UCS X and orders by UCS Y, while XPaixuObjectId3 keys on the
 * UCS Y of a point projected with ProjectLine onto a line at a caller-given angle and orders by
 * UCS X.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace PrilaRen{
    public partial class BratetecEditInput
    {
        //排序选择集对象排序
        //objIdCol 选择集，jd，即距离精度值，iPaixu排序位置数
        //读取CAD中的实体，排序
        //objIdNum 某点分组的实体数量，c[分组数][每组实体]
        public ObjectIdCollection[] XPaixuObjectId2(ObjectIdCollection objIdCol,double jd, out int[] objIdNum, out int iPaixu)
        {
            // Result groups: slot i holds the ids whose key matched d2[i]. Only the first iPaixu
            // slots are filled, and each of those holds at least the entity that created the key.
            // A selection that needs more than 1000 keys throws IndexOutOfRangeException, which
            // the catch below handles.
            ObjectIdCollection[] c = new ObjectIdCollection[1000];
            // Column keys in UCS X, kept in ascending order in d2[0..iPaixu-1]. A new key is added
            // only when it is more than jd from every existing key.
            double[] d2= new double[1000];
            // objIdNum[i] is the number of ids placed in c[i] and is used as the insertion bound
            // when extending that group, so it must rise by one every time c[i] grows.
            objIdNum = new int[1000];
            iPaixu = 0;
            // Every snap in the first pass goes through this single helper, which receives the
            // entity, its current point and the target point.
            BratetecTrans bratetecTrans = new BratetecTrans();
            try
            {
                // One transaction covers both passes. It is committed only after the second pass,
                // so an exception skips Commit, and disposing an uncommitted AutoCAD transaction
                // discards the moves already made.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // First pass: build the sorted key array and snap entities that fall near an
                    // existing key.
                    foreach (ObjectId objId in objIdCol)
                    {
                        // iF becomes 1 as soon as the entity matches a key; while it stays 0, the
                        // entity's X is inserted as a new key.
                        int iF = 0;
                        // Scratch copy of the keys, taken before insertion so that values shifted
                        // one place to the right can still be read after d2 has been overwritten.
                        double[] d2Tem = new double[1000];
                        // Opened ForWrite because the entity may be moved. Objects that are not
                        // BlockReference, Circle or Ellipse fall through every type test and are
                        // ignored in both passes.
                        Entity ent = tr.GetObject(objId, OpenMode.ForWrite) as Entity;

                        //BlockReference块
                        BlockReference br = ent as BlockReference;
                        if (br != null)
                        {
                            // For a block, the insertion point is the reference point whose UCS X
                            // is compared with the keys.
                            Point3d p3d = br.Position;
                            //遍历所有记录
                            for (int i = 0; i < iPaixu; i++)
                            {
                                double itemp = d2[i];
                                // The UCS matrix maps UCS coordinates to WCS, so its inverse turns
                                // the world point into UCS coordinates before its X is read.
                                Matrix3d CS =ed.CurrentUserCoordinateSystem;
                                Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                // The first key within jd wins, and since keys are ascending that
                                // is the smallest one. Example: keys [10, 30], jd = 2, X = 11.5
                                // gives |10 − 11.5| = 1.5 ≤ 2, so the entity is snapped onto 10.
                                if (Math.Abs(itemp - dPoint.X) <= jd)
                                {
                                    //移动位置
                                    //使用transaction处理 
                                    bratetecTrans.Move(br, p3d,
                                        new Point3d(d2[i], dPoint.Y,dPoint.Z).TransformBy(ed.CurrentUserCoordinateSystem)
                                        );
                                    // The target point keeps the entity's UCS Y and Z, takes the
                                    // key as its X, and is mapped back to WCS before Move receives
                                    // it.
                                    iF = 1;
                                    // Pushes i past the loop bound so that no later key is tested
                                    // after a match.
                                    i = iPaixu + 1;
                                }
                            }
                            //如果没有则加入
                            if (iF == 0)
                            {
                                
                                    //重新计算数值
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        // Saves the current keys; every shifted slot below reads
                                        // its value from this copy.
                                        d2Tem[i] = d2[i];
                                    }
                                    // itiao marks that the new value has already been placed. Each
                                    // later key that is larger than the value is then replaced by
                                    // its left neighbour from the snapshot, shifting the tail
                                    // right by one.
                                    int itiao = 0;
                                    if (iPaixu > 0)
                                    {
                                        for (int i = 0; i < iPaixu; i++)
                                        {
                                            double itemp = d2[i];
                                            Matrix3d CS =ed.CurrentUserCoordinateSystem;
                                            Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                            // Example: keys [10, 30, 50] and new X = 20. At i = 0,
                                            // 10 > 20 fails. At i = 1, 30 > 20, so d2[1] = 20. At
                                            // i = 2, d2[2] = d2Tem[1] = 30. The tail step below
                                            // then sets d2[3] = d2Tem[2] = 50, giving [10, 20, 30,
                                            // 50].
                                            if (itemp > dPoint.X)
                                            {
                                                if (itiao == 0)
                                                {
                                                    CS=ed.CurrentUserCoordinateSystem;
                                                    dPoint = p3d.TransformBy(CS.Inverse());
                                                    // The first key larger than the new value is where
                                                    // the new value goes.
                                                    d2[i] = dPoint.X;
                                                    
                                                    itiao = 1;
                                                }
                                                else
                                                {
                                                    // Only reached for i ≥ 1, because itiao can only be
                                                    // set at an earlier index, so i − 1 is always a
                                                    // valid snapshot slot.
                                                    d2[i] = d2Tem[i - 1];
                                                }
                                            }
                                        }
                                        // When the value was inserted inside the array, the old
                                        // last key moves into the newly opened slot at index
                                        // iPaixu.
                                        if (itiao == 1)
                                        {
                                            d2[iPaixu] = d2Tem[iPaixu - 1];
                                        }
                                        else
                                        {
                                            // No key was larger than the new value, so it is
                                            // appended at the end and the order is kept.
                                            Matrix3d CS=ed.CurrentUserCoordinateSystem;
                                            Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                            d2[iPaixu] =dPoint .X;
                                        }
                                    }
                                    else
                                    {
                                        // With no keys yet, the first entity's X becomes key 0.
                                        Matrix3d CS=ed.CurrentUserCoordinateSystem;
                                        Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                        d2[0] = dPoint.X;
                                    }
                                    // The key count grows by one only in this branch, so iPaixu
                                    // always equals the number of valid entries in d2.
                                    iPaixu += 1;
                                
                            }

                        }
                        else//Circle
                        {
                            // Circles use their center as the reference point. Otherwise they are
                            // handled exactly like block references: snap to a key within jd, or
                            // insert a new sorted key.
                            Circle cl = ent as Circle;
                            if (cl != null)
                            {
                                Point3d p3d = cl.Center;
                                {                            //遍历所有记录
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        double itemp = d2[i];
                                        Matrix3d CS =ed.CurrentUserCoordinateSystem;
                                        Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                        // Same tolerance test as for blocks. Only the UCS X of the
                                        // center is compared; Y and Z are kept when snapping.
                                        if (Math.Abs(itemp - dPoint.X) <= jd)
                                        {
                                            //移动位置
                                            //使用transaction处理 
                                            bratetecTrans.Move(cl, p3d,
                                            new Point3d(d2[i], dPoint.Y, dPoint.Z).TransformBy(ed.CurrentUserCoordinateSystem));
                                            // Match found; the loop is forced to end below and no
                                            // key is added.
                                            iF = 1;
                                            i = iPaixu + 1;
                                        }
                                    }
                                    //如果没有则加入
                                    if (iF == 0)
                                    {
                                        //重新计算数值
                                        for (int i = 0; i < iPaixu; i++)
                                        {
                                            // Snapshot for the right shift, as in the block
                                            // branch.
                                            d2Tem[i] = d2[i];
                                        }
                                        int itiao = 0;
                                        if (iPaixu > 0)
                                        {
                                            for (int i = 0; i < iPaixu; i++)
                                            {
                                                double itemp = d2[i];
                                                Matrix3d CS =ed.CurrentUserCoordinateSystem;
                                                Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                                // Places the value before the first larger key and
                                                // shifts the remaining keys right, keeping d2
                                                // ascending.
                                                if (itemp > dPoint.X)
                                                {
                                                    if (itiao == 0)
                                                    {
                                                        CS=ed.CurrentUserCoordinateSystem;
                                                        dPoint = p3d.TransformBy(CS.Inverse());
                                                        d2[i] = dPoint.X;

                                                        itiao = 1;
                                                    }
                                                    else
                                                    {
                                                        // Left-neighbour shift from the snapshot. Index i −
                                                        // 1 is valid here because an insertion already
                                                        // happened at a lower index.
                                                        d2[i] = d2Tem[i - 1];
                                                    }
                                                }
                                            }
                                            if (itiao == 1)
                                            {
                                                // The displaced last key fills the new slot at the
                                                // end.
                                                d2[iPaixu] = d2Tem[iPaixu - 1];
                                            }
                                            else
                                            {
                                                Matrix3d CS=ed.CurrentUserCoordinateSystem;
                                                Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                                d2[iPaixu] = dPoint.X;
                                            }
                                        }
                                        else
                                        {
                                            Matrix3d CS=ed.CurrentUserCoordinateSystem;
                                            Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                            // First key when the array is still empty.
                                            d2[0] = dPoint.X;
                                        }
                                        // Counts the new key added for this circle.
                                        iPaixu += 1;
                                    }

                                }
                            }
                            else//Ellipse
                            {
                                // Ellipses are keyed by their center, with the same snap-or-insert
                                // logic as circles and blocks.
                                Ellipse el = ent as Ellipse;
                                if (el != null)
                                {
                                    Point3d p3d = el.Center;
                                    {                            //遍历所有记录
                                        for (int i = 0; i < iPaixu; i++)
                                        {
                                            double itemp = d2[i];
                                            Matrix3d CS =ed.CurrentUserCoordinateSystem;
                                            Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                             // Snaps the ellipse if its center's UCS X lies within
                                             // jd of a key; the first such key is used.
                                             if (Math.Abs(itemp - dPoint.X) <= jd)
                                            {
                                                //移动位置
                                                //使用transaction处理 
                                                bratetecTrans.Move(el, p3d,
                                                new Point3d(d2[i], dPoint.Y, dPoint.Z).TransformBy(ed.CurrentUserCoordinateSystem));
                                                // Flags the match so that no new key is inserted for
                                                // this ellipse.
                                                iF = 1;
                                                i = iPaixu + 1;
                                            }
                                        }
                                        //如果没有则加入
                                        if (iF == 0)
                                        {
                                            //重新计算数值
                                            for (int i = 0; i < iPaixu; i++)
                                            {
                                                // Snapshot before shifting keys for the insertion.
                                                d2Tem[i] = d2[i];
                                            }
                                            int itiao = 0;
                                            if (iPaixu > 0)
                                            {
                                                for (int i = 0; i < iPaixu; i++)
                                                {
                                                    double itemp = d2[i];
                                                    Matrix3d CS =ed.CurrentUserCoordinateSystem;
                                                    Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                                    // The new value goes before the first larger key;
                                                    // later larger keys are moved one place right.
                                                    if (itemp > dPoint.X)
                                                    {
                                                        if (itiao == 0)
                                                        {
                                                            CS = ed.CurrentUserCoordinateSystem;
                                                            dPoint = p3d.TransformBy(CS.Inverse());
                                                            d2[i] = dPoint.X;

                                                            itiao = 1;
                                                        }
                                                        else
                                                        {
                                                            // Takes the left neighbour from the snapshot, which
                                                            // holds the values from before this insertion.
                                                            d2[i] = d2Tem[i - 1];
                                                        }
                                                    }
                                                }
                                                if (itiao == 1)
                                                {
                                                    // Moves the previous last key into slot iPaixu.
                                                    d2[iPaixu] = d2Tem[iPaixu - 1];
                                                }
                                                else
                                                {
                                                    Matrix3d CS=ed.CurrentUserCoordinateSystem;
                                                    Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                                    d2[iPaixu] = dPoint.X;
                                                }
                                            }
                                            else
                                            {
                                                Matrix3d CS=ed.CurrentUserCoordinateSystem;
                                                Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                                // The first ellipse of an empty key array sets key
                                                // 0.
                                                d2[0] = dPoint.X;
                                            }
                                            // Key count grows only when a new column value was
                                            // inserted.
                                            iPaixu += 1;
                                        }
                                    }
                                }
                            }
                        }


                    }
                    // Second pass: all keys are now final, so each entity can be assigned a stable
                    // group index and inserted into that group in Y order.
                    foreach (ObjectId objId in objIdCol)
                    {
                        // If no key matches, i1 stays 0 and the entity is put into group 0.
                        int i1 = 0;
                        // Read access is enough here; this pass only reads positions, which are
                        // taken after any snap from the first pass.
                        Entity ent = tr.GetObject(objId, OpenMode.ForRead) as Entity;

                        //BlockReference块
                        BlockReference br = ent as BlockReference;
                        if (br != null)
                        {
                            Point3d p3d = br.Position;
                            //遍历所有记录
                            for (int j = 0; j < iPaixu; j++)
                            {
                                double itemp = d2[j];
                                Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                // Finds the group by the same jd test as the first pass. A snapped
                                // entity sits on its key, and the lowest matching index is kept.
                                if (Math.Abs(itemp - dPoint.X) <= jd)
                                {
                                    i1 = j;
                                    // Ends the search on the first match.
                                    j = iPaixu + 1;
                                }
                            }
                            // iTemop records whether the entity has already been inserted into the
                            // group, so the loop cannot insert it twice while the group grows
                            // beneath it.
                            int iTemop = 0;
                            // The bound is re-read on each step. After an insertion the count
                            // rises and the loop also visits the shifted members, but iTemop
                            // blocks a second insert.
                            for (int k = 0; k < objIdNum[i1]; k++)
                            {
                                // GetObjIdPoint gives a point for the stored member, which is
                                // mapped to UCS so that its Y can be compared with the new
                                // entity's UCS Y.
                                Point3d dPoint= GetObjIdPoint(c[i1][k]);
                                Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                dPoint = dPoint.TransformBy(CS.Inverse());
                                double IZ = dPoint.Y;
                                CS = ed.CurrentUserCoordinateSystem;
                                dPoint = p3d.TransformBy(CS.Inverse());

                                // Inserts before the first member with a strictly larger Y, so
                                // equal Y values keep selection order. Example: member Ys [2, 5,
                                // 9], new Y = 5: 2 > 5 and 5 > 5 fail, 9 > 5 holds, so the entity
                                // goes to index 2, giving [2, 5, 5, 9].
                                if ((IZ > dPoint.Y) && (iTemop == 0))
                                {
                                    // Insert shifts the later ids right, which keeps the group in
                                    // ascending UCS Y.
                                    c[i1].Insert(k, objId);
                                    iTemop = 1;
                                    objIdNum[i1] += 1;
                                }

                            }
                            // An empty group still has a null slot in c, so the collection is
                            // created here before the first add. The loop above never ran in this
                            // case, so the null slot was never indexed.
                            if (objIdNum[i1] == 0)
                            {
                                c[i1] = new ObjectIdCollection();
                                c[i1].Add(objId);
                                objIdNum[i1] += 1;
                            }
                            else
                            {
                                // No member had a larger Y, so the entity is appended at the end
                                // of the group.
                                if (iTemop == 0)
                                {
                                    // Inserting at the current count is the same as appending.
                                    c[i1].Insert(objIdNum[i1], objId);
                                    objIdNum[i1] += 1;
                                }

                            }
                        }
                        else//Circle
                        {
                            // Circles are grouped by their center's UCS X and ordered by the
                            // center's UCS Y, following the block logic.
                            Circle cl = ent as Circle;
                            if (cl != null)
                            {
                                Point3d p3d = cl.Center;
                                {                            //遍历所有记录
                                    for (int j = 0; j < iPaixu; j++)
                                    {
                                        double itemp = d2[j];
                                        Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                        Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                        // Group lookup with the jd tolerance. Without a match, the
                                        // circle falls into group 0.
                                        if (Math.Abs(itemp - dPoint.X) <= jd)
                                        {
                                            i1 = j;
                                            j = iPaixu + 1;
                                        }
                                    }
                                    int iTemop = 0;
                                    // Walks the existing members; iTemop limits the insertion to
                                    // the first larger Y.
                                    for (int k = 0; k < objIdNum[i1]; k++)
                                    {
                                        Point3d dPoint = GetObjIdPoint(c[i1][k]);
                                        Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                        dPoint = dPoint.TransformBy(CS.Inverse());
                                        double IZ = dPoint.Y;
                                        CS = ed.CurrentUserCoordinateSystem;
                                        dPoint = p3d.TransformBy(CS.Inverse());

                                        // Strict comparison, so a circle with the same Y as a
                                        // member is placed after it.
                                        if ((IZ > dPoint.Y) && (iTemop == 0))
                                        {
                                            c[i1].Insert(k, objId);
                                            iTemop = 1;
                                            objIdNum[i1] += 1;
                                        }

                                    }
                                    // The first member of a group creates the collection in its
                                    // null slot.
                                    if (objIdNum[i1] == 0)
                                    {
                                        c[i1] = new ObjectIdCollection();
                                        c[i1].Add(objId);
                                        objIdNum[i1] += 1;
                                    }
                                    else
                                    {
                                        // Appends when the circle has the largest Y in its group.
                                        if (iTemop == 0)
                                        {
                                            c[i1].Insert(objIdNum[i1], objId);
                                            objIdNum[i1] += 1;
                                        }

                                    }
                                }
                            }
                            else//Ellipse
                            {
                                // Ellipses are assigned and ordered by their center, like circles.
                                Ellipse el = ent as Ellipse;
                                if (el != null)
                                {
                                    Point3d p3d = el.Center;
                                    {                            //遍历所有记录
                                        for (int j = 0; j < iPaixu; j++)
                                        {
                                            double itemp = d2[j];
                                            Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                            Point3d dPoint = p3d.TransformBy(CS.Inverse());
                                            // Same key lookup as the other branches; the first key
                                            // within jd sets the group.
                                            if (Math.Abs(itemp - dPoint.X) <= jd)
                                            {
                                                i1 = j;
                                                j = iPaixu + 1;
                                            }
                                        }
                                        int iTemop = 0;
                                        // Ordered insertion by UCS Y among the members already in
                                        // the group.
                                        for (int k = 0; k < objIdNum[i1]; k++)
                                        {
                                            Point3d dPoint = GetObjIdPoint(c[i1][k]);
                                            Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                            dPoint = dPoint.TransformBy(CS.Inverse());
                                            double IZ = dPoint.Y;
                                            CS = ed.CurrentUserCoordinateSystem;
                                            dPoint = p3d.TransformBy(CS.Inverse());

                                            // The first member whose UCS Y exceeds the ellipse's
                                            // takes the position right after the ellipse.
                                            if ((IZ > dPoint.Y) && (iTemop == 0))
                                            {
                                                c[i1].Insert(k, objId);
                                                iTemop = 1;
                                                objIdNum[i1] += 1;
                                            }

                                        }
                                        // Creates the collection for a group that has no members
                                        // yet.
                                        if (objIdNum[i1] == 0)
                                        {
                                            c[i1] = new ObjectIdCollection();
                                            c[i1].Add(objId);
                                            objIdNum[i1] += 1;
                                        }
                                        else
                                        {
                                            if (iTemop == 0)
                                            {
                                                // Appends at the end when no member's Y was larger.
                                                c[i1].Insert(objIdNum[i1], objId);
                                                objIdNum[i1] += 1;
                                            }

                                        }
                                    }
                                }
                            }

                        }
                    }
                    // Commits the snaps made in the first pass; the group arrays themselves live
                    // only in memory.
                    tr.Commit();
                }
                // The caller reads c[0..iPaixu-1] together with objIdNum for the group sizes.
                return c;
            }
            catch
            {
                // On any exception, iPaixu is reset to 0 so the caller sees no groups. c and
                // objIdNum are returned as they stood, and the uncommitted transaction is rolled
                // back when it is disposed.
                iPaixu = 0;
                return c;

            }
        }

        ////////////////////////////////////
        //排序选择集对象排序
        //objIdCol 选择集，jd，即距离精度值，iPaixu排序位置数
        //读取CAD中的实体，排序
        //objIdNum 某点分组的实体数量，c[分组数][每组实体]
        //旋转版
        public ObjectIdCollection[] XPaixuObjectId3(ObjectIdCollection objIdCol,double angleXl, double jd, 
            out int[] objIdNum, out int iPaixu)
        {
            // Same group layout as XPaixuObjectId2: 1000 slots, with the first iPaixu holding
            // groups.
            ObjectIdCollection[] c = new ObjectIdCollection[1000];
            //角度计算
            double angle1 = db.Ucsxdir.GetAngleTo(Autodesk.AutoCAD.Geometry.Vector3d.XAxis);
            // angle1 starts as the unsigned angle between the UCS X direction and the world X
            // axis. If rotating the UCS X direction by that angle about Z lands on the world X
            // axis, the UCS X direction lay clockwise of it and the angle is negated. Example: a
            // UCS X direction at −30° gives 30°, rotating by +30° yields the X axis, so angle1
            // becomes −30° in radians; at +30° the rotation gives 60° and angle1 stays +30°.
            Vector3d vec = db.Ucsxdir.RotateBy(angle1, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis);
            if (vec == Autodesk.AutoCAD.Geometry.Vector3d.XAxis)
            {
                angle1 = -1 * angle1;
            }
            else
            {
                angle1 = angle1;
            }
            // megdataBase supplies the hdtod and dtohd conversions that move angles between
            // angle1's radians and the value angleXl is kept in.
            BratetecDataBase megdataBase = new BratetecDataBase();
            BratetecTrans bratetecTrans = new BratetecTrans();
            // The caller's angleXl is shifted by the UCS rotation angle1, passed through hdtod so
            // that it can be added to angleXl.
            angleXl += megdataBase.hdtod(angle1);
            // Keys here are UCS Y values of projected points, ascending, kept in the first iPaixu
            // entries.
            double[] d2 = new double[1000];
            objIdNum = new int[1000];
            iPaixu = 0;
            try
            {
                // dPoint is reused throughout: first for building lineXs, then for each entity's
                // projected point, then as scratch in the second pass.
                Point3d dPoint;
                dPoint = new Point3d();
                Point3d origin = new Point3d(0, 0, 0);
                // The end point lies 100 units from the world origin in the direction
                // dtohd(angleXl − 90). That direction is lineXs.Angle, which later serves as the
                // step direction for snapping.
                dPoint = Tools.GetPolarPoint(origin, megdataBase.dtohd(angleXl - 90), 100);
                // lineXs is built in memory and never added to the drawing. It is only passed to
                // ProjectLine and read for its Angle, and it is disposed after the commit.
                Line lineXs = new Line(origin, dPoint);
                
                // One transaction for both passes; edits are kept only if Commit is reached.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // First pass: collect sorted keys from projected points and snap entities that
                    // lie near an existing key.
                    foreach (ObjectId objId in objIdCol)
                    {
                        int iF = 0;
                        double[] d2Tem = new double[1000];
                        // ForWrite because the entity may be moved. Other entity types are skipped
                        // in both passes.
                        Entity ent = tr.GetObject(objId, OpenMode.ForWrite) as Entity;

                        //BlockReference块
                        BlockReference br = ent as BlockReference;
                        if (br != null)
                        {
                            // The block's insertion point is replaced by the point ProjectLine
                            // returns for it and lineXs; the key is taken from that projected
                            // point, not from the insertion point itself.
                            dPoint = br.Position;
                            dPoint = ProjectLine(dPoint, lineXs);
                            for (int i = 0; i < iPaixu; i++)
                            {
                                double itemp = d2[i];
                                Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                // Maps the projected point to UCS; its Y is the key compared
                                // against d2.
                                Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                // The first key within jd is chosen, and since keys are ascending
                                // it is the smallest one that matches.
                                if (Math.Abs(itemp - rtPoint.Y) <= jd)
                                {
                                    // The step length is the UCS Y gap divided by the sine of the
                                    // angle between lineXs and the UCS X direction. A step of
                                    // length s in direction lineXs.Angle changes UCS Y by
                                    // s·sin(lineXs.Angle − angle1), so this length closes the gap.
                                    // Example: with angle1 = 0 and lineXs at 90°, a gap of 3 gives
                                    // a step of 3 straight up.
                                    Point3d movePoint = Tools.GetPolarPoint(dPoint,
                                                lineXs.Angle, (itemp - rtPoint.Y) / Math.Sin(lineXs.Angle - angle1));
                                    // Both points given to Move come from the projected point. The
                                    // target takes the stepped X and Y and keeps the projected
                                    // point's Z.
                                    bratetecTrans.Move(br, dPoint, new Point3d(movePoint.X, movePoint.Y, dPoint.Z));
                                    iF = 1;
                                    i = iPaixu + 1;
                                }
                            }
                            //如果没有则加入
                            if (iF == 0)
                            {

                                //重新计算数值
                                for (int i = 0; i < iPaixu; i++)
                                {
                                    // Snapshot of the keys before the right shift that makes room
                                    // for the new value.
                                    d2Tem[i] = d2[i];
                                }
                                int itiao = 0;
                                if (iPaixu > 0)
                                {
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        double itemp = d2[i];
                                        Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                        Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                        // Same sorted insertion as XPaixuObjectId2, here on UCS Y:
                                        // the new value goes before the first larger key, and
                                        // later keys shift right.
                                        if (itemp > rtPoint.Y)
                                        {
                                            if (itiao == 0)
                                            {
                                                CS = ed.CurrentUserCoordinateSystem;
                                                rtPoint = dPoint.TransformBy(CS.Inverse());
                                                // Places the new key at the first larger position.
                                                d2[i] = rtPoint.Y;

                                                itiao = 1;
                                            }
                                            else
                                            {
                                                // Shifted keys come from the snapshot; i − 1 is
                                                // valid because an insertion already happened at a
                                                // lower index.
                                                d2[i] = d2Tem[i - 1];
                                            }
                                        }
                                    }
                                    if (itiao == 1)
                                    {
                                        // The old last key moves to the newly opened slot.
                                        d2[iPaixu] = d2Tem[iPaixu - 1];
                                    }
                                    else
                                    {
                                        Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                        Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                        // Largest value so far: appended at the end.
                                        d2[iPaixu] = rtPoint.Y;
                                    }
                                }
                                else
                                {
                                    Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                    Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                    // The first key when none exist yet.
                                    d2[0] = rtPoint.Y;
                                }
                                // iPaixu grows only when a new key was added.
                                iPaixu += 1;

                            }

                        }
                        else//Circle
                        {
                            // Circles use their center, projected with ProjectLine, with the same
                            // snap-or-insert logic as blocks.
                            Circle cl = ent as Circle;
                            if (cl != null)
                            {
                                dPoint = cl.Center;
                                // The center is projected before its UCS Y is compared with the
                                // keys.
                                dPoint = ProjectLine(dPoint, lineXs);
                                //遍历所有记录
                                for (int i = 0; i < iPaixu; i++)
                                {
                                    double itemp = d2[i];
                                    Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                    Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                    // Tolerance test on the projected UCS Y.
                                    if (Math.Abs(itemp - rtPoint.Y) <= jd)
                                    {
                                        // The step along lineXs.Angle is sized so that the
                                        // circle's projected point lands on the key's UCS Y.
                                        Point3d movePoint = Tools.GetPolarPoint(dPoint,
                                                    lineXs.Angle, (itemp - rtPoint.Y) / Math.Sin(lineXs.Angle - angle1));
                                        // Snap; the target keeps the projected point's Z.
                                        bratetecTrans.Move(cl, dPoint, new Point3d(movePoint.X, movePoint.Y, dPoint.Z));
                                        iF = 1;
                                        i = iPaixu + 1;
                                    }
                                }
                                //如果没有则加入
                                if (iF == 0)
                                {

                                    //重新计算数值
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        // Keys are copied so that right shifts can read values
                                        // from before the insertion.
                                        d2Tem[i] = d2[i];
                                    }
                                    int itiao = 0;
                                    if (iPaixu > 0)
                                    {
                                        for (int i = 0; i < iPaixu; i++)
                                        {
                                            double itemp = d2[i];
                                            Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                            Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                            // Sorted insertion on UCS Y.
                                            if (itemp > rtPoint.Y)
                                            {
                                                if (itiao == 0)
                                                {
                                                    CS = ed.CurrentUserCoordinateSystem;
                                                    rtPoint = dPoint.TransformBy(CS.Inverse());
                                                    d2[i] = rtPoint.Y;

                                                    itiao = 1;
                                                }
                                                else
                                                {
                                                    d2[i] = d2Tem[i - 1];
                                                }
                                            }
                                        }
                                        if (itiao == 1)
                                        {
                                            // The displaced last key fills slot iPaixu.
                                            d2[iPaixu] = d2Tem[iPaixu - 1];
                                        }
                                        else
                                        {
                                            Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                            Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                            d2[iPaixu] = rtPoint.Y;
                                        }
                                    }
                                    else
                                    {
                                        Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                        Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                        // The first circle in an empty key array sets key 0.
                                        d2[0] = rtPoint.Y;
                                    }
                                    // Counts the new key.
                                    iPaixu += 1;

                                }
                            }
                            else//Ellipse
                            {
                                // Ellipses follow the same projected-center logic.
                                Ellipse el = ent as Ellipse;
                                if (el != null)
                                {
                                    dPoint = el.Center;
                                    //遍历所有记录
                                    dPoint = ProjectLine(dPoint, lineXs);
                                    // Key comparison on the UCS Y of the projected center.
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        double itemp = d2[i];
                                        Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                        Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                        // The first key within jd triggers the snap.
                                        if (Math.Abs(itemp - rtPoint.Y) <= jd)
                                        {
                                            // The same sine-based step length along lineXs.Angle
                                            // as for blocks and circles.
                                            Point3d movePoint = Tools.GetPolarPoint(dPoint,
                                                        lineXs.Angle, (itemp - rtPoint.Y) / Math.Sin(lineXs.Angle - angle1));
                                            bratetecTrans.Move(el, dPoint, new Point3d(movePoint.X, movePoint.Y, dPoint.Z));
                                            iF = 1;
                                            i = iPaixu + 1;
                                        }
                                    }
                                    //如果没有则加入
                                    if (iF == 0)
                                    {

                                        //重新计算数值
                                        for (int i = 0; i < iPaixu; i++)
                                        {
                                            // Snapshot before shifting.
                                            d2Tem[i] = d2[i];
                                        }
                                        int itiao = 0;
                                        if (iPaixu > 0)
                                        {
                                            for (int i = 0; i < iPaixu; i++)
                                            {
                                                double itemp = d2[i];
                                                Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                                Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                                // Inserts the new key in ascending position.
                                                if (itemp > rtPoint.Y)
                                                {
                                                    if (itiao == 0)
                                                    {
                                                        CS = ed.CurrentUserCoordinateSystem;
                                                        rtPoint= dPoint.TransformBy(CS.Inverse());
                                                        d2[i] = rtPoint.Y;

                                                        itiao = 1;
                                                    }
                                                    else
                                                    {
                                                        d2[i] = d2Tem[i - 1];
                                                    }
                                                }
                                            }
                                            if (itiao == 1)
                                            {
                                                // Completes the right shift by filling the last
                                                // slot.
                                                d2[iPaixu] = d2Tem[iPaixu - 1];
                                            }
                                            else
                                            {
                                                Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                                Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                                d2[iPaixu] = rtPoint.Y;
                                            }
                                        }
                                        else
                                        {
                                            Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                            Point3d rtPoint = dPoint.TransformBy(CS.Inverse());
                                            // Sets the first key.
                                            d2[0] = rtPoint.Y;
                                        }
                                        // Key count update for the ellipse.
                                        iPaixu += 1;

                                    }
                                }
                            }
                        }


                    }
                    // Second pass: group by projected UCS Y and order each group by unprojected
                    // UCS X.
                    foreach (ObjectId objId in objIdCol)
                    {
                        // Without a key match the entity joins group 0.
                        int i1 = 0;
                        // Read access suffices; positions reflect any snap made in the first pass.
                        Entity ent = tr.GetObject(objId, OpenMode.ForRead) as Entity;

                        //BlockReference块
                        BlockReference br = ent as BlockReference;
                        if (br != null)
                        {
                            // The raw insertion point is kept for ordering within the group; only
                            // the projected copy is used to pick the group.
                            Point3d p3d = br.Position;
                            // Projection with the same lineXs as in the first pass, so the keys
                            // are compared on the same basis.
                            Point3d p3d2 =ProjectLine(p3d,lineXs);
                            //遍历所有记录
                            for (int j = 0; j < iPaixu; j++)
                            {
                                double itemp = d2[j];
                                Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                // UCS Y of the projected point, tested against each key with jd.
                                dPoint = p3d2.TransformBy(CS.Inverse());
                                // The lowest-index match decides the group.
                                if (Math.Abs(itemp - dPoint.Y) <= jd)
                                {
                                    i1 = j;
                                    j = iPaixu + 1;
                                }
                            }
                            // Guard so the entity is inserted once, even though the loop keeps
                            // running as the group grows.
                            int iTemop = 0;
                            // The loop bound reads the live count, which rises after an insertion.
                            for (int k = 0; k < objIdNum[i1]; k++)
                            {
                                // Point of an existing member as returned by GetObjIdPoint, mapped
                                // to UCS below.
                                dPoint = GetObjIdPoint(c[i1][k]);
                                Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                dPoint = dPoint.TransformBy(CS.Inverse());
                                // The member's UCS X is the ordering value in this variant.
                                double IZ = dPoint.X;
                                CS = ed.CurrentUserCoordinateSystem;
                                // Compared with the entity's own UCS X, taken from the unprojected
                                // point.
                                dPoint = p3d.TransformBy(CS.Inverse());

                                // Inserts before the first member with a strictly larger X; equal
                                // X values keep selection order.
                                if ((IZ > dPoint.X) && (iTemop == 0))
                                {
                                    c[i1].Insert(k, objId);
                                    iTemop = 1;
                                    objIdNum[i1] += 1;
                                }

                            }
                            // A first member creates the collection in its null slot.
                            if (objIdNum[i1] == 0)
                            {
                                c[i1] = new ObjectIdCollection();
                                c[i1].Add(objId);
                                objIdNum[i1] += 1;
                            }
                            else
                            {
                                // No larger X was found, so the entity goes to the end of the
                                // group.
                                if (iTemop == 0)
                                {
                                    // Inserting at the count appends the entity.
                                    c[i1].Insert(objIdNum[i1], objId);
                                    objIdNum[i1] += 1;
                                }

                            }
                        }
                        else//Circle
                        {
                            // Circles are grouped by projected center and ordered by the raw
                            // center's UCS X.
                            Circle cl = ent as Circle;
                            if (cl != null)
                            {
                                Point3d p3d = cl.Center;
                                // Projected center, used only for choosing the group.
                                Point3d p3d2 = ProjectLine(p3d, lineXs);
                                {//遍历所有记录
                                    for (int j = 0; j < iPaixu; j++)
                                    {
                                        double itemp = d2[j];
                                        Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                        // UCS Y of the projected center, checked against the keys.
                                        dPoint = p3d2.TransformBy(CS.Inverse());
                                        if (Math.Abs(itemp - dPoint.Y) <= jd)
                                        {
                                            i1 = j;
                                            j = iPaixu + 1;
                                        }
                                    }
                                    int iTemop = 0;
                                    for (int k = 0; k < objIdNum[i1]; k++)
                                    {
                                        dPoint = GetObjIdPoint(c[i1][k]);
                                        Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                        dPoint = dPoint.TransformBy(CS.Inverse());
                                        // Member's UCS X for the ordering comparison.
                                        double IZ = dPoint.X;
                                        CS = ed.CurrentUserCoordinateSystem;
                                        // The circle's own center in UCS supplies the X it is
                                        // ordered by.
                                        dPoint = p3d.TransformBy(CS.Inverse());

                                        if ((IZ > dPoint.X) && (iTemop == 0))
                                        {
                                            c[i1].Insert(k, objId);
                                            iTemop = 1;
                                            objIdNum[i1] += 1;
                                        }

                                    }
                                    // Creates the group's collection on its first member.
                                    if (objIdNum[i1] == 0)
                                    {
                                        c[i1] = new ObjectIdCollection();
                                        c[i1].Add(objId);
                                        objIdNum[i1] += 1;
                                    }
                                    else
                                    {
                                        if (iTemop == 0)
                                        {
                                            // Appends when the circle has the largest X in the
                                            // group.
                                            c[i1].Insert(objIdNum[i1], objId);
                                            objIdNum[i1] += 1;
                                        }

                                    }
                                }
                            }
                            else//Ellipse
                            {
                                // Ellipses follow the circle logic with their center.
                                Ellipse el = ent as Ellipse;
                                if (el != null)
                                {
                                    Point3d p3d = el.Center;
                                    // Projection used for the group lookup only.
                                    Point3d p3d2 = ProjectLine(p3d, lineXs);
                                    {//遍历所有记录
                                        for (int j = 0; j < iPaixu; j++)
                                        {
                                            double itemp = d2[j];
                                            Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                            // Key match on the projected UCS Y within jd.
                                            dPoint = p3d2.TransformBy(CS.Inverse());
                                            if (Math.Abs(itemp - dPoint.Y) <= jd)
                                            {
                                                i1 = j;
                                                j = iPaixu + 1;
                                            }
                                        }
                                        int iTemop = 0;
                                        for (int k = 0; k < objIdNum[i1]; k++)
                                        {
                                            dPoint = GetObjIdPoint(c[i1][k]);
                                            Matrix3d CS = ed.CurrentUserCoordinateSystem;
                                            dPoint = dPoint.TransformBy(CS.Inverse());
                                            // Member X in UCS for ordering.
                                            double IZ = dPoint.X;
                                            CS = ed.CurrentUserCoordinateSystem;
                                            // The ellipse's unprojected center gives the X that is
                                            // compared.
                                            dPoint = p3d.TransformBy(CS.Inverse());

                                            if ((IZ > dPoint.X) && (iTemop == 0))
                                            {
                                                c[i1].Insert(k, objId);
                                                iTemop = 1;
                                                objIdNum[i1] += 1;
                                            }

                                        }
                                        // New collection for an empty group.
                                        if (objIdNum[i1] == 0)
                                        {
                                            c[i1] = new ObjectIdCollection();
                                            c[i1].Add(objId);
                                            objIdNum[i1] += 1;
                                        }
                                        else
                                        {
                                            if (iTemop == 0)
                                            {
                                                // Appends at the end of the group when no member's X
                                                // is larger.
                                                c[i1].Insert(objIdNum[i1], objId);
                                                objIdNum[i1] += 1;
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Commits the snaps; the groups are returned in memory.
                    tr.Commit();
                    // The helper line was never added to the database, so it is disposed here once
                    // the projections are done.
                    lineXs.Dispose();
                }
                // Callers use c[0..iPaixu-1] with the sizes in objIdNum.
                return c;

            }
            catch
            {
                // Any exception resets iPaixu to 0 and returns c as it stood; without Commit, the
                // transaction's edits are discarded when it is disposed.
                iPaixu = 0;
                return c;
            }
        }
    }
}
