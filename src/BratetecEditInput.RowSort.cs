/*
 * Groups circles, ellipses and block references into horizontal rows by their Y in the current UCS
 * and orders each row by X. A first pass builds an ascending list of row Y values. It opens a new
 * row when an entity lies more than the tolerance from every known row; otherwise it hands the
 * entity to BratetecTrans.Move with a target whose UCS Y is that row's. A second pass finds each
 * entity's row and inserts its ObjectId where it keeps UCS X ascending. Both passes share one
 * transaction, committed only if nothing throws; other entity types are skipped.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace PrilaRen
{
    public partial class BratetecEditInput
    {
        /// <summary>
        /// Returns one ObjectIdCollection per row, index 0 being the row with the smallest UCS Y;
        /// objIdNum[k] holds the member count of row k and iPaixu the number of rows. jd is the Y
        /// tolerance: a point belongs to a row when its UCS Y differs from the row value by at most
        /// jd. Array slots at or beyond iPaixu stay null.
        /// </summary>
        public ObjectIdCollection[] XPaixuObjectId(ObjectIdCollection objIdCol, double jd, out int[] objIdNum, out int iPaixu)//按X坐标排序
        {
            // Room for 1000 rows; neither this array nor rowY and objIdNum is ever resized.
            ObjectIdCollection[] objIdCol1 = new ObjectIdCollection[1000];
            // Row Y values in UCS, kept in ascending order over indices 0 to iPaixu-1 by the
            // insertion steps of the first pass.
            double[] rowY = new double[1000];
            objIdNum = new int[1000];
            iPaixu = 0;
            // clsTrans is only used for the Move calls of the first pass.
            BratetecTrans clsTrans = new BratetecTrans();
            try
            {
                // One transaction spans both passes, so the second pass reopens the same entities
                // here and reads the points as the first pass left them.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    int iflag;
                    double[] rowYCopy = new double[1000];
                    Entity ent1;
                    BlockReference br1;
                    Point3d pqd;
                    // First pass builds the row table. Only BlockReference (keyed on Position),
                    // Circle and Ellipse (keyed on Center) take part; any other entity is opened
                    // and ignored.
                    foreach (ObjectId objId in objIdCol)
                    {
                        iflag = 0;
                        // rowYCopy receives a snapshot of rowY before an insertion, so shifted
                        // values can be read from their old slots while rowY is being overwritten.
                        rowYCopy = new double[1000];
                        // Opened for write because the first pass may pass the entity to Move.
                        ent1 = (Entity)tr.GetObject(objId, OpenMode.ForWrite);
                        br1 = ent1 as BlockReference;
                        if (br1 != null)
                        {
                            pqd = br1.Position;
                            for (int i = 0; i < iPaixu; i++)
                            {
                                // ed.CurrentUserCoordinateSystem maps UCS to WCS, so its inverse
                                // turns the WCS position into UCS before the Y comparison.
                                if (Math.Abs(rowY[i] - pqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y) <= jd)
                                {
                                    // The target keeps the entity's UCS X and Z, takes the row's
                                    // exact Y, and is mapped back to WCS before the call.
                                    clsTrans.Move(br1, pqd, new Point3d(pqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X, rowY[i], pqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z).TransformBy(ed.CurrentUserCoordinateSystem));
                                    iflag = 1;
                                    // Setting i past iPaixu ends the loop, so only the first
                                    // matching row (lowest index) is used.
                                    i = iPaixu + 1;
                                }
                            }
                            // No row within jd: this Y becomes a new row, inserted so the list
                            // stays ascending; the entity is not moved in this case.
                            if (iflag == 0)
                            {
                                int num;
                                for (int j = 0; j < iPaixu; j++)
                                {
                                    rowYCopy[j] = rowY[j];//备份
                                }
                                num = 0;
                                if (iPaixu > 0)
                                {
                                    // Places y before the first row greater than it and shifts
                                    // each later row up one slot from the snapshot. Example with
                                    // jd 1, rowY [0, 10, 20] and y 5: j=0 is skipped, j=1 becomes
                                    // 5, j=2 becomes old rowY[1]=10, then the new last slot takes
                                    // old rowY[2]=20, giving [0, 5, 10, 20].
                                    for (int j = 0; j < iPaixu; j++)
                                    {
                                        // No row lay within jd, so this test holds for every j
                                        // here; the sign test below is what selects the rows above
                                        // y.
                                        if (Math.Abs(rowY[j] - pqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y) > jd)
                                        {
                                            if (rowY[j] - pqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y > 0)
                                            {
                                                // num records whether y has been placed; only the
                                                // first larger row takes y, each later one takes its
                                                // predecessor's old value.
                                                if (num == 0)
                                                {
                                                    rowY[j] = pqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y;
                                                    num = 1;
                                                }
                                                else
                                                {
                                                    rowY[j] = rowYCopy[j - 1];
                                                }
                                            }
                                        }
                                    }
                                    // If y went into the middle, the old last row moves into the
                                    // new last slot; if every row was below y, y is appended
                                    // there.
                                    if (num == 1)
                                    {
                                        rowY[iPaixu] = rowYCopy[iPaixu - 1];
                                    }
                                    else
                                    {
                                        rowY[iPaixu] = pqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y;
                                    }
                                }
                                else
                                {
                                    // First row ever: nothing to compare against.
                                    rowY[0] = pqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y;
                                }
                                // The row count grows only when a new row was created, never on a
                                // match.
                                iPaixu++;
                            }
                        }
                        else
                        {
                            // Circles follow the same steps as block references, keyed on Center.
                            Circle cir = ent1 as Circle;
                            if (cir != null)
                            {
                                Point3d cqd = cir.Center;
                                for (int i = 0; i < iPaixu; i++)
                                {
                                    if (Math.Abs(rowY[i] - cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y) <= jd)
                                    {
                                        clsTrans.Move(cir, cqd, new Point3d(cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X, rowY[i], cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z).TransformBy(ed.CurrentUserCoordinateSystem));
                                        iflag = 1;
                                        i = iPaixu + 1;
                                    }
                                }
                                if (iflag == 0)
                                {
                                    int num;
                                    for (int j = 0; j < iPaixu; j++)
                                    {
                                        rowYCopy[j] = rowY[j];//备份
                                    }
                                    num = 0;
                                    if (iPaixu > 0)
                                    {
                                        for (int j = 0; j < iPaixu; j++)
                                        {
                                            if (Math.Abs(rowY[j] - cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y) > jd)
                                            {
                                                if (rowY[j] - cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y > 0)
                                                {
                                                    if (num == 0)
                                                    {
                                                        rowY[j] = cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y;
                                                        num = 1;
                                                    }
                                                    else
                                                    {
                                                        rowY[j] = rowYCopy[j - 1];
                                                    }
                                                }
                                            }
                                        }
                                        if (num == 1)
                                        {
                                            rowY[iPaixu] = rowYCopy[iPaixu - 1];
                                        }
                                        else
                                        {
                                            rowY[iPaixu] = cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y;
                                        }
                                    }
                                    else
                                    {
                                        rowY[0] = cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y;
                                    }
                                    iPaixu++;
                                }
                            }
                            else
                            {
                                // Ellipses follow the same steps again, keyed on Center.
                                Ellipse elli = ent1 as Ellipse;
                                if (elli != null)
                                {
                                    Point3d cqd = elli.Center;
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        if (Math.Abs(rowY[i] - cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y) <= jd)
                                        {
                                            clsTrans.Move(elli, cqd, new Point3d(cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X, rowY[i], cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z).TransformBy(ed.CurrentUserCoordinateSystem));
                                            iflag = 1;
                                            i = iPaixu + 1;
                                        }
                                    }
                                    if (iflag == 0)
                                    {
                                        int num;
                                        for (int j = 0; j < iPaixu; j++)
                                        {
                                            rowYCopy[j] = rowY[j];//备份
                                        }
                                        num = 0;
                                        if (iPaixu > 0)
                                        {
                                            for (int j = 0; j < iPaixu; j++)
                                            {
                                                if (Math.Abs(rowY[j] - cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y) > jd)
                                                {
                                                    if (rowY[j] - cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y > 0)
                                                    {
                                                        if (num == 0)
                                                        {
                                                            rowY[j] = cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y;
                                                            num = 1;
                                                        }
                                                        else
                                                        {
                                                            rowY[j] = rowYCopy[j - 1];
                                                        }
                                                    }
                                                }
                                            }
                                            if (num == 1)
                                            {
                                                rowY[iPaixu] = rowYCopy[iPaixu - 1];
                                            }
                                            else
                                            {
                                                rowY[iPaixu] = cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y;
                                            }
                                        }
                                        else
                                        {
                                            rowY[0] = cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y;
                                        }
                                        iPaixu++;
                                    }
                                }
                            }
                        }

                    }
                    // Second pass places each entity in its row ordered by UCS X. The row table no
                    // longer changes, so row indices are stable from here on.
                    foreach (ObjectId objId in objIdCol)
                    {
                        // num defaults to 0, so an entity that matches no row within jd falls into
                        // row 0.
                        int num = 0;
                        ent1 = (Entity)tr.GetObject(objId, OpenMode.ForWrite);
                        br1 = ent1 as BlockReference;
                        if (br1 != null)
                        {
                            pqd = br1.Position;
                            // The lookup takes the first row within jd, the same rule the first
                            // pass used for matching.
                            for (int i = 0; i < iPaixu; i++)
                            {
                                if (Math.Abs(rowY[i] - pqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y) <= jd)
                                {
                                    num = i;
                                    i = iPaixu + 1;
                                }
                            }
                            iflag = 0;
                            // Insertion-sort step: scan the row for the first member whose UCS X
                            // is strictly greater and insert before it. Equal X goes after
                            // existing members, so ties keep input order. Example: row X values
                            // [1, 4, 7] and new X 5 inserts at index 2, giving [1, 4, 5, 7].
                            for (int j = 0; j < objIdNum[num]; j++)
                            {
                                // The stored member's point from GetObjIdPoint is converted to UCS
                                // like the current entity's point before the X values are
                                // compared.
                                if (GetObjIdPoint(objIdCol1[num][j]).TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X - pqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X > 0 && iflag == 0)
                                {
                                    // Insert raises objIdNum[num] during the scan, so the loop
                                    // bound grows by one; iflag prevents any second insert.
                                    objIdCol1[num].Insert(j, objId);
                                    iflag = 1;
                                    objIdNum[num]++;
                                }
                            }
                            // A count of 0 means the row's collection has not been created yet
                            // (the slot is still null), so it is created with this entity as its
                            // first member.
                            if (objIdNum[num] == 0)
                            {
                                objIdCol1[num] = new ObjectIdCollection();
                                objIdCol1[num].Add(objId);
                                objIdNum[num]++;
                            }
                            else if (iflag == 0)
                            {
                                // X is not smaller than any member's, so append; objIdNum[num]
                                // equals the current count, which makes this the end of the
                                // collection.
                                objIdCol1[num].Insert(objIdNum[num], objId);
                                objIdNum[num]++;
                            }
                        }
                        else
                        {
                            // Circles are placed the same way, keyed on Center.
                            Circle cir = ent1 as Circle;
                            if (cir != null)
                            {
                                Point3d cqd = cir.Center;
                                for (int i = 0; i < iPaixu; i++)
                                {
                                    if (Math.Abs(rowY[i] - cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y) <= jd)
                                    {
                                        num = i;
                                        i = iPaixu + 1;
                                    }
                                }
                                iflag = 0;
                                for (int j = 0; j < objIdNum[num]; j++)
                                {
                                    if (GetObjIdPoint(objIdCol1[num][j]).TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X - cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X > 0 && iflag == 0)
                                    {
                                        objIdCol1[num].Insert(j, objId);
                                        iflag = 1;
                                        objIdNum[num]++;
                                    }
                                }
                                if (objIdNum[num] == 0)
                                {
                                    objIdCol1[num] = new ObjectIdCollection();
                                    objIdCol1[num].Add(objId);
                                    objIdNum[num]++;
                                }
                                else if (iflag == 0)
                                {
                                    objIdCol1[num].Insert(objIdNum[num], objId);
                                    objIdNum[num]++;
                                }
                            }
                            else
                            {
                                // Ellipses are placed the same way, keyed on Center.
                                Ellipse elli = ent1 as Ellipse;
                                if (elli != null)
                                {
                                    Point3d cqd = elli.Center;
                                    for (int i = 0; i < iPaixu; i++)
                                    {
                                        if (Math.Abs(rowY[i] - cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Y) <= jd)
                                        {
                                            num = i;
                                            i = iPaixu + 1;
                                        }
                                    }
                                    iflag = 0;
                                    for (int j = 0; j < objIdNum[num]; j++)
                                    {
                                        if (GetObjIdPoint(objIdCol1[num][j]).TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X - cqd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).X > 0 && iflag == 0)
                                        {
                                            objIdCol1[num].Insert(j, objId);
                                            iflag = 1;
                                            objIdNum[num]++;
                                        }
                                    }
                                    if (objIdNum[num] == 0)
                                    {
                                        objIdCol1[num] = new ObjectIdCollection();
                                        objIdCol1[num].Add(objId);
                                        objIdNum[num]++;
                                    }
                                    else if (iflag == 0)
                                    {
                                        objIdCol1[num].Insert(objIdNum[num], objId);
                                        objIdNum[num]++;
                                    }
                                }
                            }
                        }
                    }
                    // Commit happens only after both passes; an exception skips it and the
                    // transaction is disposed uncommitted, which in AutoCAD aborts the first
                    // pass's changes.
                    tr.Commit();
                }
                // Rows 0 to iPaixu-1 are ascending in UCS Y and each row's members ascending in
                // UCS X.
                return objIdCol1;
            }
            catch
            {
                // Any exception, including one from going past 1000 rows, reports zero rows; the
                // returned array may still hold collections filled before the failure, and
                // objIdNum keeps whatever counts it had reached.
                iPaixu = 0;
                return objIdCol1;
            }
        }
    }
}
