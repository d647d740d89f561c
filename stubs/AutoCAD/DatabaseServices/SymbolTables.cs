// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices symbol tables), written for PrilaRen's callers; not AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // A table of named records; names compare without case, as in AutoCAD. Enumerating gives the ids of the records not erased.
    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        /// <summary>
        /// Symbol tables and their records for the stub database: each table keeps its records in a
        /// list and finds them by name without case, and adding a block record to a table gives
        /// database ids to the entities appended to it before then.
        /// </summary>
        internal readonly List<SymbolTableRecord> records = new List<SymbolTableRecord>();

        SymbolTableRecord Find(string name)
        {
            return records.FirstOrDefault(r => !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }
        public bool Has(string name) { return Find(name) != null; }
        public ObjectId this[string name]
        {
            get
            {
                var r = Find(name);
                if (r == null) throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, name);
                return r.ObjectId;
            }
        }
        public ObjectId Add(SymbolTableRecord value)
        {
            if (string.IsNullOrEmpty(value.Name) || Has(value.Name)) throw new Runtime.Exception(Runtime.ErrorStatus.DuplicateKey, value.Name);
            Database.AddObject(value, ObjectId);
            records.Add(value);
            (value as BlockTableRecord)?.JoinEntities();
            return value.ObjectId;
        }
        public IEnumerator<ObjectId> GetEnumerator()
        {
            return records.Where(r => !r.IsErased).Select(r => r.ObjectId).ToList().GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable
    {
        // IsUsed is computed whenever asked.
        public void GenerateUsageData() { }
    }
    public class TextStyleTable : SymbolTable { }
    public class DimStyleTable : SymbolTable { }
    public class ViewTable : SymbolTable { }
    public class UcsTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class ViewportTable : SymbolTable { }

    public class BlockTableRecordEnumerator : IEnumerator<ObjectId>
    {
        readonly List<ObjectId> ids;
        int index = -1;
        internal BlockTableRecordEnumerator(List<ObjectId> ids) { this.ids = ids; }
        public ObjectId Current { get { return ids[index]; } }
        object IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++index < ids.Count; }
        public void Reset() { index = -1; }
        public void Dispose() { }
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        internal readonly List<Entity> entities = new List<Entity>();

        public Point3d Origin { get; set; }
        public bool HasAttributeDefinitions { get { return entities.Any(e => e is AttributeDefinition && !e.IsErased); } }

        // A record not yet in a database keeps its entities (with a null id) until the block table adds it.
        public ObjectId AppendEntity(Entity entity)
        {
            if (Database != null) Join(entity);
            entities.Add(entity);
            return entity.ObjectId;
        }
        void Join(Entity entity)
        {
            Database.AddObject(entity, ObjectId);
            entity.OnAppended();
        }
        internal void JoinEntities() { foreach (var e in entities) if (e.Database == null) Join(e); }

        // The references of this block in the database, erased ones left out.
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            var ids = new ObjectIdCollection();
            // Both arguments are ignored, so only references made directly to this record are
            // gathered, whereas AutoCAD with directOnly false also returns references nested
            // inside other blocks.
            foreach (var obj in Database.objects.Values)
                if (obj is BlockReference br && !br.IsErased && br.BlockTableRecord == ObjectId && !(obj is AttributeReference))
                    ids.Add(br.ObjectId);
            return ids;
        }

        public BlockTableRecordEnumerator GetEnumerator()
        {
            return new BlockTableRecordEnumerator(entities.Where(e => !e.IsErased).Select(e => e.ObjectId).ToList());
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public ObjectId LinetypeObjectId { get; set; }
        // Whether an entity, here or in a block definition, stands on the layer.
        public bool IsUsed
        {
            get { return Database != null && Database.objects.Values.OfType<Entity>().Any(e => !e.IsErased && e.LayerId == ObjectId); }
        }
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public string FileName { get; set; } = "";
        public string BigFontFileName { get; set; } = "";
    }

    public class DimStyleTableRecord : SymbolTableRecord
    {
    }

    public class RegAppTableRecord : SymbolTableRecord { }
    public class LinetypeTableRecord : SymbolTableRecord { }

    public abstract class AbstractViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; } = 1;
        public double Width { get; set; } = 1;
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public Point3d Target { get; set; }
        public double ViewTwist { get; set; }
        public ObjectId UcsId { get; private set; }
        public void SetUcs(ObjectId ucsId) { UcsId = ucsId; }
    }

    public class ViewTableRecord : AbstractViewTableRecord { }
    // A new viewport shows 1000 by 1000 drawing units about the origin.
    public class ViewportTableRecord : AbstractViewTableRecord
    {
        public ViewportTableRecord() { Width = 1000; Height = 1000; }
    }

    public class UcsTableRecord : SymbolTableRecord
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; } = Vector3d.XAxis;
        public Vector3d YAxis { get; set; } = Vector3d.YAxis;
    }
}
