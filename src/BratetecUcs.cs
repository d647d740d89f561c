/*
 * Extension helpers that create or find a named UCS record, make it current in the active
 * viewport, move its origin, rotate its axes, and test whether two points fall inside a view's
 * rectangle. Each database helper reads objects through the database's TransactionManager, so it
 * must run inside a transaction the caller has already started. Objects are opened for read first,
 * upgraded to write only around the edit, and then downgraded again. AddUCS supplies the ObjectId
 * that SetUCSOrigin and RotateUCS take, while SetCurrentUCS looks the record up by name.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace PrilaRen
{
    public static partial class BratetecUcs
    {
        //***************************************************************************
        //** 函数名称: AddUCS
        //** 功能描述: 添加一个坐标系，返回其ObjectId
        //** 相关函数: 无
        //***************************************************************************
        public static ObjectId AddUCS(this Database db, string UCSName)
        {
            TransactionManager myTM = db.TransactionManager;
            // When the name already exists the table stays open for read and the existing record's
            // id is returned, so repeated calls with the same name never add a second record.
            UcsTable ucsTable = (UcsTable)myTM.GetObject(db.UcsTableId, OpenMode.ForRead, false);
            if (!ucsTable.Has(UCSName))
            {
                // Only Name is set here; the origin and axes stay as the constructor leaves them
                // until SetUCSOrigin or RotateUCS changes them.
                UcsTableRecord myUCS = new UcsTableRecord();
                myUCS.Name = UCSName;
                ucsTable.UpgradeOpen();
                ucsTable.Add(myUCS);
                // Registering the new record with the transaction lets it be committed or rolled
                // back together with the caller's transaction.
                myTM.AddNewlyCreatedDBObject(myUCS, true);
                ucsTable.DowngradeOpen();
            }
            return ucsTable[UCSName];
        }
        //***************************************************************************
        //** 函数名称: SetCurrentUCS
        //** 功能描述: 设置当前的坐标系
        //** 相关函数: 无
        //***************************************************************************
        public static bool SetCurrentUCS(this Database db, string UCSName)
        {
            TransactionManager tm = db.TransactionManager;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            UcsTable ucsTable = (UcsTable)tm.GetObject(db.UcsTableId, OpenMode.ForRead, false);
            // An unknown name leaves the viewport untouched and reports false.
            if (!ucsTable.Has(UCSName)) return false;
            //获取当前视口并设置UCS
            ViewportTableRecord ctr = (ViewportTableRecord)tm.GetObject(db.CurrentViewportTableRecordId, OpenMode.ForWrite, false);
            ctr.SetUcs(ucsTable[UCSName]);
            ctr.DowngradeOpen();
            //更新屏幕
            ed.UpdateTiledViewportsFromDatabase();
            return true;
        }
        //***************************************************************************
        //** 函数名称: SetUCSOrigin
        //** 功能描述: 移动UCS的原点
        //** 相关函数: 无
        //***************************************************************************
        public static void SetUCSOrigin(this ObjectId ucsId, Point3d pt)
        {
            TransactionManager tm = ucsId.Database.TransactionManager;
            UcsTableRecord ucsRec = tm.GetObject(ucsId, OpenMode.ForRead, false) as UcsTableRecord;
            // An id that is not a UCS record makes the cast null, and the method returns without
            // changing anything.
            if (ucsRec == null) return;
            ucsRec.UpgradeOpen();
            ucsRec.Origin = pt;
            ucsRec.DowngradeOpen();
        }
        //***************************************************************************
        //** 函数名称: RotateUCS
        //** 功能描述: 旋转UCS
        //** 相关函数: 无
        //***************************************************************************
        public static void RotateUCS(this ObjectId ucsId, double rotateAngle, Vector3d rotateAxis)
        {
            TransactionManager tm = ucsId.Database.TransactionManager;
            UcsTableRecord ucsRec = tm.GetObject(ucsId, OpenMode.ForRead, false) as UcsTableRecord;
            if (ucsRec == null) return;
            ucsRec.UpgradeOpen();
            Vector3d xAxis = ucsRec.XAxis;
            Vector3d yAxis = ucsRec.YAxis;

            // The angle is taken in degrees, so 90 becomes π/2 radians. Both axes turn by the same
            // angle about the same vector, which keeps their angle to each other, and the origin
            // stays where it was.
            ucsRec.XAxis = xAxis.RotateBy(rotateAngle * Math.PI / 180, rotateAxis);
            ucsRec.YAxis = yAxis.RotateBy(rotateAngle * Math.PI / 180, rotateAxis);
            ucsRec.DowngradeOpen();
        }
        //点是否超出当前视图
        public static bool IfZoom(this ViewTableRecord viewTblRec, Point3d p1, Point3d p2)
        {
            bool isPointsOutOfView = false;
            try
            {
                // The view's rectangle is its center plus and minus half the width and height. For
                // center (0,0), width 100 and height 50, a point must lie within X −50..50 and Y
                // −25..25, edges included.
                Point2d viewCen = viewTblRec.CenterPoint;
                double halfHeight = viewTblRec.Height / 2;
                double halfWidth = viewTblRec.Width / 2;
                double minX = viewCen.X - halfWidth;
                double maxX = viewCen.X + halfWidth;
                double minY = viewCen.Y - halfHeight;
                double maxY = viewCen.Y + halfHeight;
                // Only X and Y are compared and Z is ignored. The result is true if either point
                // lies outside, so (60,0) with the rectangle above gives true.
                if (!(p1.X <= maxX && p1.X >= minX && p1.Y <= maxY && p1.Y >= minY && p2.X <= maxX && p2.X >= minX && p2.Y <= maxY && p2.Y >= minY))
                {
                    isPointsOutOfView = true;
                }
            }
            catch
            {
            }
            // If reading the view throws, the exception is swallowed and false is returned.
            return isPointsOutOfView;
        }
    }
}
