// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.ApplicationServices), written for PrilaRen's callers; not AutoCAD.
// The host's documents: each holds an in-memory Database and an Editor that talks on the console (shared/DESIGN.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get { return Core.Application.DocumentManager; } }
        public static object AcadApplication { get { return Core.Application.AcadApplication; } }
        public static object GetSystemVariable(string name) { return Core.Application.GetSystemVariable(name); }
    }

    public class DocumentLock : IDisposable
    {
        /// <summary>
        /// Disposing releases nothing in this stub, as the lock holds nothing; in AutoCAD,
        /// disposing the DocumentLock ends the lock taken by LockDocument.
        /// </summary>
        public void Dispose() { }
    }

    public class Window
    {
        static long next = 1;
        /// <summary>
        /// A number counted up from 1 for each window made, not an operating-system window handle
        /// as AutoCAD gives.
        /// </summary>
        public IntPtr Handle { get; } = new IntPtr(next++);
    }

    public class Document
    {
        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new Editor(this);
        }
        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; internal set; }
        public Window Window { get; } = new Window();
        public DocumentLock LockDocument() { return new DocumentLock(); }
        public void CloseAndDiscard() { Core.Application.DocumentManager.Close(this); }
    }

    public class DocumentCollection : IEnumerable
    {
        readonly List<Document> documents = new List<Document>();
        Document active;
        int untitled;

        public Document MdiActiveDocument
        {
            get { return active; }
            set
            {
                if (value != null && !documents.Contains(value)) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "not an open document");
                active = value;
                HostApplicationServices.WorkingDatabase = null;
            }
        }

        // A new, empty drawing (Drawing<n>.dwg) made the active one; the template name is not read.
        public Document Add(string templateFileName)
        {
            var db = new Database(true, false);
            var doc = new Document(db, "Drawing" + (++untitled) + ".dwg");
            documents.Add(doc);
            MdiActiveDocument = doc;
            return doc;
        }

        /// <summary>
        /// forReadOnly is not read, so the document opens writable here; AutoCAD opens it read-only
        /// when asked.
        /// </summary>
        public Document Open(string fileName, bool forReadOnly)
        {
            var db = new Database(false, false);
            db.ReadDwgFile(fileName, FileShare.Read, true, "");
            var doc = new Document(db, Path.GetFullPath(fileName));
            documents.Add(doc);
            MdiActiveDocument = doc;
            return doc;
        }

        internal void Close(Document doc)
        {
            documents.Remove(doc);
            if (active == doc) MdiActiveDocument = documents.Count > 0 ? documents[documents.Count - 1] : null;
        }

        public IEnumerator GetEnumerator() { return documents.GetEnumerator(); }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static object AcadApplication { get; } = new Interop.AcadApplication();

        // CVPORT: 2 for model space's tiled viewport, 1 for paper space.
        public static object GetSystemVariable(string name)
        {
            var db = HostApplicationServices.WorkingDatabase;
            switch (name.ToUpperInvariant())
            {
                case "CVPORT": return (short)(db == null || db.TileMode ? 2 : 1);
                default: throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "unknown system variable " + name);
            }
        }
    }
}
