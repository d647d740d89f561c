// Stand-in for AutoCAD's managed API (the drawing file behind Database.SaveAs and ReadDwgFile), written for PrilaRen's callers; not AutoCAD.
// Not a real DWG: the whole object graph of the Database, written by reflection, so the stand-in's types need no attributes.
// Each value is its type (an index into the file's table of types) and then: a string, a number, an array's elements,
// the entries of a framework type's ISerializable data (dictionaries rebuild their hashing), or every instance field.
// An object met again is written as its number, so shared and circular references come back as they were. Event
// handlers are not kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class DwgFile
    {
        const string Magic = "PrilaRen stand-in drawing 1";
        const int Null = -1, Again = -2;
        static readonly StreamingContext Context = new StreamingContext(StreamingContextStates.File);

        public static void Write(Database db, string path)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Magic);
                new Writer { w = w }.Value(db);
            }
        }

        public static Database Read(string path)
        {
            using (var r = new BinaryReader(File.OpenRead(path)))
            {
                string magic = null;
                try { magic = r.ReadString(); } catch (IOException) { }
                // Any file that Write did not make is refused here with FilerError, a real DWG
                // included, whereas AutoCAD's ReadDwgFile reads actual DWG files.
                if (magic != Magic) throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, "not a drawing of the stand-in: " + path);
                var reader = new Reader { r = r };
                var db = (Database)reader.Value();
                foreach (var c in reader.callbacks) c.OnDeserialization(null);
                return db;
            }
        }

        // Every instance field, the type's own and its base classes'.
        internal static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool Serializable(Type t) { return typeof(ISerializable).IsAssignableFrom(t) && t.Assembly != typeof(DwgFile).Assembly; }

        class Same : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        class Writer
        {
            public BinaryWriter w;
            readonly Dictionary<object, int> seen = new Dictionary<object, int>(new Same());
            readonly Dictionary<Type, int> types = new Dictionary<Type, int>();

            public void Value(object v)
            {
                if (v == null || v is Delegate) { w.Write(Null); return; }
                var t = v.GetType();
                int id;
                if (!t.IsValueType && !(v is string))
                {
                    if (seen.TryGetValue(v, out id)) { w.Write(Again); w.Write(id); return; }
                    seen.Add(v, seen.Count);
                }
                if (types.TryGetValue(t, out id)) w.Write(id);
                else { w.Write(types.Count); w.Write(t.AssemblyQualifiedName); types.Add(t, types.Count); }

                if (v is string s) w.Write(s);
                else if (v is double d) w.Write(d);
                else if (v is float f) w.Write(f);
                else if (t.IsEnum || t.IsPrimitive) w.Write(v is ulong u ? (long)u : v is IntPtr p ? (long)p : Convert.ToInt64(v));
                else if (v is Array a)
                {
                    w.Write(a.Length);
                    foreach (var e in a) Value(e);
                }
                else if (Serializable(t))
                {
                    var info = new SerializationInfo(t, new FormatterConverter());
                    ((ISerializable)v).GetObjectData(info, Context);
                    w.Write(info.MemberCount);
                    foreach (SerializationEntry e in info) { w.Write(e.Name); Value(e.Value); }
                }
                else foreach (var field in AllFields(t)) Value(field.GetValue(v));
            }
        }

        class Reader
        {
            public BinaryReader r;
            public readonly List<IDeserializationCallback> callbacks = new List<IDeserializationCallback>();
            readonly List<object> seen = new List<object>();
            readonly List<Type> types = new List<Type>();

            public object Value()
            {
                int k = r.ReadInt32();
                if (k == Null) return null;
                if (k == Again) return seen[r.ReadInt32()];
                // Each type is looked up by the assembly-qualified name that was written. A type
                // that no longer loads under that name makes the read throw, which a real DWG,
                // holding no .NET types, never does.
                if (k == types.Count) types.Add(Type.GetType(r.ReadString(), true));
                var t = types[k];

                if (t == typeof(string)) return r.ReadString();
                if (t == typeof(double)) return r.ReadDouble();
                if (t == typeof(float)) return r.ReadSingle();
                if (t.IsEnum) return Enum.ToObject(t, r.ReadInt64());
                if (t.IsPrimitive)
                {
                    long n = r.ReadInt64();
                    return t == typeof(ulong) ? (ulong)n : t == typeof(IntPtr) ? (object)new IntPtr(n) : Convert.ChangeType(n, t);
                }
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(t.GetElementType(), r.ReadInt32());
                    seen.Add(a);
                    for (int i = 0; i < a.Length; i++) a.SetValue(Value(), i);
                    return a;
                }
                // Objects come back uninitialized, so no constructor or field initializer runs on
                // read; every field holds only what was written, and delegates come back null.
                var obj = FormatterServices.GetUninitializedObject(t);
                if (!t.IsValueType) seen.Add(obj);
                if (Serializable(t))
                {
                    var info = new SerializationInfo(t, new FormatterConverter());
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        string name = r.ReadString();
                        var v = Value();
                        info.AddValue(name, v, v == null ? typeof(object) : v.GetType());
                    }
                    t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                        new[] { typeof(SerializationInfo), typeof(StreamingContext) }, null).Invoke(obj, new object[] { info, Context });
                }
                else foreach (var field in AllFields(t)) field.SetValue(obj, Value());
                if (obj is IDeserializationCallback c) callbacks.Add(c);
                return obj;
            }
        }
    }
}
