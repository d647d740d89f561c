/*
 * Drags a rectangle preview from a fixed corner, point1, to the cursor in a frame turned by ang,
 * and labels it with its area. Each Sampler call first reads a drawing scale from blxs.dat beside
 * the assembly. It then maps the cursor back by -ang to point3, builds the axis-aligned box
 * between point1 and point3, and passes its four edges to BratetecTrans.Rotate with point1 and
 * ang. WorldDraw draws those edges, the guide line from point1 to the cursor and the area text.
 * The caller sets point1, ang, ang11a and preArea before dragging, and can read xLen, yLen,
 * thisArea and allArea afterwards.
 */
using System;
using System.IO;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;

namespace PrilaRen
{
    public class RectZymj : DrawJig
    {
        public Line linex = new Line();
        public Line line1 = new Line();
        public Line line2 = new Line();
        public Line line3 = new Line();
        public Line line4 = new Line();
        public DBText dbText = new DBText();
        /// <summary>
        /// point1 is the fixed corner and the prompt's base point. point2 is the last cursor
        /// position, kept so that repeated samples can be skipped.
        /// </summary>
        Point3d point1;
        Point3d point2;
        Point3d lowerLeft;
        Point3d lowerRight;
        Point3d upperLeft;
        Point3d upperRight;
        /// <summary>
        /// Angle in radians of the rectangle's frame. The cursor is turned by minus this value
        /// before the box is built, and the edges are turned by it afterwards.
        /// </summary>
        double ang;

        /// <summary>
        /// Rotation given to the area text, used as is and independent of ang.
        /// </summary>
        public double ang11a;
        
        public Point3d Point1
        {
            get { return point1; }
            set { point1 = value; }
        }

        public Point3d Point2
        {
            get { return point2; }
            set { point2 = value; }
        }

        public double Ang
        {
            get { return ang; }
            set { ang = value; }
        }
        /// <summary>
        /// Side lengths of the rectangle in its own frame, rewritten on each accepted sample.
        /// </summary>
        public double xLen;
        public double yLen;
        public Point3d point3;

        public double ThisArea
        {
            get { return thisArea; }
            set { thisArea = value; }
        }
        public double PreArea
        {
            get { return preArea; }
            set { preArea = value; }
        }
        public double AllArea
        {
            get { return allArea; }
            set { allArea = value; }
        }

        private double thisArea;
        /// <summary>
        /// Running total from earlier rectangles. Sampler only reads it, adding thisArea to it to
        /// form allArea.
        /// </summary>
        private double preArea;
        private double allArea;

        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(linex);

            draw.Geometry.Draw(line1);
            draw.Geometry.Draw(line2);
            draw.Geometry.Draw(line3);
            draw.Geometry.Draw(line4);

            draw.Geometry.Draw(dbText);

            return true;

        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            //比例
            double drawingScale;
            // The scale is re-read from disk on every sample, so a change to blxs.dat takes effect
            // at the next cursor move. A missing file is created holding 1, and the scale is then
            // 1.
            string filename = GetPathNow() + "/fcadini/blxs.dat";
            if (!File.Exists(filename))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(GetPathNow() + "/fcadini");
                if (!dirInfo.Exists)
                {
                    Directory.CreateDirectory(GetPathNow() + "/fcadini");
                }
                // The empty file is created first so that the StreamWriter below opens an existing
                // file and writes "1" into it.
                FileStream f = new FileStream(filename, FileMode.Create);
                f.Close();
                f.Dispose();
                StreamWriter sw1 = new StreamWriter(filename);
                sw1.WriteLine((1).ToString());
                sw1.Close();
                drawingScale = 1;
            }
            else
            {
                try
                {
                    using (StreamReader sr = new StreamReader(filename))
                    {
                        string str1 = sr.ReadLine();
                        drawingScale = double.Parse(str1.Trim());
                    }
                }
                catch
                {
                    // An unreadable or non-numeric first line is overwritten with 1, and the scale
                    // falls back to 1, so the rest of the sample never sees a failed parse.
                    StreamWriter sw1 = new StreamWriter(filename);
                    sw1.WriteLine((1).ToString());
                    sw1.Close();
                    drawingScale = 1;
                }
            }



            //比例





            JigPromptPointOptions promptOpts = new JigPromptPointOptions("\n请选择另一角点：");
            promptOpts.Cursor = CursorType.Crosshair;
            promptOpts.BasePoint = point1;
            promptOpts.UseBasePoint = true;
            PromptPointResult ret = prompts.AcquirePoint(promptOpts);
            

            if (ret.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }

            Point3d p = ret.Value;
            // An unchanged cursor position skips rebuilding all the geometry.
            if (p == point2)//当前鼠标位置和上次未发生变化
            {
                return SamplerStatus.NoChange;
            }
            else
            {
                point2 = p;
            }

            double len;
            double dragAng;

            //求point3
            len = point2.DistanceTo(Point1);
            BratetecDataBase megdata = new BratetecDataBase();
            Vector2d vx = megdata.Point3dto2d(point2) - megdata.Point3dto2d(point1);
            dragAng = vx.Angle;
            // point3 is point2 at the same distance from point1 but at angle dragAng - ang, which
            // is the cursor in the rectangle's own frame; GetPolarPoint sets its Z to 0. Example:
            // point1 (0,0), point2 (0,10) and ang of π/2 give dragAng π/2 and point3 (10,0).
            point3 = Tools.GetPolarPoint(point1, dragAng - ang, len);
            double X1, X2, Y1, Y2;
            X1 = point1.X;
            X2 = point3.X;
            Y1 = point1.Y;
            Y2 = point3.Y;
            // A cursor in line with point1 along either frame axis would give a zero-width box, so
            // the sample is dropped and the previous preview stays.
            if (X1 == X2 || Y1 == Y2)
            {
                return SamplerStatus.NoChange;
            }
            double xMax;
            double xMin;
            double yMax;
            double yMin;


            // Sorting the two corners lets the box work in whichever quadrant the cursor lies.
            if (X1 > X2)
            {
                xMax = X1;
                xMin = X2;
            }
            else
            {
                xMax = X2;
                xMin = X1;
            }

            if (Y1 > Y2)
            {
                yMax = Y1;
                yMin = Y2;
            }
            else
            {
                yMax = Y2;
                yMin = Y1;
            }
            //矩形长和宽
            xLen = xMax - xMin;
            yLen = yMax - yMin;
            //四个角点
            lowerLeft = new Point3d(xMin, yMin, point1.Z);
            lowerRight = new Point3d(xMax, yMin, point1.Z);
            upperLeft = new Point3d(xMin, yMax, point1.Z);
            upperRight = new Point3d(xMax, yMax, point1.Z);


            BratetecTrans megtrans = new BratetecTrans();
            linex = new Line(point1, point2);
            line1 = new Line(lowerLeft, lowerRight);
            // Each edge is built unrotated and then handed to Rotate about point1 by ang, which
            // returns it toward the cursor's real direction.
            megtrans.Rotate(line1, point1, ang, false);
            line2 = new Line(lowerLeft, upperLeft);
            megtrans.Rotate(line2, point1, ang, false);
            line3 = new Line(lowerRight, upperRight);
            megtrans.Rotate(line3, point1, ang, false);
            line4 = new Line(upperLeft, upperRight);
            megtrans.Rotate(line4, point1, ang, false);
            linex.ColorIndex = 3;

            // The area polyline uses the unrotated corners, and a rotation keeps area, so the
            // value matches the drawn box. The fifth vertex repeats lowerLeft to close the loop.
            Polyline lwpoly = new Polyline();
            lwpoly.AddVertexAt(0, megdata.Point3dto2d(lowerLeft), 0, 0, 0);
            lwpoly.AddVertexAt(1, megdata.Point3dto2d(lowerRight), 0, 0, 0);
            lwpoly.AddVertexAt(2, megdata.Point3dto2d(upperRight), 0, 0, 0);
            lwpoly.AddVertexAt(3, megdata.Point3dto2d(upperLeft), 0, 0, 0);
            lwpoly.AddVertexAt(4, megdata.Point3dto2d(lowerLeft), 0, 0, 0);

            // Text height shrinks as the scale grows: scale 1 gives 300, and scale 2 gives 150.
            dbText.Height = 300 / drawingScale;
            dbText.ColorIndex = 3;

            // Area is the drawing area times the scale squared, divided by one million. Example: a
            // 2000 by 3000 box gives 6 at scale 1 and 24 at scale 2.
            thisArea = (lwpoly.Area) * drawingScale * drawingScale / Math.Pow(10, 6);
            
            allArea = preArea + thisArea;
            // Both figures are truncated, not rounded. Example: thisArea 6.9 with preArea 10 shows
            // "6(16)".
            dbText.TextString = ((int)thisArea).ToString() + "("
            + ((int)allArea).ToString() + ")";
            // The label sits at the cursor.
            dbText.Position = point2;

            dbText.Rotation = ang11a;



            return SamplerStatus.OK;
        }

        /// <summary>
        /// Returns the folder holding the first module of the running assembly; blxs.dat lives
        /// under its fcadini subfolder.
        /// </summary>
        public String GetPathNow()	//获取本地路径
        {
            string str = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            str = System.IO.Path.GetDirectoryName(str);
            return str;
        }
    }
}
