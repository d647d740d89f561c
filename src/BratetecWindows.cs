/*
 * Opens AutoCAD's color, linetype and lineweight dialogs and hands back the user's choice as a
 * loosely typed list. Every method returns an ArrayList whose element 0 is a bool. It is true when
 * the user pressed OK, and then element 1 holds the chosen value; otherwise the list holds false
 * alone. Callers must therefore test element 0 before reading element 1.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using System.Collections;
using System.Windows.Forms;

namespace PrilaRen
{
    public class BratetecWindows
    {
        #region 颜色、线型对话框

        /// <summary>
        /// 颜色对话框
        /// </summary>
        /// <returns></returns>
        public ArrayList SelectColorDialog()
        {
            ArrayList arrayList = new ArrayList();
            Autodesk.AutoCAD.Windows.ColorDialog colorDialog = new Autodesk.AutoCAD.Windows.ColorDialog();
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                Autodesk.AutoCAD.Colors.Color color = colorDialog.Color;
                arrayList.Add(true);
                // Element 1 is stored as an Autodesk.AutoCAD.Colors.Color, so the caller has to
                // cast it back from object.
                arrayList.Add(color);
            }
            else
            {
                arrayList.Add(false);
            }
            return arrayList;
        }
        /// <summary>
        /// 线型对话框
        /// </summary>
        /// <returns></returns>
        public ArrayList SelectLineTypeDialog()
        {
            ArrayList arrayList = new ArrayList();
            LinetypeDialog linetypeDialog = new LinetypeDialog();
            if (linetypeDialog.ShowDialog() == DialogResult.OK)
            {
                // The dialog yields the ObjectId of the chosen linetype record, not its name.
                ObjectId oid = linetypeDialog.Linetype;
                arrayList.Add(true);
                arrayList.Add(oid);
            }
            else
            {
                arrayList.Add(false);
            }
            return arrayList;
        }
        /// <summary>
        /// 线宽对话框
        /// </summary>
        /// <returns></returns>
        public ArrayList SelectLineWeightDialog()
        {
            ArrayList arrayList = new ArrayList();
            // This starting value is never returned; on cancel the list holds only false.
            LineWeight lineWeight = LineWeight.LineWeight000;
            LineWeightDialog lineWeightDialog = new LineWeightDialog();
            if (lineWeightDialog.ShowDialog() == DialogResult.OK)
            {
                lineWeight = lineWeightDialog.LineWeight;
                arrayList.Add(true);
                arrayList.Add(lineWeight);
            }
            else
            {
                arrayList.Add(false);
            }
            return arrayList;
        }
        #endregion
    }
}
