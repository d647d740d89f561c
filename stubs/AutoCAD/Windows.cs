// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Windows dialogs), written for PrilaRen's callers; not AutoCAD.
// No window opens: each dialog asks on the command line (shared/DESIGN.md) and answers Cancel on ESC, Enter or an unknown value.
using System;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Windows
{
    public class ColorDialog
    {
        public Colors.Color Color { get; set; }

        // A colour index, 0 to 256.
        public DialogResult ShowDialog()
        {
            string a = Ask("Select color (index):");
            short index;
            if (a == null || !short.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) || index < 0 || index > 256)
                return DialogResult.Cancel;
            Color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, index);
            return DialogResult.OK;
        }

        internal static string Ask(string message)
        {
            Console.Write(message + " ");
            string line = Console.In.ReadLine();
            if (line == null) return null;
            line = line.Trim();
            return line.Length == 0 || line.Equals("ESC", StringComparison.OrdinalIgnoreCase) ? null : line;
        }
    }

    public class LinetypeDialog
    {
        public ObjectId Linetype { get; set; }

        // A linetype of the active drawing's linetype table, by name.
        public DialogResult ShowDialog()
        {
            string a = ColorDialog.Ask("Select linetype:");
            if (a == null) return DialogResult.Cancel;
            var db = HostApplicationServices.WorkingDatabase;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var table = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                if (!table.Has(a)) return DialogResult.Cancel;
                Linetype = table[a];
            }
            return DialogResult.OK;
        }
    }

    public class LineWeightDialog
    {
        public LineWeight LineWeight { get; set; }

        // A lineweight in hundredths of a millimetre (0, 5, 9 ... 211), or its name (LineWeight025, ByLayer).
        public DialogResult ShowDialog()
        {
            string a = ColorDialog.Ask("Select lineweight:");
            if (a == null) return DialogResult.Cancel;
            int n;
            LineWeight value;
            if (int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) a = n.ToString(CultureInfo.InvariantCulture);
            if (!Enum.TryParse(a, true, out value) || !Enum.IsDefined(typeof(LineWeight), value)) return DialogResult.Cancel;
            LineWeight = value;
            return DialogResult.OK;
        }
    }
}
