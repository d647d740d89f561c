// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices), written for PrilaRen's callers; not AutoCAD.
// Ids, handles, the object base class, transactions and the id collections of the in-memory database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }

    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public bool Equals(Handle other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is Handle h && Equals(h); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public static bool operator ==(Handle a, Handle b) { return a.Value == b.Value; }
        public static bool operator !=(Handle a, Handle b) { return a.Value != b.Value; }
        public override string ToString() { return Value.ToString("X"); }
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        internal readonly DBObject Target;
        internal ObjectId(DBObject target) { Target = target; }
        public static ObjectId Null { get { return new ObjectId(); } }
        public bool IsNull { get { return Target == null; } }
        public bool IsValid { get { return Target != null; } }
        public bool IsErased { get { return Target != null && Target.IsErased; } }
        public Database Database { get { return Target?.Database; } }
        public Handle Handle { get { return Target == null ? new Handle(0) : Target.Handle; } }
        /// <summary>
        /// Gives the object whatever the mode, with no transaction and even when it is erased;
        /// AutoCAD opens it through the top transaction and throws on an erased object.
        /// </summary>
        public DBObject GetObject(OpenMode mode) { return Target; }
        public bool Equals(ObjectId other) { return ReferenceEquals(Target, other.Target); }
        public override bool Equals(object obj) { return obj is ObjectId id && Equals(id); }
        public override int GetHashCode() { return Target == null ? 0 : Target.GetHashCode(); }
        public static bool operator ==(ObjectId a, ObjectId b) { return a.Equals(b); }
        public static bool operator !=(ObjectId a, ObjectId b) { return !a.Equals(b); }
        public override string ToString() { return "(" + (Target == null ? "0" : Target.Handle.ToString()) + ")"; }
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        readonly List<ObjectId> items = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { items.AddRange(ids); }
        public int Count { get { return items.Count; } }
        public ObjectId this[int index] { get { return items[index]; } }
        public int Add(ObjectId id) { items.Add(id); return items.Count - 1; }
        public void Remove(ObjectId id) { items.Remove(id); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public bool Contains(ObjectId id) { return items.Contains(id); }
        public int IndexOf(ObjectId id) { return items.IndexOf(id); }
        public void Insert(int index, ObjectId id) { items.Insert(index, id); }
        public void Clear() { items.Clear(); }
        public IEnumerator<ObjectId> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class DBObjectCollection : IEnumerable<DBObject>, IDisposable
    {
        readonly List<DBObject> items = new List<DBObject>();
        public int Count { get { return items.Count; } }
        public DBObject this[int index] { get { return items[index]; } }
        public int Add(DBObject obj) { items.Add(obj); return items.Count - 1; }
        public void Clear() { items.Clear(); }
        public void Dispose() { }
        public IEnumerator<DBObject> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    // Every object of the drawing. Once added to a database it has an id and a handle; a transaction hands out the object itself.
    public abstract class DBObject : Drawable, IDisposable
    {
        internal Database db;
        internal long handle;
        ResultBuffer xdata;
        internal ObjectId extensionDictionary;

        public ObjectId ObjectId { get { return db == null ? ObjectId.Null : new ObjectId(this); } }
        public Handle Handle { get { return new Handle(handle); } }
        public Database Database { get { return db; } }
        public ObjectId OwnerId { get; internal set; }
        public bool IsErased { get; private set; }

        public void Erase() { Erase(true); }
        public virtual void Erase(bool erasing) { IsErased = erasing; }
        /// <summary>
        /// Open modes are not kept in this stub, so an object opened for read can be changed;
        /// AutoCAD throws eNotOpenForWrite when that is tried.
        /// </summary>
        public void UpgradeOpen() { }
        public void DowngradeOpen() { }
        public void Dispose() { }

        // XData: one ResultBuffer of (1001 application, values...) groups.
        public ResultBuffer XData
        {
            get { return xdata == null ? null : new ResultBuffer(xdata.AsArray()); }
            set { SetXData(value); }
        }
        void SetXData(ResultBuffer value)
        {
            if (value == null) return;
            var groups = XDataGroups(xdata);
            foreach (var g in XDataGroups(value))
            {
                // An application must be registered in the drawing before its XData is set.
                if (db != null && !((RegAppTable)db.RegAppTableId.Target).Has(g.Key)) throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, "application " + g.Key + " not registered");
                groups[g.Key] = g.Value;
            }
            var all = new List<TypedValue>();
            foreach (var g in groups.Values) if (g.Count > 1) all.AddRange(g);
            xdata = all.Count == 0 ? null : new ResultBuffer(all.ToArray());
        }
        static Dictionary<string, List<TypedValue>> XDataGroups(ResultBuffer rb)
        {
            var groups = new Dictionary<string, List<TypedValue>>(StringComparer.OrdinalIgnoreCase);
            List<TypedValue> cur = null;
            if (rb == null) return groups;
            foreach (TypedValue tv in rb)
            {
                if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                {
                    cur = new List<TypedValue> { tv };
                    groups[Convert.ToString(tv.Value)] = cur;
                }
                else if (cur != null) cur.Add(tv);
            }
            return groups;
        }
        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            List<TypedValue> g;
            return XDataGroups(xdata).TryGetValue(applicationName, out g) ? new ResultBuffer(g.ToArray()) : null;
        }

        public ObjectId ExtensionDictionary { get { return extensionDictionary; } }
        public void CreateExtensionDictionary()
        {
            if (!extensionDictionary.IsNull) return;
            var dict = new DBDictionary();
            if (db == null) throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable);
            db.AddObject(dict, ObjectId);
            extensionDictionary = dict.ObjectId;
        }

        public virtual object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.db = null;
            copy.handle = 0;
            copy.OwnerId = ObjectId.Null;
            copy.IsErased = false;
            copy.extensionDictionary = ObjectId.Null;
            copy.CopyParts();
            return copy;
        }
        // Deep-copies whatever mutable parts a subclass holds, after a memberwise clone.
        internal virtual void CopyParts() { }
    }

    public class TransactionManager
    {
        readonly Database db;
        internal TransactionManager(Database database) { db = database; }
        public Transaction StartTransaction() { return new Transaction(db); }
        /// <summary>
        /// Works with no transaction started in this stub; AutoCAD's TransactionManager.GetObject
        /// needs an active transaction.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { return new Transaction(db).GetObject(id, mode, openErased); }
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
    }

    // Changes take effect at once; Commit, Abort and Dispose only end the transaction.
    public class Transaction : IDisposable
    {
        readonly Database db;
        internal Transaction(Database database) { db = database; }
        public DBObject GetObject(ObjectId id, OpenMode mode) { return GetObject(id, mode, false); }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            if (id.IsNull) throw new Runtime.Exception(Runtime.ErrorStatus.NullObjectId);
            if (id.IsErased && !openErased) throw new Runtime.Exception(Runtime.ErrorStatus.WasErased);
            return id.Target;
        }
        /// <summary>
        /// Nothing is registered here; AutoCAD ties the new object to the transaction, so that
        /// ending it closes the object and aborting it removes the object.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        /// <summary>
        /// Undoes nothing here; AutoCAD's Abort rolls back every change made under the transaction.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
        public TransactionManager TransactionManager { get { return db.TransactionManager; } }
    }

    public static class HostApplicationServices
    {
        static Database working;
        // The active drawing's database, or the one a caller set.
        public static Database WorkingDatabase
        {
            get { return working ?? Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database; }
            set { working = value; }
        }
    }
}
