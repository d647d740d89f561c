/*
 * Drag preview for picking polygon vertices and reading the area. Each Sampler call reads a scale
 * factor from fcadini/blxs.dat beside the assembly. It drags the last vertex of polyLine to the
 * cursor and closes the shape from the third vertex on. It then writes "this area(total)" into
 * dbText at the cursor. VerNum tells Sampler which vertex index is being dragged, and PreArea is
 * added to the current area to give AllArea.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using System.IO;
namespace PrilaRen
{
    public class PolyZymj : DrawJig
    {
        public Polyline polyLine = new Polyline();
        public DBText dbText = new DBText();

        #region 属性
        /// <summary>
        /// 中心位置
        /// </summary>
        public Point3d Point1
        {
            get { return point1; }
            set { point1 = value; }
        }
        /// <summary>
        /// 当前选择点
        /// </summary>
        public Point3d Point2
        {
            get { return point2; }
            set { point2 = value; }
        }
        /// <summary>
        /// 当前面积
        /// </summary>
        public double ThisArea
        {
            get { return thisArea; }
            set { thisArea = value; }
        }
        /// <summary>
        /// 之前面积
        /// </summary>
        public double PreArea
        {
            get { return preArea; }
            set { preArea = value; }
        }
        /// <summary>
        /// 总面积
        /// </summary>
        public double AllArea
        {
            get { return allArea; }
            set { allArea = value; }
        }
        /// <summary>
        /// 第几个点
        /// </summary>
        public int VerNum
        {
            get { return verNum; }
            set { verNum = value; }
        }
        #endregion
        private Point3d point1;
        Point3d point2;
        double thisArea;
        double preArea;
        double allArea;
        /// <summary>
        /// Index of the vertex being dragged. When it is 0, the first Sampler call seeds vertex 0
        /// at Point1 and raises it to 1.
        /// </summary>
        int verNum;
        public double ang11a;
        protected override bool WorldDraw(WorldDraw draw)
        {
            // Until there are three vertices, only the outline is shown; the area text appears
            // from then on.
            if (verNum < 2)
                draw.Geometry.Draw(polyLine);
            else
            {
                draw.Geometry.Draw(polyLine);
                draw.Geometry.Draw(dbText);
            }
            return true;
        }
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            BratetecDataBase bratetecData = new BratetecDataBase();
            double blxs;
            // The scale file is read on every cursor sample. A missing file, or a missing fcadini
            // folder, is created holding 1, and 1 is used.
            if (!File.Exists(GetPathNow() + "/fcadini/blxs.dat"))
            {
                DirectoryInfo dir = new DirectoryInfo(GetPathNow() + "/fcadini");
                if (!dir.Exists)
                    Directory.CreateDirectory(GetPathNow() + "/fcadini");
                // The empty file made here is overwritten by the StreamWriter below.
                FileStream fs = new FileStream(GetPathNow() + "/fcadini/blxs.dat", FileMode.Create);
                fs.Close();
                fs.Dispose();
                StreamWriter sw = new StreamWriter(GetPathNow() + "/fcadini/blxs.dat");
                sw.WriteLine(1);
                sw.Close();
                blxs = 1;
            }
            else
            {
                try
                {
                    using (StreamReader sr = new StreamReader(GetPathNow() + "/fcadini/blxs.dat"))
                    {
                        blxs = double.Parse(sr.ReadLine().Trim());
                    }
                }
                catch
                {
                    // Reached when the file is empty (ReadLine returns null) or its first line
                    // does not parse as a double. The file is rewritten with 1, and 1 is used.
                    StreamWriter sw = new StreamWriter(GetPathNow() + "/fcadini/blxs.dat");
                    sw.WriteLine(1);
                    sw.Close();
                    blxs = 1;
                }
            }

            if (verNum == 0)
            {
                polyLine.AddVertexAt(verNum, bratetecData.Point3dto2d(point1), 0, 0, 0);
                verNum++;
            }
            JigPromptPointOptions options = new JigPromptPointOptions();
            options.Cursor = CursorType.Crosshair;
            options.BasePoint = point1;
            options.UseBasePoint = true;
            options.Message = "\n请选择多边形区域顶点：";
            PromptPointResult result = prompts.AcquirePoint(options);
            if (result.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;
            Point3d pwcs = result.Value;
            if (pwcs == point2)
                return SamplerStatus.NoChange;
            point2 = pwcs;
            // If the polyline already has a vertex at index verNum, it is the one placed by the
            // previous sample and is replaced. Example: with verNum 1 and vertices [p1, c], c is
            // removed before the new cursor point goes in. Once the caller raises verNum to 2, the
            // count of 2 no longer equals 3, so c stays fixed.
            if (polyLine.NumberOfVertices == verNum + 1)
                polyLine.RemoveVertexAt(verNum);
            polyLine.AddVertexAt(verNum, bratetecData.Point3dto2d(point2), 0, 0, 0);
            // Closing from three vertices on makes Area include the edge back to the first point.
            if (verNum >= 2)
                polyLine.Closed = true;
            // Text height shrinks as the scale factor grows.
            dbText.Height = 300 / blxs;
            dbText.ColorIndex = 3;
            // Drawing units are scaled by blxs on both axes, then divided by 10^6. Example: a
            // drawn area of 2,000,000 with blxs 2 gives 2,000,000 × 4 / 1,000,000 = 8.
            thisArea = polyLine.Area * blxs * blxs / Math.Pow(10, 6);
            allArea = preArea + thisArea;
            dbText.TextString = ((int)thisArea).ToString() + "(" + ((int)allArea).ToString() + ")";
            dbText.Position = point2;
            dbText.Rotation = ang11a;
            return SamplerStatus.OK;
         
        }


        /// <summary>
        /// Returns the folder of the first module of the executing assembly.
        /// </summary>
        public string GetPathNow()
        {
            string path = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            path = System.IO.Path.GetDirectoryName(path);
            return path;
        }
    }
}
