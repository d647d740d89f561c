/*
 * Extension helpers for the jigs: plan-point and elevation arithmetic, entity erase and copy in
 * the working database, folder lookups, and an intersection wrapper. Erase and Copy(ObjectId) each
 * open and commit their own transaction on HostApplicationServices.WorkingDatabase.
 */
using System;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;

namespace PrilaRen
{
    public static class Tools
    {
        public static Point3d GetPolarPoint(this Point3d p1,double ang,double len)
        {
            // The point is offset by len along X and then rotated about the Z axis through p1,
            // which places it at angle ang. The result's Z is always 0, whatever p1.Z is. Example:
            // p1 (10,0,5), ang π/2 and len 3 give (10,3,0).
            Point3d p2 = new Point3d(p1.X + len, p1.Y, p1.Z);
            Point3d rotated = p2.RotateBy(ang, Vector3d.ZAxis, p1);
            return new Point3d(rotated.X, rotated.Y, 0);
        }

        public static Point3d PointAtLine(this Line line, Point3d p1)
        {
            // If reading the line throws, p1 is returned unchanged.
            Point3d pE1 = new Point3d(p1.X, p1.Y, p1.Z);

            try
            {
                Point3d pStart = line.StartPoint;
                Point3d pEnd = line.EndPoint;
                // Distances are measured in plan, and Z is interpolated linearly by their ratio.
                // Example: a line from (0,0,0) to (10,0,20) and p1 (5,0,7) give Z 10.
                double dis1 = new Point3d(p1.X, p1.Y, 0).DistanceTo(new Point3d(pStart.X, pStart.Y, 0));
                double dis = new Point3d(pEnd.X, pEnd.Y, 0).DistanceTo(new Point3d(pStart.X, pStart.Y, 0));
                pE1 = new Point3d(p1.X, p1.Y, pStart.Z + dis1 / dis * (pEnd.Z - pStart.Z));
            }
            catch
            { }



            return pE1;
        }

        /// <summary>
        /// 删除实体
        /// </summary>
        public static void Erase(this ObjectId objId)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // Any exception here aborts the transaction and is swallowed, so the caller
                    // gets no signal and nothing is erased.
                    Entity ent = (Entity)tran.GetObject(objId, OpenMode.ForWrite);
                    if (ent != null)
                    {
                        ent.Erase();
                    }
                    tran.Commit();
                }
                catch
                {
                    tran.Abort();
                }
            }
        }
        /// <summary>
        /// 复制实体
        /// </summary>
        public static ObjectId Copy(this ObjectId objId)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Entity ent;

            BratetecDataBase bratetecDataBase = new BratetecDataBase();
            // A zero displacement makes GetTransformedCopy a plain clone. The copy is added
            // through AppendEntity, and the id it returns is passed back.
            Matrix3d m = Matrix3d.Displacement(new Vector3d());

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                ent = ((Entity)tran.GetObject(objId, OpenMode.ForWrite)).GetTransformedCopy(m);
                tran.Commit();
            }
            return bratetecDataBase.AppendEntity(ent);
        }

        /// <summary>
        /// 复制一个实体
        /// </summary>
        public static ObjectId Copy(this Entity ent)
        {
            BratetecDataBase bratetecDataBase = new BratetecDataBase();
            Matrix3d m = Matrix3d.Displacement(new Vector3d());
            Entity entCpy = ent.GetTransformedCopy(m); ;
            return bratetecDataBase.AppendEntity(entCpy);
        }

        public static string GetPathNow()	//获取本地路径
        {
            try
            {
                // On any failure this returns an empty string instead of throwing.
                string str = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                str = System.IO.Path.GetDirectoryName(str);
                return str;
            }
            catch
            {
                return "";
            }
        }
        public static string GetsysPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.System);
        }

        public static void IntersectWithA(this Entity ent, Entity entityPointer,
            Intersect intersectType, Point3dCollection points, long thisGraphicSystemMarker = 0, long otherGraphicSystemMarker = 0)
        {

            // Intersection points are added to points. Points already in the collection stay, so
            // the collection must be cleared before it is reused.
            ent.IntersectWith(entityPointer, intersectType, points, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
