/*
 * Groups block references (by insertion position), circles and ellipses (by center) into rows and
 * sorts each row, returning one ObjectIdCollection per row. For each entity it builds two extended
 * helper lines, one from the entity's point and one from the UCS origin raised to the point's UCS
 * elevation, and takes the Y of their first intersection as the row key. A first pass collects
 * these keys into an ascending list of distinct values, merging keys within 0.1, and counts the
 * rows in iPaixu. A second pass repeats the same construction, finds each entity's row index in
 * that finished list, and inserts the entity so that each row stays in ascending X of the
 * entities' own points. The passes must run in this order because the second reads the keys the
 * first produced, and any exception returns what was built with the row count set to zero.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
namespace PrilaRen
{
    public partial class BratetecEditInput
    {
        //对XY有排序对象集合XPaixuObjectId
        public ObjectIdCollection[] XPaixuAngObjectId(ObjectIdCollection objIdCol,double Ang,double ang1,out int [] objIdNum,out int iPaixu)
        {
            // Fixed capacity of 1000 rows: objIDLines[r] holds the entities of row r, is created
            // lazily in the second pass, and stays null for rows never filled. More than 1000
            // distinct rows would index past these arrays; that exception reaches the catch below,
            // which returns with iPaixu 0.
            ObjectIdCollection[] objIDLines = new ObjectIdCollection[1000];
            // rowY holds the row keys in ascending order in its first iPaixu slots, and a key's
            // position here is the row index used in objIDLines and objIdNum.
            Double[] rowY = new Double[1000];
            // objIdNum[r] is the number of entities placed in row r; only the first iPaixu entries
            // are meaningful.
            objIdNum = new int[1000];
            // iPaixu counts the distinct rows found so far and is also the used length of rowY.
            iPaixu = 0;
            try
            {
                // Entities are only opened for read; the transaction is committed at the end, and
                // if an exception escapes, disposal ends it without a commit before the catch
                // runs.
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    //对象选择 
                    Line Line2 = new Line();
                    // Reset for each entity; it becomes 1 when the entity's key already exists
                    // within tolerance, so no new row is added.
                    int iSame;
                    // Snapshot of rowY taken before an insertion; it supplies the old values when
                    // later keys are shifted one slot to the right.
                    double[] rowYCopy;
                    // First pass: build the sorted list of distinct row keys. An entity that is
                    // not a block reference, circle or ellipse fails all three casts and is
                    // skipped.
                    foreach (ObjectId item in objIdCol)
                    {
                        iSame = 0;
                        rowYCopy = new double[1000];
                        // An id that cannot be opened or is not an Entity throws here, which ends
                        // the method in the catch.
                        Entity ent = (Entity)acTrans.GetObject(item, OpenMode.ForRead);
                        BlockReference br = ent as BlockReference;
                        if (br != null)
                        {
                            // A block reference is represented by its insertion position, in WCS.
                            Point3d point = br.Position;
                            //项目点转换为物件点UCS
                            Point3d ptStartNew = point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            // Only the point's UCS Z is kept, so ptStart is the UCS origin at the
                            // point's elevation; every entity's first helper line therefore starts
                            // from the same UCS X and Y.
                            ptStartNew = new Point3d(0, 0, ptStartNew.Z);
                            Point3d ptStart = ptStartNew.TransformBy(ed.CurrentUserCoordinateSystem);
                            // The first helper line ends at the point Tools.GetPolarPoint returns
                            // from ptStart for angle ang1 + π/2 and distance 100.
                            Point3d ptEnd = Tools.GetPolarPoint(ptStart, ang1 + Math.PI / 2, 100);
                            Point3d ptStartL = ptStart;
                            // The end point is taken into UCS and its Z is replaced with ptStart's
                            // UCS Z, so both ends of lineUpDown share one UCS elevation before the
                            // line is built back in WCS.
                            Point3d ptEndL = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL = new Point3d(ptEndL.X, ptEndL.Y, ptStart.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line lineUpDown=new Line(ptStartL, ptEndL.TransformBy(ed.CurrentUserCoordinateSystem));
                            //图块点转换为物件点UCS
                            ptEnd = Tools.GetPolarPoint(point, ang1, 100);
                            // The second helper line runs from the entity's own point toward the
                            // point Tools.GetPolarPoint gives for angle ang1 and distance 100,
                            // with its end flattened to the point's UCS elevation in the same way.
                            Point3d ptStartL2 = point;
                            Point3d ptEndL2 = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL2 = new Point3d(ptEndL2.X, ptEndL2.Y, point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line2 = new Line(ptStartL2, ptEndL2.TransformBy(ed.CurrentUserCoordinateSystem));

                            // Tools.IntersectWithA fills this collection. Intersect.ExtendBoth
                            // asks for both lines to be extended, so the 100-unit lengths only set
                            // their directions.
                            Point3dCollection point3dCollectionPoint = new Point3dCollection();
                            Tools.IntersectWithA(lineUpDown, Line2, Intersect.ExtendBoth, point3dCollectionPoint, 0, 0);
                            // Neither temporary line is added to the database, so both are
                            // disposed as soon as the intersection has been computed.
                            lineUpDown.Dispose();
                            Line2.Dispose();
                            // The first intersection replaces point, and only its Y is used as the
                            // row key. If no intersection is returned, index 0 throws and the
                            // catch ends the method.
                            point = point3dCollectionPoint[0];
                            // Linear scan for an existing key within 0.1 units; setting j past
                            // iPaixu ends the loop at the first match. Example: with keys 10.0 and
                            // 20.0, a Y of 10.05 matches 10.0 and adds no row, while 10.2 starts a
                            // new one.
                            for (int j = 0; j < iPaixu; j++)
                            {
                                if (Math.Abs(rowY[j] - point.Y) <= 0.1)
                                {
                                    iSame = 1;
                                    j = iPaixu + 1;
                                }
                            }
                            // A new key is inserted into rowY in ascending order by shifting every
                            // larger key one slot to the right.
                            if (iSame == 0)
                            {
                                int iInsert;
                                // The keys are copied first so that shifted values come from the
                                // old order rather than from slots already overwritten in this
                                // pass.
                                for (int j = 0; j < iPaixu; j++)
                                {
                                    rowYCopy[j] = rowY[j];
                                }
                                iInsert = 0;
                                if (iPaixu > 0)
                                {
                                    for (int j = 0; j < iPaixu; j++)
                                    {
                                        // Because rowY is ascending, every slot after the first
                                        // larger key is larger too. The first such slot takes the
                                        // new key, and each later slot takes its left neighbour
                                        // from the snapshot. Example: keys 1, 5, 9 and new key 4
                                        // give slot 1 = 4 and slot 2 = 5, then slot 3 = 9 below,
                                        // so the list becomes 1, 4, 5, 9.
                                        if (rowY[j] > point.Y)
                                        {
                                            if (iInsert == 0)
                                            {
                                                rowY[j] = point.Y;
                                                iInsert = 1;
                                            }
                                            else
                                            {
                                                rowY[j] = rowYCopy[j - 1];
                                            }
                                        }
                                    }
                                    // When a shift happened, the old last key moves into the new
                                    // last slot; otherwise the new key is the largest and is
                                    // appended.
                                    if (iInsert == 1)
                                    {
                                        rowY[iPaixu] = rowYCopy[iPaixu - 1];
                                    }
                                    else
                                    {
                                        rowY[iPaixu] = point.Y;
                                    }
                                }
                                else
                                {
                                    // The first key seen simply fills slot 0.
                                    rowY[0] = point.Y;
                                }
                                // Only a new key increases the row count.
                                iPaixu = iPaixu + 1;
                            }
                        }
                        Circle c = ent as Circle;

                        if (c != null)
                        {
                            // The circle branch repeats the block-reference construction, using
                            // the center as the entity's point.
                            Point3d point = c.Center;
                            //项目点转换为物件点UCS
                            Point3d ptStartNew = point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptStartNew = new Point3d(0, 0, ptStartNew.Z);
                            Point3d ptStart = ptStartNew.TransformBy(ed.CurrentUserCoordinateSystem);
                            Point3d ptEnd = Tools.GetPolarPoint(ptStart, ang1 + Math.PI / 2, 100);
                            Point3d ptStartL = ptStart;
                            Point3d ptEndL = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL = new Point3d(ptEndL.X, ptEndL.Y, ptStart.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line lineUpDown = new Line(ptStartL, ptEndL.TransformBy(ed.CurrentUserCoordinateSystem));
                            //图块点转换为物件点UCS
                            ptEnd = Tools.GetPolarPoint(point, ang1, 100);
                            Point3d ptStartL2 = point;
                            Point3d ptEndL2 = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL2 = new Point3d(ptEndL2.X, ptEndL2.Y, point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line2 = new Line(ptStartL2, ptEndL2.TransformBy(ed.CurrentUserCoordinateSystem));

                            Point3dCollection point3dCollectionPoint = new Point3dCollection();
                            Tools.IntersectWithA(lineUpDown, Line2, Intersect.ExtendBoth, point3dCollectionPoint, 0, 0);
                            lineUpDown.Dispose();
                            Line2.Dispose();
                            // Circle keys go into the same rowY list as block references, so a
                            // circle and a block whose keys are within 0.1 share one row.
                            point = point3dCollectionPoint[0];
                            for (int j = 0; j < iPaixu; j++)
                            {
                                if (Math.Abs(rowY[j] - point.Y) <= 0.1)
                                {
                                    iSame = 1;
                                    j = iPaixu + 1;
                                }
                            }
                            if (iSame == 0)
                            {
                                int iInsert;
                                for (int j = 0; j < iPaixu; j++)
                                {
                                    rowYCopy[j] = rowY[j];
                                }
                                iInsert = 0;
                                if (iPaixu > 0)
                                {
                                    for (int j = 0; j < iPaixu; j++)
                                    {
                                        if (rowY[j] > point.Y)
                                        {
                                            if (iInsert == 0)
                                            {
                                                rowY[j] = point.Y;
                                                iInsert = 1;
                                            }
                                            else
                                            {
                                                rowY[j] = rowYCopy[j - 1];
                                            }
                                        }
                                    }
                                    if (iInsert == 1)
                                    {
                                        rowY[iPaixu] = rowYCopy[iPaixu - 1];
                                    }
                                    else
                                    {
                                        rowY[iPaixu] = point.Y;
                                    }
                                }
                                else
                                {
                                    rowY[0] = point.Y;
                                }
                                iPaixu = iPaixu + 1;
                            }
                        }
                        // Ellipses follow the same steps, keyed by their center.
                        Ellipse ellip = ent as Ellipse;

                        if (ellip != null)
                        {
                            Point3d point = ellip.Center;
                            //项目点转换为物件点UCS
                            Point3d ptStartNew = point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptStartNew = new Point3d(0, 0, ptStartNew.Z);
                            Point3d ptStart = ptStartNew.TransformBy(ed.CurrentUserCoordinateSystem);
                            Point3d ptEnd = Tools.GetPolarPoint(ptStart, ang1 + Math.PI / 2, 100);
                            Point3d ptStartL = ptStart;
                            Point3d ptEndL = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL = new Point3d(ptEndL.X, ptEndL.Y, ptStart.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line lineUpDown = new Line(ptStartL, ptEndL.TransformBy(ed.CurrentUserCoordinateSystem));
                            //图块点转换为物件点UCS
                            ptEnd = Tools.GetPolarPoint(point, ang1, 100);
                            Point3d ptStartL2 = point;
                            Point3d ptEndL2 = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL2 = new Point3d(ptEndL2.X, ptEndL2.Y, point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line2 = new Line(ptStartL2, ptEndL2.TransformBy(ed.CurrentUserCoordinateSystem));

                            Point3dCollection point3dCollectionPoint = new Point3dCollection();
                            Tools.IntersectWithA(lineUpDown, Line2, Intersect.ExtendBoth, point3dCollectionPoint, 0, 0);
                            lineUpDown.Dispose();
                            Line2.Dispose();
                            point = point3dCollectionPoint[0];
                            for (int j = 0; j < iPaixu; j++)
                            {
                                if (Math.Abs(rowY[j] - point.Y) <= 0.1)
                                {
                                    iSame = 1;
                                    j = iPaixu + 1;
                                }
                            }
                            // An ellipse's key is merged with an existing key or inserted exactly
                            // as for the other two types.
                            if (iSame == 0)
                            {
                                int iInsert;
                                for (int j = 0; j < iPaixu; j++)
                                {
                                    rowYCopy[j] = rowY[j];
                                }
                                iInsert = 0;
                                if (iPaixu > 0)
                                {
                                    for (int j = 0; j < iPaixu; j++)
                                    {
                                        if (rowY[j] > point.Y)
                                        {
                                            if (iInsert == 0)
                                            {
                                                rowY[j] = point.Y;
                                                iInsert = 1;
                                            }
                                            else
                                            {
                                                rowY[j] = rowYCopy[j - 1];
                                            }
                                        }
                                    }
                                    if (iInsert == 1)
                                    {
                                        rowY[iPaixu] = rowYCopy[iPaixu - 1];
                                    }
                                    else
                                    {
                                        rowY[iPaixu] = point.Y;
                                    }
                                }
                                else
                                {
                                    rowY[0] = point.Y;
                                }
                                iPaixu = iPaixu + 1;
                            }
                        }
                    }
                    // Second pass: with all row keys final, each entity's key is recomputed by the
                    // same construction and the entity is placed in the matching row, ordered by
                    // X.
                    foreach (ObjectId item in objIdCol)
                    {
                        // Row 0 is the default if no key lies within tolerance. Every key was
                        // produced by the first pass, so a match within 0.1 is expected here.
                        int iNum0 = 0;
                        Entity ent = (Entity)acTrans.GetObject(item, OpenMode.ForRead);
                        BlockReference br = ent as BlockReference;
                        if (br != null)
                        {
                             Point3d point = br.Position;
                            //项目点转换为物件点UCS
                            Point3d ptStartNew = point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptStartNew = new Point3d(0, 0, ptStartNew.Z);
                            Point3d ptStart = ptStartNew.TransformBy(ed.CurrentUserCoordinateSystem);
                            Point3d ptEnd = Tools.GetPolarPoint(ptStart, ang1 + Math.PI / 2, 100);
                            Point3d ptStartL = ptStart;
                            Point3d ptEndL = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL = new Point3d(ptEndL.X, ptEndL.Y, ptStart.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line lineUpDown = new Line(ptStartL, ptEndL.TransformBy(ed.CurrentUserCoordinateSystem));
                            //图块点转换为物件点UCS
                            ptEnd = Tools.GetPolarPoint(point, ang1, 100);
                            Point3d ptStartL2 = point;
                            Point3d ptEndL2 = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL2 = new Point3d(ptEndL2.X, ptEndL2.Y, point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line2 = new Line(ptStartL2, ptEndL2.TransformBy(ed.CurrentUserCoordinateSystem));

                            Point3dCollection point3dCollectionPoint = new Point3dCollection();
                            Tools.IntersectWithA(lineUpDown, Line2, Intersect.ExtendBoth, point3dCollectionPoint, 0, 0);
                            lineUpDown.Dispose();
                            Line2.Dispose();
                            // pt keeps the entity's own position before point is overwritten by
                            // the intersection; ordering inside a row compares this original X,
                            // not the X of the intersection.
                            Point3d pt = new Point3d();
                                pt = point;
                            point = point3dCollectionPoint[0];
                            // Same tolerance scan as the first pass, but it records the row index.
                            // If two keys are both within 0.1, the first and lowest one wins.
                            for (int j = 0; j < iPaixu; j++)
                            {
                                if (Math.Abs(rowY[j] - point.Y) <= 0.1)
                                {
                                    iNum0 = j;
                                    j = iPaixu + 1;
                                }
                            }
                            int iSameX;
                            iSameX = 0;
                            // Sorted insertion by X: the item goes in front of the first member
                            // whose X is strictly larger. The loop keeps running over the grown
                            // count, and iSameX prevents a second insert. Example: members at X 2
                            // and 8 and a new X of 5 give an insert at index 1, producing 2, 5, 8;
                            // an equal X is placed after the existing members.
                            for (int j = 0; j < objIdNum[iNum0]; j++)
                            {
                                Point3d pp = new Point3d();
                                 // GetObjIdPoint supplies the comparison point for members already
                                 // in the row, which may be block references, circles or ellipses.
                                 pp =GetObjIdPoint(objIDLines[iNum0][j]);
                                if (pp.X > pt.X && iSameX == 0)
                                {
                                    objIDLines[iNum0].Insert(j, item);
                                    iSameX = 1;
                                    objIdNum[iNum0] = objIdNum[iNum0] + 1;
                                }
                            }
                            // An empty row has no collection yet, so one is created here with the
                            // item as its first member.
                            if (objIdNum[iNum0] == 0)
                            {
                                objIDLines[iNum0] = new ObjectIdCollection();
                                objIDLines[iNum0].Add(item);
                                objIdNum[iNum0] = objIdNum[iNum0] + 1;
                            }
                            else
                            {
                                // No member had a larger X, so the item is appended at the end of
                                // the row.
                                if (iSameX == 0)
                                {
                                    objIDLines[iNum0].Insert(objIdNum[iNum0], item);
                                    objIdNum[iNum0] = objIdNum[iNum0] + 1;
                                }
                            }
                        }

                        Circle c = ent as Circle;
                        if (c != null)
                        {
                            // For a circle, pt is the center, so in-row order compares the
                            // center's X with the points GetObjIdPoint returns for the existing
                            // members.
                            Point3d point =c.Center;
                            //项目点转换为物件点UCS
                            Point3d ptStartNew = point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptStartNew = new Point3d(0, 0, ptStartNew.Z);
                            Point3d ptStart = ptStartNew.TransformBy(ed.CurrentUserCoordinateSystem);
                            Point3d ptEnd = Tools.GetPolarPoint(ptStart, ang1 + Math.PI / 2, 100);
                            Point3d ptStartL = ptStart;
                            Point3d ptEndL = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL = new Point3d(ptEndL.X, ptEndL.Y, ptStart.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line lineUpDown = new Line(ptStartL, ptEndL.TransformBy(ed.CurrentUserCoordinateSystem));
                            //图块点转换为物件点UCS
                            ptEnd = Tools.GetPolarPoint(point, ang1, 100);
                            Point3d ptStartL2 = point;
                            Point3d ptEndL2 = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL2 = new Point3d(ptEndL2.X, ptEndL2.Y, point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line2 = new Line(ptStartL2, ptEndL2.TransformBy(ed.CurrentUserCoordinateSystem));

                            Point3dCollection point3dCollectionPoint = new Point3dCollection();
                            Tools.IntersectWithA(lineUpDown, Line2, Intersect.ExtendBoth, point3dCollectionPoint, 0, 0);
                            lineUpDown.Dispose();
                            Line2.Dispose();
                            Point3d pt = new Point3d();
                            pt = point;
                            point = point3dCollectionPoint[0];
                            for (int j = 0; j < iPaixu; j++)
                            {
                                if (Math.Abs(rowY[j] - point.Y) <= 0.1)
                                {
                                    iNum0 = j;
                                    j = iPaixu + 1;
                                }
                            }
                            int iSameX;
                            iSameX = 0;
                            // Same X-ordered insertion as for block references, shared by all
                            // three entity types in the row.
                            for (int j = 0; j < objIdNum[iNum0]; j++)
                            {
                                Point3d pp = new Point3d();
                                pp = GetObjIdPoint(objIDLines[iNum0][j]);
                                if (pp.X > pt.X && iSameX == 0)
                                {
                                    objIDLines[iNum0].Insert(j, item);
                                    iSameX = 1;
                                    objIdNum[iNum0] = objIdNum[iNum0] + 1;
                                }
                            }
                            if (objIdNum[iNum0] == 0)
                            {
                                objIDLines[iNum0] = new ObjectIdCollection();
                                objIDLines[iNum0].Add(item);
                                objIdNum[iNum0] = objIdNum[iNum0] + 1;
                            }
                            else
                            {
                                if (iSameX == 0)
                                {
                                    objIDLines[iNum0].Insert(objIdNum[iNum0], item);
                                    objIdNum[iNum0] = objIdNum[iNum0] + 1;
                                }
                            }
                        }

                        Ellipse ellip = ent as Ellipse;
                        if (ellip != null)
                        {
                            // Ellipses go through the same row lookup and X-ordered insertion,
                            // using their center.
                            Point3d point = ellip.Center;
                            //项目点转换为物件点UCS
                            Point3d ptStartNew = point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptStartNew = new Point3d(0, 0, ptStartNew.Z);
                            Point3d ptStart = ptStartNew.TransformBy(ed.CurrentUserCoordinateSystem);
                            Point3d ptEnd = Tools.GetPolarPoint(ptStart, ang1 + Math.PI / 2, 100);
                            Point3d ptStartL = ptStart;
                            Point3d ptEndL = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL = new Point3d(ptEndL.X, ptEndL.Y, ptStart.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line lineUpDown = new Line(ptStartL, ptEndL.TransformBy(ed.CurrentUserCoordinateSystem));
                            //图块点转换为物件点UCS
                            ptEnd = Tools.GetPolarPoint(point, ang1, 100);
                            Point3d ptStartL2 = point;
                            Point3d ptEndL2 = ptEnd.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                            ptEndL2 = new Point3d(ptEndL2.X, ptEndL2.Y, point.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()).Z);
                            Line2 = new Line(ptStartL2, ptEndL2.TransformBy(ed.CurrentUserCoordinateSystem));

                            Point3dCollection point3dCollectionPoint = new Point3dCollection();
                            Tools.IntersectWithA(lineUpDown, Line2, Intersect.ExtendBoth, point3dCollectionPoint, 0, 0);
                            lineUpDown.Dispose();
                            Line2.Dispose();
                            Point3d pt = new Point3d();
                            pt = point;

                            point = point3dCollectionPoint[0];

                            for (int j = 0; j < iPaixu; j++)
                            {
                                if (Math.Abs(rowY[j] - point.Y) <= 0.1)
                                {
                                    iNum0 = j;
                                    j = iPaixu + 1;
                                }
                            }
                            int iSameX;
                            iSameX = 0;
                            for (int j = 0; j < objIdNum[iNum0]; j++)
                            {
                                Point3d pp = new Point3d();
                                pp = GetObjIdPoint(objIDLines[iNum0][j]);
                                if (pp.X > pt.X && iSameX == 0)
                                {
                                    objIDLines[iNum0].Insert(j, item);
                                    iSameX = 1;
                                    objIdNum[iNum0] = objIdNum[iNum0] + 1;
                                }
                            }
                            // As for the other types, the first ellipse in an empty row creates
                            // that row's collection.
                            if (objIdNum[iNum0] == 0)
                            {
                                objIDLines[iNum0] = new ObjectIdCollection();
                                objIDLines[iNum0].Add(item);
                                objIdNum[iNum0] = objIdNum[iNum0] + 1;
                            }
                            else
                            {
                                if (iSameX == 0)
                                {
                                    objIDLines[iNum0].Insert(objIdNum[iNum0], item);
                                    objIdNum[iNum0] = objIdNum[iNum0] + 1;
                                }
                            }
                        }
                    }
                    // Commit closes the transaction; the method makes no changes to any entity.
                    acTrans.Commit();
                }
                // Rows 0 through iPaixu - 1 hold the grouped entities in ascending key order, and
                // later slots stay null.
                return objIDLines;
            }
            catch
            {
                // On any exception the row count is reported as zero, so a caller that reads up to
                // iPaixu sees no rows, even though objIDLines and objIdNum may be partly filled.
                iPaixu = 0;
                return objIDLines;
            }

        }
    }
}
