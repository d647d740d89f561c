/*
 * Filters, combines and edits sets of drawing entity ids through the class's ed editor and db
 * database fields. The three GetSelectionPrevious overloads run a fresh filtered editor selection
 * over the whole drawing, a polygon or a rectangle, and keep only the ids that were also in a
 * given collection. The set helpers copy each ObjectIdCollection into an ObjectId array so LINQ
 * set operators can run on it, then copy the result into a new collection. Tkzq narrows its ids
 * through GetSelectionPrevious before swapping entities for copies, and Ptdz moves blocks or
 * circles onto the nearest line or arc and splits that curve. Most methods swallow exceptions and
 * return an empty collection or simply stop.
 */
namespace PrilaRen
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;

    public partial class BratetecEditInput
    {
        /// <summary>
        /// 上一次选择集选择过滤选择集合
        /// </summary>
        /// <param name="objIdColz"></param>
        /// <param name="selFilter"></param>
        /// <returns></returns>
        public ObjectIdCollection GetSelectionPrevious(ObjectIdCollection objIdColz, SelectionFilter selFilter)
        {
            ObjectIdCollection objIdColzAll = new ObjectIdCollection();
            ObjectIdCollection objIdColz1 = new ObjectIdCollection();
            // A null or empty input writes a message to the command line and returns an empty
            // collection without prompting or selecting anything.
            if (objIdColz == null || objIdColz.Count == 0)
            {
                this.ed.WriteMessage("\n没有实体被选择");
                return objIdColz1;
            }

            // The ids are copied into a typed array because ObjectIdCollection only enumerates as
            // object, and the LINQ set operators need an IEnumerable<ObjectId>.
            ObjectId[] collection = new ObjectId[objIdColz.Count];
            for (int j = 0; j < objIdColz.Count; j++)
            {
                collection[j] = objIdColz[j];
            }


            // SelectAll applies the filter to the whole drawing without prompting the user, so the
            // result is every matching entity and not just those on screen.
            PromptSelectionResult selResult = this.ed.SelectAll(selFilter);
            try
            {
                // When the selection finds nothing, Value is null and GetObjectIds throws; the
                // catch below turns that into an empty result. Intersect keeps the order of the
                // input ids and drops duplicates, so input {A,B,B,C} with selection {C,A} gives
                // {A,C}.
                List<ObjectId> selectObjectIds = collection.Intersect<ObjectId>(selResult.Value.GetObjectIds()).Select<ObjectId, ObjectId>(c => c).ToList<ObjectId>();
                objIdColz1 = new ObjectIdCollection();
                foreach (ObjectId id in selectObjectIds)
                {
                    objIdColz1.Add(id);
                }
                return objIdColz1;
            }
            catch
            {
                objIdColz1 = new ObjectIdCollection();
                return objIdColz1;
            }

        }
        /// <summary>
        /// 上一次选择集window选择过滤选择集合
        /// </summary>
        /// <param name="objIdColz"></param>
        /// <param name="selFilter"></param>
        /// <returns></returns>
        public ObjectIdCollection GetSelectionPrevious(Point3dCollection pointCol, ObjectIdCollection objIdColz, SelectionFilter selFilter)
        {
            ObjectIdCollection objIdColzAll = new ObjectIdCollection();
            ObjectIdCollection objIdColz1 = new ObjectIdCollection();
            if (objIdColz == null || objIdColz.Count == 0)
            {
                this.ed.WriteMessage("\n没有实体被选择");
                return objIdColz1;
            }

            ObjectId[] collection = new ObjectId[objIdColz.Count];
            for (int j = 0; j < objIdColz.Count; j++)
            {
                collection[j] = objIdColz[j];
            }


            // SelectWindowPolygon keeps only entities lying wholly inside the polygon. pointCol is
            // passed through unchanged, so its points are taken as already being in the current
            // UCS.
            PromptSelectionResult selResult = this.ed.SelectWindowPolygon(pointCol, selFilter);
            try
            {
                // As in the whole-drawing overload, a failed or empty polygon selection throws
                // here and is returned as an empty collection.
                List<ObjectId> selectObjectIds = collection.Intersect<ObjectId>(selResult.Value.GetObjectIds()).Select<ObjectId, ObjectId>(c => c).ToList<ObjectId>();
                objIdColz1 = new ObjectIdCollection();
                foreach (ObjectId id in selectObjectIds)
                {
                    objIdColz1.Add(id);
                }
                return objIdColz1;
            }
            catch
            {
                objIdColz1 = new ObjectIdCollection();
                return objIdColz1;
            }

        }
        /// <summary>
        /// 上一次选择集window选择过滤选择集合
        /// </summary>
        /// <param name="objIdColz"></param>
        /// <param name="selFilter"></param>
        /// <returns></returns>
        public ObjectIdCollection GetSelectionPrevious(Point3d p1, Point3d p2, ObjectIdCollection objIdColz, SelectionFilter selFilter)
        {
            ObjectIdCollection objIdColzAll = new ObjectIdCollection();
            ObjectIdCollection objIdColz1 = new ObjectIdCollection();
            if (objIdColz == null || objIdColz.Count == 0)
            {
                this.ed.WriteMessage("\n没有实体被选择");
                return objIdColz1;
            }

            ObjectId[] collection = new ObjectId[objIdColz.Count];
            for (int j = 0; j < objIdColz.Count; j++)
            {
                collection[j] = objIdColz[j];
            }

            // Both corners are mapped from world coordinates into the current UCS by the inverse
            // of the UCS matrix, because editor selection methods read points in UCS. Only
            // entities wholly inside the rectangle are selected.
            PromptSelectionResult selResult = this.ed.SelectWindow(p1.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), p2.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), selFilter);
            try
            {
                // Input ids that are outside the window, or that fail the filter, are dropped;
                // duplicates are removed and the input order is kept.
                List<ObjectId> selectObjectIds = collection.Intersect<ObjectId>(selResult.Value.GetObjectIds()).Select<ObjectId, ObjectId>(c => c).ToList<ObjectId>();
                objIdColz1 = new ObjectIdCollection();
                foreach (ObjectId id in selectObjectIds)
                {
                    objIdColz1.Add(id);
                }
                return objIdColz1;
            }
            catch
            {
                objIdColz1 = new ObjectIdCollection();
                return objIdColz1;
            }

        }
        /// <summary>
        /// 两个选择集objIdColz1去掉和objIdColz相交后的选择集
        /// </summary>
        /// <param name="objIdColz"></param>
        /// <param name="objIdColz1"></param>
        /// <returns></returns>
        public ObjectIdCollection GetDistinctObjIdCol(ObjectIdCollection objIdColz, ObjectIdCollection objIdColz1)
        {
            try
            {
                ObjectIdCollection objIdColzAll = new ObjectIdCollection();
                ObjectIdCollection objIdColz2 = new ObjectIdCollection();
                // An empty first set is rejected with a message, because nothing could remain
                // after the subtraction.
                if (objIdColz == null || objIdColz.Count == 0)
                {
                    this.ed.WriteMessage("\n没有实体被选择");
                    return objIdColz2;
                }

                ObjectId[] collection = new ObjectId[objIdColz.Count];
                for (int j = 0; j < objIdColz.Count; j++)
                {
                    collection[j] = objIdColz[j];
                }


                // Only null is rejected for the second set. An empty second set is allowed, and
                // the result is then just the first set with its duplicates removed.
                if (objIdColz1 == null)
                {
                    this.ed.WriteMessage("\n没有实体被选择");
                    return objIdColz2;
                }

                ObjectId[] collection1 = new ObjectId[objIdColz1.Count];
                for (int j = 0; j < objIdColz1.Count; j++)
                {
                    collection1[j] = objIdColz1[j];
                }
                try
                {
                    // Except keeps ids of the first set that are not in the second, in first-set
                    // order and without duplicates: {A,B,A,C} minus {B} gives {A,C}.
                    List<ObjectId> selectObjectIds = collection.Except<ObjectId>(collection1).Select<ObjectId, ObjectId>(c => c).ToList<ObjectId>();
                    objIdColz2 = new ObjectIdCollection();
                    foreach (ObjectId id in selectObjectIds)
                    {
                        objIdColz2.Add(id);
                    }
                    return objIdColz2;
                }
                catch
                {
                    objIdColz2 = new ObjectIdCollection();
                    return objIdColz2;
                }


            }
            catch
            {
                return new ObjectIdCollection();
            }

        }
        /// <summary>
        /// 两个选择集合并后的选择集,在objIdColz1中没有的object才会添加
        /// </summary>
        /// <param name="objIdColz"></param>
        /// <param name="objIdColz1"></param>
        /// <returns></returns>
        public ObjectIdCollection GeUnionObjIdCol(ObjectIdCollection objIdColz, ObjectIdCollection objIdColz1)
        {
            try
            {
                ObjectIdCollection objIdColzAll = new ObjectIdCollection();
                ObjectIdCollection objIdColz2 = new ObjectIdCollection();
                // Unlike the difference and intersection helpers, this one accepts empty sets and
                // rejects only null, since a union with an empty set is still meaningful.
                if (objIdColz == null)
                {
                    this.ed.WriteMessage("\n没有实体被选择");
                    return objIdColz2;
                }

                ObjectId[] collection = new ObjectId[objIdColz.Count];
                for (int j = 0; j < objIdColz.Count; j++)
                {
                    collection[j] = objIdColz[j];
                }


                if (objIdColz1 == null)
                {
                    this.ed.WriteMessage("\n没有实体被选择");
                    return objIdColz2;
                }

                ObjectId[] collection1 = new ObjectId[objIdColz1.Count];
                for (int j = 0; j < objIdColz1.Count; j++)
                {
                    collection1[j] = objIdColz1[j];
                }
                try
                {
                    // Union yields the distinct ids of the first set in order, then the ids of the
                    // second set not already seen: {A,B} with {B,C} gives {A,B,C}.
                    List<ObjectId> selectObjectIds = collection.Union<ObjectId>(collection1).Select<ObjectId, ObjectId>(c => c).ToList<ObjectId>();
                    objIdColz2 = new ObjectIdCollection();
                    foreach (ObjectId id in selectObjectIds)
                    {
                        objIdColz2.Add(id);
                    }
                    return objIdColz2;
                }
                catch
                {
                    objIdColz2 = new ObjectIdCollection();
                    return objIdColz2;
                }


            }
            catch
            {
                return new ObjectIdCollection();
            }

        }
        /// <summary>
        /// 两个选择集交集后的选择集
        /// </summary>
        /// <param name="objIdColz"></param>
        /// <param name="objIdColz1"></param>
        /// <returns></returns>
        public ObjectIdCollection GeInterObjIdCol(ObjectIdCollection objIdColz, ObjectIdCollection objIdColz1)
        {
            try
            {
                ObjectIdCollection objIdColzAll = new ObjectIdCollection();
                ObjectIdCollection objIdColz2 = new ObjectIdCollection();
                // Both sets must be non-null and non-empty, because an intersection with an empty
                // set is always empty.
                if (objIdColz == null || objIdColz.Count == 0)
                {
                    this.ed.WriteMessage("\n没有实体被选择");
                    return objIdColz2;
                }

                ObjectId[] collection = new ObjectId[objIdColz.Count];
                for (int j = 0; j < objIdColz.Count; j++)
                {
                    collection[j] = objIdColz[j];
                }


                if (objIdColz1 == null || objIdColz1.Count == 0)
                {
                    this.ed.WriteMessage("\n没有实体被选择");
                    return objIdColz2;
                }

                ObjectId[] collection1 = new ObjectId[objIdColz1.Count];
                for (int j = 0; j < objIdColz1.Count; j++)
                {
                    collection1[j] = objIdColz1[j];
                }
                try
                {
                    // Intersect returns the ids present in both sets, in first-set order and once
                    // each: {A,B,C} with {C,A,D} gives {A,C}.
                    List<ObjectId> selectObjectIds = collection.Intersect<ObjectId>(collection1).Select<ObjectId, ObjectId>(c => c).ToList<ObjectId>();
                    objIdColz2 = new ObjectIdCollection();
                    foreach (ObjectId id in selectObjectIds)
                    {
                        objIdColz2.Add(id);
                    }
                    return objIdColz2;
                }
                catch
                {
                    objIdColz2 = new ObjectIdCollection();
                    return objIdColz2;
                }


            }
            catch
            {
                return new ObjectIdCollection();
            }

        }
        /// <summary>
        /// 一键隐藏实体
        /// </summary>
        /// <param name="objIdCol"></param>
        public void Ycsx(ObjectIdCollection objIdCol)
        {
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            BratetecDataBase bratetecData = new BratetecDataBase();
            // Each entity is hidden in its own transaction and committed at once. There is no
            // catch, so every id must open as an Entity; an exception stops the loop and leaves
            // the entities already processed hidden.
            foreach (ObjectId objId in objIdCol)
            {
                using (Transaction ta = db.TransactionManager.StartTransaction())
                {
                    Entity ent = ta.GetObject(objId, OpenMode.ForWrite) as Entity;
                    // Visible is a stored entity property, so committing the change keeps the
                    // entity hidden in the drawing and not just on screen.
                    ent.Visible = false;
                    ta.Commit();
                }
            }
        }
        /// <summary>
        /// 一键高亮实体
        /// </summary>
        /// <param name="ids"></param>
        public void HighlightEntities(ObjectIdCollection ids)
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // All ids share one transaction, and the inner catch skips any id that fails
                    // to open, so one bad id does not stop the others from being highlighted.
                    foreach (ObjectId id in ids)
                    {
                        try
                        {
                            Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                            if (ent != null)
                            {
                                // Highlight changes only how the entity is displayed and does not
                                // alter its data; the highlight remains until it is cleared
                                // elsewhere or the display is regenerated.
                                ent.Highlight();
                            }
                        }
                        catch
                        {

                        }


                    }
                    tr.Commit();
                }
            }
            catch
            {

            }
         
        }


        /// <summary>
        /// 倒序集合
        /// </summary>
        /// <param name="dblCol"></param>
        /// <returns></returns>
        public DoubleCollection Revse(DoubleCollection dblCol)
        {
            DoubleCollection dblColRe = new DoubleCollection();
            try
            {
                DoubleCollectionEnumerator enumerator = dblCol.GetEnumerator();
                // The first value goes into the empty result, and every later value is inserted at
                // the front, so the order is reversed. Input {1,2,3} becomes {1}, then {2,1}, then
                // {3,2,1}.
                while (enumerator.MoveNext())
                {
                    double value = enumerator.Current;
                    if (dblColRe.Count == 0)
                    {
                        dblColRe.Add(value);
                    }
                    else
                    {
                        dblColRe.Insert(0, value);
                    }

                }
                return dblColRe;
            }
            catch
            {
                // If enumeration fails, the original collection is returned unchanged and not
                // reversed.
                return dblCol;
            }

        }
        /// <summary>
        /// 炸图纸夹线=objIdCol+objIdAll
        /// </summary>
        /// <param name="objIdCol"></param>
        public void Tkzq(ObjectIdCollection objIdCol,ObjectIdCollection objIdAll)
        {
            try
            {
                BratetecDataBase bratetecData = new BratetecDataBase();
                BratetecEditInput bratetecEdit = new BratetecEditInput();

                // An empty objIdCol does nothing, and objIdAll is left untouched.
                if (objIdCol.Count > 0)
                {
                    // The DXF group codes form a filter: -4 with <NOT and NOT> negates the
                    // enclosed test, and code 2 matches the block name against the comma-separated
                    // list. Together they keep every entity whose name is not in that list.
                    TypedValue tvs1 = new TypedValue(-4, "<NOT");
                    TypedValue tvs2 = new TypedValue(2, "riser,riserzyx,dzgdsj,dzgdxj,zwg");
                    TypedValue tvs3 = new TypedValue(-4, "NOT>");
                    TypedValue[] acTypValAr = new TypedValue[3] { tvs1,tvs2,tvs3 };
                    // Reassigning the parameter narrows only this method's local list, so the
                    // caller's objIdCol is unchanged. Ids that the filtered SelectAll no longer
                    // returns are dropped.
                    objIdCol = GetSelectionPrevious(objIdCol, new SelectionFilter(acTypValAr));
                    using (Transaction ta = db.TransactionManager.StartTransaction())
                    {
                        int index = 0;
                        foreach (ObjectId objId in objIdCol)
                        {
                            try
                            {
                                Entity ent = ta.GetObject(objId, OpenMode.ForWrite) as Entity;
                                // The original is opened for write so it can be erased after
                                // Tools.Copy has produced the new id.
                                ObjectId objId2 = Tools.Copy(ent);
                                // objIdAll is modified in place, so the caller sees each copy take
                                // the position of its original. For {X,A,Y} with A at index 1,
                                // inserting A' gives {X,A',A,Y}, and removing index 2 gives
                                // {X,A',Y}.
                                index = objIdAll.IndexOf(objId);
                                // If the original is not in objIdAll, IndexOf returns -1 and
                                // Insert throws. The inner catch then skips the rest of this id,
                                // so that original is not erased.
                                objIdAll.Insert(index, objId2);
                                objIdAll.RemoveAt(index + 1);
                                ent.Erase();
                                index = index + 1;
                            }
                            catch
                            {

                            }

                        }
                        // All erasures are committed together at the end. The outer catch hides
                        // any failure from the filtering step or from the commit.
                        ta.Commit();
                    }
                }
            }
            catch
            {

            }
     
        }
        /// <summary>
        /// 求图块周边洁净线，洁净线穿过图块
        /// </summary>
        /// <param name="jingdu"></param>
        public void Ptdz(double jingdu)
        {
            try
            {
                BratetecDataBase bratetecData = new BratetecDataBase();
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecTrans bratetecTrans = new BratetecTrans();
                // Group code 0 filters by entity type, and the comma list lets block references
                // and circles both pass the prompt.
                TypedValue tvs1 = new TypedValue(0, "Insert,Circle");
                TypedValue[] tvsArr = new TypedValue[1] { tvs1 };
                ObjectIdCollection objIdCol = bratetecEdit.GetSelection("\n请选择范围：", new SelectionFilter(tvsArr));
                if (objIdCol.Count == 0)
                {
                    this.ed.WriteMessage("\n未选中范围");
                    return;
                }
                foreach (ObjectId objId in objIdCol)
                {
                    // Each selected object gets its own transaction. If an exception leaves this
                    // block before Commit, disposing the transaction rolls back that object's
                    // changes, and the outer catch ends the whole loop silently.
                    using (Transaction ta = db.TransactionManager.StartTransaction())
                    {
                        Point3d centerPt = new Point3d();
                        Point3d p1 = new Point3d();
                        Point3d p2 = new Point3d();
                        Entity ent = ta.GetObject(objId, OpenMode.ForWrite) as Entity;
                        BlockReference br = ent as BlockReference;
                        Circle c = new Circle();
                        // The prompt filter lets only block references and circles through, so the
                        // anchor point is either a block's insertion point or a circle's center.
                        if (br != null)
                        {
                            centerPt = br.Position;
                        }
                        else
                        {
                            centerPt= (ent as Circle).Center;
                        }
                        // The search area is a square with half-width jingdu around the anchor.
                        // For center (10,20) and jingdu 5, the corners are (5,15) and (15,25).
                        p1 = new Point3d(centerPt.X - jingdu, centerPt.Y- jingdu, +centerPt.Z);
                        p2 = new Point3d(centerPt.X + jingdu, centerPt.Y + jingdu, +centerPt.Z);
                        tvs1 = new TypedValue(0, "Line,Arc");
                        tvsArr = new TypedValue[1] { tvs1 };
                        // The crossing window picks lines and arcs that touch the square as well
                        // as those inside it, giving the candidate curves near the anchor.
                        ObjectIdCollection objIdCol1 = bratetecEdit.GetSelectionCrossingWindow(p1,p2, new SelectionFilter(tvsArr));
                        double dis=0;
                        double minDis=0;
                        ObjectId nearestId=new ObjectId();
                        Point3d nearestPt=new Point3d();
                        Entity nearestEnt=null;
                        foreach(ObjectId objId2 in objIdCol1) 
                        {
                            Entity ent2 = ta.GetObject(objId2, OpenMode.ForWrite) as Entity;
                            Curve cv = ent2 as Curve;
                            Point3d pt2=new Point3d();
                            if (cv != null) 
                            {
                                // GetClosestPointTo with extend false stays on the curve itself,
                                // so the point never lies on an extension past the ends of a line
                                // or arc.
                                pt2 = cv.GetClosestPointTo(centerPt,false);
                                dis = pt2.DistanceTo(centerPt);
                                // ObjectId.Null marks that no candidate has been found yet, so the
                                // first curve seeds the minimum. The strict less-than keeps the
                                // earlier curve when two are equally close.
                                if (nearestId == ObjectId.Null)
                                {
                                    minDis = dis;
                                    nearestPt = pt2;
                                    nearestId=objId2;
                                    nearestEnt=ent2;
                                }
                                else
                                {
                                    if (dis < minDis)
                                    {
                                        minDis = dis;
                                        nearestPt = pt2;
                                        nearestId = objId2;
                                        nearestEnt = ent2;
                                    }
                                }

                            }

                        }
                        // When no line or arc lies near the anchor, the object is neither moved
                        // nor split, and the empty transaction is simply committed.
                        if (!(nearestId == ObjectId.Null) )
                        {
                            Point3dCollection pt3d = new Point3dCollection();
                            pt3d.Add(nearestPt);
                            // The object is translated by the vector from its anchor to the
                            // nearest point, which places its insertion point or center on the
                            // curve.
                            bratetecTrans.Move(objId, centerPt, nearestPt);
                           
                            Line l = nearestEnt as Line;
                            Arc a = new Arc();
                            DBObjectCollection dbCol;
                            if (l != null) 
                            {
                                DoubleCollection dblCol = new DoubleCollection();
                                for (int i = 0; i < pt3d.Count; i++) 
                                {
                                    pt3d[i] = l.GetClosestPointTo(pt3d[i],false);
                                    // A line's parameter runs from 0 at its start point to its
                                    // length, so the distance from the start point can serve as
                                    // the split parameter.
                                    dblCol.Add(l.StartPoint.DistanceTo(pt3d[i]));
                                }
                                dbCol = new DBObjectCollection();
                                try
                                {
                                    dbCol = l.GetSplitCurves(dblCol);
                                }
                                catch 
                                {
                                    // If splitting by parameter throws, the pieces are built by
                                    // hand. With the single split point, i is both 0 and the last
                                    // index, which yields start-to-point and point-to-end lines,
                                    // and the i > 0 branch never runs.
                                    for (int i = 0; i < pt3d.Count; i++) 
                                    {
                                        if (i == 0) 
                                        {
                                            dbCol.Add(new Line(l.StartPoint,pt3d[0]));
                                        }
                                        if (i == pt3d.Count - 1)
                                        {
                                            dbCol.Add(new Line(pt3d[pt3d.Count-1],l.EndPoint));
                                        }
                                        if (i > 0) 
                                        {
                                            dbCol.Add(new Line(pt3d[i-1],pt3d[i]));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                a = nearestEnt as Arc;
                                DoubleCollection dblCol1 = new DoubleCollection();
                                for (int i = 0; i < pt3d.Count; i++)
                                {
                                    pt3d[i] = a.GetClosestPointTo(pt3d[i], false);
                                    dblCol1.Add(a.StartPoint.DistanceTo(pt3d[i]));
                                }
                                // Arcs are split at the point itself, because an arc's parameter
                                // is an angle and not a distance.
                                dbCol = a.GetSplitCurves(pt3d);
                            }
                            // Only a real split, with more than one piece, replaces the curve.
                            // Each piece is added to the database and takes the layer, color and
                            // similar properties from the original curve, and then the original is
                            // erased.
                            if (dbCol.Count>1) 
                            {
                                foreach (var item in dbCol)
                                {
                                    Entity e = item as Entity;
                                    if (e != null) 
                                    {
                                        bratetecData.AppendEntity(e);
                                        if (l != null)
                                        {
                                            e.SetPropertiesFrom(l);
                                        }
                                        else 
                                        {
                                            e.SetPropertiesFrom(a);
                                        
                                        }
                                    }
                                  
                                }
                                if (l != null)
                                {
                                    l.Erase();
                                }
                                else
                                {
                                    a.Erase();

                                }
                            }
                        }
                        ta.Commit();
                    }

                }
            }
            catch
            {

            }
         
        }
    }
}
