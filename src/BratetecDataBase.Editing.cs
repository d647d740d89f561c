/*
 * Edits drawing contents through AutoCAD transactions on the shared db and ed members. Block
 * definitions get their entities moved to layer "0", recursing into nested blocks. Rectangles are
 * drawn with drag jigs. Blocks are placed at equal steps along a line, polyline or arc. Two
 * collinear, non-intersecting lines are joined into one. Selections are broken at block insertion
 * points or circle centres. Each method opens and commits its own transactions, and several call
 * helpers on fresh BratetecDataBase or BratetecEditInput instances rather than on this one.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections;
using Autodesk.AutoCAD.Geometry;

using Microsoft.Win32;

using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Windows.Forms;


namespace PrilaRen
{
    public partial class BratetecDataBase
    {
        /// <summary>
        /// Moves every plain entity inside the definitions of the selected block references to
        /// layer "0". Nested block references keep their own layer, but the definitions they point
        /// to are processed through BlockLayerTo0B. Any exception is swallowed by the empty catch,
        /// so the caller gets no error signal.
        /// </summary>
        public void BlockLayerTo0Cs(ObjectIdCollection ObjIdCol)
        {

            try
            {
                BratetecDataBase bratetecDatabase = new BratetecDataBase();
                BratetecEditInput megei = new BratetecEditInput();
                TypedValue[] acarrTypedValue1 = new TypedValue[1];

                // DXF start code "Insert" keeps only block references when the filter is applied
                // to ObjIdCol below.
                acarrTypedValue1[0] = new TypedValue((int)DxfCode.Start, "Insert");

                ObjectIdCollection insertIds = new ObjectIdCollection();
                insertIds = megei.GetSelectionPrevious(ObjIdCol, new SelectionFilter(acarrTypedValue1));
                foreach (ObjectId objId in insertIds)
                {

                    // Each block reference gets its own transaction. A definition used by several
                    // selected references is rewritten once per reference.
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {


                        BlockReference blkref = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;
                        if (blkref == null)
                        {
                            // Returning here exits the whole method. Blocks already committed in
                            // earlier iterations stay changed, and the regen below is skipped.
                            ed.WriteMessage("\n未能选中图块"); return;
                        }
                        string blkName = blkref.Name;
                        BlockTable blkt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        if (!blkt.Has(blkName))
                        {

                            ed.WriteMessage("\n未能图块定义"); return;
                        }
                        ObjectId btrId = blkt[blkName];
                        // The definition is opened for write because its entities are modified
                        // through it.
                        BlockTableRecord btr = trans.GetObject(btrId, OpenMode.ForWrite) as BlockTableRecord;

                        foreach (ObjectId objId2 in btr)
                        {
                            // Every entity in the definition is opened for write, including nested
                            // block references that only need their name read.
                            DBObject obj = trans.GetObject(objId2, OpenMode.ForWrite);
                            BlockReference blkref2 = obj as BlockReference;
                            if (blkref2 != null)
                            {
                                string blkName2 = blkref2.Name;


                                if (blkt.Has(blkName2))
                                {
                                    // The nested definition is handled by BlockLayerTo0B, which
                                    // starts its own transaction while this one is still open. Its
                                    // changes therefore become part of the outer transaction's
                                    // outcome.
                                    BlockLayerTo0B(blkName2);
                                }
                            }
                            else
                            {
                                Entity ent = obj as Entity;
                                if (ent != null)
                                {
                                    ent.Layer = "0";

                                }
                            }
                        }


                        // Committing per reference means a later failure does not undo blocks
                        // already processed.
                        trans.Commit();

                    }


                }
                // Regen makes the existing references redraw with the changed definition. It is
                // skipped when the filter found no block references.
                if (insertIds.Count > 0)
                {
                    ed.Regen();
                }
            }
            catch { }
        }
        /// <summary>
        /// Recursive worker for BlockLayerTo0Cs, taking a block name rather than a reference. It
        /// sets layer "0" on each non-block entity of that definition and calls itself for each
        /// nested block reference whose name is in the block table. A definition nested twice is
        /// walked twice. Exceptions are swallowed.
        /// </summary>
        public void BlockLayerTo0B(string blkName)
        {

            try
            {
                BratetecDataBase bratetecDatabase = new BratetecDataBase();
                BratetecEditInput megei = new BratetecEditInput();


                using (Transaction trans = db.TransactionManager.StartTransaction())
                {





                    BlockTable blkt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (!blkt.Has(blkName))
                    {

                        // An unknown name ends only this level of the recursion. The caller
                        // continues with its remaining entities.
                        ed.WriteMessage("\n未能图块定义"); return;
                    }
                    ObjectId btrId = blkt[blkName];
                    BlockTableRecord btr = trans.GetObject(btrId, OpenMode.ForWrite) as BlockTableRecord;

                    foreach (ObjectId objId2 in btr)
                    {
                        DBObject obj = trans.GetObject(objId2, OpenMode.ForWrite);
                        BlockReference blkref2 = obj as BlockReference;
                        if (blkref2 != null)
                        {
                            string blkName2 = blkref2.Name;


                            if (blkt.Has(blkName2))
                            {
                                BlockLayerTo0B(blkName2);
                            }
                        }
                        else
                        {
                            Entity ent = obj as Entity;
                            if (ent != null)
                            {
                                ent.Layer = "0";

                            }
                        }
                    }


                    // This commit sits inside the caller's still-open transaction when reached
                    // through recursion.
                    trans.Commit();

                }


            }
            catch { }
        }




        /// <summary>
        /// Asks for a first corner, then drags a RectDrawJig from it and adds the jig's four lines
        /// to the drawing if the drag ends with OK. It carries no CommandMethod attribute, so it
        /// runs only when called from code.
        /// </summary>
        public void Retang()
        {
            BratetecEditInput megeidInput = new BratetecEditInput();
            BratetecDataBase megbase = new BratetecDataBase();
            ArrayList retlisPt = megeidInput.GetPoint("请选择矩形角点坐标");
            // GetPoint's list is treated as holding no point when its count is 1. Otherwise
            // element 1 is cast to the picked Point3d.
            if (retlisPt.Count == 1)
            {
                return;
            }
            Point3d point11 = (Point3d)retlisPt[1];

            RectDrawJig rectDrawJig = new RectDrawJig();
            rectDrawJig.Point1 = point11;
            // Drag runs the jig interactively. Point2 and the four lines are only read after an OK
            // status.
            PromptResult ret = ed.Drag(rectDrawJig);

            if (ret.Status == PromptStatus.OK)
            {
                // The lines are appended through megbase, a separate BratetecDataBase instance,
                // not through a transaction of this method.
                megbase.AppendEntity(rectDrawJig.line1);
                megbase.AppendEntity(rectDrawJig.line2);
                megbase.AppendEntity(rectDrawJig.line3);
                megbase.AppendEntity(rectDrawJig.line4);
                ed.WriteMessage("point1={0},point2={1}", rectDrawJig.Point1, rectDrawJig.Point2);
            }

     
        }

        /// <summary>
        /// Command version of Retang using RectDrawJig2. The only other difference is the Ang value
        /// handed to the jig before dragging.
        /// </summary>
        [CommandMethod("Retang2")]
        public void Retang2()
        {
            BratetecEditInput megeidInput = new BratetecEditInput();
            BratetecDataBase megbase = new BratetecDataBase();
            ArrayList retlisPt = megeidInput.GetPoint("请选择矩形角点坐标");
            if (retlisPt.Count == 1)
            {
                return;
            }
            Point3d point11 = (Point3d)retlisPt[1];

            RectDrawJig2 rectDrawJig = new RectDrawJig2();
            // Ang is set to π/4 (45°) before Point1 and before the drag starts.
            rectDrawJig.Ang = Math.PI / 4;
            rectDrawJig.Point1 = point11;
            PromptResult ret = ed.Drag(rectDrawJig);

            if (ret.Status == PromptStatus.OK)
            {
                megbase.AppendEntity(rectDrawJig.line1);
                megbase.AppendEntity(rectDrawJig.line2);
                megbase.AppendEntity(rectDrawJig.line3);
                megbase.AppendEntity(rectDrawJig.line4);
                ed.WriteMessage("point1={0},point2={1}", rectDrawJig.Point1, rectDrawJig.Point2);
            }



        }
        /// <summary>
        /// Inserts block tkm at gs−1 points spaced at equal lengths along a Line, Polyline or Arc,
        /// leaving out both ends. It returns the new reference ids. For example, gs = 4 on a curve
        /// of length 100 places blocks at distances 25, 50 and 75, and gs ≤ 1 inserts nothing. With
        /// is_Align the rotation follows the curve direction at each point; otherwise only the UCS
        /// rotation is used. Any other entity type yields an empty collection.
        /// </summary>
        public ObjectIdCollection Divide(ObjectId objId, string tkm, int gs, Scale3d scal3d, bool is_Align)
        {
            BratetecEditInput meip = new BratetecEditInput();
            BratetecDataBase megdatabase = new BratetecDataBase();
            ObjectIdCollection ObjIdCol = new ObjectIdCollection();

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // GetAngleTo returns an unsigned angle between 0 and π, so the sign of the UCS X
                // direction is recovered on the next lines.
                double ang = db.Ucsxdir.GetAngleTo(Vector3d.XAxis);
                Vector3d vec = db.Ucsxdir.RotateBy(ang, Vector3d.ZAxis);
                // Rotating the UCS X axis by ang brings it back onto world X only if it lay
                // clockwise of X, so ang is negated. Example: UCS X at −30° gives ang = 30°,
                // rotation lands on 0°, and ang becomes −30°. UCS X at +30° rotates to 60° and ang
                // stays +30°.
                if (vec == Vector3d.XAxis)
                {
                    ang = -1 * ang;
                }
                else
                {
                    ang = ang;
                }




                BlockTable blkt = trans.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                // A missing definition is first fetched with CopyFromOtherDwg. If that fails, the
                // empty collection is returned and this transaction is disposed without a commit.
                if (!blkt.Has(tkm))
                {
                    if (!megdatabase.CopyFromOtherDwg(tkm))
                    {
                        return ObjIdCol;
                    }
                }
                ObjectId newBlockId;
                // The hashtable is fetched once for the block name. An empty table selects the
                // InsertBlock overloads without it, and a non-empty one is passed to each
                // insertion.
                Hashtable ht = megdatabase.GetBlockDefHashTable(tkm);





                Entity ent = trans.GetObject(objId, OpenMode.ForRead) as Entity;
                Line lin = ent as Line;
                if (lin != null)
                {




                    for (int i = 1; i < gs; i++)
                    {
                        // Distance from the start of the line for point i is Length / gs * i. It
                        // is turned into a curve parameter and then into the point where the block
                        // goes.
                        double d = lin.Length / gs * i;
                        double para = lin.GetParameterAtDistance(d);
                        Point3d pt = lin.GetPointAtParameter(para);
                        if (ht.Count == 0)
                        {
                            if (!is_Align)
                            {
                                newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, ang, false);
                            }
                            else
                            {
                                // A Line's Angle is its direction in the XY plane. Adding ang
                                // combines the line direction with the UCS rotation.
                                newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, lin.Angle + ang, false);
                            }
                        }
                        else
                        {
                            if (!is_Align)
                            {
                                newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, ang, false, ht);
                            }
                            else
                            {
                                newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, lin.Angle + ang, false, ht);
                            }
                        }

                        // A null id stops the division with a message. The ids inserted so far are
                        // returned without committing this transaction.
                        if (newBlockId == ObjectId.Null)
                        {
                            ed.WriteMessage("\n未找到名为：{0}的图块", tkm);
                            return ObjIdCol;
                        }
                        ObjIdCol.Add(newBlockId);
                    }
                }
                else
                {
                    Polyline ply = ent as Polyline;
                    if (ply != null)
                    {


                        for (int i = 1; i < gs; i++)
                        {
                            // Same equal-length stepping as for a Line, measured along the
                            // polyline's whole length across all its segments.
                            double d = ply.Length / gs * i;
                            double para = ply.GetParameterAtDistance(d);
                            Point3d pt = ply.GetPointAtParameter(para);
                            if (ht.Count == 0)
                            {
                                if (!is_Align)
                                {
                                    newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, ang, false);
                                }
                                else
                                {
                                    // The aligned rotation is the angle from world X to the
                                    // tangent (first derivative) at the point, measured about Z.
                                    // It follows each segment or arc of the polyline.
                                    newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, Vector3d.XAxis.GetAngleTo(ply.GetFirstDerivative(para), Vector3d.ZAxis) + ang, false);
                                }
                            }
                            else
                            {
                                if (!is_Align)
                                {
                                    newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, ang, false, ht);
                                }
                                else
                                {
                                    newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, Vector3d.XAxis.GetAngleTo(ply.GetFirstDerivative(para), Vector3d.ZAxis) + ang, false, ht);
                                }
                            }

                            if (newBlockId == ObjectId.Null)
                            {
                                ed.WriteMessage("\n未找到名为：{0}的图块", tkm);
                                return ObjIdCol;
                            }
                            ObjIdCol.Add(newBlockId);

                        }
                    }
                    else
                    {
                        Arc arc = ent as Arc;
                        if (arc != null)
                        {

                            for (int i = 1; i < gs; i++)
                            {
                                // For an arc, the stepping is measured along the arc length, and
                                // the tangent angle gives the aligned rotation.
                                double d = arc.Length / gs * i;
                                double para = arc.GetParameterAtDistance(d);
                                Point3d pt = arc.GetPointAtParameter(para);
                                if (ht.Count == 0)
                                {
                                    if (!is_Align)
                                    {
                                        newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, ang, false);
                                    }
                                    else
                                    {

                                        newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, Vector3d.XAxis.GetAngleTo(arc.GetFirstDerivative(para), Vector3d.ZAxis) + ang, false);
                                    }
                                }
                                else
                                {
                                    if (!is_Align)
                                    {
                                        newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, ang, false, ht);
                                    }
                                    else
                                    {
                                        newBlockId = megdatabase.InsertBlock(tkm, pt, scal3d, Vector3d.XAxis.GetAngleTo(arc.GetFirstDerivative(para), Vector3d.ZAxis) + ang, false, ht);
                                    }
                                }

                                if (newBlockId == ObjectId.Null)
                                {
                                    ed.WriteMessage("\n未找到名为：{0}的图块", tkm);
                                    return ObjIdCol;
                                }
                                ObjIdCol.Add(newBlockId);
                            }
                        }
                    }
                }







                // Reached for every entity type whose loops finish, including types that inserted
                // nothing.
                trans.Commit();
            }

            return ObjIdCol;

        }


        /// <summary>
        /// Joins two lines into one when they do not intersect even after extension but lie on the
        /// same straight line. lin1 is stretched to the farthest-apart pair of the four endpoints,
        /// and lin2 is erased. Lines that are merely parallel, or that meet when extended, are left
        /// unchanged. Exceptions are swallowed.
        /// </summary>
        public void ConLineCs(ObjectId objId1, ObjectId objId2)
        {
            try
            {
                BratetecDataBase megdatabase = new BratetecDataBase();
                BratetecEditInput meip = new BratetecEditInput();
                BratetecTrans megtrans = new BratetecTrans();

                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    if (objId1 == ObjectId.Null)
                    {
                        ed.WriteMessage("\n您未选中直线"); return;
                    }
                    Line lin1 = trans.GetObject(objId1, OpenMode.ForWrite) as Line;
                    if (lin1 == null)
                    {
                        ed.WriteMessage("\n您未选中直线"); return;
                    }
                    if (objId2 == ObjectId.Null)
                    {
                        ed.WriteMessage("\n您未选中直线"); return;
                    }

                    Line lin2 = trans.GetObject(objId2, OpenMode.ForWrite) as Line;
                    if (lin2 == null)
                    {
                        ed.WriteMessage("\n您未选中直线");
                        return;
                    }
                    Point3dCollection acPt3dColl = new Point3dCollection();
                    // With ExtendBoth, lines that meet anywhere on their infinite extensions
                    // report a point. Only lines that report no intersection go on to the
                    // collinearity test.
                    Tools.IntersectWithA(lin1, lin2, Intersect.ExtendBoth, acPt3dColl, 0, 0);
                    if (acPt3dColl.Count == 0)
                    {
                        Point3d startpt1 = lin1.StartPoint;
                        Point3d endpt1 = lin1.EndPoint;
                        Point3d startpt2 = lin2.StartPoint;
                        Point3d endpt2 = lin2.EndPoint;
                        // Directions are compared in the XY plane only. vec is lin1's direction,
                        // and vec1 and vec2 are the two opposite directions between the start
                        // points.
                        Vector2d vec = megdatabase.Point3dto2d(startpt1) - megdatabase.Point3dto2d(endpt1);
                        Vector2d vec1 = megdatabase.Point3dto2d(startpt1) - megdatabase.Point3dto2d(startpt2);
                        Vector2d vec2 = megdatabase.Point3dto2d(startpt2) - megdatabase.Point3dto2d(startpt1);
                        double ang0 = vec.Angle;
                        // The loops fold each angle into [0, π] so that a direction and its
                        // reverse compare equal. Vector2d.Angle is non-negative, so in practice
                        // only the subtraction loop changes values.
                        while (ang0 < 0)
                        {
                            ang0 = ang0 + Math.PI;
                        }
                        while (ang0 > Math.PI)
                        {
                            ang0 = ang0 - Math.PI;
                        }

                        double ang1 = vec1.Angle;
                        while (ang1 < 0)
                        {
                            ang1 = ang1 + Math.PI;
                        }
                        while (ang1 > Math.PI)
                        {
                            ang1 = ang1 - Math.PI;
                        }

                        double ang2 = vec2.Angle;
                        while (ang2 < 0)
                        {
                            ang2 = ang2 + Math.PI;
                        }
                        while (ang2 > Math.PI)
                        {
                            ang2 = ang2 - Math.PI;
                        }
                        // Both vec1 and vec2 are tested because a horizontal offset folds to 0 one
                        // way and π the other way. The 0.01 radian tolerance accepts lines whose
                        // start-to-start direction matches lin1's direction.
                        if (Math.Abs(ang0 - ang1) <= 0.01 || Math.Abs(ang0 - ang2) <= 0.01)
                        {
                            // Starting from lin1's own length, this keeps the largest of six
                            // endpoint distances. Example: lin1 (0,0)-(10,0) and lin2
                            // (15,0)-(20,0) give 10, 15, 20, 5, 10 and 5, so lin1 becomes
                            // (0,0)-(20,0).
                            double dis = startpt1.DistanceTo(endpt1);

                            Point3d pt1 = startpt1;
                            Point3d pt2 = endpt1;


                            if (startpt1.DistanceTo(startpt2) > dis)
                            {
                                dis = startpt1.DistanceTo(startpt2);
                                pt1 = startpt1;
                                pt2 = startpt2;
                            }

                            if (startpt1.DistanceTo(endpt2) > dis)
                            {
                                dis = startpt1.DistanceTo(endpt2);
                                pt1 = startpt1;
                                pt2 = endpt2;
                            }

                            if (endpt1.DistanceTo(startpt2) > dis)
                            {
                                dis = endpt1.DistanceTo(startpt2);
                                pt1 = endpt1;
                                pt2 = startpt2;
                            }
                            if (endpt1.DistanceTo(endpt2) > dis)
                            {
                                dis = endpt1.DistanceTo(endpt2);
                                pt1 = endpt1;
                                pt2 = endpt2;
                            }
                            if (startpt2.DistanceTo(endpt2) > dis)
                            {
                                dis = startpt2.DistanceTo(endpt2);
                                pt1 = startpt2;
                                pt2 = endpt2;
                            }


                            lin1.StartPoint = pt1;
                            lin1.EndPoint = pt2;
                            // lin2 is erased only after lin1 has taken over the combined extent.
                            lin2.Erase(true);
                        }

                    }
                    // The commit also runs when nothing matched. In that case it only ends the
                    // transaction without changes.
                    trans.Commit();
                }
            }
            catch { }
        }
        /// <summary>
        /// Same join as ConLineCs(objId1, objId2). When is_SameLayer is true, lines on different
        /// layers are left untouched.
        /// </summary>
        public void ConLineCs(ObjectId objId1, ObjectId objId2,bool is_SameLayer)
        {
            try
            {
                BratetecDataBase megdatabase = new BratetecDataBase();
                BratetecEditInput meip = new BratetecEditInput();
                BratetecTrans megtrans = new BratetecTrans();
                string layerName1 = "";
                string layerName2 = "";
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    if (objId1 == ObjectId.Null)
                    {
                        ed.WriteMessage("\n您未选中直线"); return;
                    }
                    Line lin1 = trans.GetObject(objId1, OpenMode.ForWrite) as Line;
                    if (lin1 == null)
                    {
                        ed.WriteMessage("\n您未选中直线"); return;
                    }
                    layerName1 = lin1.Layer;
                    if (objId2 == ObjectId.Null)
                    {
                        ed.WriteMessage("\n您未选中直线"); return;
                    }

                    Line lin2 = trans.GetObject(objId2, OpenMode.ForWrite) as Line;
                    if (lin2 == null)
                    {
                        ed.WriteMessage("\n您未选中直线");
                        return;
                    }
                    layerName2 = lin2.Layer;
                    // Layer names are compared with ordinal string inequality, so the layer check
                    // is case-sensitive. Returning disposes the transaction before anything has
                    // been modified.
                    if (is_SameLayer) {
                        if (layerName1 != layerName2) {
                            return;
                        }
                    }
                    Point3dCollection acPt3dColl = new Point3dCollection();
                    Tools.IntersectWithA(lin1, lin2, Intersect.ExtendBoth, acPt3dColl, 0, 0);
                    if (acPt3dColl.Count == 0)
                    {
                        Point3d startpt1 = lin1.StartPoint;
                        Point3d endpt1 = lin1.EndPoint;
                        Point3d startpt2 = lin2.StartPoint;
                        Point3d endpt2 = lin2.EndPoint;
                        Vector2d vec = megdatabase.Point3dto2d(startpt1) - megdatabase.Point3dto2d(endpt1);
                        Vector2d vec1 = megdatabase.Point3dto2d(startpt1) - megdatabase.Point3dto2d(startpt2);
                        Vector2d vec2 = megdatabase.Point3dto2d(startpt2) - megdatabase.Point3dto2d(startpt1);
                        double ang0 = vec.Angle;
                        while (ang0 < 0)
                        {
                            ang0 = ang0 + Math.PI;
                        }
                        while (ang0 > Math.PI)
                        {
                            ang0 = ang0 - Math.PI;
                        }

                        double ang1 = vec1.Angle;
                        while (ang1 < 0)
                        {
                            ang1 = ang1 + Math.PI;
                        }
                        while (ang1 > Math.PI)
                        {
                            ang1 = ang1 - Math.PI;
                        }

                        double ang2 = vec2.Angle;
                        while (ang2 < 0)
                        {
                            ang2 = ang2 + Math.PI;
                        }
                        while (ang2 > Math.PI)
                        {
                            ang2 = ang2 - Math.PI;
                        }
                        // Same folded-angle collinearity test as the two-argument overload, within
                        // 0.01 radians.
                        if (Math.Abs(ang0 - ang1) <= 0.01 || Math.Abs(ang0 - ang2) <= 0.01)
                        {
                            // Picks the longest of lin1, lin2 and the four cross distances as
                            // lin1's new ends.
                            double dis = startpt1.DistanceTo(endpt1);

                            Point3d pt1 = startpt1;
                            Point3d pt2 = endpt1;


                            if (startpt1.DistanceTo(startpt2) > dis)
                            {
                                dis = startpt1.DistanceTo(startpt2);
                                pt1 = startpt1;
                                pt2 = startpt2;
                            }

                            if (startpt1.DistanceTo(endpt2) > dis)
                            {
                                dis = startpt1.DistanceTo(endpt2);
                                pt1 = startpt1;
                                pt2 = endpt2;
                            }

                            if (endpt1.DistanceTo(startpt2) > dis)
                            {
                                dis = endpt1.DistanceTo(startpt2);
                                pt1 = endpt1;
                                pt2 = startpt2;
                            }
                            if (endpt1.DistanceTo(endpt2) > dis)
                            {
                                dis = endpt1.DistanceTo(endpt2);
                                pt1 = endpt1;
                                pt2 = endpt2;
                            }
                            if (startpt2.DistanceTo(endpt2) > dis)
                            {
                                dis = startpt2.DistanceTo(endpt2);
                                pt1 = startpt2;
                                pt2 = endpt2;
                            }


                            lin1.StartPoint = pt1;
                            lin1.EndPoint = pt2;
                            lin2.Erase(true);
                        }

                    }
                    trans.Commit();
                }
            }
            catch { }
        }





        /// <summary>
        /// Breaks the given selection at each block reference's insertion point. It returns the
        /// input unchanged when no block reference is among the ids.
        /// </summary>
        public ObjectIdCollection BreakAtInsertPointCs(ObjectIdCollection objIdSelOrign)
        {
            ObjectIdCollection objIds = new ObjectIdCollection();
            try
            {
                BratetecEditInput megei = new BratetecEditInput();
                TypedValue[] acarrTypedValue1 = new TypedValue[1];



                acarrTypedValue1[0] = new TypedValue((int)DxfCode.Start, "Insert");

                ObjectIdCollection insertIds = new ObjectIdCollection();
                insertIds = megei.GetSelectionPrevious(objIdSelOrign, new SelectionFilter(acarrTypedValue1));
                // Each BreakAtPointCs call is given the original selection again, and objIds is
                // overwritten each time. The returned collection is therefore the result of the
                // last block processed.
                foreach (ObjectId objId in insertIds)
                {
                    Point3d pt;
                    pt = new Point3d();
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        // A short read-only transaction only captures the insertion point, so
                        // BreakAtPointCs runs outside any transaction opened here.
                        pt = (trans.GetObject(objId, OpenMode.ForRead) as BlockReference).Position;
                        trans.Commit();
                    }
                    objIds = megei.BreakAtPointCs(objIdSelOrign, pt);


                }
                if (insertIds.Count == 0)
                {
                    return objIdSelOrign;
                }

                return objIds;
            }
            catch { return objIds; }
        }
        /// <summary>
        /// Same break at block insertion points, but the objects come from a crossing window
        /// between point1 and point2. On an exception, the window selection is returned instead of
        /// partial results.
        /// </summary>
        public ObjectIdCollection BreakAtInsertPointCsFq(Point3d point1,Point3d point2)
        {
            ObjectIdCollection objIds = new ObjectIdCollection();
            BratetecEditInput megei = new BratetecEditInput();
            // The crossing selection is made before the try, so a failure there is not caught by
            // this method.
            ObjectIdCollection objIdSelOrign = megei.GetSelectionCrossingWindow(point1, point2);
            try
            {
              
                TypedValue[] acarrTypedValue1 = new TypedValue[1];



                acarrTypedValue1[0] = new TypedValue((int)DxfCode.Start, "Insert");

                ObjectIdCollection insertIds = new ObjectIdCollection();
                insertIds = megei.GetSelectionPrevious(objIdSelOrign, new SelectionFilter(acarrTypedValue1));
                foreach (ObjectId objId in insertIds)
                {
                    Point3d pt;
                    pt = new Point3d();
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        pt = (trans.GetObject(objId, OpenMode.ForRead) as BlockReference).Position;
                        trans.Commit();
                    }
                    // As in BreakAtInsertPointCs, every break uses the unbroken window selection,
                    // and only the last result is kept.
                    objIds = megei.BreakAtPointCs(objIdSelOrign, pt);


                }
                if (insertIds.Count == 0)
                {
                    return objIdSelOrign;
                }

                return objIds;
            }
            catch { return objIdSelOrign; }
        }
        /// <summary>
        /// Overload whose crossing window is further narrowed by the caller's filter tvs1. Blocks
        /// are found only among what that filter lets through.
        /// </summary>
        public ObjectIdCollection BreakAtInsertPointCsFq(Point3d point1, Point3d point2,TypedValue[] tvs1)
        {
            ObjectIdCollection objIds = new ObjectIdCollection();
            BratetecEditInput megei = new BratetecEditInput();
            ObjectIdCollection objIdSelOrign = megei.GetSelectionCrossingWindow(point1, point2,tvs1);
            try
            {

                TypedValue[] acarrTypedValue1 = new TypedValue[1];



                acarrTypedValue1[0] = new TypedValue((int)DxfCode.Start, "Insert");

                ObjectIdCollection insertIds = new ObjectIdCollection();
                // Block references are picked out of the already filtered window selection. If
                // tvs1 excludes inserts, nothing is broken and the selection is returned as is.
                insertIds = megei.GetSelectionPrevious(objIdSelOrign, new SelectionFilter(acarrTypedValue1));
                foreach (ObjectId objId in insertIds)
                {
                    Point3d pt;
                    pt = new Point3d();
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        pt = (trans.GetObject(objId, OpenMode.ForRead) as BlockReference).Position;
                        trans.Commit();
                    }
                    objIds = megei.BreakAtPointCs(objIdSelOrign, pt);


                }
                if (insertIds.Count == 0)
                {
                    return objIdSelOrign;
                }

                return objIds;
            }
            catch { return objIdSelOrign; }
        }
        /// <summary>
        /// Breaks the given selection at each circle's centre instead of at block insertion points.
        /// As above, each break starts from the original selection, and only the last result is
        /// returned.
        /// </summary>
        public ObjectIdCollection BreakAtCirCleCenterCs(ObjectIdCollection objIdSelOrign)
        {
            try
            {
                ObjectIdCollection objIds = new ObjectIdCollection();
                BratetecEditInput megei = new BratetecEditInput();
                TypedValue[] acarrTypedValue1 = new TypedValue[1];




                // The "Circle" start code keeps only circles, so the cast to Circle below succeeds
                // for the filtered ids.
                acarrTypedValue1[0] = new TypedValue((int)DxfCode.Start, "Circle");

                ObjectIdCollection circleIds = new ObjectIdCollection();
                circleIds = megei.GetSelectionPrevious(objIdSelOrign, new SelectionFilter(acarrTypedValue1));
                foreach (ObjectId objId in circleIds)
                {
                    Point3d pt;
                    pt = new Point3d();
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        pt = (trans.GetObject(objId, OpenMode.ForRead) as Circle).Center;
                        trans.Commit();
                    }
                    objIds = megei.BreakAtPointCs(objIdSelOrign, pt);


                }
                // Without circles the input collection is returned unchanged. Exceptions also fall
                // back to the input.
                if (circleIds.Count == 0)
                {
                    return objIdSelOrign;
                }

                return objIds;
            }
            catch { return objIdSelOrign; }
        }
    }

}
