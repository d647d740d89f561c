/*
 * Creates block references in the active drawing's database and reads or writes their attribute
 * values by tag. The attribute-aware InsertBlock overloads first place a plain reference through
 * another overload, inside their own outer transaction. They then copy each attribute definition
 * of the block onto that reference, taking the text from a Hashtable keyed by tag. InsertRiser
 * gathers the "riser" references standing at one plan point and merges their start and end
 * elevations into one ascending list. It then lays out one riser per adjacent pair of elevations,
 * using InsertBlock, GetAtt, SetAtt and XData. Each method opens its own transaction on the shared
 * db and reports problems through ed.
 */
using System;
using System.Collections;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
namespace PrilaRen
{
    public partial class BratetecDataBase
    {
        /// <summary>
        /// 插入一个块参照
        /// </summary>
        /// <param name="blockName">块名</param>
        /// <param name="pointCrd">插入点</param>
        /// <param name="scale3">比例因子</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="is_jd">为真时先用 dtohd 转换角度</param>
        /// <param name="LayerName">图层名</param>
        /// <returns></returns>
        public ObjectId InsertBlock(String blockName, Point3d pointCrd,Scale3d scale3,double angle,bool is_jd,string LayerName)
        {
            // Places one reference of the named definition on layer LayerName with the given
            // scale, rotation and millimetre block units. When GetBlockDef finds no definition, it
            // prints a message and returns ObjectId.Null before anything is created.
            using(var trans=db.TransactionManager.StartTransaction())
            {
                ObjectId blockObjId = GetBlockDef(blockName);
                if(blockObjId == ObjectId.Null)
                {
                    ed.WriteMessage("\n未找到名为：{0}的块定义", blockName);
                    return ObjectId.Null;
                }
                BlockReference blockRef = new BlockReference(pointCrd, blockObjId);
                blockRef.Position = pointCrd;
                blockRef.ScaleFactors = scale3;
                blockRef.BlockUnit = UnitsValue.Millimeters;
                // When is_jd is true, the angle is passed through dtohd before it becomes the
                // rotation; otherwise it is used as given.
                if (is_jd)
                {
                    angle = dtohd(angle);
                }
                blockRef.Rotation=angle;
                blockRef.Layer = LayerName;
                // The id returned by AppendEntity replaces the definition id, so the caller gets
                // the new reference, not the block definition.
                blockObjId = AppendEntity(blockRef);
                trans.Commit();
                return blockObjId;
            }

        }
        /// <summary>
        /// Inserts the block and then builds its attribute references. hash maps an attribute tag
        /// to the text to show, and tags missing from hash keep the definition's own default text.
        /// </summary>
        public ObjectId InsertBlock(String blockName, Point3d pointCrd, Scale3d scale3, double angle, bool is_jd,Hashtable hash)
        {
            using(var trans=db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                // When the reference cannot be made, the outer transaction is left uncommitted and
                // no attributes are attempted.
                ObjectId blockObjId= InsertBlock(blockName, pointCrd, scale3, angle, is_jd);
                if(blockObjId==ObjectId.Null)
                {
                    ed.WriteMessage("\n不能插入块");
                    return blockObjId;
                }
                // The definition is opened through the block table so its entities can be walked.
                BlockTableRecord btrAtt=(BlockTableRecord)trans.GetObject(bt[blockName],OpenMode.ForRead);
                // A block without attribute definitions is still inserted; only a message is
                // added, and the outer commit keeps the reference.
                if(!btrAtt.HasAttributeDefinitions)
                {
                    ed.WriteMessage("\n此块不包含属性");
                    trans.Commit();
                    return blockObjId;
                }
                BlockReference br = (BlockReference)trans.GetObject(blockObjId, OpenMode.ForWrite);
                BlockTableRecordEnumerator it = btrAtt.GetEnumerator();
                while (it.MoveNext())
                {
                    DBObject obj = trans.GetObject(it.Current, OpenMode.ForRead);
                    AttributeReference attRef = new AttributeReference();
                    // Only entities whose runtime type is AttributeDefinition become attributes;
                    // any other entity in the definition is skipped.
                    if(obj.GetType().Name.ToUpper()=="ATTRIBUTEDEFINITION")
                    {
                        AttributeDefinition attDef = (AttributeDefinition)obj;
                        // SetAttributeFromBlock copies the definition's properties through the
                        // reference's transform. The position is also set with the same transform,
                        // so the attribute keeps its place relative to the insertion point, scaled
                        // and rotated with the block.
                        attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                        attRef.Position = attDef.Position.TransformBy(br.BlockTransform);
                        // The Hashtable indexer yields null for an absent key, so a tag not in
                        // hash leaves the copied default. Any other value is shown through
                        // ToString; e.g. a double 3.5 becomes "3.5".
                        if (hash[attDef.Tag] != null) attRef.TextString = hash[attDef.Tag].ToString();
                        br.AttributeCollection.AppendAttribute(attRef);
                        // The attribute is appended to the reference and registered with the
                        // transaction, so it is committed together with it.
                        trans.AddNewlyCreatedDBObject(attRef, true);
                    }
                }
                trans.Commit();
                return blockObjId;
            }

        }

        /// <summary>
        /// Same as the Hashtable overload above, but the reference is placed through an overload
        /// taking a layer id, and every created attribute is also put on blockLayerId.
        /// </summary>
        public ObjectId InsertBlock(String blockName, Point3d pointCrd, Scale3d scale3, double angle, bool is_jd, Hashtable hash,ObjectId blockLayerId)
        {
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                ObjectId blockObjId = InsertBlock(blockName, pointCrd, scale3, angle, is_jd,blockLayerId);
                if (blockObjId == ObjectId.Null)
                {
                    ed.WriteMessage("\n不能插入块");
                    return blockObjId;
                }
                BlockTableRecord btrAtt = (BlockTableRecord)trans.GetObject(bt[blockName], OpenMode.ForRead);
                if (!btrAtt.HasAttributeDefinitions)
                {
                    ed.WriteMessage("\n此块不包含属性");
                    trans.Commit();
                    return blockObjId;
                }
                BlockReference br = (BlockReference)trans.GetObject(blockObjId, OpenMode.ForWrite);
                BlockTableRecordEnumerator it = btrAtt.GetEnumerator();
                while (it.MoveNext())
                {
                    DBObject obj = trans.GetObject(it.Current, OpenMode.ForRead);
                    AttributeReference attRef = new AttributeReference();
                    if (obj.GetType().Name.ToUpper() == "ATTRIBUTEDEFINITION")
                    {
                        AttributeDefinition attDef = (AttributeDefinition)obj;
                        attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                        attRef.Position = attDef.Position.TransformBy(br.BlockTransform);
                        if (hash[attDef.Tag] != null) attRef.TextString = hash[attDef.Tag].ToString();
                        attRef.LayerId = blockLayerId;
                        br.AttributeCollection.AppendAttribute(attRef);
                        trans.AddNewlyCreatedDBObject(attRef, true);
                    }
                }
                trans.Commit();
                return blockObjId;
            }

        }

        /// <summary>
        /// Same as the Hashtable overload, but uses the layer-name overload shown first in this
        /// class and puts every created attribute on LayerName, so the block and its attributes
        /// share one layer.
        /// </summary>
        public  ObjectId InsertBlock(String blockName, Point3d pointCrd, Scale3d scale3, double angle, bool is_jd, Hashtable hash, string LayerName)
        {
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                // The called overload opens and commits its own transaction, nested inside this
                // one, so the new reference becomes final only when this outer transaction
                // commits.
                ObjectId blockObjId = InsertBlock(blockName, pointCrd, scale3, angle, is_jd,LayerName);
                if (blockObjId == ObjectId.Null)
                {
                    ed.WriteMessage("\n不能插入块");
                    return blockObjId;
                }
                BlockTableRecord btrAtt = (BlockTableRecord)trans.GetObject(bt[blockName], OpenMode.ForRead);
                if (!btrAtt.HasAttributeDefinitions)
                {
                    ed.WriteMessage("\n此块不包含属性");
                    trans.Commit();
                    return blockObjId;
                }
                BlockReference br = (BlockReference)trans.GetObject(blockObjId, OpenMode.ForWrite);
                BlockTableRecordEnumerator it = btrAtt.GetEnumerator();
                while (it.MoveNext())
                {
                    DBObject obj = trans.GetObject(it.Current, OpenMode.ForRead);
                    AttributeReference attRef = new AttributeReference();
                    if (obj.GetType().Name.ToUpper() == "ATTRIBUTEDEFINITION")
                    {
                        AttributeDefinition attDef = (AttributeDefinition)obj;
                        attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                        attRef.Position = attDef.Position.TransformBy(br.BlockTransform);
                        if (hash[attDef.Tag] != null) attRef.TextString = hash[attDef.Tag].ToString();
                        attRef.Layer = LayerName;
                        br.AttributeCollection.AppendAttribute(attRef);
                        trans.AddNewlyCreatedDBObject(attRef, true);
                    }
                }
                trans.Commit();
                return blockObjId;
            }
        }
      /// <summary>
      /// Rebuilds the risers standing at plan point pa so that no two overlap. All their elevations
      /// are merged, one new riser is inserted for each gap between consecutive elevations, and
      /// then the old risers are erased. For example, risers 0→3 and 2→5 at pa give elevations 0,
      /// 2, 3, 5 and new risers 0→2, 2→3 and 3→5.
      /// </summary>
      public void InsertRiser(Point3d pa, string strGj, ObjectId blockLayerId, double blxsz, double insertbs, string gcName)
        {
            BratetecEditInput bratetecEditInput = new BratetecEditInput();
            // A second BratetecDataBase instance is used for the attribute, insert, XData and
            // erase calls below.
            BratetecDataBase megdb = new BratetecDataBase();
            Hashtable hashRiser = new Hashtable();
            try
            {
                TypedValue blockname = new TypedValue((int)DxfCode.BlockName, "riser");
                TypedValue[] typedvaluearray = new TypedValue[] { blockname };
                // The DXF block-name filter selects every reference of the "riser" block in the
                // drawing, wherever it stands.
                ObjectIdCollection ocRiser = bratetecEditInput.GetSelectionAll(new SelectionFilter(typedvaluearray));
                ObjectIdCollection ocRiserEx = new ObjectIdCollection();
                DoubleCollection dcRiser = new DoubleCollection();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId oid in ocRiser)
                    {
                        Point3d dropPa = ((BlockReference)trans.GetObject(oid, OpenMode.ForWrite)).Position;
                        // Both elevation attributes are parsed for every selected riser, before
                        // the position test. Text that double.Parse rejects throws, and the outer
                        // catch then ends the method without inserting anything.
                        double ltop = double.Parse(megdb.GetAtt(oid, "起点标高(M)"));
                        double lbtm = double.Parse(megdb.GetAtt(oid, "终点标高(M)"));
                        // A riser belongs to pa when its insertion point is within 0.01 drawing
                        // units of pa in both X and Y; Z is ignored.
                        if (Math.Abs(dropPa.X - pa.X) <= 0.01 && Math.Abs(dropPa.Y - pa.Y) <= 0.01)
                        {
                            ocRiserEx.Add(oid);
                            // Each elevation is added at most once, at the first index whose value
                            // is larger, so dcRiser stays sorted ascending. Setting i past Count
                            // just ends the loop after the insert; e.g. with 0, 3, 5 present, 2
                            // goes in at index 1.
                            if (!dcRiser.Contains(ltop))
                            {
                                bool inserted = false;
                                for (int i = 0; i < dcRiser.Count; i++)
                                {
                                    if (dcRiser[i] > ltop)
                                    {
                                        dcRiser.Insert(i, ltop);
                                        inserted = true;
                                        i = dcRiser.Count + 1;
                                    }
                                }
                                // A value larger than all present ones goes to the end.
                                if (!inserted)
                                {
                                    dcRiser.Add(ltop);
                                }
                            }
                            if (!dcRiser.Contains(lbtm))
                            {
                                bool inserted = false;
                                for (int j = 0; j < dcRiser.Count; j++)
                                {
                                    if (dcRiser[j] > lbtm)
                                    {
                                        dcRiser.Insert(j, lbtm);
                                        inserted = true;
                                        j = dcRiser.Count + 1;
                                    }
                                }
                                if (!inserted)
                                {
                                    dcRiser.Add(lbtm);
                                }
                            }

                        }
                    }
                }
                // New risers are laid out only when at least two risers share pa and they give at
                // least two distinct elevations; a single riser is left alone.
                if (ocRiserEx.Count > 1 && dcRiser.Count > 1)
                {
                    for (int i = 0; i < dcRiser.Count - 1; i++)
                    {
                        try
                        {
                            hashRiser = new Hashtable();
                            hashRiser.Add("起点标高(M)", dcRiser[i]);
                            hashRiser.Add("终点标高(M)", dcRiser[i + 1]);
                            hashRiser.Add("管径(MM)", strGj);
                            // Each new riser starts at the lower elevation of its pair. Z is the
                            // elevation times 1000 divided by blxsz, e.g. 3.5 with blxsz 1 gives Z
                            // 3500. All three scale factors are 1/insertbs, e.g. 0.5 for insertbs
                            // 2, and rotation is 0.
                            ObjectId riserId = megdb.InsertBlock("riser", new Point3d(pa.X, pa.Y, dcRiser[i] * 1000 / blxsz),
                                                                new Scale3d(1 / insertbs, 1 / insertbs, 1 / insertbs), 0, true, hashRiser, blockLayerId);
                            if (riserId == ObjectId.Null)
                            {
                                ed.WriteMessage("\n未找到名为：{0}的图块", "riser");
                                return;
                            }
                            else
                            {
                                // When gcName is not empty, it is stored on the new riser as an
                                // ASCII string under the registered application "PIPETYPE".
                                if (gcName.Length > 0)
                                {
                                    TypedValue pipetypeTv = new TypedValue((int)DxfCode.ExtendedDataRegAppName, "PIPETYPE");
                                    TypedValue pipetypeGcName = new TypedValue((int)DxfCode.ExtendedDataAsciiString, gcName);
                                    TypedValue[] pipetypeTvArray = new TypedValue[] { pipetypeTv, pipetypeGcName };
                                    megdb.AddXData(riserId, "PIPETYPE", pipetypeTvArray);
                                }
                            }
                        }
                        catch
                        {
                            // Any failure while creating a segment stops the remaining segments
                            // and skips the erase below, so the old risers stay alongside the ones
                            // already made.
                            return;
                        }

                    }
                    megdb.EraseSeletion(ocRiserEx);
                }

            }
            catch
            {

            }

        }
        /// <summary>
        /// Variant that also includes elevations d1 and d2 and reuses the existing risers at pa
        /// instead of erasing them. The first segments are written onto existing risers by changing
        /// their elevation attributes, and only further segments get new riser blocks. E.g. d1 0,
        /// d2 6 and one riser 0→3 at pa give 0, 3, 6: the riser keeps 0→3 and a new riser 3→6 is
        /// inserted.
        /// </summary>
        public void InsertRiser(double d1,double d2,Point3d pa, string strGj, ObjectId blockLayerId, double blxsz, double insertbs, string gcName)
        {
            BratetecEditInput bratetecEditInput = new BratetecEditInput();
            BratetecDataBase megdb = new BratetecDataBase();
            Hashtable hashRiser = new Hashtable();
            try
            {
                TypedValue blockname = new TypedValue((int)DxfCode.BlockName, "riser");
                TypedValue[] typedvaluearray = new TypedValue[] { blockname };
                ObjectIdCollection ocRiser = bratetecEditInput.GetSelectionAll(new SelectionFilter(typedvaluearray));
                ObjectIdCollection ocRiserEx = new ObjectIdCollection();
                DoubleCollection dcRiser = new DoubleCollection();
                // d1 and d2 are added as given, so the list is ascending only if d1 is not greater
                // than d2.
                dcRiser.Add(d1);
                dcRiser.Add(d2);
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId oid in ocRiser)
                    {
                        Point3d dropPa = ((BlockReference)trans.GetObject(oid, OpenMode.ForWrite)).Position;
                        double ltop = double.Parse(megdb.GetAtt(oid, "起点标高(M)"));
                        double lbtm = double.Parse(megdb.GetAtt(oid, "终点标高(M)"));
                        if (Math.Abs(dropPa.X - pa.X) <= 0.01 && Math.Abs(dropPa.Y - pa.Y) <= 0.01)
                        {
                            ocRiserEx.Add(oid);
                            if (!dcRiser.Contains(ltop))
                            {
                                bool inserted = false;
                                for (int i = 0; i < dcRiser.Count; i++)
                                {
                                    // Here an elevation within 0.01 of a present value counts as
                                    // already present and is not added, e.g. 3.004 next to 3.0.
                                    // The exact Contains check above only catches identical
                                    // values.
                                    if (Math.Abs(dcRiser[i]-ltop)<=0.01)
                                    {
                                        inserted = true;
                                        i = dcRiser.Count + 1;
                                    }
                                    else if (dcRiser[i] > ltop)
                                    {
                                        dcRiser.Insert(i, ltop);
                                        inserted = true;
                                        i = dcRiser.Count + 1;
                                    }
                                }
                                if (!inserted)
                                {
                                    dcRiser.Add(ltop);
                                }
                            }
                            if (!dcRiser.Contains(lbtm))
                            {
                                bool inserted = false;
                                for (int j = 0; j < dcRiser.Count; j++)
                                {
                                    if(Math.Abs(dcRiser[j] - lbtm) <= 0.01)
                                    {
                                        inserted = true;
                                        j = dcRiser.Count + 1;
                                    }
                                   else  if (dcRiser[j] > lbtm)
                                    {
                                        dcRiser.Insert(j, lbtm);
                                        inserted = true;
                                        j = dcRiser.Count + 1;
                                    }
                                }
                                if (!inserted)
                                {
                                    dcRiser.Add(lbtm);
                                }
                            }

                        }
                    }
                    trans.Commit();
                }


                // Segments are matched to existing risers in selection order: segment i updates
                // ocRiserEx[i] while such a riser exists, and the rest are inserted. Matched
                // risers beyond the segment count keep their values.
                for (int i = 0; i < dcRiser.Count - 1; i++)
                    {
                        // A failure on one segment is swallowed, and the loop goes on with the
                        // next one.
                        try
                        {
                        if (ocRiserEx.Count > i)
                        {
                            // Only the two elevation attributes change; the riser's position and
                            // its diameter attribute are kept.
                            megdb.SetAtt(ocRiserEx[i], "起点标高(M)",dcRiser[i].ToString());
                            megdb.SetAtt(ocRiserEx[i], "终点标高(M)", dcRiser[i + 1].ToString());
                        }
                        else
                        {
                            hashRiser = new Hashtable();
                            hashRiser.Add("起点标高(M)", dcRiser[i]);
                            hashRiser.Add("终点标高(M)", dcRiser[i + 1]);
                            hashRiser.Add("管径(MM)", strGj);
                            // New risers use the same Z, scale and XData rules as in the overload
                            // above.
                            ObjectId riserId = megdb.InsertBlock("riser", new Point3d(pa.X, pa.Y, dcRiser[i] * 1000 / blxsz),
                                                                new Scale3d(1 / insertbs, 1 / insertbs, 1 / insertbs), 0, true, hashRiser, blockLayerId);
                            if (riserId == ObjectId.Null)
                            {
                                ed.WriteMessage("\n未找到名为：{0}的图块", "riser");
                                return;
                            }
                            else
                            {
                                if(gcName.Length > 0)
                                {
                                    TypedValue pipetypeTv = new TypedValue((int)DxfCode.ExtendedDataRegAppName, "PIPETYPE");
                                    TypedValue pipetypeGcName = new TypedValue((int)DxfCode.ExtendedDataAsciiString, gcName);
                                    TypedValue[] pipetypeTvArray = new TypedValue[] { pipetypeTv, pipetypeGcName };
                                    megdb.AddXData(riserId, "PIPETYPE", pipetypeTvArray);
                                }
                            }
                        }
                           
                        }
                        catch
                        {

                        }

                    }
                

            }
            catch
            {

            }

        }

        /// <summary>
        /// 获取某个块参照的集合
        /// </summary>
        /// <param name="blockName">块名</param>
        /// <returns></returns>
        public ObjectIdCollection GetBlockRef(string blockName)
        {
            // Returns the ids of references to the named definition, or an empty collection with a
            // message when GetBlockDef finds no definition. GetBlockReferenceIds(true, true) lists
            // only direct references, not ones reached through nested blocks, and forces the list
            // to be valid.
            using(Transaction trans=db.TransactionManager.StartTransaction())
            {
                ObjectId blockObjId = GetBlockDef(blockName);
                ObjectIdCollection objIdCol = new ObjectIdCollection();
                if(blockObjId==ObjectId.Null)
                {
                    ed.WriteMessage("\n未找到名为：{0}的块定义", blockName);
                    return objIdCol;
                }
                objIdCol=((BlockTableRecord)trans.GetObject(blockObjId,OpenMode.ForRead)).GetBlockReferenceIds(true,true);
                trans.Commit();
                return objIdCol;
            }
        
        
        }

        /// <summary>
        /// Sets every attribute of blkRef whose tag equals tagName exactly (case-sensitive) to
        /// newValue, and returns false when no tag matched. blkRef must already be open from the
        /// caller; its attribute ids are opened in this method's own transaction.
        /// </summary>
        public bool SetAtt(BlockReference blkRef,string tagName,string newValue)
        {
            using(var trans=db.TransactionManager.StartTransaction())
            {
                AttributeCollection attCol = blkRef.AttributeCollection;
                int n = 0;
                foreach(ObjectId attId in attCol)
                {
                    // An attribute that fails to open or update is skipped, and the search goes
                    // on.
                    try
                    {
                        AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);
                        if (attRef.Tag==tagName)
                        {
                            // A matching attribute is upgraded to write only for the change and
                            // then downgraded again. Further attributes with the same tag are
                            // updated too.
                            attRef.UpgradeOpen();
                            attRef.TextString = newValue;
                            attRef.DowngradeOpen();
                            n = 1;
                        }
                    }
                    catch
                    {
                        
                    }
                }
                // With no match nothing was modified, and leaving without Commit lets the disposed
                // transaction end without changes.
                if(n==0)
                {
                    return false;
                }
                trans.Commit();
                return true;
            }
        
        }
        /// <summary>
        /// Same as the overload above, but opens the reference from its id; an id that is not a
        /// block reference prints a message and returns false. Here a failure on one attribute is
        /// not caught and ends the call with an exception.
        /// </summary>
        public bool SetAtt(ObjectId objId1, string tagName, string newValue)
        {
            using(var trans=db.TransactionManager.StartTransaction())
            {
                BlockReference blkRef = trans.GetObject(objId1, OpenMode.ForRead) as BlockReference;
                if(blkRef==null)
                {
                    ed.WriteMessage("\n您选择的不是块");
                    return false;
                }
                AttributeCollection attCol = blkRef.AttributeCollection;
                int n = 0;
                foreach(ObjectId attId in attCol)
                {
                    AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);
                    if(attRef.Tag==tagName)
                    {
                        attRef.UpgradeOpen();
                        attRef.TextString = newValue;
                        attRef.DowngradeOpen();
                        n = 1;
                    }
                }
                if(n==0)
                {
                    return false;
                }
                trans.Commit();
                return true;
            }

        }
        /// <summary>
        /// 获取块的属性值
        /// </summary>
        /// <param name="blkRef">块引用对象</param>
        /// <param name="tagName">属性名</param>
        /// <returns></returns>
        public string GetAtt(BlockReference blkRef,string tagName)
        {
            // Returns the text of the attribute whose tag equals tagName; if several share the
            // tag, the last one in the collection wins. An empty string comes back both when no
            // tag matches and when the value is empty, so callers cannot tell these apart.
            using(var trans=db.TransactionManager.StartTransaction())
            {
                string sAtt = "";
                AttributeCollection attCol = blkRef.AttributeCollection;
                int n = 0;
                foreach(ObjectId attId in attCol)
                {
                    try
                    {
                        AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);
                        if (attRef.Tag == tagName)
                        {
                            sAtt=attRef.TextString;
                            n = 1;
                        }
                    }
                    catch
                    {
                        
                    }
                }
                if(n==0)
                {
                    return "";
                }
                trans.Commit();
                return sAtt;
            }
        
        }

        /// <summary>
        /// Collects all attributes of blkRef into a Hashtable of tag to text. Hashtable.Add throws
        /// on a repeated tag, so a reference with two attributes of the same tag makes this call
        /// fail.
        /// </summary>
        public Hashtable GetAtt(BlockReference blkRef)
        {
            Hashtable hash = new Hashtable();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {             
                foreach (ObjectId attId in blkRef.AttributeCollection)
                {
                    AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);
                    hash.Add(attRef.Tag, attRef.TextString);
                }
                trans.Commit();
                return hash;
            }
        }

        /// <summary>
        /// Id-based form, used by InsertRiser for the elevation attributes. It returns "" with a
        /// message when the id is not a block reference, "" when no tag matches, and otherwise the
        /// last matching text.
        /// </summary>
        public string GetAtt(ObjectId objId1, string tagName)
        {
            using(var trans=db.TransactionManager.StartTransaction())
            {
                BlockReference blkRef = trans.GetObject(objId1, OpenMode.ForWrite) as BlockReference;
                string sAtt = "";
                if(blkRef==null)
                {
                    ed.WriteMessage("\n您选择的不是块");
                    return "";
                }
                AttributeCollection attCol = blkRef.AttributeCollection;
                int n = 0;
                foreach(ObjectId attId in attCol)
                {
                    AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);
                    if(attRef.Tag==tagName)
                    {
                        sAtt = attRef.TextString;
                        n = 1;
                    }
                }
                if(n==0)
                {
                    return "";
                }
                trans.Commit();
                return sAtt;
            }
        }

    }
}
