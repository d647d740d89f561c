// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices.Database), written for PrilaRen's callers; not AutoCAD.
// An in-memory drawing: unique ids and handles, the symbol tables, the named objects dictionary with the group dictionary.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion { Current = 0 }

    public partial class Database : IDisposable
    {
        long nextHandle = 1;
        internal readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        readonly TransactionManager transactionManager;

        /// <summary>
        /// noDocument is not read in this stub; AutoCAD uses it to decide whether the new database
        /// belongs to the current document.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            transactionManager = new TransactionManager(this);
            var named = new DBDictionary();
            AddObject(named, ObjectId.Null);
            NamedObjectsDictionaryId = named.ObjectId;
            var groups = new DBDictionary();
            // Only ACAD_GROUP is put in the named objects dictionary here; AutoCAD's also holds
            // entries such as ACAD_LAYOUT and ACAD_MLINESTYLE.
            named.SetAt("ACAD_GROUP", groups);
            GroupDictionaryId = groups.ObjectId;

            BlockTableId = AddTable(new BlockTable());
            LayerTableId = AddTable(new LayerTable());
            TextStyleTableId = AddTable(new TextStyleTable());
            DimStyleTableId = AddTable(new DimStyleTable());
            ViewTableId = AddTable(new ViewTable());
            UcsTableId = AddTable(new UcsTable());
            RegAppTableId = AddTable(new RegAppTable());
            LinetypeTableId = AddTable(new LinetypeTable());
            ViewportTableId = AddTable(new ViewportTable());
            if (!buildDefaultDrawing) return;
            BuildDefaults();
        }

        void BuildDefaults()
        {
            var bt = (BlockTable)BlockTableId.Target;
            var model = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            bt.Add(model);
            bt.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            CurrentSpaceId = model.ObjectId;
            var lt = (LinetypeTable)LinetypeTableId.Target;
            lt.Add(new LinetypeTableRecord { Name = "ByBlock" });
            lt.Add(new LinetypeTableRecord { Name = "ByLayer" });
            var continuous = new LinetypeTableRecord { Name = "Continuous" };
            lt.Add(continuous);
            var layer0 = new LayerTableRecord { Name = "0", LinetypeObjectId = continuous.ObjectId };
            Clayer = ((LayerTable)LayerTableId.Target).Add(layer0);
            Textstyle = ((TextStyleTable)TextStyleTableId.Target).Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt" });
            Dimstyle = ((DimStyleTable)DimStyleTableId.Target).Add(new DimStyleTableRecord { Name = "Standard" });
            ((RegAppTable)RegAppTableId.Target).Add(new RegAppTableRecord { Name = "ACAD" });
            var active = new ViewportTableRecord { Name = "*Active" };
            CurrentViewportTableRecordId = ((ViewportTable)ViewportTableId.Target).Add(active);
        }

        ObjectId AddTable(SymbolTable table)
        {
            AddObject(table, ObjectId.Null);
            return table.ObjectId;
        }

        // Gives an object its id and handle in this database.
        internal ObjectId AddObject(DBObject obj, ObjectId owner)
        {
            if (obj.db != null) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "object already in a database");
            obj.db = this;
            obj.handle = nextHandle++;
            obj.OwnerId = owner;
            objects[obj.handle] = obj;
            return obj.ObjectId;
        }

        public TransactionManager TransactionManager { get { return transactionManager; } }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId DimStyleTableId { get; private set; }
        public ObjectId ViewTableId { get; private set; }
        public ObjectId UcsTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public ObjectId ViewportTableId { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }
        public ObjectId GroupDictionaryId { get; private set; }
        public ObjectId CurrentViewportTableRecordId { get; private set; }
        public ObjectId CurrentSpaceId { get; set; }
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        public ObjectId Dimstyle { get; set; }
        // Model space is current (no layout).
        public bool TileMode { get; set; } = true;

        /// <summary>
        /// createIfNotFound is not read, and a handle with no object throws InvalidInput here,
        /// where AutoCAD reports eUnknownHandle.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int reserved)
        {
            DBObject obj;
            // An erased object's handle still gives its id, as in AutoCAD.
            if (objects.TryGetValue(objHandle.Value, out obj)) return obj.ObjectId;
            throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "no object with handle " + objHandle);
        }

        // The entities of model space.
        internal IEnumerable<Entity> ModelSpaceEntities()
        {
            var bt = (BlockTable)BlockTableId.Target;
            if (!bt.Has(BlockTableRecord.ModelSpace)) yield break;
            foreach (ObjectId id in (BlockTableRecord)bt[BlockTableRecord.ModelSpace].Target)
                if (!id.IsErased) yield return (Entity)id.Target;
        }

        public void Dispose() { }

        // ---- files (the stand-in's own format, DwgFile.cs) ----

        // Takes over the drawing read from the file: its objects now belong to this database.
        public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password)
        {
            // mode, allowCPConversion and password are not read in this stub.
            if (!File.Exists(fileName)) throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, "no file " + fileName);
            var read = DwgFile.Read(fileName);
            foreach (var f in DwgFile.AllFields(typeof(Database)))
                if (f.Name != "transactionManager") f.SetValue(this, f.GetValue(read));
            foreach (var obj in objects.Values) obj.db = this;
        }
        /// <summary>
        /// The version is not read; AutoCAD writes the DWG version that is asked for.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            DwgFile.Write(this, fileName);
        }
        // The whole file is read at once.
        public void CloseInput(bool closeFile) { }

        // A new drawing holding copies of the entities, moved so that the base point is the origin.
        public Database Wblock(ObjectIdCollection outObjIds, Point3d basePoint)
        {
            var to = new Database(true, true);
            var ms = (BlockTableRecord)((BlockTable)to.BlockTableId.Target)[BlockTableRecord.ModelSpace].Target;
            foreach (ObjectId id in outObjIds) CopyEntity((Entity)id.Target, ms, Matrix3d.Displacement(Point3d.Origin - basePoint));
            return to;
        }

        // A block definition of that name (redefined if there is one) made of copies of the source's model space.
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            // preserveSourceDatabase is not read in this stub.
            var bt = (BlockTable)BlockTableId.Target;
            BlockTableRecord btr;
            if (bt.Has(blockName))
            {
                btr = (BlockTableRecord)bt[blockName].Target;
                foreach (var e in btr.entities) e.Erase();
            }
            else bt.Add(btr = new BlockTableRecord { Name = blockName });
            foreach (var e in dataBase.ModelSpaceEntities()) CopyEntity(e, btr, Matrix3d.Identity);
            return btr.ObjectId;
        }

        // Copies an entity of another database into a block of this one: the definition of a block reference, its layer,
        // linetype and text style by name, the applications of its extended data.
        static void CopyEntity(Entity e, BlockTableRecord into, Matrix3d transform)
        {
            var to = into.Database;
            var c = (Entity)e.Clone();
            to.Adopt(c);
            if (c is BlockReference br)
            {
                typeof(BlockReference).GetProperty("BlockTableRecord").SetValue(br, to.Record(to.BlockTableId, br.BlockTableRecord));
                foreach (var a in br.AttributeCollection.items) to.Adopt(a);
            }
            if (c.XData != null)
                foreach (TypedValue tv in c.XData)
                    if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName && !((RegAppTable)to.RegAppTableId.Target).Has((string)tv.Value))
                        ((RegAppTable)to.RegAppTableId.Target).Add(new RegAppTableRecord { Name = (string)tv.Value });
            c.TransformBy(transform);
            into.AppendEntity(c);
        }

        void Adopt(Entity c)
        {
            c.LayerId = Record(LayerTableId, c.LayerId);
            c.LinetypeId = Record(LinetypeTableId, c.LinetypeId);
            var style = c.GetType().GetProperty("TextStyleId");
            if (style != null && style.CanWrite) style.SetValue(c, Record(TextStyleTableId, (ObjectId)style.GetValue(c)));
        }

        // The record of that name in one of this database's tables, copied from the other database's record when missing.
        ObjectId Record(ObjectId tableId, ObjectId fromId)
        {
            var table = (SymbolTable)tableId.Target;
            var from = (SymbolTableRecord)fromId.Target;
            if (from == null) return ObjectId.Null;
            if (table.Has(from.Name)) return table[from.Name];
            if (from is BlockTableRecord def)
            {
                var btr = new BlockTableRecord { Name = def.Name, Origin = def.Origin };
                table.Add(btr);
                foreach (var e in def.entities) if (!e.IsErased) CopyEntity(e, btr, Matrix3d.Identity);
                return btr.ObjectId;
            }
            var copy = (SymbolTableRecord)from.Clone();
            if (copy is LayerTableRecord layer) layer.LinetypeObjectId = Record(LinetypeTableId, layer.LinetypeObjectId);
            return table.Add(copy);
        }

        // The X axis of the current UCS, in world coordinates.
        public Vector3d Ucsxdir { get; set; } = Vector3d.XAxis;
        public Point2d Limmin { get; set; } = new Point2d(0, 0);
        public Point2d Limmax { get; set; } = new Point2d(420, 297);

        // The extents of model space's and paper space's entities, as AutoCAD keeps them: min above max while it holds none.
        public Point3d Extmin { get { Extents3d x; return SpaceExtents(BlockTableRecord.ModelSpace, out x) ? x.MinPoint : new Point3d(1e20, 1e20, 1e20); } }
        public Point3d Extmax { get { Extents3d x; return SpaceExtents(BlockTableRecord.ModelSpace, out x) ? x.MaxPoint : new Point3d(-1e20, -1e20, -1e20); } }
        public Point3d Pextmin { get { Extents3d x; return SpaceExtents(BlockTableRecord.PaperSpace, out x) ? x.MinPoint : new Point3d(1e20, 1e20, 1e20); } }
        public Point3d Pextmax { get { Extents3d x; return SpaceExtents(BlockTableRecord.PaperSpace, out x) ? x.MaxPoint : new Point3d(-1e20, -1e20, -1e20); } }
        /// <summary>
        /// Does nothing, as Extmin, Extmax, Pextmin and Pextmax are worked out on each read here;
        /// AutoCAD stores them and refreshes them only on UpdateExt.
        /// </summary>
        public void UpdateExt(bool bBestFit) { }

        bool SpaceExtents(string space, out Extents3d extents)
        {
            extents = new Extents3d();
            var bt = (BlockTable)BlockTableId.Target;
            return bt.Has(space) && Geo.Union(((BlockTableRecord)bt[space].Target).entities, out extents);
        }
    }
}
