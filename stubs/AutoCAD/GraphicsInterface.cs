// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.GraphicsInterface), written for PrilaRen's callers; not AutoCAD.
// No drawing is shown: Geometry.Draw accepts what it is given and draws nothing.
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable
    {
    }

    public class WorldGeometry
    {
        public bool Draw(Drawable value) { return value != null; }
    }

    public class WorldDraw
    {
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }
}
