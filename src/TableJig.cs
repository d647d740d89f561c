/*
 * Highlights the table row under the cursor. Sampler computes the table's extent from its
 * Position, row heights and column widths, then finds the hit row and the Y of its top. WorldDraw
 * draws a one-row overlay table there, shown only while the cursor is inside the table. iHitRow is
 * -1 outside the table.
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
    public class TableJig : DrawJig
    {
        Point3d point2;
        public Table table = new Table();
        Table hitRowTable = new Table();
        public int iHitRow;
        bool is_In;
        int rowNum;
        int colNum;
        Point3d pointCrd;
        double yMinThisRow;
        double yMaxThisRow;
        protected override bool WorldDraw(WorldDraw draw)
        {
            // The overlay has a fixed one-row, seven-column layout with 300-high rows and
            // 1000-wide columns. It is placed at the table's left edge and the hit row's top.
            hitRowTable.Position = new Point3d(pointCrd.X, yMaxThisRow, point2.Z);
            hitRowTable.SetSize(1, 7);
            hitRowTable.SetRowHeight(300);
            hitRowTable.SetColumnWidth(1000);
            if (is_In == false)
            {
                hitRowTable.ColorIndex = 1;
                hitRowTable.Visible = false;
            }
            else
            {
                hitRowTable.Visible = true;
                hitRowTable.ColorIndex = 5;
            }
            
            draw.Geometry.Draw(hitRowTable);
            return true;

        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // The extent is recomputed on each sample, with rows stacking downward and columns
            // rightward from Position.
            pointCrd = table.Position;
            rowNum = table.NumRows;
            colNum = table.NumColumns;

            double xMin = pointCrd.X;
            double yMax = pointCrd.Y;

            double xMax = xMin;
            double yMin = yMax; ;
            for (int i = 0; i < rowNum; i++)
            {
                yMin -= table.RowHeight(i);
            }

            for (int j = 0; j < colNum; j++)
            {
                xMax += table.ColumnWidth(j);
            }
            JigPromptPointOptions promptOpts = new JigPromptPointOptions("\n请选择行：");
            promptOpts.Cursor = CursorType.Crosshair;
            PromptPointResult ret = prompts.AcquirePoint(promptOpts);


            if (ret.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }

            Point3d p = ret.Value;
            if (p == point2)//当前鼠标位置和上次未发生变化
            {
                return SamplerStatus.NoChange;
            }
            else
            {
                point2 = p;
            }
            double px = point2.X;
            double py = point2.Y;
            table.GetContentColor(0, 0, 0); ;

            // Points on the border count as inside.
            if (px < xMin || px > xMax || py > yMax || py < yMin)
            {
                is_In = false;
                iHitRow = -1;
            }
            else
            {
                is_In = true;
                yMaxThisRow = yMax;
                // Rows are walked from the top, and the first row whose bottom is at or below the
                // cursor is the hit. Example: top 1000, three 300-high rows and cursor Y 650: row
                // 0 spans 700 to 1000 and misses; row 1 spans 400 to 700 and hits, so the overlay
                // top is 700.
                for (int i = 0; i < rowNum; i++)
                {
                    yMinThisRow = yMaxThisRow - table.RowHeight(i);
                    if (py >= yMinThisRow)
                    {
                        iHitRow = i;
                        // Setting i to rowNum ends the loop while leaving yMaxThisRow at the hit
                        // row's top.
                        i = rowNum;
                    }
                    else
                    {
                        yMaxThisRow = yMinThisRow;
                    }
                }
            }
            return SamplerStatus.OK;
        }
    }
    

}
