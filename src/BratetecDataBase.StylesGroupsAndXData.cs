/*
 * Wraps common AutoCAD database tasks for the working drawing: reading a picked text's style,
 * creating and looking up dimension styles, building and editing named groups, and attaching or
 * reading XData, Xrecords in entity extension dictionaries, and entries of the named objects
 * dictionary. Every method starts its own transaction on the db field, and a return taken before
 * Commit lets disposal abort that transaction, which is how a failed group creation leaves no new
 * dictionary entry behind. GetGroupIds, EraseGroup, ClearGroup and RemoveFromGroup resolve names
 * through GetGroup, and the collection overloads of AddXData and CreateXrecord loop over the
 * single-entity versions. AddXrecordinDictionary writes only under a key that already exists, so
 * GetNamedDictionary has to create that key first. Failures are reported on the command line
 * through ed and returned as ObjectId.Null, null or false.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace PrilaRen
{

    public partial class BratetecDataBase
    {

        //DbObject数据库对象是AutoCAD数据库单元的基类
        //DatabaseServices定义了所有实体对象必须源自的基类DBObject
        //任何继承这个类的对象基本上都是一个数据库对象
        Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;//当前图形数据库
        /// <summary>
        /// Both fields are filled when an instance is constructed, so an instance stays tied to the
        /// database and editor of whichever document was active at that moment, even if the user
        /// switches drawings later.
        /// </summary>
        Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

        #region 关键文件操作
        /// <summary>
        /// 获取指定文字的文字样式，并定义为当前文字样式
        /// </summary>
        /// <param name="is_Textstyle">是否定义为当前文字</param>
        /// <returns></returns>
        public ObjectId GetTextStyle(bool is_Textstyle)//文字的实体数据对象
        {
            // Holds the picked entity's id first and is then overwritten with the id of that
            // entity's text style, which is what the method returns.
            ObjectId textstyle;  //实体数据对象
            PromptEntityOptions peo = new PromptEntityOptions("请选择文字");
            // The true argument requests an exact class match, so only DBText and MText entities
            // can be picked, and not classes derived from them.
            peo.AddAllowedClass(typeof(DBText), true);
            peo.AddAllowedClass(typeof(MText), true);
            PromptEntityResult per = ed.GetEntity(peo);

            // Cancelling or picking nothing gives a status other than OK, and the method then
            // returns ObjectId.Null without opening any transaction.
            if (per.Status == PromptStatus.OK)
            {
                textstyle = per.ObjectId;
            }
            else
            {
                ed.WriteMessage("\n没选中文字");
                textstyle = ObjectId.Null;
                return textstyle;
            }
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                TextStyleTable tst = (TextStyleTable)ts.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                Entity ent = (Entity)ts.GetObject(textstyle, OpenMode.ForRead);
                // The runtime type name is compared as a string; anything that is not DBText is
                // cast to MText, which relies on the prompt having already restricted the pick to
                // these two classes.
                if (ent.GetType().Name.ToString() == "DBText")
                {
                    textstyle = ((DBText)ent).TextStyleId;//实体的文字样式对象的实体数据对象
                }
                else
                {
                    textstyle = ((MText)ent).TextStyleId;//实体的文字样式对象的实体数据对象
                }
                // When the flag is set, the picked style becomes the drawing's current text style,
                // so text created later uses it.
                if (is_Textstyle)
                {
                    db.Textstyle = textstyle;
                }
                // Returns inside the using block without Commit; the transaction was only used to
                // read the entity.
                return textstyle;
            }
        }

        /// <summary>
        /// 创建指定名称的尺寸样式
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="is_Dimstyle"></param>
        /// <returns></returns>
        public ObjectId CreateDimStyle(string styleName, bool is_Dimstyle)
        {
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {

                // Opened for write up front because the style may need to be added; when the name
                // already exists, nothing is written.
                DimStyleTable dimTable = (DimStyleTable)acTrans.GetObject(db.DimStyleTableId, OpenMode.ForWrite);

                ObjectId dimId;
                // An existing style is reused rather than duplicated, so calling this twice with
                // the same name returns the same id both times and prints a notice the second
                // time.
                if (dimTable.Has(styleName))
                {
                    ed.WriteMessage("\n已存在名为：{0}的尺寸样式", styleName);
                    dimId = dimTable[styleName];
                }
                else
                {
                    // The new record gets only a name, so every dimension variable keeps the
                    // default value a fresh DimStyleTableRecord has.
                    DimStyleTableRecord dimTableRecord = new DimStyleTableRecord();
                    dimTableRecord.Name = styleName;
                    dimId = dimTable.Add(dimTableRecord);
                    // A newly created object has to be registered with the transaction after it is
                    // added to the table, or it would not be committed along with it.
                    acTrans.AddNewlyCreatedDBObject(dimTableRecord, true);
                }

                if (is_Dimstyle)
                {
                    // Makes the style the drawing's current dimension style; this happens for both
                    // a reused and a newly created style.
                    db.Dimstyle = dimId;
                }

                acTrans.Commit();

                return dimId;
            }

        }

        /// <summary>
        /// 获取指定名称的尺寸样式
        /// </summary>
        public ObjectId GetDimStyle(string styleName, bool is_Dimstyle)
        {
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                // Read-only lookup: a missing name returns ObjectId.Null with a message, and
                // db.Dimstyle changes only when the style exists and is_Dimstyle is true.
                DimStyleTable dimTable = (DimStyleTable)acTrans.GetObject(db.DimStyleTableId, OpenMode.ForRead);
                ObjectId dimId;
                if (dimTable.Has(styleName))
                {
                    dimId = dimTable[styleName];
                    if (is_Dimstyle)
                    {
                        db.Dimstyle = dimId;
                    }
                }
                else
                {
                    ed.WriteMessage("\n不存在名字为：{0}的尺寸样式", styleName);
                    dimId = ObjectId.Null;
                }
                return dimId;
            }
        }

        /// <summary>
        /// 创建指定名称的组
        /// </summary>
        public ObjectId CreateGroup(string groupName, bool is_AllSelect, bool is_new)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // A default ObjectId equals ObjectId.Null, so the null test below tells whether
                // the lookup found a group.
                ObjectId groupId = new ObjectId();
                DBDictionary groupDict = (DBDictionary)ts.GetObject(db.GroupDictionaryId, OpenMode.ForWrite);
                try
                {
                    // Looking up a missing key raises an exception; the empty catch swallows it,
                    // so groupId stays Null and the method goes on to create the group.
                    groupId = groupDict.GetAt(groupName);
                }
                catch { }

                if (groupId != ObjectId.Null)
                {
                    // With is_new set, an existing name counts as a conflict and nothing is
                    // changed; without it, the user's selection is appended to the existing group.
                    if (is_new)
                    {
                        ed.WriteMessage("\n已存在名为：{0}的组名", groupName);
                        return ObjectId.Null;
                    }
                    Group group = (Group)ts.GetObject(groupId, OpenMode.ForWrite);
                    BratetecEditInput mei = new BratetecEditInput();
                    // The user is prompted while the transaction is still open; an empty selection
                    // returns before Commit, so nothing is saved.
                    ObjectIdCollection objIdCol = mei.GetSelection("\n请选择要加入组的实体");
                    if (objIdCol.Count == 0)
                    {
                        ed.WriteMessage("\n未能选中实体");
                        return ObjectId.Null;
                    }
                    group.Append(objIdCol);
                }
                else
                {
                    // The group name and is_AllSelect are passed to the Group constructor.
                    Group group1 = new Group(groupName, is_AllSelect);
                    // The group enters the dictionary before the selection prompt; if the
                    // selection then comes back empty, the early return skips Commit and disposal
                    // aborts the transaction, which removes this entry again.
                    groupId = groupDict.SetAt(groupName, group1);
                    BratetecEditInput mei = new BratetecEditInput();
                    ObjectIdCollection objIdCol1 = mei.GetSelection("\n请选择要加入组的实体");
                    if (objIdCol1.Count == 0)
                    {
                        ed.WriteMessage("\n未能选中实体");
                        return ObjectId.Null;
                    }
                    group1.Append(objIdCol1);
                    // Registers the new group with the transaction so it is saved by the Commit
                    // below.
                    ts.AddNewlyCreatedDBObject(group1, true);
                }

                ts.Commit();

                // Returns the id of the existing group or of the new one; callers get
                // ObjectId.Null on a name conflict with is_new or on an empty selection.
                return groupId;
            }
        }

        /// <summary>
        /// 创建指定名称的组
        /// </summary>
        public ObjectId CreateGroup(string groupName, bool is_AllSelect, bool is_new, SelectionFilter selFilter)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                ObjectId groupId = new ObjectId();
                DBDictionary groupDict = (DBDictionary)ts.GetObject(db.GroupDictionaryId, OpenMode.ForWrite);
                try
                {
                    groupId = groupDict.GetAt(groupName);
                }
                catch { }

                if (groupId != ObjectId.Null)
                {
                    if (is_new)
                    {
                        ed.WriteMessage("\n已存在名为：{0}的组名", groupName);
                        return ObjectId.Null;
                    }
                    Group group = (Group)ts.GetObject(groupId, OpenMode.ForWrite);
                    BratetecEditInput mei = new BratetecEditInput();
                    // Same flow as the overload above, except the prompt only accepts entities
                    // that pass selFilter, so a filter that excludes everything leads to an empty
                    // collection and a Null result.
                    ObjectIdCollection objIdCol = mei.GetSelection("\n请选择要加入组的实体", selFilter);
                    if (objIdCol.Count == 0)
                    {
                        ed.WriteMessage("\n未能选中实体");
                        return ObjectId.Null;
                    }
                    group.Append(objIdCol);
                }
                else
                {
                    Group group1 = new Group(groupName, is_AllSelect);
                    groupId = groupDict.SetAt(groupName, group1);
                    BratetecEditInput mei = new BratetecEditInput();
                    ObjectIdCollection objIdCol1 = mei.GetSelection("\n请选择要加入组的实体", selFilter);
                    if (objIdCol1.Count == 0)
                    {
                        ed.WriteMessage("\n未能选中实体");
                        return ObjectId.Null;
                    }
                    group1.Append(objIdCol1);
                    ts.AddNewlyCreatedDBObject(group1, true);
                }

                ts.Commit();

                return groupId;
            }
        }

        /// <summary>
        /// 创建指定名称的组
        /// </summary>
        public ObjectId CreateGroup(string groupName, ObjectIdCollection objIdCol, bool is_AllSelect, bool is_new)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                ObjectId groupId = new ObjectId();
                DBDictionary groupDict = (DBDictionary)ts.GetObject(db.GroupDictionaryId, OpenMode.ForWrite);
                try
                {
                    groupId = groupDict.GetAt(groupName);
                }
                catch { }

                if (groupId != ObjectId.Null)
                {
                    if (is_new)
                    {
                        ed.WriteMessage("\n已存在名为：{0}的组名", groupName);
                        return ObjectId.Null;
                    }
                    Group group = (Group)ts.GetObject(groupId, OpenMode.ForWrite);
                    // The caller supplies the ids here instead of a prompt; an empty collection is
                    // still reported with the selection message and gives ObjectId.Null.
                    if (objIdCol.Count == 0)
                    {
                        ed.WriteMessage("\n未能选中实体");
                        return ObjectId.Null;
                    }
                    group.Append(objIdCol);
                }
                else
                {
                    Group group1 = new Group(groupName, is_AllSelect);
                    // As in the prompting overloads, this entry is rolled back when the
                    // empty-collection return below skips Commit.
                    groupId = groupDict.SetAt(groupName, group1);
                    if (objIdCol.Count == 0)
                    {
                        ed.WriteMessage("\n未能选中实体");
                        return ObjectId.Null;
                    }
                    // The caller's ids are appended directly with no check that they refer to
                    // entities in this drawing.
                    group1.Append(objIdCol);
                    ts.AddNewlyCreatedDBObject(group1, true);
                }

                ts.Commit();

                return groupId;
            }
        }

        /// <summary>
        /// 获取指定名称的组实体组
        /// </summary>
        public ObjectId GetGroup(string groupName)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                ObjectId groupId = new ObjectId();

                // Opened read-only, so this method can only find groups, never create them.
                DBDictionary groupDict = (DBDictionary)ts.GetObject(db.GroupDictionaryId, OpenMode.ForRead);
                try
                {
                    // Commit runs only when the lookup succeeds; for a missing name, the exception
                    // skips it and the method returns ObjectId.Null.
                    groupId = groupDict.GetAt(groupName);
                    ts.Commit();
                }
                catch { }

                return groupId;
            }
        }

        /// <summary>
        /// 获取指定名称的组实体数组
        /// </summary>
        public ObjectIdCollection GetGroupIds(string groupName)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                ObjectId groupId = new ObjectId();
                ObjectIdCollection objIdCol = new ObjectIdCollection();
                // GetGroup runs and ends its own transaction before this one reads the group, so
                // the id it returns stays valid here.
                groupId = GetGroup(groupName);
                if (groupId == ObjectId.Null)
                {
                    ed.WriteMessage("\n未找到名为：{0}的组", groupName);
                    // A missing group gives an empty collection rather than null, so callers can
                    // test Count without a null check.
                    return objIdCol;
                }

                Group group = (Group)ts.GetObject(groupId, OpenMode.ForRead);

                // Wraps the group's member ids in a new collection; an existing group with no
                // members gives Count 0 as well.
                objIdCol = new ObjectIdCollection(group.GetAllEntityIds());
                ts.Commit();

                return objIdCol;
            }
        }

        /// <summary>
        /// 删除指定名称的组
        /// </summary>
        public bool EraseGroup(string groupName)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // The name is resolved by GetGroup's separate transaction, then the group is
                // opened for write in this one.
                ObjectId groupId = GetGroup(groupName);
                if (groupId == ObjectId.Null)
                {
                    ed.WriteMessage("\n未找到名为：{0}的组", groupName);
                    return false;
                }
                Group group = (Group)ts.GetObject(groupId, OpenMode.ForWrite);
                // Erases the Group object found by name; the method returns true once Commit has
                // run.
                group.Erase(true);
                ts.Commit();

                return true;
            }
        }

        /// <summary>
        /// 清空指定名称的组
        /// </summary>
        public bool ClearGroup(string groupName)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                ObjectId groupId = GetGroup(groupName);
                if (groupId == ObjectId.Null)
                {
                    ed.WriteMessage("\n未找到名为：{0}的组", groupName);
                    return false;
                }
                Group group = (Group)ts.GetObject(groupId, OpenMode.ForWrite);
                // Removes every entity reference but keeps the group and its name in the
                // dictionary, so it can be refilled later through CreateGroup with is_new false.
                group.Clear();
                ts.Commit();

                return true;
            }
        }

        /// <summary>
        /// 删除指定组中的指定实体
        /// </summary>
        public bool RemoveFromGroup(string groupName, ObjectIdCollection objIdCol)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                ObjectId groupId = GetGroup(groupName);

                if (groupId == ObjectId.Null)
                {
                    ed.WriteMessage("\n未找到名为：{0}的组", groupName);
                    return false;
                }

                Group group = (Group)ts.GetObject(groupId, OpenMode.ForWrite);

                foreach (ObjectId objId in objIdCol)
                {
                    // Each id is opened as an Entity only to run the membership test, so every id
                    // passed in has to refer to an entity.
                    Entity ent = (Entity)ts.GetObject(objId, OpenMode.ForRead);
                    // Ids that are not members are skipped silently, and the method returns true
                    // even if none of them was removed.
                    if (group.Has(ent))
                    {
                        group.Remove(objId);
                    }

                }

                ts.Commit();

                return true;
            }
        }

        /// <summary>
        /// 给指定的实体添加扩展数据
        /// </summary>
        /// <param name="objId">实体的ObjectId</param>
        /// <param name="RegAppName">扩展数据的类型名</param>
        /// <param name="tv">TypedValue数组</param>
        public void AddXData(ObjectId objId, string RegAppName, TypedValue[] tv)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // An XData application name has to be registered in the RegAppTable before XData
                // under that name can be attached, so a missing name is registered first.
                RegAppTable regTable = (RegAppTable)ts.GetObject(db.RegAppTableId, OpenMode.ForWrite);
                if (!regTable.Has(RegAppName))
                {
                    RegAppTableRecord regTableRecord = new RegAppTableRecord();
                    regTableRecord.Name = RegAppName;
                    regTable.Add(regTableRecord);
                    ts.AddNewlyCreatedDBObject(regTableRecord, true);
                }

                ResultBuffer resBuf = new ResultBuffer();
                // The buffer starts with the registered application name under the
                // ExtendedDataRegAppName code; the caller's values follow in their array order.
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, RegAppName));
                foreach (TypedValue typedValue in tv)
                {
                    resBuf.Add(typedValue);
                }

                Entity ent = (Entity)ts.GetObject(objId, OpenMode.ForWrite);
                // Assigning XData this way replaces the entity's existing data for this
                // application name with the new buffer.
                ent.XData = resBuf;
                ts.Commit();
            }
        }

        /// <summary>
        /// 给集合里的实体添加扩展数据
        /// </summary>
        /// <param name="objIdCol">实体的ObjectId集合</param>
        /// <param name="RegAppName">扩展数据的类型名</param>
        /// <param name="tv">TypedValue数组</param>
        public void AddXData(ObjectIdCollection objIdCol, string RegAppName, TypedValue[] tv)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // Each AddXData call below starts its own transaction, nested inside this outer
                // one, and the outer Commit finishes the work for the whole collection.
                foreach (ObjectId objId in objIdCol)
                {
                    AddXData(objId, RegAppName, tv);
                }
                ts.Commit();
            }
        }
        /// <summary>
        /// 获取实体的扩展数据
        /// </summary>
        /// <param name="objId">实体的ObjectId</param>
        /// <param name="RegAppName">扩展数据的类型名</param>
        /// <returns></returns>
        public ResultBuffer GetXData(ObjectId objId, string RegAppName)
        {
            ArrayList al = new ArrayList();
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                Entity ent = (Entity)ts.GetObject(objId, OpenMode.ForRead);
                // Returns only the data stored under RegAppName; for an entity with no data for
                // that name, the result is null.
                ResultBuffer resBuf = ent.GetXDataForApplication(RegAppName);
                ts.Commit();
                return resBuf;

            }
        }
        /// <summary>
        /// 根据指定的TypeCode获取扩展数据的值
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="RegAppName"></param>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public object GetXData(ObjectId objId, string RegAppName, int typeCode)
        {
            ArrayList al = new ArrayList();
            object val = null;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                Entity ent = (Entity)ts.GetObject(objId, OpenMode.ForRead);
                ResultBuffer resBuf = ent.GetXDataForApplication(RegAppName);
                // Returns null as soon as the entity has no data for this application.
                if (resBuf == null) return null;

                // Every entry is checked and a later match overwrites an earlier one, so the last
                // value with the code wins; for example, entries (1000,"a") and (1000,"b") with
                // typeCode 1000 give "b".
                foreach (TypedValue tv in resBuf)
                {
                    if (tv.TypeCode == typeCode)
                    {
                        val = tv.Value;
                    }
                }
                // A buffer with no entry of that code returns null, exactly as missing data does.
                if (val == null) return null;
                ts.Commit();
                return val;
            }
        }
        /// <summary>
        /// 添加Xrecord
        /// </summary>
        /// <param name="objId">添加扩展记录的实体的ObjectId</param>
        /// <param name="XrecordName">扩展记录的名字</param>
        /// <param name="tv">添加的扩展扩展记录内容</param>
        /// <returns></returns>
        public bool CreateXrecord(ObjectId objId, string XrecordName, TypedValue[] tv)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // The Xrecord and its data are built in memory first; if the name turns out to be
                // taken, the record is never added to the database.
                Xrecord xRecord = new Xrecord();

                ResultBuffer resBuf = new ResultBuffer();
                foreach (TypedValue typedValue in tv)
                {
                    resBuf.Add(typedValue);
                }
                xRecord.Data = resBuf;

                Entity ent = (Entity)ts.GetObject(objId, OpenMode.ForWrite);
                ObjectId extDict = ent.ExtensionDictionary;
                //获取实体的扩展字典，如果实体开始没有在该实体的扩展记录中创建一个字典
                if (extDict != ObjectId.Null && ((DBDictionary)ts.GetObject(extDict, OpenMode.ForRead)).Contains(XrecordName))
                {
                    ed.WriteMessage("\n此实体已存在扩展记录");
                    return false;
                }
                // The entity is open for write here, which creating an extension dictionary
                // requires.
                if (extDict == ObjectId.Null) ent.CreateExtensionDictionary();
                // Read again because extDict still holds the Null id when the dictionary was only
                // just created.
                extDict = ent.ExtensionDictionary;
                DBDictionary extDictObj = (DBDictionary)ts.GetObject(extDict, OpenMode.ForWrite);
                // Adds the Xrecord under XrecordName in the extension dictionary, and the next
                // line registers it with the transaction so it is saved.
                extDictObj.SetAt(XrecordName, xRecord);//在扩展字典中创建一个Xrecord
                ts.AddNewlyCreatedDBObject(xRecord, true);
                ts.Commit();
                return true;
            }
        }

        /// <summary>
        /// 给集合里的实体添加扩展记录
        /// </summary>
        /// <param name="objIdCol">实体的ObjectId集合</param>
        /// <param name="XrecordName">扩展记录名字</param>
        /// <param name="tv">TypedValue数组</param>
        public void CreateXrecord(ObjectIdCollection objIdCol, string XrecordName, TypedValue[] tv)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId objId in objIdCol)
                {
                    // The bool result of each call is ignored, so entities that already have an
                    // Xrecord with this name are skipped without any notice to the caller.
                    CreateXrecord(objId, XrecordName, tv);
                }
                ts.Commit();
            }
        }
        /// <summary>
        /// 获取实体的扩展记录数据
        /// </summary>
        /// <param name="objId1">实体的ObjectId</param>
        /// <param name="XrecordName">扩展记录的名字</param>
        /// <returns></returns>
        public ResultBuffer GetXrecord(ObjectId objId1, string XrecordName)
        {
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {

                ResultBuffer resBuf = new ResultBuffer();
                // The id has to refer to an entity; its extension dictionary id is Null when no
                // dictionary was ever created for it.
                ObjectId extDict = ((Entity)ts.GetObject(objId1, OpenMode.ForRead)).ExtensionDictionary;
                if (extDict == ObjectId.Null)
                {
                    ed.WriteMessage("\n此实体没有扩展记录");
                    return null;
                }
                DBDictionary dict = (DBDictionary)ts.GetObject(extDict, OpenMode.ForRead);
                // Reuses extDict to hold the Xrecord's id, with Null standing for a missing entry.
                extDict = dict.Contains(XrecordName) ? dict.GetAt(XrecordName) : ObjectId.Null;
                if (extDict == ObjectId.Null)
                {
                    ed.WriteMessage("\n未找到名为：{0}的扩展记录", XrecordName);
                    return null;
                }
                // Returns the Xrecord's whole Data buffer; GetValue can then pull out a single
                // typed value from it.
                resBuf = ((Xrecord)ts.GetObject(extDict, OpenMode.ForRead)).Data;
                ts.Commit();
                return resBuf;
            }
        }

        /// <summary>
        /// 根据指定的TypeCode获取数据的值
        /// </summary>
        /// <param name="ResBuf">数据</param>
        /// <param name="typeCode">TypeCode</param>
        /// <returns></returns>
        public object GetValue(ResultBuffer ResBuf, int typeCode)
        {
            object val = null;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // A null buffer, as the GetXrecord overloads return for missing data, gives null.
                if (ResBuf == null) return null;

                // As in GetXData, the last entry with a matching code wins, and no match gives
                // null; the transaction is never used to read any object.
                foreach (TypedValue tv in ResBuf)
                {
                    if (tv.TypeCode == typeCode)
                    {
                        val = tv.Value;
                    }
                }
                if (val == null) return null;
                ts.Commit();
                return val;

            }
        }

        /// <summary>
        /// 获取实体的扩展记录数据
        /// </summary>
        /// <param name="objId1">实体的ObjectId</param>
        /// <param name="XrecordName">扩展记录的名字</param>
        /// <returns></returns>
        public object GetXrecord(ObjectId objId1, string XrecordName, int typeCode)
        {
            object val = new object();
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // Chains the two lookups: GetXrecord finds the record's buffer, with its messages
                // for a missing dictionary or name, and GetValue picks the value out of it.
                ResultBuffer resBuf = GetXrecord(objId1, XrecordName);
                if (resBuf == null) return null;
                val = GetValue(resBuf, typeCode);
                ts.Commit();
                return val;
            }
        }
        /// <summary>
        /// 判断有名字词典ningod是否存在指定的关键字
        /// </summary>
        /// <param name="searchKey">关键字</param>
        /// <returns>返回是否存在关键字</returns>
        public bool is_HasNamedDictionary(string searchKey)
        {
            try
            {
                // Locks the active document before reading the named objects dictionary; an
                // exception anywhere in this method, lock included, gives false.
                using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    // SetFocus is called with the active document window's handle before the
                    // lookup.
                    SetFocus(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Window.Handle);
                    using (Transaction ts = db.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            DBDictionary dic = (DBDictionary)ts.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                            // Tests only the top-level keys of the named objects dictionary, not
                            // entries nested in sub-dictionaries.
                            if (dic.Contains(searchKey))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// 获取有名字词典下的指定关键词的词典
        /// </summary>
        /// <param name="searchKey"></param>
        /// <returns></returns>
        public ObjectId GetNamedDictionary(string searchKey)
        {
            try
            {
                using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    SetFocus(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Window.Handle);
                    // Declared outside the transaction so that the catch below can return whatever
                    // value it held when an exception was thrown.
                    ObjectId objId = ObjectId.Null;
                    using (Transaction ts = db.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            DBDictionary dic = (DBDictionary)ts.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                            if (dic.Contains(searchKey))
                            {
                                // An existing entry's id is returned as it is, whatever kind of
                                // object it refers to.
                                objId = dic.GetAt(searchKey);
                            }
                            else
                            {
                                // A missing key gets a new empty DBDictionary, so calling this
                                // method guarantees the key exists for AddXrecordinDictionary
                                // afterwards.
                                DBDictionary newdic = new DBDictionary();
                                // The named objects dictionary was opened for read, so it is
                                // upgraded to write for SetAt and then downgraded again before
                                // Commit.
                                dic.UpgradeOpen();
                                objId = dic.SetAt(searchKey, newdic);
                                ts.TransactionManager.AddNewlyCreatedDBObject(newdic, true);
                                dic.DowngradeOpen();
                                // Commit runs only in this creation branch; the lookup branch just
                                // reads, so its transaction is disposed without one.
                                ts.Commit();
                            }
                            return objId;
                        }
                        catch
                        {
                            return objId;
                        }
                    }
                }
            }
            catch
            {
                return ObjectId.Null;
            }
        }
        /// <summary>
        /// 在指定有名字词典下添加扩展记录
        /// </summary>
        /// <param name="searchKey">关键字</param>
        /// <param name="rb">扩展记录</param>
        /// <returns></returns>
        public ObjectId AddXrecordinDictionary(string searchKey, ResultBuffer rb)
        {
            try
            {
                using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    SetFocus(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Window.Handle);
                    ObjectId objId = ObjectId.Null;
                    using (Transaction ts = db.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            DBDictionary dic = (DBDictionary)ts.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                            if (dic.Contains(searchKey))
                            {
                                // Only an existing key is written to: a missing key returns
                                // ObjectId.Null and creates nothing, so GetNamedDictionary has to
                                // run first.
                                objId = dic.GetAt(searchKey);
                                // The entry under searchKey is cast to DBDictionary; if it is
                                // another kind of object, the cast throws and the catch returns
                                // objId.
                                DBDictionary newdic = (DBDictionary)ts.GetObject(objId, OpenMode.ForWrite);
                                Xrecord newxr = new Xrecord();
                                newxr.Data = rb;
                                // Every Xrecord goes under the fixed key "bbbb", so each call
                                // replaces the record the previous call stored in the same
                                // dictionary.
                                newdic.SetAt("bbbb", newxr);
                                ts.TransactionManager.AddNewlyCreatedDBObject(newxr, true);
                                ts.Commit();
                            }
                            // Returns the id of the sub-dictionary, not of the new Xrecord.
                            return objId;
                        }
                        catch
                        {
                            return objId;
                        }
                    }
                }
            }
            catch
            {
                return ObjectId.Null;
            }
        }
        #endregion
    }
}
