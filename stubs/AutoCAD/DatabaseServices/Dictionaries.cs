// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices dictionaries, groups, Xrecords, result buffers), written for PrilaRen's callers; not AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Only a handful of AutoCAD's DXF group codes are defined in this stub, while AutoCAD's
    /// DxfCode has many more.
    /// </summary>
    public enum DxfCode
    {
        Operator = -4, Start = 0, BlockName = 2, LayerName = 8, XCoordinate = 10,
        ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() { return "(" + TypeCode + "," + Value + ")"; }
    }

    public class ResultBuffer : IEnumerable, IDisposable
    {
        readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) { values.Add(value); }
        public TypedValue[] AsArray() { return values.ToArray(); }
        public IEnumerator GetEnumerator() { return values.GetEnumerator(); }
        /// <summary>
        /// Dispose does nothing in this stub, whereas AutoCAD's ResultBuffer releases its unmanaged
        /// buffer when disposed.
        /// </summary>
        public void Dispose() { }
    }

    // A dictionary of named objects owned by it; keys compare without case.
    public class DBDictionary : DBObject
    {
        readonly List<KeyValuePair<string, DBObject>> entries = new List<KeyValuePair<string, DBObject>>();

        int Find(string key) { return entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && !e.Value.IsErased); }
        public bool Contains(string key) { return Find(key) >= 0; }
        public ObjectId GetAt(string key)
        {
            int i = Find(key);
            if (i < 0) throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, key);
            return entries[i].Value.ObjectId;
        }
        public ObjectId SetAt(string key, DBObject value)
        {
            if (value.Database == null) Database.AddObject(value, ObjectId);
            else value.OwnerId = ObjectId;
            int i = Find(key);
            // A key already there: its old object is erased and the new one takes its place.
            if (i >= 0 && entries[i].Value != value) entries[i].Value.Erase();
            if (i >= 0) entries[i] = new KeyValuePair<string, DBObject>(entries[i].Key, value);
            else entries.Add(new KeyValuePair<string, DBObject>(key, value));
            return value.ObjectId;
        }
    }

    public class Xrecord : DBObject
    {
        ResultBuffer data;
        public ResultBuffer Data
        {
            get { return data == null ? null : new ResultBuffer(data.AsArray()); }
            set { data = value == null ? null : new ResultBuffer(value.AsArray()); }
        }
    }

    // A named set of entities, kept in the group dictionary.
    public class Group : DBObject
    {
        readonly List<ObjectId> ids = new List<ObjectId>();
        public Group(string description, bool selectable) { Description = description; Selectable = selectable; }
        public string Description { get; set; }
        public bool Selectable { get; set; } = true;
        public void Append(ObjectId id) { if (!ids.Contains(id)) ids.Add(id); }
        public void Append(ObjectIdCollection ids) { foreach (ObjectId id in ids) Append(id); }
        public void Clear() { ids.Clear(); }
        public bool Has(Entity entity) { return ids.Contains(entity.ObjectId); }
        public void Remove(ObjectId id) { ids.Remove(id); }
        public int NumEntities { get { return GetAllEntityIds().Length; } }
        public ObjectId[] GetAllEntityIds() { return ids.Where(i => !i.IsErased).ToArray(); }
    }
}
