/*
 * Previews a circle that follows the cursor, with an optional green line from a fixed base point
 * to the cursor. The caller sets the base point, the layer and dblR before dragging; a base point
 * at the origin means there is none. WorldDraw draws the last line and circle built by Sampler.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace PrilaRen
{
    public class CircleJig : DrawJig
    {
        public Point3d point1;
        public Point3d point2;
        public ObjectId layerId;
        /// <summary>
        /// These fields are created and captured when the jig is constructed, so construction needs
        /// an active document.
        /// </summary>
        BratetecDataBase bratetecData = new BratetecDataBase();
        double dblr;

        Database db = HostApplicationServices.WorkingDatabase;
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        public double dblR
        {
            set { dblr = value; }
            get { return dblr; }
        }
        public Circle circle1 = new Circle();
        Line line1 = new Line();
        public BlockReference blkRef;
        protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
        {
            if (line1 != null)
            {
                draw.Geometry.Draw(line1);
            }
            draw.Geometry.Draw(circle1);
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions("\n请选择消火栓插入点：");
            jigOpts.Cursor = CursorType.Crosshair;
            // Only a base point away from the origin gets a rubber band.
            if(point1 != new Point3d(0,0,0))
            {
                jigOpts.BasePoint = point1;
                jigOpts.UseBasePoint = true;
            }
            PromptPointResult res = prompts.AcquirePoint(jigOpts);
            if (res.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;
            if (res.Value == point2)
            {
                return SamplerStatus.NoChange;
            }
            point2 = res.Value;
            // Cleared first so a line from an earlier sample is not drawn once the cursor comes
            // within 0.1 of the base point.
            line1 = null;
            if (point1.DistanceTo(new Point3d(0, 0, 0)) > 0.1 && point1.DistanceTo(point2) > 0.1)
            {
                line1 = new Line(point1, point2);
                line1.ColorIndex = 3;
                // A default ObjectId means no layer was set, so the entity keeps its default
                // layer.
                if (layerId != new ObjectId())
                {
                    line1.LayerId = layerId;
                }
                
            }
            // The radius is dblr times 1000, so dblR 0.5 gives a circle of radius 500 in drawing
            // units.
            circle1 = new Circle(point2, new Vector3d(0, 0, 1), dblr*1000);
            circle1.ColorIndex = 2;
            if (layerId != new ObjectId())
            {
                circle1.LayerId = layerId;
            }
            
                      
            return SamplerStatus.OK;
        }
    }
}
