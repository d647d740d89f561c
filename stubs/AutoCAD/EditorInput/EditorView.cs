// Stand-in for AutoCAD's managed API (the Editor's view), written for PrilaRen's callers; not AutoCAD.
// No drawing is shown: the current view is numbers the active viewport's record keeps.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        // The current view is the record of the active viewport ("*Active"), as AutoCAD keeps it for model space;
        // the Editor's own view stands in when the database has none.
        AbstractViewTableRecord Current
        {
            get { var vp = Db.CurrentViewportTableRecordId; return vp.IsValid && !vp.IsErased ? (AbstractViewTableRecord)vp.Target : view; }
        }

        // A copy of the current view.
        public ViewTableRecord GetCurrentView()
        {
            var v = Current;
            return new ViewTableRecord
            {
                CenterPoint = v.CenterPoint, Width = v.Width, Height = v.Height,
                ViewDirection = v.ViewDirection, Target = v.Target, ViewTwist = v.ViewTwist
            };
        }

        public void SetCurrentView(ViewTableRecord value)
        {
            var v = Current;
            v.CenterPoint = value.CenterPoint;
            v.Width = value.Width;
            v.Height = value.Height;
            v.ViewDirection = value.ViewDirection;
            v.Target = value.Target;
            v.ViewTwist = value.ViewTwist;
        }

        // Shows the active viewport's record as edited in the database: its view already is the current one,
        // and the UCS it names becomes the current UCS (and UCSXDIR).
        public void UpdateTiledViewportsFromDatabase()
        {
            var ucsId = Current.UcsId;
            if (!ucsId.IsValid || ucsId.IsErased) return;
            var u = (UcsTableRecord)ucsId.GetObject(OpenMode.ForRead);
            CurrentUserCoordinateSystem = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                u.Origin, u.XAxis, u.YAxis, u.XAxis.CrossProduct(u.YAxis));
        }

        public void Regen() { }

        // Two world corners, in plan view.
        internal void ZoomToWindow(Point3d p1, Point3d p2)
        {
            var v = GetCurrentView();
            v.CenterPoint = new Point2d((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
            v.Width = Math.Abs(p2.X - p1.X);
            v.Height = Math.Abs(p2.Y - p1.Y);
            SetCurrentView(v);
        }

        // A command line sent to the document: Esc characters cancel; "_.ZOOM _W p1 p2 " zooms to the window.
        internal void RunCommandLine(string command)
        {
            if (command.IndexOf('\x1b') >= 0) return;
            var words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Point3d p1, p2;
            if (words.Length == 4 && words[0].TrimStart('_', '.').Equals("ZOOM", StringComparison.OrdinalIgnoreCase)
                && words[1].TrimStart('_').Equals("W", StringComparison.OrdinalIgnoreCase)
                && TryParsePoint(words[2], out p1) && TryParsePoint(words[3], out p2))
                ZoomToWindow(p1.TransformBy(ucs), p2.TransformBy(ucs));
            else
                throw new NotImplementedException("command line not read by the stand-in: " + command);
        }
    }
}
