// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput.Editor), written for PrilaRen's callers; not AutoCAD.
// The command line of shared/DESIGN.md: every prompt writes its message to standard output and reads its answer,
// one line, from Console.In at that moment. End of input or ESC cancels, an empty line is Enter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        readonly Document document;
        Matrix3d ucs = Matrix3d.Identity;
        readonly ViewTableRecord view = new ViewTableRecord { CenterPoint = new Point2d(0, 0), Width = 1000, Height = 1000 };

        internal Editor(Document document) { this.document = document; }

        Database Db { get { return document.Database; } }

        // Setting the UCS sets the drawing's UCSXDIR too.
        public Matrix3d CurrentUserCoordinateSystem
        {
            get { return ucs; }
            set { ucs = value; Db.Ucsxdir = Vector3d.XAxis.TransformBy(value).GetNormal(); }
        }

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(parameter == null || parameter.Length == 0 ? message : string.Format(CultureInfo.InvariantCulture, message, parameter));
        }

        // ---- the command line ----

        // Writes the prompt and reads one answer; null for a cancel (end of input or ESC).
        internal string Ask(string message)
        {
            Console.Write(message + " ");
            string line = Console.In.ReadLine();
            if (line == null) return null;
            line = line.Trim();
            if (line.Equals("ESC", StringComparison.OrdinalIgnoreCase) || line.IndexOf('\x1b') >= 0) return null;
            return line;
        }

        internal static bool TryParseNumber(string s, out double value)
        {
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        // "x,y" or "x,y,z"
        internal static bool TryParsePoint(string s, out Point3d point)
        {
            point = Point3d.Origin;
            var parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!TryParseNumber(parts[i].Trim(), out v[i])) return false;
            point = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        // A point as typed (in the current UCS), a keyword, Enter (where allowed) or a cancel; other text is asked again.
        internal PromptPointResult AskPoint(string message, KeywordCollection keywords, bool allowNone = true)
        {
            while (true)
            {
                string a = Ask(message);
                if (a == null) return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                if (a.Length == 0 && !allowNone) { Console.WriteLine("Point or option keyword required."); continue; }
                if (a.Length == 0) return new PromptPointResult(PromptStatus.None, Point3d.Origin);
                var k = keywords?.Match(a);
                if (k != null) return new PromptPointResult(PromptStatus.Keyword, Point3d.Origin, k.GlobalName);
                Point3d p;
                if (TryParsePoint(a, out p)) return new PromptPointResult(PromptStatus.OK, p);
                Console.WriteLine("Invalid point.");
            }
        }

        delegate bool Parse<T>(string answer, out T value);

        // Enter gives None only where the options allow it, as AutoCAD's AllowNone does; otherwise it asks again.
        PromptStatus AskValue<T>(PromptOptions options, bool allowNone, Parse<T> parse, out T value, out string keyword)
        {
            value = default(T);
            keyword = null;
            while (true)
            {
                string a = Ask(options.Text);
                if (a == null) return PromptStatus.Cancel;
                if (a.Length == 0 && allowNone) return PromptStatus.None;
                var k = a.Length == 0 ? null : options.Keywords.Match(a);
                if (k != null) { keyword = k.GlobalName; return PromptStatus.Keyword; }
                if (a.Length > 0 && parse(a, out value)) return PromptStatus.OK;
                Console.WriteLine("Invalid input.");
            }
        }

        // A distance or an angle may also be shown by a point (in the UCS): its vector from the base point of the options.
        static Vector3d? PointVector(string a, bool useBasePoint, Point3d basePoint)
        {
            Point3d p;
            return useBasePoint && TryParsePoint(a, out p) ? p - basePoint : (Vector3d?)null;
        }

        public PromptPointResult GetPoint(PromptPointOptions options) { return AskPoint(options.Text, options.Keywords, options.AllowNone); }
        public PromptPointResult GetCorner(PromptCornerOptions options) { return AskPoint(options.Text, options.Keywords, options.AllowNone); }

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            int v; string k;
            var s = AskValue(options, options.AllowNone, (string a, out int x) => int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out x), out v, out k);
            return new PromptIntegerResult(s, v, k);
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            double v; string k;
            var s = AskValue(options, options.AllowNone, TryParseNumber, out v, out k);
            return new PromptDoubleResult(s, v, k);
        }

        // A number, or a point: the distance from the base point.
        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            double v; string k;
            var s = AskValue(options, options.AllowNone, (string a, out double x) =>
            {
                var d = PointVector(a, options.UseBasePoint, options.BasePoint);
                x = d.HasValue ? d.Value.Length : 0;
                return d.HasValue || TryParseNumber(a, out x);
            }, out v, out k);
            return new PromptDoubleResult(s, v, k);
        }

        // Typed in degrees, returned in radians; or a point: the angle of the line from the base point to it, in the UCS.
        public PromptDoubleResult GetAngle(PromptAngleOptions options)
        {
            double v; string k;
            var s = AskValue(options, options.AllowNone, (string a, out double x) =>
            {
                var d = PointVector(a, options.UseBasePoint, options.BasePoint);
                if (d.HasValue) { x = Math.Atan2(d.Value.Y, d.Value.X) * 180.0 / Math.PI; if (x < 0) x += 360; return true; }
                return TryParseNumber(a, out x);
            }, out v, out k);
            return new PromptDoubleResult(s, v * Math.PI / 180.0, k);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                string a = Ask(options.Text);
                if (a == null) return new PromptResult(PromptStatus.Cancel, null);
                if (a.Length == 0 && options.AllowNone) return new PromptResult(PromptStatus.None, null);
                var k = a.Length == 0 ? null : options.Keywords.Match(a);
                if (k != null) return new PromptResult(PromptStatus.OK, k.GlobalName);
                if (a.Length == 0) { Console.WriteLine("Invalid option keyword."); continue; }
                if (options.AllowArbitraryInput) return new PromptResult(PromptStatus.OK, a);
                Console.WriteLine("Invalid option keyword.");
            }
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            string a = Ask(options.Text);
            if (a == null) return new PromptResult(PromptStatus.Cancel, null);
            if (!options.AllowSpaces && a.IndexOf(' ') >= 0) a = a.Substring(0, a.IndexOf(' '));
            return new PromptResult(PromptStatus.OK, a);
        }

        public PromptFileNameResult GetFileNameForSave(PromptSaveFileOptions options) { return AskFileName(options.Text); }
        public PromptFileNameResult GetFileNameForOpen(PromptOpenFileOptions options) { return AskFileName(options.Text); }

        PromptFileNameResult AskFileName(string message)
        {
            string a = Ask(message);
            if (a == null) return new PromptFileNameResult(PromptStatus.Cancel, null);
            if (a.Length == 0) return new PromptFileNameResult(PromptStatus.None, null);
            return new PromptFileNameResult(PromptStatus.OK, a);
        }

        // ---- jigs ----

        public PromptResult Drag(DrawJig drawJig)
        {
            var prompts = new JigPrompts(this);
            var status = drawJig.RunSampler(prompts);
            var last = prompts.Last;
            if (status == SamplerStatus.Cancel || last == null || last.Status == PromptStatus.Cancel)
                return new PromptResult(PromptStatus.Cancel, null);
            if (last.Status == PromptStatus.Keyword || last.Status == PromptStatus.None)
                return new PromptResult(last.Status, last.StringResult);
            drawJig.RunWorldDraw(new WorldDraw());
            return new PromptResult(PromptStatus.OK, null);
        }
    }
}
