// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput prompt options and results), written for PrilaRen's callers; not AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// AutoCAD's PromptStatus also has Modeless and Other members, which this stub does not define.
    /// </summary>
    public enum PromptStatus { None = 5000, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }
    public enum CursorType { NotSpecified = 0, Crosshair = 1, RubberBand = 3 }
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

    public class Keyword
    {
        internal Keyword(string globalName, string localName, string displayName) { GlobalName = globalName; LocalName = localName; DisplayName = displayName; }
        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; }
    }

    public class KeywordCollection : IEnumerable<Keyword>
    {
        readonly List<Keyword> items = new List<Keyword>();
        public void Add(string globalName) { Add(globalName, globalName, globalName); }
        public void Add(string globalName, string localName, string displayName) { items.Add(new Keyword(globalName, localName, displayName)); }
        /// <summary>
        /// The visible flag is ignored, so a hidden keyword still shows in the prompt text, unlike
        /// AutoCAD, which leaves it out of the displayed list; a disabled keyword is dropped
        /// entirely rather than kept as disabled.
        /// </summary>
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled) { if (enabled) Add(globalName, localName, displayName); }
        public int Count { get { return items.Count; } }
        // The keyword an answer names, by its local or global name, without case; null for none.
        internal Keyword Match(string answer)
        {
            return items.FirstOrDefault(k => string.Equals(k.LocalName, answer, StringComparison.OrdinalIgnoreCase) || string.Equals(k.GlobalName, answer, StringComparison.OrdinalIgnoreCase));
        }
        public IEnumerator<Keyword> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        internal string Text
        {
            get
            {
                if (Keywords.Count == 0 || !AppendKeywordsToMessage) return Message;
                return Message + " [" + string.Join("/", Keywords.Select(k => k.DisplayName)) + "]";
            }
        }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class PromptCornerOptions : PromptPointOptions
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message) { BasePoint = basePoint; UseBasePoint = true; }
    }

    public class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
    }

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
    }

    public class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class PromptAngleOptions : PromptOptions
    {
        public PromptAngleOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal readonly List<Type> allowed = new List<Type>();
        internal readonly List<bool> exactly = new List<bool>();
        public PromptEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        /// <summary>
        /// No reject message is needed first here, unlike AutoCAD, which throws when
        /// AddAllowedClass is called before SetRejectMessage.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) { allowed.Add(type); exactly.Add(exactMatch); }
        internal bool Allows(Entity e)
        {
            if (allowed.Count == 0) return true;
            for (int i = 0; i < allowed.Count; i++)
                if (exactly[i] ? e.GetType() == allowed[i] : allowed[i].IsInstanceOfType(e)) return true;
            return false;
        }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects:";
    }

    public class PromptSaveFileOptions : PromptOptions
    {
        public PromptSaveFileOptions(string message) : base(message) { }
        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        public string DialogCaption { get; set; }
    }

    public class PromptOpenFileOptions : PromptOptions
    {
        public PromptOpenFileOptions(string message) : base(message) { }
        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        public string DialogCaption { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value, string keyword = null) : base(status, keyword) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, int value, string keyword = null) : base(status, keyword) { Value = value; }
        public int Value { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value, string keyword = null) : base(status, keyword) { Value = value; }
        public double Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        /// <summary>
        /// The picked point is taken but not kept, so this result has no PickedPoint, unlike
        /// AutoCAD's, which carries the point the user picked.
        /// </summary>
        internal PromptEntityResult(PromptStatus status, ObjectId id, Point3d picked) : base(status, null) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class PromptFileNameResult : PromptResult
    {
        internal PromptFileNameResult(PromptStatus status, string fileName) : base(status, fileName) { }
    }
}
