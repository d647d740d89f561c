// Stand-in for AutoCAD's managed API (the Editor's view), written for PrilaRen's callers; not AutoCAD.
// No drawing is shown: the current view is numbers the Editor keeps.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        // A copy of the current view.
        public ViewTableRecord GetCurrentView()
        {
            return new ViewTableRecord
            {
                CenterPoint = view.CenterPoint, Width = view.Width, Height = view.Height,
                ViewDirection = view.ViewDirection, Target = view.Target, ViewTwist = view.ViewTwist
            };
        }

        public void SetCurrentView(ViewTableRecord value) { SetView(value); }

        void SetView(AbstractViewTableRecord value)
        {
            view.CenterPoint = value.CenterPoint;
            view.Width = value.Width;
            view.Height = value.Height;
            view.ViewDirection = value.ViewDirection;
            view.Target = value.Target;
            view.ViewTwist = value.ViewTwist;
        }

        // The viewport record of the database becomes the current view.
        public void UpdateTiledViewportsFromDatabase()
        {
            var vp = Db.CurrentViewportTableRecordId;
            if (vp.IsValid) SetView((AbstractViewTableRecord)vp.GetObject(OpenMode.ForRead));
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
