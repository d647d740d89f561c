/*
 * Works on the drawing database held in db and on the AutoCAD document manager. It reads an
 * Xrecord stored below the named objects dictionary, saves databases through a file dialog or a
 * given path, and opens drawings. It writes selected entities to a new drawing, and builds, looks
 * up and inserts block definitions. The dictionary lookup and the CreateBlock, GetBlockDef,
 * GetBlockDefHashTable and InsertBlock methods each start their own transaction and commit only at
 * the end of their normal path, so an early return disposes the transaction uncommitted and drops
 * anything it added. The copy methods chain a selection, Wblock, and then SaveAs or openDwg, while
 * InsertBlock depends on GetBlockDef to find a definition that CreateBlock or CopyFromOtherDwg
 * placed in the block table.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using	Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PrilaRen
{

    public partial class BratetecDataBase
    {

        /// <summary>
        /// 从Dictionary里获取Xrecord
        /// 主键为searchKey,Xrecord的关键字为bbbb
        /// </summary>
        public ResultBuffer GetXrecordinDictionary(String searchKey)
        {
            // The outer try turns any exception raised outside the transaction, for example when
            // there is no active document, into an empty ResultBuffer instead of letting it reach
            // the caller.
            try
            {

                var doc = Application.DocumentManager.MdiActiveDocument;
                // Locking the active document lets the transaction below write-open objects even
                // when the caller does not already hold the lock; the lock is released when the
                // using block ends.
                using (doc.LockDocument())
                {
                    SetFocus(doc.Window.Handle);
                    // rb starts empty so every exit returns a usable buffer: empty when the key is
                    // absent or a lookup fails, the Xrecord data otherwise.
                    ResultBuffer rb = new ResultBuffer();
                    ObjectId entId = ObjectId.Null;

                    using (var tran = db.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            DBDictionary nod = (DBDictionary)tran.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                            // The path is two levels deep: searchKey in the named objects
                            // dictionary, then "bbbb" inside the sub-dictionary found there.
                            // Example: searchKey "X" leads to NOD["X"], then to ["bbbb"], then to
                            // that Xrecord's Data.
                            if (nod.Contains(searchKey))
                            {
                                entId = nod.GetAt(searchKey);
                                // If the entry under searchKey is not a DBDictionary the cast
                                // throws, and the inner catch returns the still-empty buffer.
                                DBDictionary pDBDictionary = (DBDictionary)tran.GetObject(entId, OpenMode.ForWrite);
                                // GetAt throws when the sub-dictionary has no "bbbb" entry; that
                                // case also ends in the inner catch.
                                ObjectId xrecordKeyID = pDBDictionary.GetAt("bbbb");
                                rb = ((Xrecord)tran.GetObject(xrecordKeyID, OpenMode.ForRead)).Data;
                                // Commit sits only in the found branch; when the key is missing
                                // the transaction is disposed uncommitted, which loses nothing
                                // because nothing was changed.
                                tran.Commit();
                            }
                            return rb;
                        }
                        catch
                        {
                            // rb is reassigned only by the final Data read, so whatever failed
                            // before that point leaves it empty here.
                            return rb;
                        }
                    }
                }
            }
            catch
            {
                return new ResultBuffer();
            }

        }

        /// <summary>
        /// 另存为
        /// </summary>
        public bool SaveAs()
        {
            // Asks for a target name through the save dialog with .dwg and .dxf filters; a
            // cancelled or failed prompt prints a message and returns false without writing
            // anything.
            PromptSaveFileOptions opt =
                new PromptSaveFileOptions("\n请输入存盘文件名:");
            opt.Filter = "图形(*.dwg)|*.dwg|图形(*.dxf)|*.dxf";
            opt.FilterIndex = 0;
            opt.DialogCaption = "图形另存为";
            PromptFileNameResult res = ed.GetFileNameForSave(opt);

            if (res.Status != PromptStatus.OK)
            {
                ed.WriteMessage("\n未正确选取文件");
                return false;
            }
            string saveasFile = res.StringResult;
            // Writes db in the current DWG version to the chosen path; exceptions from SaveAs are
            // not caught and reach the caller.
            db.SaveAs(saveasFile, DwgVersion.Current);
            return true;
        }

        /// <summary>
        /// Same flow as SaveAs(), but it writes the given database, which lets copyEntitesToFile
        /// save a Wblock result rather than db.
        /// </summary>
        public bool SaveAs(Database db1)
        {
            PromptSaveFileOptions opt =
                new PromptSaveFileOptions("\n请输入存盘文件名:");
            opt.Filter = "图形(*.dwg)|*.dwg|图形(*.dxf)|*.dxf";
            opt.FilterIndex = 0;
            opt.DialogCaption = "图形另存为";
            PromptFileNameResult res = ed.GetFileNameForSave(opt);

            if (res.Status != PromptStatus.OK)
            {
                ed.WriteMessage("\n未正确选取文件");
                return false;
            }
            string saveasFile = res.StringResult;
            db1.SaveAs(saveasFile, DwgVersion.Current);
            return true;
        }

        /// <summary>
        /// 另存为
        /// </summary>
        public void SaveAs(string fileName)
        {
            // Writes db straight to fileName with no prompt; any failure reaches the caller.
            db.SaveAs(fileName, DwgVersion.Current);
        }

        /// <summary>
        /// 另存为
        /// </summary>
        public void SaveAs(Database db1, string fileName)
        {
            // Writes the caller-supplied database to fileName with no prompt.
            db1.SaveAs(fileName, DwgVersion.Current);
        }
        /// <summary>
        /// 打开dwg文件
        /// </summary>
        public bool openDwg(bool is_ReadOnly)
        {
            // Asks for a drawing, opens it through the document manager with is_ReadOnly, then
            // makes it the active document; it returns false only when the prompt status is not
            // OK.
            PromptOpenFileOptions opt =
                new PromptOpenFileOptions("\n请输入文件名:");
            opt.Filter = "图形(*.dwg)|*.dwg|图形(*.dxf)|*.dxf";
            opt.FilterIndex = 0;
            opt.DialogCaption = "图形另存为";
            PromptFileNameResult res = ed.GetFileNameForOpen(opt);
            if (res.Status != PromptStatus.OK)
            {
                ed.WriteMessage("\n未正确选取文件");
                return false;
            }
            DocumentCollection docs = Application.DocumentManager;
            string file = res.StringResult;
            Document acDoc = docs.Open(file, is_ReadOnly);
            docs.MdiActiveDocument = acDoc;

            return true;
        }
        /// <summary>
        /// Opens without a prompt and activates the document; copyEntitesToDwg uses it to show the
        /// file it has just written.
        /// </summary>
        public void openDwg(string fileName, bool is_ReadOnly)
        {
            DocumentCollection docs = Application.DocumentManager;
            Document acDoc = docs.Open(fileName, is_ReadOnly);
            docs.MdiActiveDocument = acDoc;
        }

        /// <summary>
        /// The user selects entities; Wblock copies them into a new database, which
        /// SaveAs(Database) then writes through the file dialog. Returns false for an empty
        /// selection or a cancelled save.
        /// </summary>
        public bool copyEntitesToFile()
        {
            Database ndb = new Database(false, true);
            BratetecEditInput bratetecEi = new BratetecEditInput();

            ObjectIdCollection objs = bratetecEi.GetSelection("\n请选择要拷贝的实体");
            if (objs.Count == 0)
            {
                ed.WriteMessage("\n没选中物体");
                return false;
            }
            // Wblock builds a fresh database holding the selected entities and the table records
            // they use; Point3d.Origin as base point keeps their coordinates unchanged in that
            // database.
            ndb = db.Wblock(objs, Point3d.Origin);
            if (!SaveAs(ndb))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same as copyEntitesToFile(), with the selection limited by selFilter.
        /// </summary>
        public bool copyEntitesToFile(SelectionFilter selFilter)
        {
            Database ndb = new Database(false, true);
            BratetecEditInput bratetecEi = new BratetecEditInput();

            ObjectIdCollection objs = bratetecEi.GetSelection("\n请选择要拷贝的实体", selFilter);
            if (objs.Count == 0)
            {
                ed.WriteMessage("\n没选中物体");
                return false;
            }
            ndb = db.Wblock(objs, Point3d.Origin);
            if (!SaveAs(ndb))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Like copyEntitesToFile but with no save dialog. It creates a document from the template
        /// name "dff" only to take the name that document receives, discards it, saves the Wblock
        /// database under that name and opens it for editing.
        /// </summary>
        public bool copyEntitesToDwg()
        {
            Database ndb = new Database(false, true);
            DocumentCollection docs = Application.DocumentManager;
            BratetecEditInput bratetecEi = new BratetecEditInput();

            ObjectIdCollection objs = bratetecEi.GetSelection("\n请选择要拷贝的实体");
            if (objs.Count == 0)
            {
                ed.WriteMessage("\n没选中物体");
                return false;
            }
            Document tempDoc = docs.Add("dff");
            ndb = db.Wblock(objs, Point3d.Origin);
            // The name is captured before the temporary document is closed and discarded, then
            // reused as the save path for ndb.
            string s = tempDoc.Name;
            tempDoc.CloseAndDiscard();
            ndb.SaveAs(s, DwgVersion.Current);
            // Opening read-write also makes the saved drawing the active document.
            openDwg(s, false);
            return true;
        }
        /// <summary>
        /// Same as copyEntitesToDwg(), with the selection limited by selFilter.
        /// </summary>
        public bool copyEntitesToDwg(SelectionFilter selFilter)
        {
            Database ndb = new Database(false, true);
            DocumentCollection docs = Application.DocumentManager;
            BratetecEditInput bratetecEi = new BratetecEditInput();

            ObjectIdCollection objs = bratetecEi.GetSelection("\n请选择要拷贝的实体", selFilter);
            if (objs.Count == 0)
            {
                ed.WriteMessage("\n没选中物体");
                return false;
            }
            Document tempDoc = docs.Add("dff");
            ndb = db.Wblock(objs, Point3d.Origin);
            string s = tempDoc.Name;
            tempDoc.CloseAndDiscard();
            ndb.SaveAs(s, DwgVersion.Current);
            openDwg(s, false);
            return true;
        }
        /// <summary>
        /// Adds copies of the given entities to the block definition named blockName and returns
        /// its ObjectId. If the name already exists, is_New true refuses with a message and
        /// ObjectId.Null, and is_New false appends the copies to the existing definition. A new
        /// definition keeps the default origin, so copies keep their drawing coordinates measured
        /// from (0,0,0).
        /// </summary>
        public ObjectId	CreateBlock(ObjectIdCollection objIdCol, string blockName, bool is_New)
        {

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                // The table is opened for write because the new-name branch adds a record to it.
                Autodesk.AutoCAD.DatabaseServices.		BlockTable	blockTable=	(Autodesk.AutoCAD.DatabaseServices.		BlockTable)tran.GetObject( 
                    db.BlockTableId,OpenMode.ForWrite); 
        
                // This record is used only when blockName is absent; the existing-name branch
                // replaces it with the stored record.
                Autodesk.AutoCAD.DatabaseServices.		BlockTableRecord	blockTableRecord=new Autodesk.AutoCAD.DatabaseServices.		BlockTableRecord(); 
                ObjectId objId;
                if (blockTable.Has(blockName))
                {
                    if (is_New)
                    {
                        ed.WriteMessage("\n已存在名为：{0}的块", blockName);
                        // Returning inside the using block disposes the transaction without
                        // commit, so the drawing is left as it was.
                        return ObjectId.Null;
                    }
                    objId = blockTable[blockName];
                    blockTableRecord = (BlockTableRecord)tran.GetObject(objId, OpenMode.ForWrite);
                    foreach (ObjectId entId in objIdCol)
                    {
                        try
                        {
                            // Clone makes an in-memory copy that is not yet in any database, and
                            // the source entity stays in place. If an id is not an Entity, ent
                            // becomes null and AppendEntity throws into the catch.
                            Entity ent = tran.GetObject(entId, OpenMode.ForWrite).Clone() as Entity;
                            blockTableRecord.AppendEntity(ent);
                            // Registering each clone with the transaction makes the transaction
                            // responsible for it, so it is kept on commit and dropped on abort.
                            tran.AddNewlyCreatedDBObject(ent, true);
                        }
                        catch
                        {
                            // One failed copy abandons the whole call: with no commit, clones
                            // already appended, and in the new-name branch the block record
                            // itself, are rolled back.
                            return ObjectId.Null;
                        }
                    }
                }
                else
                {
                    blockTableRecord.Name = blockName;
                    // The record is added to the table and registered first, so the entities below
                    // go into a definition that already belongs to db.
                    objId = blockTable.Add(blockTableRecord);
                    tran.AddNewlyCreatedDBObject(blockTableRecord, true);

                    foreach (ObjectId entId in objIdCol)
                    {
                        try
                        {
                            Entity ent = tran.GetObject(entId, OpenMode.ForWrite).Clone() as Entity;
                            blockTableRecord.AppendEntity(ent);
                            tran.AddNewlyCreatedDBObject(ent, true);
                        }
                        catch
                        {
                            return ObjectId.Null;
                        }
                    }
                }
                // Commit is reached only after every copy succeeded; objId is then the
                // definition's id, whether the definition is new or existing.
                tran.Commit();
                return objId;
            }
        }

        /// <summary>
        /// Loads tuku/&lt;dwgName&gt;.dwg below the folder GetPathNow returns and brings its
        /// content into db as a block definition named dwgName. Example: dwgName "A" reads
        /// &lt;folder&gt;/tuku/A.dwg and creates block "A". Returns false, leaving db untouched,
        /// when the file is missing.
        /// </summary>
        public bool CopyFromOtherDwg(string dwgName)
        {
            // The first false skips building a default drawing, leaving an empty database for
            // ReadDwgFile to fill.
            Database sourceDb = new Database(false, false);
            string sPath = System.IO.Path.Combine(GetPathNow(), "tuku", dwgName + ".dwg");
            if (!System.IO.File.Exists(sPath))
            {
                return false;
            }

            // The file is opened with read sharing, code-page conversion allowed and an empty
            // password.
            sourceDb.ReadDwgFile(sPath, System.IO.FileShare.Read, true, "");
            // CloseInput(true) reads the whole file into memory and releases it, so sourceDb is
            // complete before Insert copies from it.
            sourceDb.CloseInput(true);

            // With preserveSourceDatabase true, Insert copies the source's model space into a
            // block definition named dwgName and leaves sourceDb intact.
            db.Insert(dwgName, sourceDb, true);

            sourceDb.Dispose();

            return true;
        }

        /// <summary>
        /// Same as the first CreateBlock, except the definition's base point is set to pointCrd.
        /// Example: a copy at (100,50,0) with pointCrd (100,0,0) sits at (0,50,0) relative to any
        /// insertion point.
        /// </summary>
        public ObjectId CreateBlock(ObjectIdCollection objIdCol, string blockName, Point3d	pointCrd, bool is_New)
        {

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                Autodesk.AutoCAD.DatabaseServices.BlockTable blockTable = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tran.GetObject(
                    db.BlockTableId, OpenMode.ForWrite);

                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blockTableRecord = new Autodesk.AutoCAD.DatabaseServices.BlockTableRecord();
                ObjectId objId;
                if (blockTable.Has(blockName))
                {
                    if (is_New)
                    {
                        ed.WriteMessage("\n已存在名为：{0}的块", blockName);
                        return ObjectId.Null;
                    }
                    objId = blockTable[blockName];
                    blockTableRecord = (BlockTableRecord)tran.GetObject(objId, OpenMode.ForWrite);
                    foreach (ObjectId entId in objIdCol)
                    {
                        try
                        {
                            Entity ent = tran.GetObject(entId, OpenMode.ForWrite).Clone() as Entity;
                            blockTableRecord.AppendEntity(ent);
                            tran.AddNewlyCreatedDBObject(ent, true);
                            // In the existing-name branch Origin is set inside the loop, so it
                            // changes only when objIdCol holds at least one entity; later passes
                            // assign the same value again.
                            blockTableRecord.Origin = pointCrd;
                        }
                        catch
                        {
                            return ObjectId.Null;
                        }
                    }
                }
                else
                {
                    blockTableRecord.Name = blockName;
                    // The base point is set before the record is added to the table.
                    blockTableRecord.Origin = pointCrd;
                    objId = blockTable.Add(blockTableRecord);
                    tran.AddNewlyCreatedDBObject(blockTableRecord, true);

                    foreach (ObjectId entId in objIdCol)
                    {
                        try
                        {
                            Entity ent = tran.GetObject(entId, OpenMode.ForWrite).Clone() as Entity;
                            blockTableRecord.AppendEntity(ent);
                            tran.AddNewlyCreatedDBObject(ent, true);
                        }
                        catch
                        {
                            return ObjectId.Null;
                        }
                    }
                }
                tran.Commit();
                return objId;
            }
        }

        /// <summary>
        /// After the entity copies, the attribute definitions are appended as they are, not cloned,
        /// so they must be new objects not yet in any database; after commit db owns them.
        /// </summary>
        public ObjectId	CreateBlock(ObjectIdCollection objIdCol, string	blockName, AttributeDefinition[] atts, bool is_New)
        {

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                Autodesk.AutoCAD.DatabaseServices.	BlockTable blockTable=	(Autodesk.AutoCAD.DatabaseServices.	BlockTable)tran.GetObject( 
                    db.BlockTableId,OpenMode.ForWrite); 
        
                Autodesk.AutoCAD.DatabaseServices.	BlockTableRecord	blockTableRecord=new Autodesk.AutoCAD.DatabaseServices.BlockTableRecord(); 
                ObjectId objId;
                if(blockTable.Has(blockName))
                {
                    if(is_New)
                    {
                        ed.WriteMessage("\n已存在名为：{0}的块", blockName);
                        return ObjectId.Null ;
                    }
                    objId=blockTable[blockName];
                     blockTableRecord=(BlockTableRecord)tran.GetObject(objId,OpenMode.ForWrite);
                    foreach (ObjectId entId in objIdCol)
                    {
                        try
                        {
                            Entity ent = tran.GetObject(entId, OpenMode.ForWrite).Clone() as Entity;
                            blockTableRecord.AppendEntity(ent);
                            tran.AddNewlyCreatedDBObject(ent, true);
                        }
                        catch
                        {
                            return ObjectId.Null;
                        }
                    }
                    // This loop runs only after all entity copies succeeded. A null atts or a
                    // failure here throws before commit, so nothing from the call is kept.
                    foreach (AttributeDefinition att in atts)
                    {
                        blockTableRecord.AppendEntity(att);
                        tran.AddNewlyCreatedDBObject(att, true);
                    }
                }
                else
                {
                    blockTableRecord.Name = blockName;
                    objId = blockTable.Add(blockTableRecord);
                    tran.AddNewlyCreatedDBObject(blockTableRecord, true);

                    foreach (ObjectId entId in objIdCol)
                    {
                        try
                        {
                            Entity ent = tran.GetObject(entId, OpenMode.ForWrite).Clone() as Entity;
                            blockTableRecord.AppendEntity(ent);
                            tran.AddNewlyCreatedDBObject(ent, true);
                        }
                        catch
                        {
                            return ObjectId.Null;
                        }
                    }
                    foreach (AttributeDefinition att in atts)
                    {
                        blockTableRecord.AppendEntity(att);
                        tran.AddNewlyCreatedDBObject(att, true);
                    }
                }
                tran.Commit();
                return objId;
            }
        }

        /// <summary>
        /// Combines both variants: pointCrd becomes the base point and the attribute definitions
        /// are appended after the copies, under the same rules for existing names, failures and
        /// ownership.
        /// </summary>
        public ObjectId	CreateBlock(ObjectIdCollection objIdCol, string	blockName, AttributeDefinition[] atts, Point3d pointCrd, bool is_New)
        {

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                Autodesk.AutoCAD.DatabaseServices.	BlockTable blockTable=	(Autodesk.AutoCAD.DatabaseServices.	BlockTable)tran.GetObject( 
                    db.BlockTableId,OpenMode.ForWrite); 
        
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blockTableRecord = new Autodesk.AutoCAD.DatabaseServices.BlockTableRecord(); 
                ObjectId objId;
                if (blockTable.Has(blockName))
                {
                    if (is_New)
                    {
                        ed.WriteMessage("\n已存在名为：{0}的块", blockName);
                        return ObjectId.Null;
                    }
                    objId = blockTable[blockName];
                    blockTableRecord = (BlockTableRecord)tran.GetObject(objId, OpenMode.ForWrite);
                    foreach (ObjectId entId in objIdCol)
                    {
                        try
                        {
                            Entity ent = tran.GetObject(entId, OpenMode.ForWrite).Clone() as Entity;
                            blockTableRecord.AppendEntity(ent);
                            tran.AddNewlyCreatedDBObject(ent, true);
                            // As in the pointCrd overload, the base point of an existing
                            // definition changes only if at least one entity is copied.
                            blockTableRecord.Origin = pointCrd;
                        }
                        catch
                        {
                            return ObjectId.Null;
                        }
                    }
                    foreach (AttributeDefinition att in atts)
                    {
                        blockTableRecord.AppendEntity(att);
                        tran.AddNewlyCreatedDBObject(att, true);
                    }
                }
                else
                {
                    blockTableRecord.Name = blockName;
                    // The base point is set before the record joins the table, and attribute
                    // definitions follow the entity copies.
                    blockTableRecord.Origin = pointCrd;


                        objId = blockTable.Add(blockTableRecord);
                        tran.AddNewlyCreatedDBObject(blockTableRecord, true);

                        foreach (ObjectId entId in objIdCol)
                        {
                            try
                            {
                                Entity ent = tran.GetObject(entId, OpenMode.ForWrite).Clone() as Entity;
                                blockTableRecord.AppendEntity(ent);
                                tran.AddNewlyCreatedDBObject(ent, true);
                            }
                            catch
                            {
                                return ObjectId.Null;
                            }
                        }
                        foreach (AttributeDefinition att in atts)
                        {
                            blockTableRecord.AppendEntity(att);
                            tran.AddNewlyCreatedDBObject(att, true);
                        }
                    
                }
                tran.Commit();
                return objId;
            }
        }
        /// <summary>
        /// Returns the id of the definition named blockName, or ObjectId.Null when there is none;
        /// both InsertBlock overloads test for that Null.
        /// </summary>
        public ObjectId GetBlockDef(string blockName)
        {

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                Autodesk.AutoCAD.DatabaseServices.BlockTable blockTable = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tran.GetObject(
                    db.BlockTableId, OpenMode.ForRead);

                if (!blockTable.Has(blockName))
                {
                    // Leaving without commit is harmless here since the table was only read.
                    return ObjectId.Null; ;
                }
                ObjectId objId = blockTable[blockName];
                tran.Commit();
                return objId;
            }
        }

        /// <summary>
        /// Maps each attribute definition tag in the named block to its default text. Example: a
        /// definition holding tag NO with text "1" gives {NO: "1"}. A missing block, or one without
        /// attribute definitions, gives an empty table.
        /// </summary>
        public System.Collections.Hashtable	GetBlockDefHashTable(string blockName)
        {
            System.Collections.Hashtable	ht=new System.Collections.Hashtable(); 

             using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                Autodesk.AutoCAD.DatabaseServices. BlockTable blockTable=	(Autodesk.AutoCAD.DatabaseServices. BlockTable)tran.GetObject( 
                    db.BlockTableId,OpenMode.ForRead); 
        
                if(!blockTable.Has(blockName))
                { 
                    return ht ; 
                } 
				 
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blockTableRecord=(BlockTableRecord)tran.GetObject
			   (blockTable[blockName],OpenMode.ForRead); 
				 
                if(!blockTableRecord.HasAttributeDefinitions)
                { 
                    return ht; 
                } 

                Autodesk.AutoCAD.DatabaseServices.BlockTableRecordEnumerator iter = blockTableRecord.GetEnumerator(); 
                while(iter.MoveNext())
                { 
                    DBObject dbObj=tran.GetObject(iter.Current,OpenMode.ForRead); 
                    // The runtime type name is compared in upper case, so only objects whose class
                    // is exactly AttributeDefinition are collected.
                    if(dbObj.GetType().Name.ToUpper()=="ATTRIBUTEDEFINITION")
                    { 
                        AttributeDefinition att=(AttributeDefinition)dbObj; 
                        // Hashtable.Add throws ArgumentException on a repeated tag; the exception
                        // leaves the transaction uncommitted and reaches the caller.
                        ht.Add(att.Tag,att.TextString); 
                    } 
                } 
                tran.Commit(); 
                return	ht; 
            } 
        } 

        /// <summary>
        /// Same mapping, read from a definition given by id; blkDefId must refer to a
        /// BlockTableRecord or the cast throws.
        /// </summary>
        public System.Collections.Hashtable	GetBlockDefHashTable(ObjectId blkDefId)
        {
             System.Collections.Hashtable	ht=new System.Collections.Hashtable(); 
 

             using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                BlockTableRecord blockTableRecord = (BlockTableRecord)tran.GetObject(blkDefId, OpenMode.ForRead);

            if(!blockTableRecord.HasAttributeDefinitions)
            { 
                return ht; 
            } 
				 
            Autodesk.AutoCAD.DatabaseServices.BlockTableRecordEnumerator iter = blockTableRecord.GetEnumerator(); 
            while(iter.MoveNext())
            { 
                DBObject dbObj=tran.GetObject(iter.Current,OpenMode.ForRead); 
                if(dbObj.GetType().Name.ToUpper()=="ATTRIBUTEDEFINITION")
                { 
                    AttributeDefinition att=(AttributeDefinition)dbObj; 
                    ht.Add(att.Tag,att.TextString); 
                } 
            } 
            tran.Commit(); 
            return	ht; 
             }
        }
        /// <summary>
        /// 插入图块
        /// </summary>
        /// <param name="blockName">图块块定义名称</param>
        /// <param name="pointCrd">插入点坐标</param>
        /// <param name="scale3">插入比例</param>
        /// <param name="angle">插入角度，is_jd为true时传角度值，否则传弧度值</param>
        public ObjectId	InsertBlock(string blockName, Point3d pointCrd, Scale3d scale3, double angle, bool is_jd)
        {
            // Looks up the definition, builds a reference at pointCrd with scale3 and millimetre
            // block units, rotates it and adds it through AppendEntity. Returns ObjectId.Null with
            // a message when no definition named blockName exists.
            using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                // GetBlockDef starts a second transaction nested inside this one; it only reads
                // the block table.
                ObjectId blkDefId = GetBlockDef(blockName);
                if (blkDefId == ObjectId.Null)
                {
                    ed.WriteMessage("\n未找到名为：{0}的块定义", blockName);
                    return ObjectId.Null;
                }
                BlockReference blkRef = new BlockReference(pointCrd, blkDefId);
                blkRef.Position = pointCrd;
                blkRef.ScaleFactors = scale3;
                blkRef.BlockUnit = UnitsValue.Millimeters;
                if (is_jd)
                {
                    // Rotation takes radians, so a degree value is passed through dtohd first; per
                    // the summary, angle 90 with is_jd true becomes about 1.5708.
                    angle = dtohd(angle);
                }
                blkRef.Rotation = angle;
                // blkDefId is reused to hold what AppendEntity returns, so the method returns that
                // id, not the definition's.
                blkDefId = this.AppendEntity(blkRef);
                tran.Commit();
                return blkDefId;

            }
        }

        /// <summary>
        /// Same as the previous overload, and it also puts the reference on the layer given by
        /// blockLayerId before appending it.
        /// </summary>
        public ObjectId InsertBlock(string blockName, Point3d pointCrd, Scale3d scale3, double angle, bool is_jd, ObjectId blockLayerId)
        {
            using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                ObjectId blkDefId = GetBlockDef(blockName);
                if (blkDefId == ObjectId.Null)
                {
                    ed.WriteMessage("\n未找到名为：{0}的块定义", blockName);
                    return ObjectId.Null;
                }
                BlockReference blkRef = new BlockReference(pointCrd, blkDefId);
                blkRef.Position = pointCrd;
                blkRef.ScaleFactors = scale3;
                blkRef.BlockUnit = UnitsValue.Millimeters;
                if (is_jd)
                {
                    angle = dtohd(angle);
                }
                blkRef.Rotation = angle;
                // The layer is set before AppendEntity, so the reference is on that layer as soon
                // as it is added.
                blkRef.LayerId = blockLayerId;
                blkDefId = this.AppendEntity(blkRef);
                tran.Commit();
                return blkDefId;
            }
        }

    }
}
