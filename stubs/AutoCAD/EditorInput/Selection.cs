// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput selection sets and filters), written for PrilaRen's callers; not AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public class SelectionSet
    {
        readonly ObjectId[] ids;
        internal SelectionSet(IEnumerable<ObjectId> ids) { this.ids = ids.ToArray(); }
        public ObjectId[] GetObjectIds() { return (ObjectId[])ids.Clone(); }
        public static SelectionSet FromObjectIds(ObjectId[] ids) { return new SelectionSet(ids); }
    }

    // Codes 0 (type names, comma lists, * wildcards), 2 block name, 8 layer, 10 the entity's own point, 40 radius,
    // 1001 XData application, and -4 <OR / <AND / <NOT groups, as AutoCAD's selection filters read them.
    public class SelectionFilter
    {
        readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value ?? new TypedValue[0]; }

        internal bool Matches(Entity e)
        {
            int i = 0;
            return Group(e, ref i, "AND", null);
        }

        // Reads terms up to the closing operator of the group (or the end) and combines them.
        bool Group(Entity e, ref int i, string op, string close)
        {
            var results = new List<bool>();
            while (i < values.Length)
            {
                var tv = values[i++];
                if (tv.TypeCode == -4)
                {
                    string s = Convert.ToString(tv.Value).Trim().ToUpperInvariant();
                    // Any -4 string starting with "<" opens a group here, so AutoCAD's relational
                    // tests such as "<=" before a number are read as groups, and "<XOR" falls
                    // through to AND.
                    if (s.StartsWith("<")) results.Add(Group(e, ref i, s.Substring(1), s.Substring(1) + ">"));
                    else if (close != null && s == close) break;
                }
                else results.Add(Term(e, tv));
            }
            switch (op)
            {
                case "OR": return results.Any(r => r);
                case "NOT": return !results.All(r => r);
                default: return results.All(r => r);
            }
        }

        static bool Like(string value, string pattern)
        {
            foreach (var p in pattern.Split(','))
            {
                // Only * and ? are wildcards in this stub; AutoCAD's filters also read #, @, ~ and
                // bracketed sets, which are matched literally here.
                var rx = "^" + Regex.Escape(p.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
                if (Regex.IsMatch(value ?? "", rx, RegexOptions.IgnoreCase)) return true;
            }
            return false;
        }

        static bool Term(Entity e, TypedValue tv)
        {
            switch (tv.TypeCode)
            {
                case 0: return Like(e.DxfName, Convert.ToString(tv.Value));
                case 2: return e is BlockReference br && Like(br.Name, Convert.ToString(tv.Value));
                case 8: return Like(e.Layer, Convert.ToString(tv.Value));
                case 10:
                    {
                        var p = e.FilterPoint;
                        return p.HasValue && p.Value.IsEqualTo((Point3d)tv.Value);
                    }
                case 40:
                    {
                        double r = e is Circle c ? c.Radius : e is Arc a ? a.Radius : double.NaN;
                        return Math.Abs(r - Convert.ToDouble(tv.Value, CultureInfo.InvariantCulture)) < 1e-9;
                    }
                case 1001: return e.GetXDataForApplication(Convert.ToString(tv.Value)) != null;
                // A code not listed matches every entity in this stub, whereas AutoCAD tests the
                // entity against it.
                default: return true;
            }
        }
    }
}
