// Stand-in for AutoCAD's COM interface (Autodesk.AutoCAD.Interop), written for PrilaRen's callers; not AutoCAD.
using System;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Interop
{
    public class AcadApplication
    {
        public AcadDocument ActiveDocument
        {
            get
            {
                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                return doc == null ? null : new AcadDocument(doc);
            }
        }

        // Zooms the active drawing's current view to the window of two corners given as {x, y, z}.
        public void ZoomWindow(object lowerLeft, object upperRight)
        {
            var a = (double[])lowerLeft;
            var b = (double[])upperRight;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.ZoomToWindow(new Geometry.Point3d(a[0], a[1], a[2]), new Geometry.Point3d(b[0], b[1], b[2]));
        }
    }

    public class AcadDocument
    {
        readonly Document doc;
        internal AcadDocument(Document document) { doc = document; }

        // Reads the string as typed at the command line: Esc characters cancel, "_.ZOOM _W p1 p2 " zooms.
        public void SendCommand(string command)
        {
            doc.Editor.RunCommandLine(command);
        }
    }
}
