// Dimension styles, groups, extended data, Xrecords, named dictionaries, handles and erasing, as a caller runs them.
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PrilaRen.Tests
{
    public class DictionaryTests
    {
        Database db;
        BratetecDataBase b;
        ObjectId line1, line2, circle;

        // A drawing with two lines along y=0 and y=5 and a circle at (50,50), and the answers waiting.
        void Open(params string[] answers)
        {
            // The answers wait for the prompts of the calls that follow.
            db = Drawing.Open(answers).Database;
            b = new BratetecDataBase();
            line1 = b.AppendEntity(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
            line2 = b.AppendEntity(new Line(new Point3d(0, 5, 0), new Point3d(10, 5, 0)));
            circle = b.AppendEntity(new Circle(new Point3d(50, 50, 0), Vector3d.ZAxis, 3));
        }

        ObjectIdCollection Ids(params ObjectId[] ids) { return new ObjectIdCollection(ids); }

        /// <summary>
        /// A null buffer stays null so that Assert.Null can check it.
        /// </summary>
        static TypedValue[] Values(ResultBuffer rb) { return rb == null ? null : rb.AsArray(); }

        [Fact]
        public void CreateDimStyle_adds_the_style_once_and_makes_it_current_only_when_asked()
        {
            Open();
            var standard = db.Dimstyle;
            var id = b.CreateDimStyle("PIPE", false);
            Assert.Equal("PIPE", Drawing.Get<DimStyleTableRecord>(id).Name);
            Assert.Equal(standard, db.Dimstyle);
            // The lower-case "pipe" finds PIPE, so the name match ignores case; true then makes
            // the style current.
            Assert.Equal(id, b.CreateDimStyle("pipe", true));
            Assert.Equal(id, db.Dimstyle);
            // Standard and PIPE: the second CreateDimStyle added no copy.
            Assert.Equal(2, ((DimStyleTable)db.DimStyleTableId.GetObject(OpenMode.ForRead)).Count());
        }

        [Theory]
        [InlineData("Standard", false)]
        [InlineData("PIPE", true)]
        public void GetDimStyle_finds_the_style_and_makes_it_current_only_when_asked(string name, bool current)
        {
            Open();
            b.CreateDimStyle("PIPE", false);
            var before = db.Dimstyle;
            var id = b.GetDimStyle(name, current);
            Assert.Equal(name, Drawing.Get<DimStyleTableRecord>(id).Name);
            Assert.Equal(current ? id : before, db.Dimstyle);
        }

        [Fact]
        public void GetDimStyle_of_a_missing_name_gives_null_and_keeps_the_current_style()
        {
            Open();
            var before = db.Dimstyle;
            Assert.Equal(ObjectId.Null, b.GetDimStyle("NONE", true));
            Assert.Equal(before, db.Dimstyle);
        }

        [Fact]
        public void A_group_from_three_ids_loses_one_then_all_then_is_gone()
        {
            Open();
            var id = b.CreateGroup("G1", Ids(line1, line2, circle), true, true);
            Assert.Equal(id, b.GetGroup("G1"));
            // Ids come back in the order they were added.
            Assert.Equal(new[] { line1, line2, circle }, b.GetGroupIds("G1").Cast<ObjectId>());
            Assert.True(b.RemoveFromGroup("G1", Ids(line2)));
            Assert.Equal(new[] { line1, circle }, b.GetGroupIds("G1").Cast<ObjectId>());
            Assert.True(b.ClearGroup("G1"));
            Assert.Empty(b.GetGroupIds("G1").Cast<ObjectId>());
            Assert.True(b.EraseGroup("G1"));
            Assert.Equal(ObjectId.Null, b.GetGroup("G1"));
            Assert.False(Drawing.Get<DBDictionary>(db.GroupDictionaryId).Contains("G1"));
        }

        [Fact]
        public void Group_jobs_on_a_missing_name_give_the_codes_own_answers()
        {
            Open();
            Assert.Equal(ObjectId.Null, b.GetGroup("NONE"));
            Assert.Equal(0, b.GetGroupIds("NONE").Count);
            Assert.False(b.EraseGroup("NONE"));
            Assert.False(b.ClearGroup("NONE"));
            Assert.False(b.RemoveFromGroup("NONE", Ids(line1)));
            // An empty collection makes no group.
            Assert.Equal(ObjectId.Null, b.CreateGroup("G0", new ObjectIdCollection(), true, true));
        }

        // is_new refuses a name already there; otherwise the ids are added to the group that is there.
        [Fact]
        public void CreateGroup_from_ids_adds_to_an_existing_group_unless_is_new()
        {
            Open();
            var id = b.CreateGroup("G1", Ids(line1), false, true);
            // is_new refuses G1 and leaves its contents as they were.
            Assert.Equal(ObjectId.Null, b.CreateGroup("G1", Ids(line2), false, true));
            Assert.Equal(new[] { line1 }, b.GetGroupIds("G1").Cast<ObjectId>());
            Assert.Equal(id, b.CreateGroup("G1", Ids(line2), false, false));
            Assert.Equal(new[] { line1, line2 }, b.GetGroupIds("G1").Cast<ObjectId>());
        }

        // is_AllSelect is the group's Selectable flag; the entities are the ones picked at the prompt.
        [Theory]
        [InlineData(true, "ALL", 3)]
        public void CreateGroup_at_the_prompt_groups_the_picked_entities(bool selectable, string pick, int count)
        {
            Open(pick);
            var id = b.CreateGroup("PICKED", selectable, true);
            var group = Drawing.Get<Group>(id);
            Assert.Equal(selectable, group.Selectable);
            // The group's description is its name.
            Assert.Equal("PICKED", group.Description);
            Assert.Equal(count, group.NumEntities);
            Assert.Contains(line1, b.GetGroupIds("PICKED").Cast<ObjectId>());
        }

        [Fact]
        public void CreateGroup_at_the_prompt_adds_to_an_existing_group_and_refuses_it_when_is_new()
        {
            // The first window crosses only line1, and the second only line2.
            Open("-1,-1 11,1", "-1,4 11,6");
            var id = b.CreateGroup("G", true, true);
            Assert.Equal(id, b.CreateGroup("G", true, false));
            Assert.Equal(new[] { line1, line2 }, b.GetGroupIds("G").Cast<ObjectId>());
            Drawing.Answer("ALL");
            // is_new refuses the name even when ALL is picked, and the group keeps its two ids.
            Assert.Equal(ObjectId.Null, b.CreateGroup("G", true, true));
            Assert.Equal(2, b.GetGroupIds("G").Count);
        }

        [Theory]
        [InlineData("")]
        public void CreateGroup_at_the_prompt_gives_null_when_nothing_is_picked(string pick)
        {
            Open(pick);
            Assert.Equal(ObjectId.Null, b.CreateGroup("G", true, true));
        }

        [Fact]
        public void CreateGroup_with_a_filter_keeps_only_what_passes_it()
        {
            Open("ALL");
            // DxfCode.Start (code 0) filters by entity type.
            var filter = new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "CIRCLE") });
            var id = b.CreateGroup("CIRCLES", false, true, filter);
            Assert.Equal(new[] { circle }, b.GetGroupIds("CIRCLES").Cast<ObjectId>());
            // The window takes only the lines, which the CIRCLE filter drops, so nothing is left
            // and no group is made.
            Drawing.Answer("-1,-1 11,6");
            Assert.Equal(ObjectId.Null, b.CreateGroup("NONE", false, true, filter));
            Drawing.Answer("ALL");
            // When the group already exists, the LINE filter adds the two lines to its circle,
            // making 3.
            Assert.Equal(id, b.CreateGroup("CIRCLES", false, false, new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "LINE") })));
            Assert.Equal(3, b.GetGroupIds("CIRCLES").Count);
        }

        public static TheoryData<string, TypedValue[]> XValues = new TheoryData<string, TypedValue[]>
        {
            { "PIPETYPE", new[] { new TypedValue(1000, "DN100"), new TypedValue(1070, (short)3) } },
        };

        [Theory]
        [MemberData(nameof(XValues))]
        public void AddXData_registers_the_application_and_GetXData_reads_it_back(string app, TypedValue[] values)
        {
            Open();
            Assert.False(Drawing.Get<RegAppTable>(db.RegAppTableId).Has(app));
            b.AddXData(line1, app, values);
            Assert.True(Drawing.Get<RegAppTable>(db.RegAppTableId).Has(app));
            // The xdata buffer starts with the 1001 application name, followed by the values.
            Assert.Equal(new[] { new TypedValue(1001, app) }.Concat(values), Values(b.GetXData(line1, app)));
            foreach (var v in values) Assert.Equal(v.Value, b.GetXData(line1, app, v.TypeCode));
            // A type code the data lacks gives null.
            Assert.Null(b.GetXData(line1, app, 1005));
            Assert.Null(b.GetXData(line2, app));
            Assert.Null(b.GetXData(line2, app, 1000));
        }

        [Fact]
        public void AddXData_on_many_ids_marks_each_and_keeps_other_applications()
        {
            Open();
            b.AddXData(line1, "A", new[] { new TypedValue(1000, "first") });
            b.AddXData(Ids(line1, circle), "B", new[] { new TypedValue(1070, (short)5) });
            Assert.Equal("first", b.GetXData(line1, "A", 1000));
            Assert.Equal((short)5, b.GetXData(line1, "B", 1070));
            Assert.Equal((short)5, b.GetXData(circle, "B", 1070));
            // Adding under an application again replaces its values and leaves B's untouched.
            b.AddXData(line1, "A", new[] { new TypedValue(1000, "second") });
            Assert.Equal("second", b.GetXData(line1, "A", 1000));
            Assert.Equal((short)5, b.GetXData(line1, "B", 1070));
        }

        public static TheoryData<string, TypedValue[]> RecordValues = new TheoryData<string, TypedValue[]>
        {
            { "PIPE", new[] { new TypedValue(1, "DN80"), new TypedValue(40, 1.5) } },
        };

        [Theory]
        [MemberData(nameof(RecordValues))]
        public void CreateXrecord_then_GetXrecord_reads_the_values_back_by_type_code(string key, TypedValue[] values)
        {
            Open();
            Assert.True(b.CreateXrecord(line1, key, values));
            var rb = b.GetXrecord(line1, key);
            // An Xrecord buffer holds only the values, with no leading name.
            Assert.Equal(values, Values(rb));
            foreach (var v in values)
            {
                Assert.Equal(v.Value, b.GetXrecord(line1, key, v.TypeCode));
                Assert.Equal(v.Value, b.GetValue(rb, v.TypeCode));
            }
            Assert.Null(b.GetXrecord(line1, key, 1071));
            Assert.Null(b.GetValue(rb, 1071));
            Assert.Null(b.GetValue(null, 1));
        }

        [Fact]
        public void CreateXrecord_refuses_a_name_the_entity_already_has_and_adds_another_to_its_dictionary()
        {
            Open();
            Assert.Null(b.GetXrecord(line2, "R"));
            Assert.Null(b.GetXrecord(line2, "R", 1));
            b.CreateXrecord(line1, "R", new[] { new TypedValue(1, "old") });
            b.CreateXrecord(Ids(line1, line2), "R", new[] { new TypedValue(1, "new") });
            // line1 already had R, so it keeps "old"; line2 had none and gets "new".
            Assert.Equal("old", b.GetXrecord(line1, "R", 1));
            Assert.Equal("new", b.GetXrecord(line2, "R", 1));
            Assert.True(b.CreateXrecord(line2, "S", new[] { new TypedValue(1, "x") }));
            Assert.Equal("x", b.GetXrecord(line2, "S", 1));
        }

        [Fact]
        public void GetXrecord_of_a_name_the_extension_dictionary_lacks_says_so_and_returns_null()
        {
            Open();
            b.CreateXrecord(line1, "R", new[] { new TypedValue(1, "x") });
            ResultBuffer rb = new ResultBuffer();
            Assert.Contains("未找到名为：S的扩展记录", Drawing.Output(() => rb = b.GetXrecord(line1, "S")));
            Assert.Null(rb);
        }

        [Theory]
        [InlineData("ZLSZ", "设备", 3)]
        public void AddXrecordinDictionary_then_GetXrecordinDictionary_returns_the_buffer(string key, string text, double value)
        {
            Open();
            var rb = new ResultBuffer(new TypedValue(1, text), new TypedValue(40, value));
            Assert.False(b.is_HasNamedDictionary(key));
            // Before GetNamedDictionary has made the dictionary, adding gives ObjectId.Null.
            Assert.Equal(ObjectId.Null, b.AddXrecordinDictionary(key, rb));
            var dict = b.GetNamedDictionary(key);
            Assert.False(dict.IsNull);
            Assert.True(b.is_HasNamedDictionary(key));
            Assert.Equal(dict, b.GetNamedDictionary(key));
            Assert.Equal(dict, b.AddXrecordinDictionary(key, rb));
            // The record sits under the key "bbbb".
            Assert.True(Drawing.Get<DBDictionary>(dict).Contains("bbbb"));
            Assert.Equal(rb.AsArray(), Values(b.GetXrecordinDictionary(key)));
            b.AddXrecordinDictionary(key, new ResultBuffer(new TypedValue(1, "again")));
            // Adding again replaces the record's values.
            Assert.Equal(new[] { new TypedValue(1, "again") }, Values(b.GetXrecordinDictionary(key)));
        }

        [Fact]
        public void GetXrecordinDictionary_gives_an_empty_buffer_without_the_key_or_its_bbbb_record()
        {
            Open();
            // A missing key gives an empty buffer, not null.
            Assert.Empty(Values(b.GetXrecordinDictionary("NONE")));
            b.GetNamedDictionary("EMPTY");
            Assert.Empty(Values(b.GetXrecordinDictionary("EMPTY")));
        }

        [Fact]
        public void HandleToID_gives_the_entity_of_a_handle_string()
        {
            Open();
            foreach (var id in new[] { line2, circle })
            {
                var text = id.Handle.ToString();
                Assert.Equal(id, b.HandleToID(text));
                // Handles are hex text, and the case of the letters is ignored.
                Assert.Equal(id, b.HandleToID(text.ToLowerInvariant()));
                Assert.Equal(id.Handle, b.StringToHandle(text));
            }
            Assert.Throws<FormatException>(() => b.StringToHandle("not hex"));
        }

        [Fact]
        public void EraseSeletion_of_a_selection_set_erases_what_it_holds()
        {
            Open();
            var set = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor
                .SelectCrossingWindow(new Point3d(-1, -1, 0), new Point3d(11, 1, 0)).Value;
            b.EraseSeletion(set);
            Assert.True(line1.IsErased);
            Assert.Equal(new[] { line2, circle }, Drawing.All<Entity>().Select(e => e.ObjectId));
            // An erased entity's handle still gives its id.
            Assert.Equal(line1, b.HandleToID(line1.Handle.ToString()));
        }

        [Fact]
        public void EraseSeletion_of_ids_erases_them_and_passes_over_one_already_erased()
        {
            Open();
            b.EraseSeletion(Ids(line1));
            // line1 is already erased and is passed over; only the circle is erased.
            b.EraseSeletion(Ids(line1, circle));
            Assert.Equal(new[] { line2 }, Drawing.All<Entity>().Select(e => e.ObjectId));
        }
    }
}
