// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput jigs), written for PrilaRen's callers; not AutoCAD.
// A drag is one click: the answer line goes to the jig's Sampler through AcquirePoint, then WorldDraw runs.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    public class JigPromptPointOptions : PromptOptions
    {
        public JigPromptPointOptions() : base("") { }
        public JigPromptPointOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public CursorType Cursor { get; set; }
    }

    public class JigPrompts
    {
        readonly Editor editor;
        internal JigPrompts(Editor editor) { this.editor = editor; }
        internal PromptResult Last { get; private set; }

        // The answer as a world point (typed in the current UCS), a keyword of the options, or the cancel.
        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var r = editor.AskPoint(options.Text, options.Keywords);
            if (r.Status == PromptStatus.OK) r = new PromptPointResult(PromptStatus.OK, r.Value.TransformBy(editor.CurrentUserCoordinateSystem));
            Last = r;
            return r;
        }
    }

    public abstract class DrawJig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        protected abstract bool WorldDraw(WorldDraw draw);
        internal SamplerStatus RunSampler(JigPrompts prompts) { return Sampler(prompts); }
        internal bool RunWorldDraw(WorldDraw draw) { return WorldDraw(draw); }
    }
}
