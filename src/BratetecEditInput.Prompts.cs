/*
 * Wraps AutoCAD prompts and selection calls on ed, turning each result status into a plain return
 * value. The return is an ArrayList holding a bool and, only on success, the value; a keyword
 * index with -1 for no choice; ObjectId.Null; or an ObjectIdCollection left empty on any non-OK
 * status. Methods without UCS in their names treat caller coordinates as world. They move inputs
 * into the current UCS with the inverse of ed.CurrentUserCoordinateSystem and move picked points
 * back with the matrix. UCS-named variants skip both steps. Polygon and fence selections share
 * pointColtoUCS, and the GetSelectionPrevious overloads combine SelectPrevious, GetSelectionAll
 * and SetImpliedSelection.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.EditorInput;



namespace PrilaRen
{
    public partial class BratetecEditInput
    {


        //描述：选取一个点
        //输入：    str, 提示字符串
        //返回：    true 成功拾取点，随后为点的世界坐标
        //          false 没有拾取点，点转到了别的命令，ESC也算
        public ArrayList GetPoint(string str)
        {
            // Callers read al[0] as bool and, only when it is true, al[1] as a world Point3d; on
            // any other outcome the list has a single item, so reading al[1] then throws an index
            // exception.
            ArrayList al=new ArrayList();

            Point3d point;
            PromptPointOptions ppo=new PromptPointOptions(str);
            // AllowNone lets Enter with no point end the prompt with status None, which falls into
            // the false branch below just like Esc.
            ppo.AllowNone = true;

            PromptPointResult ppr = ed.GetPoint(ppo);





            // Only OK counts as a pick; every other status goes to the false branch.
            if(ppr.Status==Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                point = ppr.Value;
                // The prompt returns UCS coordinates, and multiplying by the UCS matrix gives
                // world coordinates. Example: with a UCS whose origin is (100,0,0) and axes
                // parallel to world, a pick at (5,5,0) becomes (105,5,0).
                point = point.TransformBy(ed.CurrentUserCoordinateSystem);

                 al.Add(true);
                 al.Add(point);
                 return al;
            }
            else
            {
                // Only false is added here; the point assigned on this line is not put in the
                // list.
                point=new Autodesk.AutoCAD.Geometry.Point3d(-10000, -10000, 0);
                al.Add(false);
                return al;
            }
        }

        /// <summary>
        /// Works like GetPoint(string), except that AllowNone is left at its default and any
        /// exception is caught. The catch returns an empty list, so callers must check Count before
        /// reading al[0].
        /// </summary>
        public ArrayList GetPointA(string str)
        {
            try
            {
            ArrayList al = new ArrayList();

            Point3d point;
            PromptPointOptions ppo = new PromptPointOptions(str);

            PromptPointResult ppr = ed.GetPoint(ppo);

            if (ppr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                point = ppr.Value;
                point = point.TransformBy(ed.CurrentUserCoordinateSystem);

                al.Add(true);
                al.Add(point);
                return al;
            }
            else
            {
                point = new Autodesk.AutoCAD.Geometry.Point3d(-10000, -10000, 0);
                al.Add(false);
                return al;
            }
            }
            catch
            {
            // This empty list, unlike the one-item false list, has no flag at all.
            return new ArrayList();
            }

        }

        /// <summary>
        /// UCS variant of GetPoint(string): the picked point is returned exactly as the prompt
        /// gives it, in current UCS coordinates, with no transform. Example: under the UCS above, a
        /// pick at (5,5,0) stays (5,5,0).
        /// </summary>
        public ArrayList GetUCSPoint(string str)
        {
            ArrayList al = new ArrayList();

            Point3d point;
            PromptPointOptions ppo = new PromptPointOptions(str);
            ppo.AllowNone = true;

            PromptPointResult ppr = ed.GetPoint(ppo);

            if (ppr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                point = ppr.Value;
                al.Add(true);
                al.Add(point);
                return al;
            }
            else
            {
                point = new Autodesk.AutoCAD.Geometry.Point3d(-10000, -10000, 0);
                al.Add(false);
                return al;
            }
        }

        //描述：拾取一个点，可以追踪 从basePoint开始的一条线
        //输入：   basePoint 基点
        //          str，提示字符串
        //返回：    true 拾取到点，随后为点坐标
        //          false  没有拾取到点，点转到了别的命令，ESC也算
        public ArrayList GetPoint(string str, Point3d basePoint)
        {
            // Gives the same list shape and world result as GetPoint(string), plus a rubber-band
            // line drawn from basePoint while the user moves the cursor.
            ArrayList al = new ArrayList();

            Point3d point;
            PromptPointOptions ppo = new PromptPointOptions(str);
            ppo.AllowNone = true;

            ppo.UseBasePoint = true;
            // basePoint arrives in world coordinates and the prompt works in UCS, so it is
            // multiplied by the inverse UCS matrix. Example: world (105,5,0) under a UCS at
            // (100,0,0) becomes (5,5,0); the picked point is turned back into world after the
            // prompt.
            ppo.BasePoint = basePoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());

            PromptPointResult ppr = ed.GetPoint(ppo);

            if (ppr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                point = ppr.Value;
                point = point.TransformBy(ed.CurrentUserCoordinateSystem);

                al.Add(true);
                al.Add(point);
                return al;
            }
            else
            {
                point = new Autodesk.AutoCAD.Geometry.Point3d(-10000, -10000, 0);
                al.Add(false);
                return al;
            }
        }


        /// <summary>
        /// Both basePoint and the result stay in UCS coordinates. Mixing them with world points
        /// from GetPoint would offset them by the UCS transform.
        /// </summary>
        public ArrayList GetUCSPoint(string str, Point3d basePoint)
        {
            ArrayList al = new ArrayList();

            Point3d point;
            PromptPointOptions ppo = new PromptPointOptions(str);
            ppo.AllowNone = true;

            ppo.UseBasePoint = true;
            // basePoint is passed unchanged, so the caller must already supply a UCS point.
            ppo.BasePoint = basePoint;

            PromptPointResult ppr = ed.GetPoint(ppo);

            if (ppr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                point = ppr.Value;
                al.Add(true);
                al.Add(point);
                return al;
            }
            else
            {
                point = new Autodesk.AutoCAD.Geometry.Point3d(-10000, -10000, 0);
                al.Add(false);
                return al;
            }
        }

        //描述：拾取一个点，可以追踪 从basePoint开始的一个矩形
        //输入：   basePoint 矩形一个角点
        //          str，提示字符串
        //返回：    true 拾取到点，随后为点坐标
        //          false  没有拾取到点，点转到了别的命令，ESC也算

        public ArrayList GetCorner(string str, Point3d basePoint)
        {
            // Works like GetPoint with a base point, but the prompt drags a rectangle from
            // basePoint to the cursor; the returned opposite corner is in world coordinates.
            ArrayList al = new ArrayList();

            Point3d point;
            // The corner prompt also works in UCS, so the world basePoint is converted with the
            // inverse matrix before it is handed to the options.
            PromptCornerOptions ppo = new PromptCornerOptions(str, basePoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()));


            PromptPointResult ppr = ed.GetCorner(ppo);

            if (ppr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                point = ppr.Value;
                point = point.TransformBy(ed.CurrentUserCoordinateSystem);

                al.Add(true);
                al.Add(point);
                return al;
            }
            else
            {
                point = new Autodesk.AutoCAD.Geometry.Point3d(-10000, -10000, 0);
                al.Add(false);
                return al;
            }
        }
        /// <summary>
        /// UCS counterpart of GetCorner: basePoint goes in and the corner comes out in UCS
        /// coordinates, with no conversion either way.
        /// </summary>
        public ArrayList GetUCSCorner(string str, Point3d basePoint)
        {
            ArrayList al = new ArrayList();

            Point3d point;
            PromptCornerOptions ppo = new PromptCornerOptions(str, basePoint);


            PromptPointResult ppr = ed.GetCorner(ppo);

            if (ppr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                point = ppr.Value;
                al.Add(true);
                al.Add(point);
                return al;
            }
            else
            {
                point = new Autodesk.AutoCAD.Geometry.Point3d(-10000, -10000, 0);
                al.Add(false);
                return al;
            }
        }




        //描述：输入一个整型数
        //输入：str---提示语
        //输出：i----输入的数
        //返回：true  输入完毕
        //      false  被另一个命令打断
        public ArrayList GetInt(string str)
        {
            // On success al[1] is a boxed int, so callers cast with (int)al[1]. On any non-OK
            // status, Esc included, the list holds only false and the 0 set below is not returned.
            ArrayList al = new ArrayList();

            int i;

            PromptIntegerOptions pio = new PromptIntegerOptions(str);
            PromptIntegerResult pir = ed.GetInteger(pio);


            if (pir.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                i = pir.Value;

                al.Add(true);
                al.Add(i);
                return al;
            }
            else
            {
                i = 0;
                al.Add(false);
                return al;
            }
        }

        //描述：输入一个浮点数
        //输入：str---提示语
        //输出：d----输入的数
        //返回：true  输入完毕
        //      false  被另一个命令打断
        public ArrayList GetDouble(string str)
        {
            // On success al[1] is a boxed double, read back with (double)al[1]; otherwise the list
            // holds only false.
            ArrayList al = new ArrayList();

            double d;

            PromptDoubleOptions pdo = new PromptDoubleOptions(str);
            PromptDoubleResult pdr = ed.GetDouble(pdo);
            if (pdr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                d = pdr.Value;
                al.Add(true);
                al.Add(d);
                return al;
            }
            else
            {
                d = 0.0;
                al.Add(false);
                return al;
            }
        }

        //描述：输入一个距离
        //输入：str---提示语
        //      basePoint---基点
        //输出：d----输入的距离
        //返回：true  输入完毕
        //      false  被另一个命令打断

        public ArrayList GetDistance(string str, Point3d basePoint)
        {
            // Reads a length, either typed or taken as the distance from basePoint to a picked
            // point. The base point is converted from world to UCS as in GetPoint, while the
            // returned double is a plain scalar and needs no transform.
            ArrayList al = new ArrayList();

            double d;


            PromptDistanceOptions pdo = new PromptDistanceOptions(str);
            pdo.UseBasePoint = true;
            pdo.BasePoint = basePoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
            PromptDoubleResult pdr = ed.GetDistance(pdo);
            if (pdr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                d = pdr.Value;

                al.Add(true);
                al.Add(d);
                return al;
            }
            else
            {
                d = 0.0;
                al.Add(false);
                return al;
            }
        }

        //描述：输入一个角度值
        //输入：str---提示语
        //      basePoint---参考点
        //输出：angle----输入的角度
        //返回：true  输入完毕
        //      false  被另一个命令打断


        public ArrayList GetAngle(string str, Point3d basePoint)
        {
            // Has the same shape as GetDistance but reads an angle, typed or shown by a point
            // picked relative to basePoint. The double in al[1] is passed through as the prompt
            // gives it, with no unit or coordinate conversion here.
            ArrayList al = new ArrayList();

            double angle;

            PromptAngleOptions pdo = new PromptAngleOptions(str);
            pdo.UseBasePoint = true;
            // Converts the reference point from world to UCS, matching GetDistance.
            pdo.BasePoint = basePoint.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
            PromptDoubleResult pdr = ed.GetAngle(pdo);
            if (pdr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                angle = pdr.Value;
                al.Add(true);
                al.Add(angle);
                return al;
            }
            else
            {
                angle = 0.0;
                al.Add(false);
                return al;

            }
        }

        //描述：输入一个关键字，关键字以数组的形式给出
        //输入：str---提示语
        //      strs---关键字数组
        //输出：无
        //返回：如果关键字出现是，返回它的序号，从0开始
        //      -1---命令取消



        public int GetKeyWord(string str, string[] strs)
        {
            // Returns the zero-based position in strs of the chosen keyword. It returns -1 when
            // the status is not OK or when the returned text equals none of the entries.
            int index = -1;//若没作出合法的选择，返回-1

            PromptKeywordOptions pko = new PromptKeywordOptions(str);

            // Each entry becomes a keyword of the prompt in array order, so the position found
            // below lines up with strs.
            foreach (string keyword in strs)
            {
                pko.Keywords.Add(keyword);
            }
            PromptResult kr;

            kr = ed.GetKeywords(pko);
            if (kr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {

                int i = 0;

                // The comparison is exact and case-sensitive on the returned string. The loop does
                // not stop at a match, so if two entries equal the result, the later index is
                // kept.
                foreach (string keyword in strs)
                {
                    if (kr.StringResult == keyword)
                    {
                        index = i;
                    }
                    i++;
                }
            }
            else
            {

                index = -1; ;
            }
            return index;
        }

        /// <summary>
        /// Extends GetKeyWord(string, string[]) with two switches: arbitryInput sets
        /// AllowArbitraryInput and inputNull sets AllowNone.
        /// </summary>
        public int GetKeyWord(string str, string[] strs, bool arbitryInput,bool inputNull )
        {
            int index = -1;//若没作出合法的选择，返回-1

            PromptKeywordOptions pko = new PromptKeywordOptions(str);
            foreach (string keyword in strs)
            {
                pko.Keywords.Add(keyword);

            }
            pko.AllowArbitraryInput = arbitryInput;
            // When inputNull is true, Enter with no reply ends the prompt with a non-OK status, so
            // it returns -1 like a cancel and callers cannot tell the two apart.
            pko.AllowNone = inputNull;

            PromptResult kr;
            kr = ed.GetKeywords(pko);
            if (kr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                // Typed text that equals no entry of strs leaves index at -1, so only listed
                // keywords produce a non-negative result.
                int i = 0;
                foreach (string keyword in strs)
                {
                    if (kr.StringResult == keyword)
                    {
                        index = i;
                    }
                    i++;
                }
            }
            else
            {
                index = -1; ;
            }
            return index;
        }
        //输入字符串
        public ArrayList GetString(string str, bool bool1)
        {
            // On OK, al[1] holds the entered text, cast with (string)al[1]; otherwise the list
            // holds only false.
            ArrayList al = new ArrayList();

            string input = "";
            PromptStringOptions pso = new PromptStringOptions(str);
            // With bool1 true a space becomes part of the text and only Enter ends the input; with
            // it false, a space ends the input like Enter.
            pso.AllowSpaces = bool1;

            PromptResult pr = ed.GetString(pso);
            if (pr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                input = pr.StringResult;
                al.Add(true);
                al.Add(input);
                return al;
            }
            else
            {
                al.Add(false);
                return al;
            }
        }



        //描述：选择一个实体
        //输入：str---提示语
        //返回：获得的实体Id，选择失败时为ObjectId.Null
        public ObjectId GetEntity(string str)
        {
            // Returns the picked entity's ObjectId, or ObjectId.Null when the status is anything
            // but OK, Esc included. Callers test the result against ObjectId.Null or with IsNull.
            PromptEntityOptions peo = new PromptEntityOptions(str);


            PromptEntityResult per = ed.GetEntity(peo);

            if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                return per.ObjectId;
            }
            else
            {
                return ObjectId.Null;
            }
        }

        //描述：获得指定类型的实体
        //输入：str---提示语
        //      types---限定类型，如：typeof(MText)
        //返回：获得的实体Id，选择失败时为ObjectId.Null
        public ObjectId GetEntity(string str, Type[] types)
        {
            // Restricts the pick to the given classes, such as typeof(MText), and returns
            // ObjectId.Null on any non-OK status.
            PromptEntityOptions peo = new PromptEntityOptions(str);

            for (int ii = 0; ii < types.Count(); ii++)
            {
                // The true argument asks for an exact class match, so subclasses of a listed type
                // are not accepted. An empty types array adds no restriction in this loop.
                peo.AddAllowedClass(types[ii], true);
            }

            PromptEntityResult per = ed.GetEntity(peo);


            if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                return per.ObjectId;

            }
            else
            {
                return ObjectId.Null;
            }
        }

        //选择实体集合
        //cio----获得的实体集合
        public ObjectIdCollection GetSelection(string str, SelectionFilter selFilter)
        {
            // Lets the user build a selection set interactively, keeping only objects that pass
            // selFilter. An empty collection comes back on cancel, on an error status, or when
            // nothing passes, so callers should check Count.
            ObjectIdCollection cio = new ObjectIdCollection();

            PromptSelectionOptions pso = new PromptSelectionOptions();
            // MessageForAdding is the text shown while the user adds objects to the set.
            pso.MessageForAdding = str;

            PromptSelectionResult ssPrompt;

            ssPrompt = ed.GetSelection(pso, selFilter);

            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                // The ids from the result are wrapped in a new ObjectIdCollection, replacing the
                // empty one created above.
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }

        /// <summary>
        /// Works the same as the filtered overload, but any object type can be picked.
        /// </summary>
        public ObjectIdCollection GetSelection(string str)
        {
            ObjectIdCollection cio = new ObjectIdCollection();

            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = str;

            PromptSelectionResult ssPrompt;


            ssPrompt = ed.GetSelection(pso);

            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }
        //描述：获得图形中所有实体
        public ObjectIdCollection GetSelectionAll()
        {
            // Selects every object that SelectAll reports, without prompting the user; a non-OK
            // status gives an empty collection.
            ObjectIdCollection cio = new ObjectIdCollection();

            PromptSelectionResult ssPrompt = ed.SelectAll();

            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }

        //描述：获得图形中符合过滤条件的所有实体
        public ObjectIdCollection GetSelectionAll(SelectionFilter selFilter)
        {
            // Non-interactive variant that keeps only objects matching selFilter;
            // GetSelectionPrevious(SelectionFilter) uses it as its source of filtered ids.
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectAll(selFilter);

            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }


        }
        /// <summary>
        /// Non-interactive crossing selection that returns objects inside or crossing the box with
        /// corners point1 and point2. Both corners are world points converted to UCS before the
        /// call.
        /// </summary>
        public ObjectIdCollection GetSelectionCrossingWindow(Point3d point1, Point3d point2)
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectCrossingWindow(point1.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), point2.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()));

            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }



        }
        /// <summary>
        /// Builds a SelectionFilter from tvs, which are DXF code and value pairs, then does the
        /// same crossing selection. Example: one TypedValue with code 0 and value "LINE" keeps only
        /// lines.
        /// </summary>
        public ObjectIdCollection GetSelectionCrossingWindow(Point3d point1, Point3d point2, TypedValue[] tvs)
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectCrossingWindow(point1.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), point2.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), new SelectionFilter(tvs));

            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }

        /// <summary>
        /// Does the same crossing selection with a filter the caller builds.
        /// </summary>
        public ObjectIdCollection GetSelectionCrossingWindow(Point3d point1, Point3d point2, SelectionFilter selFilter)
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectCrossingWindow(point1.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), point2.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), selFilter);

            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }

        /// <summary>
        /// Crossing polygon: the points in pointCol are world vertices that pass through
        /// pointColtoUCS first. Objects inside or crossing the polygon are returned.
        /// </summary>
        public ObjectIdCollection GetSelectionCrossingPolygon(Point3dCollection pointCol)
        {
            ObjectIdCollection cio = new ObjectIdCollection();

            PromptSelectionResult ssPrompt = ed.SelectCrossingPolygon(pointColtoUCS(pointCol));

            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }
        /// <summary>
        /// Returns a new collection in which each world point has been multiplied by the inverse
        /// UCS matrix, and pointCol itself is not modified. Example: with the UCS origin at
        /// (100,0,0) and world-aligned axes, (105,5,0) becomes (5,5,0). The inverse is recomputed
        /// for each point, and an empty input gives an empty result.
        /// </summary>
        public Point3dCollection pointColtoUCS(Point3dCollection pointCol)
        {
            Point3dCollection tmpCol = new Point3dCollection();
            foreach (Point3d p in pointCol)
            {
                tmpCol.Add(p.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()));


            }
            return tmpCol;

        }


        /// <summary>
        /// Crossing polygon with a filter; the vertices are converted the same way.
        /// </summary>
        public ObjectIdCollection GetSelectionCrossingPolygon(Point3dCollection pointCol, SelectionFilter selFilter)
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectCrossingPolygon(pointColtoUCS(pointCol), selFilter);

            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }

        /// <summary>
        /// Window selection: unlike the crossing form, it returns only objects lying fully inside
        /// the box given by the two world corners.
        /// </summary>
        public ObjectIdCollection GetSelectionWindow(Point3d point1, Point3d point2)
        {
            ObjectIdCollection cio = new ObjectIdCollection();

            PromptSelectionResult ssPrompt = ed.SelectWindow(point1.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), point2.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()));

            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }



        }

        /// <summary>
        /// Window selection restricted by selFilter, with both corners converted to UCS first.
        /// </summary>
        public ObjectIdCollection GetSelectionWindow(Point3d point1, Point3d point2, SelectionFilter selFilter)
        {
            ObjectIdCollection cio = new ObjectIdCollection();

            PromptSelectionResult ssPrompt = ed.SelectWindow(point1.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), point2.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), selFilter);
            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }

        /// <summary>
        /// Window polygon: returns only objects lying wholly inside the polygon formed by pointCol
        /// after conversion to UCS.
        /// </summary>
        public ObjectIdCollection GetSelectionWindowPolygon(Point3dCollection pointCol)
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectWindowPolygon(pointColtoUCS(pointCol));
            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }

        /// <summary>
        /// Window polygon with a filter, using the same vertex conversion.
        /// </summary>
        public ObjectIdCollection GetSelectionWindowPolygon(Point3dCollection pointCol, SelectionFilter selFilter)
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectWindowPolygon(pointColtoUCS(pointCol), selFilter);
            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }
        /// <summary>
        /// Fence selection: pointCol is an open path of world points, and objects crossed by any
        /// segment of it are returned.
        /// </summary>
        public ObjectIdCollection GetSelectionFence(Point3dCollection pointCol)
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectFence(pointColtoUCS(pointCol));
            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }




        }

        /// <summary>
        /// Fence selection with a filter, using the same point conversion.
        /// </summary>
        public ObjectIdCollection GetSelectionFence(Point3dCollection pointCol, SelectionFilter selFilter)
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectFence(pointColtoUCS(pointCol), selFilter);
            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }


        }

        /// <summary>
        /// Reads the pickfirst set, meaning objects already selected before the command ran or
        /// placed there by SetImpliedSelection; no prompt is shown.
        /// </summary>
        public ObjectIdCollection GetSelectionImplied()
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectImplied();
            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }

        /// <summary>
        /// Returns what SelectLast reports, the most recently created entity, or an empty
        /// collection on a non-OK status.
        /// </summary>
        public ObjectIdCollection GetSelectionLast()
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectLast();
            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }

        /// <summary>
        /// Returns the previous selection set without prompting, or an empty collection when the
        /// status is not OK.
        /// </summary>
        public ObjectIdCollection GetSelectionPrevious()
        {
            ObjectIdCollection cio = new ObjectIdCollection();
            PromptSelectionResult ssPrompt = ed.SelectPrevious();
            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                return cio;
            }
            else
            {
                return cio;
            }
        }

        //返回选择集中符合过滤条件件的对象
        public ObjectIdCollection GetSelectionPrevious(SelectionFilter selFilter)
        {

            // Intersects the previous selection with the objects in the whole drawing that match
            // selFilter. Example: a previous set {A,B,C} and filter matches {B,D} give {B}. The
            // result follows the order of GetSelectionAll, and the full drawing is filtered even
            // when the previous set is small.
            ObjectIdCollection cio = new ObjectIdCollection();
            ObjectIdCollection objIds = new ObjectIdCollection();
            // 得到以前的选择集
            PromptSelectionResult ssPrompt = ed.SelectPrevious();
            if (ssPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                cio = new ObjectIdCollection(ssPrompt.Value.GetObjectIds());
                // 测试以前是否有选择集
                if (cio.Count == 0)
                {
                    // An OK status with zero ids prints a notice and returns the empty objIds.
                    ed.WriteMessage("\n没有实体被选择");
                    return objIds;
                }
                // 得到符合过滤条件的对象
                foreach (ObjectId objId in GetSelectionAll(selFilter))
                {
                    // Ids that match the filter but were not in the previous set are dropped.
                    if (cio.Contains(objId))
                    {
                        objIds.Add(objId);
                    }
                }
                return objIds;
            }
            else
            {
                return objIds;
            }
        }

        /// <summary>
        /// Makes objIdColz the pickfirst selection after removing ids that are invalid or erased.
        /// The removal changes the caller's collection itself. Returns false only when the argument
        /// is null or empty, and true otherwise, even when every id was removed or an exception was
        /// swallowed.
        /// </summary>
        public Boolean GetSelectionPrevious(ObjectIdCollection objIdColz)
        {

            if (objIdColz == null || objIdColz.Count == 0)
            {
                ed.WriteMessage("\n没有实体被选择");
                return false;
            }

            if (objIdColz.Count > 0)
            {
                try
                {

                    for (int i = 0; i < objIdColz.Count; i++)
                    {
                        if ((!objIdColz[i].IsValid) || objIdColz[i].IsErased)
                        {
                            // RemoveAt shifts later items left, so i is decremented to examine the
                            // item now at the same position. Example: [A, B erased, C erased, D]
                            // removes B at i=1, rechecks position 1, which now holds C, removes it
                            // too, and ends as [A, D].
                            objIdColz.RemoveAt(i);
                            i--;
                        }
                    }

                    // The remaining ids are moved into an array because SetImpliedSelection takes
                    // ObjectId[].
                    ObjectId[] idArray = new ObjectId[objIdColz.Count];

                    for (int i = 0; i < objIdColz.Count; i++) idArray[i] = objIdColz[i];

                    ed.SetImpliedSelection(idArray);
                    GetSelectionImplied();
                }
                catch
                {
                }
            }
            return true;
        }


    }


}
