/*
 * Implements a drag preview that shows a block reference and a yellow circle following the cursor
 * while the user picks an insertion point. Each Sampler call reads two scale values from text
 * files in an fcadini folder beside the assembly, creating or rewriting a file with 1 when it is
 * missing or unreadable. From these values it builds the block's scale and the circle's radius.
 * WorldDraw draws whatever the most recent Sampler call left in blkRef and circle1. TypeA chooses
 * between two block names, and dblR sets the circle's base radius.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;






namespace PrilaRen
{
    public class XhsJig : DrawJig
    {
        private Point3d point2;
        private int typeA;
        private double sqD;
        private double sdD;
        private double sc;
        private double dblr;
        public BlockReference blkRef;
        public Circle circle1 = new Circle();

        private string tkm = "";
        private BratetecDataBase megData = new BratetecDataBase();
        /// <summary>
        /// Both the database and the editor are captured when the jig is constructed, so they
        /// belong to whichever document was active at that moment.
        /// </summary>
        private Database db = HostApplicationServices.WorkingDatabase;
        private Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

        public int TypeA
        { set { typeA = value; } get { return typeA; } }
        public double SqD
        { set { sqD = value; } get { return sqD; } }
        public double SdD
        { set { sdD = value; } get { return sdD; } }
        public double Sc
        { set { sc = value; } get { return sc; } }
        public double dblR
        { set { dblr = value; } get { return dblr; } }

        /// <summary>
        /// Draws the objects rebuilt by Sampler; returning true tells AutoCAD the drawing is
        /// complete.
        /// </summary>
        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(circle1);
            draw.Geometry.Draw(blkRef);
            return true;
        }



        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // The value read from blxs.dat, which later divides the circle radius and feeds the
            // block scale ratio.
            double dblbs = 1.0d;
            if (!File.Exists(GetPathNow() + @"/fcadini/blxs.dat"))
            {
                if (!new DirectoryInfo(GetPathNow() + @"/fcadini").Exists)
                {
                    Directory.CreateDirectory(GetPathNow() + @"/fcadini");
                }
                // Creates an empty file first, then reopens it to write the default of 1 on its
                // first line.
                FileStream FCADfs = new FileStream(GetPathNow() + @"/fcadini/blxs.dat", FileMode.Create);
                FCADfs.Close();
                FCADfs.Dispose();
                StreamWriter FCADsw = new StreamWriter(GetPathNow() + @"/fcadini/blxs.dat");
                FCADsw.WriteLine(1.0d);
                FCADsw.Close();
                dblbs = 1.0d;
            }
            else
            {
                try
                {
                    using (StreamReader FCADsr = new StreamReader(GetPathNow() + @"/fcadini/blxs.dat"))
                    {
                        // Only the first line is parsed, using the current culture. A missing line
                        // or bad text throws and falls into the catch, which rewrites the file
                        // with 1.
                        dblbs = double.Parse(FCADsr.ReadLine().Trim());
                    }
                }
                catch
                {
                    StreamWriter FCADsw = new StreamWriter(GetPathNow() + @"/fcadini/blxs.dat");
                    FCADsw.WriteLine(1.0d);
                    FCADsw.Close();
                    dblbs = 1.0d;
                }
            }
            // The value read from insertbs.dat, handled the same way as blxs.dat.
            double dblpc = 1.0d;
            if (!File.Exists(GetPathNow() + @"/fcadini/insertbs.dat"))
            {
                if (!new DirectoryInfo(GetPathNow() + @"/fcadini").Exists)
                {
                    Directory.CreateDirectory(GetPathNow() + @"/fcadini");
                }
                FileStream FCADfs = new FileStream(GetPathNow() + @"/fcadini/insertbs.dat", FileMode.Create);
                FCADfs.Close();
                FCADfs.Dispose();
                StreamWriter FCADsw = new StreamWriter(GetPathNow() + @"/fcadini/insertbs.dat");
                FCADsw.WriteLine(1.0d);
                FCADsw.Close();
                dblpc = 1.0d;
            }
            else
            {
                try
                {
                    using (StreamReader FCADsr = new StreamReader(GetPathNow() + @"/fcadini/insertbs.dat"))
                    {
                        dblpc = double.Parse(FCADsr.ReadLine().Trim());
                    }
                }
                catch
                {
                    StreamWriter FCADsw = new StreamWriter(GetPathNow() + @"/fcadini/insertbs.dat");
                    FCADsw.WriteLine(1.0d);
                    FCADsw.Close();
                    dblpc = 1.0d;
                }
            }
            // dblpc becomes the ratio blxs/insertbs. For example, 2 and 4 give 0.5, so the block
            // is later scaled by 1/0.5 = 2.
            dblpc = dblbs / dblpc;

            var jigOpts = new JigPromptPointOptions("\n请选择消火栓插入点：");
            jigOpts.Cursor = CursorType.Crosshair;
            // With the origin as base point, a rubber-band line is drawn from 0,0,0 to the cursor.
            jigOpts.BasePoint = new Point3d(0, 0, 0);
            jigOpts.UseBasePoint = true;
            PromptPointResult res = prompts.AcquirePoint(jigOpts);
            if (res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }

            Point3d pc = res.Value;
            // Returning NoChange when the cursor has not moved skips rebuilding the preview
            // objects.
            if (pc == point2)
            {
                return SamplerStatus.NoChange;
            }
            else
            {
                point2 = pc;
            }
            // A TypeA of 0 selects xhsdno. Any other value selects xhssno.
            if (typeA == 0)
            {
                tkm = "xhsdno";
            }
            else
            {
                tkm = "xhssno";
            }
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blkTbl;
                blkTbl = trans.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                if (!blkTbl.Has(tkm))
                {
                    // If the current drawing lacks the block, megData is asked to copy it in. On
                    // failure, the jig is cancelled and the transaction is disposed without a
                    // commit.
                    if (!megData.CopyFromOtherDwg(tkm))
                    {
                        return SamplerStatus.Cancel;
                    }
                }
                ObjectId id = megData.GetBlockDef(tkm);
                if (id == ObjectId.Null)
                {
                    ed.WriteMessage("\n未找到名为：{0}的块定义", tkm);
                    return SamplerStatus.Cancel;
                }
                // A new BlockReference and Circle are created on every moved sample, replacing the
                // previous preview objects. None of them are added to the database.
                blkRef = new BlockReference(point2, id);
                blkRef.Position = point2;
                blkRef.ScaleFactors = new Scale3d(1 / dblpc, 1 / dblpc, 1 / dblpc);
                // The radius is dblr*1000/dblbs. For example, dblR 0.5 with blxs 1 gives a radius
                // of 500.
                circle1 = new Circle(point2, Vector3d.ZAxis, dblr * 1000 / dblbs);
                circle1.ColorIndex = 2;

                trans.Commit();
            }
            return SamplerStatus.OK;
        }
        /// <summary>
        /// Returns the folder of the file behind the executing assembly's first module, which is
        /// where the fcadini folder is kept.
        /// </summary>
        public string GetPathNow()
        {
            string fullname = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            fullname = System.IO.Path.GetDirectoryName(fullname);
            return fullname;
        }
    }







}
