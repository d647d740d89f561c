/*
 * Applies AutoCAD edits to entities given as an Entity, an ObjectId, an ObjectIdCollection or a
 * SelectionSet: move, copy, rotate, scale, mirror, offset, rectangular and polar arrays, and
 * moving a block definition's contents to layer 0. Each operation builds one Matrix3d and applies
 * it with TransformBy, or with GetTransformedCopy when a copy is wanted. ObjectId and set
 * overloads open the objects in transactions of their own, while Entity overloads expect an entity
 * the caller already has open. New entities are added through bratetecDB.AppendEntity. The array
 * methods reuse the copy and rotate overloads, so an array call runs nested transactions inside
 * its outer one.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


namespace PrilaRen
{
    public class BratetecTrans
    {
        /// <summary>
        /// Captured once when the instance is built, so every method works on the database that was
        /// the working database at that moment, even if another drawing becomes active later.
        /// </summary>
        Database db = HostApplicationServices.WorkingDatabase;
        /// <summary>
        /// Editor of the document active at construction; only BlockLayerTo0B writes to it.
        /// </summary>
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// Helper used to append new entities, erase a selection and convert angles when is_jd is
        /// true.
        /// </summary>
        BratetecDataBase bratetecDB = new BratetecDataBase();


        #region"移动单一物件"
        //移动单一物件;
        public void Move(Entity ent, Point3d pointFrom, Point3d pointTo)
        {
            // The displacement is the vector from pointFrom to pointTo, so only their difference
            // matters: from (1,1,0) to (4,5,0) moves the entity by (3,4,0). The entity must
            // already be open for write by the caller.
            Matrix3d matrix = Matrix3d.Displacement(pointTo - pointFrom);
            ent.TransformBy(matrix);
        }

        //移动单一物件;
        public void Move(ObjectId objId, Point3d pointFrom, Point3d pointTo)
        {
            Matrix3d matrix = Matrix3d.Displacement(pointTo - pointFrom);
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Opened for write in this method's own transaction; an id that is not an entity
                // throws on the cast, and the transaction is disposed without commit, so nothing
                // changes.
                Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForWrite);
                ent.TransformBy(matrix);

                trans.Commit();
            }
        }
        #endregion


        #region"移动选择集"
        //移动选择集(物件集合ObjectIdCollection)中的物件;
        public void Move(ObjectIdCollection objIdCol, Point3d pointFrom, Point3d pointTo)
        {
            Matrix3d matrix = Matrix3d.Displacement(pointTo - pointFrom);
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // All entities share one transaction; the empty catch skips any id that cannot be
                // opened or cast, and the moves that succeeded are still committed together at the
                // end.
                foreach (ObjectId objId in objIdCol)
                {
                    try
                    {
                        Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForWrite);
                        ent.TransformBy(matrix);
                    }
                    catch { }
                }
                trans.Commit();
            }
        }

        //移动选择（SelectionSet）物件;
        public void Move(SelectionSet selSet, Point3d pointFrom, Point3d pointTo)
        {
            Matrix3d matrix = Matrix3d.Displacement(pointTo - pointFrom);
            ObjectIdCollection objIdCol = new ObjectIdCollection(selSet.GetObjectIds());
            
            // Unlike the collection overload, each entity gets its own transaction, so a failing
            // id leaves only its own transaction uncommitted while the others are committed one by
            // one.
            foreach (ObjectId objId in objIdCol)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForWrite);
                        ent.TransformBy(matrix);
                        trans.Commit();
                    }
                    catch { }
                }
            }
        }
        #endregion


        #region"复制单一物件"

        //复制一个物件; 输入： 物件实体，起点；  返回： 目标点的副本;
         public ObjectId Copy(Entity ent, Point3d pointFrom, Point3d pointTo)
        {
            Entity entCopy;
            Matrix3d matrix = Matrix3d.Displacement(pointTo - pointFrom);

            // GetTransformedCopy leaves the source untouched and returns a new entity that is not
            // yet in the database; it is then added through AppendEntity, and the returned id is
            // the copy's.
            entCopy = ent.GetTransformedCopy(matrix);
            return bratetecDB.AppendEntity(entCopy);
        }

        //复制一个物件; 输入：ObjectId，起点；  返回： 目标点的副本;
        public ObjectId Copy(ObjectId objId, Point3d pointFrom, Point3d pointTo)
        {
            Entity entCopy;
            Matrix3d matrix = Matrix3d.Displacement(pointTo - pointFrom);
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The source is opened and copied inside the transaction, but the copy is appended
                // only after the commit, outside it.
                entCopy = ((Entity)trans.GetObject(objId, OpenMode.ForWrite)).GetTransformedCopy(matrix);
                trans.Commit();
            }
            return bratetecDB.AppendEntity(entCopy);
        }
        #endregion


        #region"复制选择集"
        //复制选择集（SelectionSet）物件; 输入：选择；   返回： 选择;
        public ObjectIdCollection Copy(SelectionSet selSet, Point3d pointFrom, Point3d pointTo)
        {
            Matrix3d matrix = Matrix3d.Displacement(pointTo - pointFrom);

            ObjectIdCollection objIdCol = new ObjectIdCollection(selSet.GetObjectIds());
            ObjectId objId_cp;
            ObjectIdCollection objIdCol_cp = new ObjectIdCollection();
            
            
            // Each id is copied through Copy(ObjectId,...), which starts its own transaction per
            // entity, so the result lists the copies in the same order as the set; an exception
            // stops the loop with the earlier copies already in the drawing.
            foreach (ObjectId objId in objIdCol)
            {
                objId_cp = Copy(objId, pointFrom, pointTo);
                objIdCol_cp.Add(objId_cp);
            }
            return objIdCol_cp;
        }

        //复制物件集物件; 输入：物件ObjectIdCollection；   返回： 物件ObjectIdCollection;
        public ObjectIdCollection Copy(ObjectIdCollection objIdCol, Point3d pointFrom, Point3d pointTo)
        {
            Matrix3d matrix = Matrix3d.Displacement(pointTo - pointFrom);
            ObjectId objId_cp;

            ObjectIdCollection objIdCol_cp = new ObjectIdCollection();

                // Same per-id delegation as the SelectionSet overload; an empty collection gives
                // an empty result.
                foreach (ObjectId objId in objIdCol)
                {
                        objId_cp = Copy(objId, pointFrom, pointTo);
                        objIdCol_cp.Add(objId_cp);

                }
                return objIdCol_cp;
        }

        #endregion


        #region"旋转单一物件"
        //输入 : 物件， 基点，  旋转角度,  是角度还是弧度; 
        public void Rotate(Entity ent, Point3d basePoint, double Angle, bool is_jd)
        {
            // When is_jd is true the angle is passed through bratetecDB.dtohd; otherwise it is
            // used as given. Matrix3d.Rotation takes radians and turns about the Z axis through
            // basePoint, counterclockwise for a positive value.
            if (is_jd == true)
            {
                Angle = bratetecDB.dtohd(Angle);
            }

            Matrix3d matrix = Matrix3d.Rotation(Angle, Vector3d.ZAxis, basePoint);
            ent.TransformBy(matrix);
        }

        //输入 : 物件(ObjectId)， 基点，  旋转角度,  是角度还是弧度 ;
        public void Rotate(ObjectId objId, Point3d basePoint, double Angle, bool is_jd)
        {
            // Same angle handling as the Entity overload; the matrix is built before the
            // transaction opens.
            if (is_jd == true)
            {
                Angle = bratetecDB.dtohd(Angle);
            }

            Matrix3d matrix = Matrix3d.Rotation(Angle, Vector3d.ZAxis, basePoint);
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForWrite);
                ent.TransformBy(matrix);

                trans.Commit();
            }
        }
        #endregion


        #region"旋转选择集"
        //输入： 选择集(物件集合ObjectIdCollection)中的物件;
        public void Rotate(ObjectIdCollection objIdCol, Point3d basePoint, double Angle, bool is_jd) //输入： 选择集(物件集合ObjectIdCollection)中的物件;
        {
            if (is_jd == true)
            {
                Angle = bratetecDB.dtohd(Angle);
            }

            Matrix3d matrix = Matrix3d.Rotation(Angle, Vector3d.ZAxis, basePoint);
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // There is no try/catch here: if any id fails to open or cast, the exception
                // leaves the transaction uncommitted, so rotations already applied to earlier
                // entities in this call are rolled back too.
                foreach (ObjectId objId in objIdCol)
                {
                        Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForWrite);
                        ent.TransformBy(matrix);
                }
                trans.Commit();
            }
        }

        //输入： 选择集selSet(物件集合SelectionSet)中的物件;
        public void Rotate(SelectionSet selSet, Point3d basePoint, double Angle, bool is_jd)
        {
            if (is_jd == true)
            {
                Angle = bratetecDB.dtohd(Angle);
            }

            Matrix3d matrix = Matrix3d.Rotation(Angle, Vector3d.ZAxis, basePoint);
            ObjectIdCollection objIdCol = new ObjectIdCollection(selSet.GetObjectIds());
            // Per-entity transactions with swallowed errors, so each rotation that succeeds is
            // committed on its own.
            foreach (ObjectId objId in objIdCol)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForWrite);
                        ent.TransformBy(matrix);

                        trans.Commit();
                    }
                    catch { }
                }
            }
        }
        #endregion


        #region"缩放单一物件"
        //输入 : 物件 + 基点 + 缩放比例; 输出 :void
        public void Scale(Entity ent, Point3d basePoint, double scaleFactor)
        {
            // Uniform scaling about basePoint: with factor 2 and base (0,0,0), a point at (3,1,0)
            // goes to (6,2,0), while basePoint itself stays fixed.
            Matrix3d matrix = Matrix3d.Scaling(scaleFactor, basePoint);
            ent.TransformBy(matrix);
        }

        //输入 : 物件(ObjectId) + 基点 + 缩放比例; 输出 :void
        public void Scale(ObjectId objId, Point3d basePoint, double scaleFactor)
        {
            Matrix3d matrix = Matrix3d.Scaling(scaleFactor, basePoint);
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForWrite);
                ent.TransformBy(matrix);

                trans.Commit();
            }
        }

        #endregion


        #region"缩放选择集"
        //输入 :  选择集 + 基点 + 缩放比例; 输出 :void
        public void Scale(SelectionSet selSet, Point3d basePoint, double scaleFactor)
        {
            Matrix3d matrix = Matrix3d.Scaling(scaleFactor, basePoint);
            ObjectIdCollection objIdCol = new ObjectIdCollection(selSet.GetObjectIds());
            // Same pattern as the SelectionSet move and rotate: one transaction per entity, with
            // failures skipped.
            foreach (ObjectId objId in objIdCol)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForWrite);
                        ent.TransformBy(matrix);

                        trans.Commit();
                    }
                    catch { }
                }
            }
        }
        #endregion


        #region"镜向"
        //输入 : Entity 或者 ObjectId + 镜向直线两端点:Point3d + (是否删除原物件)Bool;  输出 : (镜像物件)ObjectId;
        public ObjectId Mirror(Entity ent, Point3d mirrorPt1, Point3d mirrorPt2, bool is_erasesourceObject)
        {
            ObjectId oid;
            // Builds a reflection across the line through mirrorPt1 and mirrorPt2.
            Matrix3d matrix = Matrix3d.Mirroring(new Line3d(mirrorPt1, mirrorPt2));

            // When is_erasesourceObject is true, the source itself is mirrored in place and its
            // own id is returned, so ent must already be open for write. Otherwise a mirrored copy
            // is appended and its new id is returned, while the source stays as it was.
            if (is_erasesourceObject)
            {
                ent.TransformBy(matrix);
                oid = ent.ObjectId;
            }
            else
            {
                Entity entCopy = ent.GetTransformedCopy(matrix);
                oid = bratetecDB.AppendEntity(entCopy);
            }
            return oid;
        }

        //输入 : Entity 或者 ObjectId + 镜向直线两端点:Point3d + (是否删除原物件)Bool;  输出 : (镜像物件)ObjectId;
        public ObjectId Mirror(ObjectId objIdSource, Point3d mirrorPt1, Point3d mirrorPt2, bool is_erasesourceObject)
        {
            Entity ent;
            ObjectId oid;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                ent = (Entity)trans.GetObject(objIdSource, OpenMode.ForWrite);
                // Delegates to the Entity overload while the source is open for write in this
                // transaction, so the in-place branch is committed here.
                oid = Mirror(ent, mirrorPt1, mirrorPt2, is_erasesourceObject);
                trans.Commit();
            }
            return oid;
        }

        //输入 : 选择集;  + 镜向直线两端点:Point3d + (是否删除原物件)Bool;  输出 : (镜像物件)一组ObjectId[ObjectIdCollection];
        public ObjectIdCollection Mirror(SelectionSet selSet, Point3d mirrorPt1, Point3d mirrorPt2, bool is_erasesourceObject)
        {
            Matrix3d matrix = Matrix3d.Mirroring(new Line3d(mirrorPt1, mirrorPt2));
                
            Entity ent;
            ObjectIdCollection objIdCol = new ObjectIdCollection(selSet.GetObjectIds());
            ObjectId objId_cp;
            ObjectIdCollection objIdCol_cp = new ObjectIdCollection();
            foreach (ObjectId objId in objIdCol)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // Each entity gets a fresh transaction with no try/catch, so a failure ends
                    // the loop with the earlier entities already committed.
                    ent = (Entity)trans.GetObject(objId, OpenMode.ForWrite);
                    if (is_erasesourceObject)
                    {
                        ent.TransformBy(matrix);
                        // In this branch the returned collection is the input id collection
                        // itself, since the mirrored entities keep their ids.
                        objIdCol_cp = objIdCol;
                    }
                    else
                    {
                        Entity entCopy = ent.GetTransformedCopy(matrix);
                        objId_cp = bratetecDB.AppendEntity(entCopy);
                        // In the copy branch, each appended id is added in selection order.
                        objIdCol_cp.Add(objId_cp);
                    }
                    trans.Commit();
                }
            }
            return objIdCol_cp;
        }
        #endregion


        #region"偏移"
        //输入 : 物件Entity + 偏移量, 
        public ObjectIdCollection OffSet(Entity ent, double distance)
        {
            ObjectIdCollection objIdCol = new ObjectIdCollection();
            ObjectId objId;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Only curves are offset; for any other entity nothing is appended, the
                // transaction is not committed and an empty collection is returned.
                if (ent is Curve)
                {
                    // GetOffsetCurves can return more than one curve, so every returned piece is
                    // appended and its id collected.
                    DBObjectCollection objs = ((Curve)ent).GetOffsetCurves(distance);
                    for (int i = 0; i < objs.Count; i++)
                    {
                        objId = bratetecDB.AppendEntity((Entity)objs[i]);
                        objIdCol.Add(objId);
                    }
                    trans.Commit();
                }
            }

            return objIdCol;
        }

        //输入 :objectId + 偏移量, 
        public ObjectIdCollection OffSet(ObjectId objIds, double distance)
        {
            ObjectIdCollection objIdCol = new ObjectIdCollection();
            ObjectId objId;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The source is opened for write although it is only read; the offset pieces are
                // new entities appended through AppendEntity.
                Entity ent = (Entity)trans.GetObject(objIds, OpenMode.ForWrite);
                if (ent is Curve)
                {
                    DBObjectCollection objs = ((Curve)ent).GetOffsetCurves(distance);
                    for (int i = 0; i < objs.Count; i++)
                    {
                        objId = bratetecDB.AppendEntity((Entity)objs[i]);
                        objIdCol.Add(objId);
                    }
                    trans.Commit();
                }
            }

            return objIdCol;
        }
        #endregion
        

       #region"矩形阵列"
        //输入 : 物件Entity + 行数,+ 列数 + 行距离 + 输入列距离; 输出 : 物件Entity 矩形阵列
        public ObjectIdCollection ArrayRectang(Entity ent, int rows, int cols, double disrows, double discols)
        {
            ObjectIdCollection objIdCol = new ObjectIdCollection();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Copies are displaced from the origin by (col * discols, row * disrows, 0). With
                // rows 2, cols 3, disrows 10 and discols 5, the x offsets are 0, 5 and 10 and the
                // y offsets are 0 and 10, giving six copies; the first sits at offset (0,0), on
                // top of the source.
                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < cols; col++)
                    {
                        ObjectId objId = Copy(ent, new Point3d(0, 0, 0), new Point3d(col * discols, row * disrows, 0));
                        objIdCol.Add(objId);
                    }
                }
                // The source is erased after the copies exist, so the (0,0) copy takes its place;
                // ent must be open for write. With rows or cols at zero or below, no copies are
                // made, yet the source is still erased.
                ent.Erase();
                trans.Commit();

                return objIdCol;
            }
        }

        //输入 : 物件ObjectId + 行数,+ 列数 + 行距离 + 输入列距离; 输出 : 物件Entity 矩形阵列
        public ObjectIdCollection ArrayRectang(ObjectId objId1, int rows, int cols, double disrows, double discols)
        {
            Entity ent;

            ObjectIdCollection objIdCol = new ObjectIdCollection();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                // Opened for write so that the Erase after the loop is allowed; the copies go
                // through Copy(Entity,...), which reads this open entity.
                ent = (Entity)trans.GetObject(objId1, OpenMode.ForWrite);

                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < cols; col++)
                    {
                        ObjectId objId = Copy(ent, new Point3d(0, 0, 0), new Point3d(col * discols, row * disrows, 0));
                        objIdCol.Add(objId);
                    }
                }
                ent.Erase();
                trans.Commit();

                return objIdCol;
            }
        }


        //输入 : 物件选择SelectionSet + 行数,+ 列数 + 行距离 + 输入列距离;  功能 : 物件选择SelectionSet 列矩形阵列
        public void ArrayRectang(SelectionSet selSet, int rows, int cols, double disrows, double discols)
        {

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < cols; col++)
                    {
                        // Each grid cell copies the whole selection via Copy(SelectionSet,...);
                        // the ids of the copies are not kept, and this overload returns nothing.
                        Copy(selSet, new Point3d(0, 0, 0), new Point3d(col * discols, row * disrows, 0));

                    }
                }
                // The original selection is then handed to bratetecDB.EraseSeletion, leaving the
                // copy at offset (0,0) in its place.
                bratetecDB.EraseSeletion(selSet);
                trans.Commit();
            }

        }
        #endregion


        #region"圆形阵列"
        //输入 : 物件Entity + 圆心位置(Point3d) + 共多少组 + 总旋转角度 + 角度是否为角度(ture or false)
        public ObjectIdCollection ArrayPolar(Entity ent, Point3d cenPt, int num, double angle, bool is_jd)
        {
            ObjectIdCollection objIdCol = new ObjectIdCollection();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Makes num - 1 copies, and the source stays as the unrotated member. Copy from
                // cenPt to cenPt is a zero displacement, and copy i is then rotated by angle * (i
                // + 1) / num. With num 4 and angle 360, the rotation values are 90, 180 and 270,
                // each converted by dtohd inside Rotate when is_jd is true. A num of 1 or less
                // makes no copies.
                for (int i = 0; i < num - 1; i++)
                {
                    ObjectId objId = Copy(ent, cenPt, cenPt);
                    // Rotate(ObjectId,...) opens its own transaction nested inside this one and
                    // applies the is_jd conversion on each call.
                    Rotate(objId, cenPt, angle * (i + 1) / num, is_jd);
                    objIdCol.Add(objId);
                }
                trans.Commit();
                return objIdCol;
            }
        }

        //输入 : ObjectId + 圆心位置(Point3d) + 共多少组 + 总旋转角度 + 角度是否为角度(ture or false) 输出 : ObjectId
        public ObjectIdCollection ArrayPolar(ObjectId objIdSource, Point3d cenPt, int num, double angle, bool is_jd)
        {
            ObjectIdCollection objIdCol = new ObjectIdCollection();
            Entity ent;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Opened only for read, since the source is copied but never changed here.
                ent = (Entity)trans.GetObject(objIdSource, OpenMode.ForRead);
                for (int i = 0; i < num - 1; i++)
                {
                    ObjectId objId = Copy(ent, cenPt, cenPt);
                    Rotate(objId, cenPt, angle * (i + 1) / num, is_jd);
                    objIdCol.Add(objId);
                }
                trans.Commit();
                return objIdCol;
            }
        }

        //输入 : SelectionSet 集合 + 圆心位置(Point3d) + 共多少组 + 总旋转角度 + 角度是否为角度(ture or false)
        public void ArrayPolar(SelectionSet selSet, Point3d cenPt, int num, double angle, bool is_jd)
        {
            ObjectIdCollection objIdCol_cp = new ObjectIdCollection();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < num - 1; i++)
                {
                    // Each step copies the whole set afresh from its original position and rotates
                    // only those new copies, so step i's copies end up turned by angle * (i + 1) /
                    // num around cenPt.
                    objIdCol_cp = Copy(selSet, cenPt, cenPt);

                    foreach (ObjectId objId in objIdCol_cp)
                    {
                        Rotate(objId, cenPt, angle * (i + 1) / num, is_jd);
                    }
                }
                trans.Commit();
            }
        }
        #endregion


        #region"图块修改"

        // BlockLayerTo0B
        /// <summary>
        /// 修改图块定义(含嵌套图块)中物件的图层为0
        /// </summary>
        /// <param name="blkName">图块名称</param>
        public void BlockLayerTo0B(string blkName)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // A read-only block table is enough to look up names; the definition itself is
                // opened for write below.
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                if (!bt.Has(blkName))
                {
                    // When the name is missing, a message goes to the command line and the method
                    // returns without committing.
                    ed.WriteMessage("\n未能图块定义");
                    return;
                }
                ObjectId btrId = bt[blkName];
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(btrId, OpenMode.ForWrite);
                // Walks every object stored in the definition, opening each one for write.
                foreach (ObjectId entId in btr)
                {
                    //外部参照 图块 图形 标注 属性 属性定义   

                    DBObject obj = trans.GetObject(entId, OpenMode.ForWrite);
                    BlockReference blref = obj as BlockReference;
                    if (blref != null)//判断是否图块参照       
                    {
                        string subblockname = blref.Name;
                        if (bt.Has(subblockname))
                        {
                            // Recurses into the nested definition by name, in a nested
                            // transaction. A definition referenced several times is processed
                            // again each time it is met, and the reference itself keeps its own
                            // layer.
                            BlockLayerTo0B(subblockname);
                        }
                    }
                    else
                    {
                        Entity ent = obj as Entity;
                        if (ent != null)  //判断是否图形       
                        {
                            // Any entity other than a block reference, such as a line, text or
                            // attribute definition, is put on layer 0, which exists in every
                            // drawing.
                            ent.Layer = "0";
                        }

                    }
                }

                // Committing here keeps the layer changes of this definition; nested definitions
                // have already committed their own.
                trans.Commit();
            }
        }
        #endregion
    }
}
