/*
 * Finds drawing entities by exact position using DXF-coded selection filters, and moves line
 * endpoints and block inserts from one point to another. The query methods build SelectionFilter
 * arrays from group codes (0 entity type, 8 layer, 10 insertion point or center, 40 radius, 2
 * block name) and hand them to the class's GetSelectionAll, GetSelectionCrossingWindow or
 * GetSelectionCrossingPolygon helpers. Every query swallows exceptions and returns an empty
 * collection or zero, so a caller cannot tell a failure from no match. The MoveEntinPoint methods
 * first select candidates in a small window around the source point, then edit them inside one
 * transaction on this instance's db and return the ids they changed.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
namespace PrilaRen
{
    public partial class BratetecEditInput
    {
        /// <summary>
        /// Gathers INSERT entities on the given layer whose insertion point equals either end of
        /// the arc, by running two exact-point selections and merging the results.
        /// </summary>
        public ObjectIdCollection GetBlockinEndPoint(Arc arc, string layerName)
        {
            ObjectIdCollection result;
            try
            {
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecDataBase megAppCom = new BratetecDataBase();
                Point3d startPoint = arc.StartPoint;
                Point3d endPoint = arc.EndPoint;
                // Group code 0 matches the entity type, 8 the layer name and 10 the insertion
                // point, and a SelectionFilter requires all three entries to match at once.
                TypedValue tvb = new TypedValue(0, "Insert");
                TypedValue tv = new TypedValue(8, layerName);
                TypedValue tv2 = new TypedValue(10, startPoint);
                ObjectIdCollection result2 = bratetecEdit.GetSelectionAll(new SelectionFilter(new TypedValue[]
                {
                    tvb,
                    tv,
                    tv2
                }));
                // Only the point condition changes for the second query; the type and layer
                // entries are reused unchanged.
                tv2 = new TypedValue(10, endPoint);
                ObjectIdCollection objectIdCollection = bratetecEdit.GetSelectionAll(new SelectionFilter(new TypedValue[]
                {
                    tvb,
                    tv,
                    tv2
                }));
                // Ids already found at the start point are skipped, so a block on both ends
                // appears once: if the start gives {A} and the end gives {A, B}, the result is {A,
                // B}.
                foreach (ObjectId item in objectIdCollection)
                {
                    if (!result2.Contains(item))
                    {
                        result2.Add(item);
                    }
                }
                result = result2;
            }
            catch
            {
                // A failure in either selection discards any partial result and yields an empty
                // collection.
                result = new ObjectIdCollection();
            }
            return result;
        }

        /// <summary>
        /// Same exact-point INSERT query on one layer as GetBlockinEndPoint, but for a single
        /// point.
        /// </summary>
        public ObjectIdCollection GetBlockinPoint(Point3d pointOrign, string layerName)
        {
            ObjectIdCollection result;
            try
            {
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecDataBase megAppCom = new BratetecDataBase();
                TypedValue tvb = new TypedValue(0, "Insert");
                TypedValue tv = new TypedValue(8, layerName);
                TypedValue tv2 = new TypedValue(10, pointOrign);
                result = bratetecEdit.GetSelectionAll(new SelectionFilter(new TypedValue[]
                {
                    tvb,
                    tv,
                    tv2
                }));
            }
            catch
            {
                result = new ObjectIdCollection();
            }
            return result;
        }

        public ObjectIdCollection GetBlockCircleinPoint(Point3d pointOrign)
        {
            ObjectIdCollection result;
            try
            {
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecDataBase megAppCom = new BratetecDataBase();
                // The comma list in code 0 lets one filter match both INSERTs and CIRCLEs, and
                // code 10 is compared against the insertion point or the circle center; no layer
                // restriction is applied.
                TypedValue tvb = new TypedValue(0, "Insert,Circle");
                TypedValue tv = new TypedValue(10, pointOrign);
                result = bratetecEdit.GetSelectionAll(new SelectionFilter(new TypedValue[]
                {
                    tvb,
                    tv
                }));
            }
            catch
            {
                result = new ObjectIdCollection();
            }
            return result;
        }

        public ObjectIdCollection GetEntinPointJd(Point3d pointOrign, double jd, TypedValue[] tvs)
        {
            ObjectIdCollection result;
            try
            {
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecDataBase megAppCom = new BratetecDataBase();
                // Builds a square of side 2 × jd centered on the point in XY, keeping Z; for (10,
                // 20) and jd 5 the corners are (5, 15) and (15, 25). The caller's tvs array
                // becomes the filter as given.
                Point3d pt = new Point3d(pointOrign.X - jd, pointOrign.Y - jd, pointOrign.Z);
                Point3d pt2 = new Point3d(pointOrign.X + jd, pointOrign.Y + jd, pointOrign.Z);
                result = bratetecEdit.GetSelectionCrossingWindow(pt, pt2, new SelectionFilter(tvs));
            }
            catch
            {
                result = new ObjectIdCollection();
            }
            return result;
        }

        public ObjectIdCollection GetCirCleKnownRinPoint(Point3d pointOrign, double radius)
        {
            ObjectIdCollection result;
            try
            {
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                BratetecDataBase megAppCom = new BratetecDataBase();
                TypedValue tvb = new TypedValue(0, "Circle");
                // Code 40 is the circle radius, so only circles with exactly this radius and this
                // center are returned.
                TypedValue tv = new TypedValue(40, radius);
                TypedValue tv2 = new TypedValue(10, pointOrign);
                result = bratetecEdit.GetSelectionAll(new SelectionFilter(new TypedValue[]
                {
                    tvb,
                    tv,
                    tv2
                }));
            }
            catch
            {
                result = new ObjectIdCollection();
            }
            return result;
        }

        public int GetBlockNuminPoint(Point3d pointOrign)
        {
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            BratetecDataBase megAppCom = new BratetecDataBase();
            // Starting at 0 means the method returns 0 both when no INSERT sits at the point and
            // when the selection throws.
            int result = 0;
            int result2;
            try
            {
                TypedValue tvb = new TypedValue(0, "Insert");
                TypedValue tv = new TypedValue(10, pointOrign);
                result = bratetecEdit.GetSelectionAll(new SelectionFilter(new TypedValue[]
                {
                    tvb,
                    tv
                })).Count;
                result2 = result;
            }
            catch
            {
                result2 = result;
            }
            return result2;
        }

        public ObjectIdCollection GetBlockNuminPoint(Point3d pointOrign, string blockName)
        {
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            BratetecDataBase megAppCom = new BratetecDataBase();
            ObjectIdCollection result;
            try
            {
                // Code 2 is the block name, so this overload returns the ids of inserts of that
                // block at the point, on any layer.
                TypedValue tvb = new TypedValue(2, blockName);
                TypedValue tv = new TypedValue(10, pointOrign);
                result = bratetecEdit.GetSelectionAll(new SelectionFilter(new TypedValue[]
                {
                    tvb,
                    tv
                }));
            }
            catch
            {
                result = new ObjectIdCollection();
            }
            return result;
        }

        /// <summary>
        /// Moves line endpoints lying on pointOrign to pointTo and, when asked, every INSERT whose
        /// insertion point equals pointOrign, returning the ids it changed.
        /// </summary>
        public ObjectIdCollection MoveEntinPoint(Point3d pointOrign, Point3d pointTo, TypedValue[] tvs, bool is_IncludeBlock)
        {
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            BratetecDataBase megAppCom = new BratetecDataBase();
            // The candidate window is fixed at ±1 drawing unit around the source point; only
            // entities that cross it and pass tvs are examined, and exact point equality then
            // decides which of them change.
            Point3d pt = new Point3d(pointOrign.X - 1.0, pointOrign.Y - 1.0, pointOrign.Z);
            Point3d pt2 = new Point3d(pointOrign.X + 1.0, pointOrign.Y + 1.0, pointOrign.Z);
            // This selection runs before the try block, so an exception here reaches the caller
            // instead of becoming an empty result.
            ObjectIdCollection selectionCrossingWindow = bratetecEdit.GetSelectionCrossingWindow(pt, pt2, new SelectionFilter(tvs));
            ObjectIdCollection objectIdCollection = new ObjectIdCollection();
            ObjectIdCollection result;
            try
            {
                int num = 0;
                using (Transaction transaction = this.db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objectId in selectionCrossingWindow)
                    {
                        // Every candidate is opened for write, including those that end up
                        // unchanged.
                        Entity entity = (Entity)transaction.GetObject(objectId, OpenMode.ForWrite);
                        Line line = entity as Line;
                        if (line != null)
                        {
                            // The start is checked first and the else-if skips the end check, so a
                            // line with both ends on pointOrign only has its start moved and is
                            // listed once.
                            if (line.StartPoint == pointOrign)
                            {
                                objectIdCollection.Add(objectId);
                                line.StartPoint = pointTo;
                            }
                            else if (line.EndPoint == pointOrign)
                            {
                                objectIdCollection.Add(objectId);
                                line.EndPoint = pointTo;
                            }
                        }
                        else
                        {
                            // Arcs touching the point are not reshaped; only lines and block
                            // inserts are moved.
                            Arc arc = entity as Arc;
                            if (arc != null && (arc.StartPoint == pointOrign || arc.EndPoint == pointOrign))
                            {
                                num++;
                            }
                        }
                    }
                    if (is_IncludeBlock)
                    {
                        TypedValue tvb = new TypedValue(0, "Insert");
                        TypedValue tv = new TypedValue(10, pointOrign);
                        // The block search scans the whole drawing by exact insertion point and
                        // ignores tvs, so matching inserts move whatever their layer and whether
                        // or not they crossed the candidate window. The BlockReference cast relies
                        // on the code 0 filter returning only INSERTs.
                        foreach (ObjectId item in bratetecEdit.GetSelectionAll(new SelectionFilter(new TypedValue[]
                        {
                            tvb,
                            tv
                        })))
                        {
                            ((BlockReference)transaction.GetObject(item, OpenMode.ForWrite)).Position = pointTo;
                            // Block ids are appended after the line ids without checking for
                            // duplicates.
                            objectIdCollection.Add(item);
                        }
                    }
                    // Commit comes after all edits; if any GetObject call or assignment throws
                    // first, disposing the uncommitted transaction discards every edit and the
                    // catch returns an empty collection.
                    transaction.Commit();
                }
                result = objectIdCollection;
            }
            catch
            {
                result = new ObjectIdCollection();
            }
            return result;
        }

        /// <summary>
        /// Behaves like the four-argument overload, and also collects ids through
        /// GetBlockinEndPoint for the window selection and layer, which it later passes to Tkzq.
        /// </summary>
        public ObjectIdCollection MoveEntinPoint(Point3d pointOrign, Point3d pointTo, TypedValue[] tvs, bool is_IncludeBlock, string LayerName)
        {
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            BratetecDataBase megAppCom = new BratetecDataBase();
            Point3d pt = new Point3d(pointOrign.X - 1.0, pointOrign.Y - 1.0, pointOrign.Z);
            Point3d pt2 = new Point3d(pointOrign.X + 1.0, pointOrign.Y + 1.0, pointOrign.Z);
            ObjectIdCollection selectionCrossingWindow = bratetecEdit.GetSelectionCrossingWindow(pt, pt2, new SelectionFilter(tvs));
            ObjectIdCollection blockinEndPoint = new ObjectIdCollection();
            // Computed before the transaction starts, so it runs before any line or block is
            // moved.
            blockinEndPoint = bratetecEdit.GetBlockinEndPoint(selectionCrossingWindow, LayerName);
            ObjectIdCollection objectIdCollection = new ObjectIdCollection();
            ObjectIdCollection result;
            try
            {
                int num = 0;
                using (Transaction transaction = this.db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objectId in selectionCrossingWindow)
                    {
                        Entity entity = (Entity)transaction.GetObject(objectId, OpenMode.ForWrite);
                        Line line = entity as Line;
                        if (line != null)
                        {
                            if (line.StartPoint == pointOrign)
                            {
                                objectIdCollection.Add(objectId);
                                line.StartPoint = pointTo;
                            }
                            else if (line.EndPoint == pointOrign)
                            {
                                objectIdCollection.Add(objectId);
                                line.EndPoint = pointTo;
                            }
                        }
                        else
                        {
                            Arc arc = entity as Arc;
                            if (arc != null && (arc.StartPoint == pointOrign || arc.EndPoint == pointOrign))
                            {
                                num++;
                            }
                        }
                    }
                    if (is_IncludeBlock)
                    {
                        TypedValue tvb = new TypedValue(0, "Insert");
                        TypedValue tv = new TypedValue(10, pointOrign);
                        foreach (ObjectId item in bratetecEdit.GetSelectionAll(new SelectionFilter(new TypedValue[]
                        {
                            tvb,
                            tv
                        })))
                        {
                            ((BlockReference)transaction.GetObject(item, OpenMode.ForWrite)).Position = pointTo;
                            objectIdCollection.Add(item);
                        }
                    }
                    transaction.Commit();
                    // Tkzq runs after Commit and receives the same collection for both arguments;
                    // an exception there still lands in the catch and returns an empty collection,
                    // although the moves are already committed.
                    bratetecEdit.Tkzq(blockinEndPoint, blockinEndPoint);
                }
                result = objectIdCollection;
            }
            catch
            {
                result = new ObjectIdCollection();
            }
            return result;
        }

        /// <summary>
        /// Line handling matches MoveEntinPoint; the block search differs, being limited to a
        /// crossing window around pointOrign rather than the whole drawing.
        /// </summary>
        public ObjectIdCollection MoveEntinPoint2(Point3d pointOrign, Point3d pointTo, TypedValue[] tvs, ObjectIdCollection objIdXuan, bool is_IncludeBlock)
        {
            BratetecEditInput bratetecEdit = new BratetecEditInput();
            BratetecDataBase megAppCom = new BratetecDataBase();
            Point3d pt = new Point3d(pointOrign.X - 1.0, pointOrign.Y - 1.0, pointOrign.Z);
            Point3d pt2 = new Point3d(pointOrign.X + 1.0, pointOrign.Y + 1.0, pointOrign.Z);
            ObjectIdCollection selectionCrossingWindow = bratetecEdit.GetSelectionCrossingWindow(pt, pt2, new SelectionFilter(tvs));
            ObjectIdCollection objectIdCollection = new ObjectIdCollection();
            ObjectIdCollection result;
            try
            {
                int num = 0;
                using (Transaction transaction = this.db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objectId in selectionCrossingWindow)
                    {
                        Entity entity = (Entity)transaction.GetObject(objectId, OpenMode.ForWrite);
                        Line line = entity as Line;
                        if (line != null)
                        {
                            if (line.StartPoint == pointOrign)
                            {
                                objectIdCollection.Add(objectId);
                                line.StartPoint = pointTo;
                            }
                            else if (line.EndPoint == pointOrign)
                            {
                                objectIdCollection.Add(objectId);
                                line.EndPoint = pointTo;
                            }
                        }
                        else
                        {
                            Arc arc = entity as Arc;
                            if (arc != null && (arc.StartPoint == pointOrign || arc.EndPoint == pointOrign))
                            {
                                num++;
                            }
                        }
                    }
                    if (is_IncludeBlock)
                    {
                        TypedValue tvb = new TypedValue(0, "Insert");
                        TypedValue tv = new TypedValue(10, pointOrign);
                        // The block window spans 800 units per side; for a source point at (1000,
                        // 1000) the corners are (600, 600) and (1400, 1400). Inserts must still
                        // have their insertion point exactly at pointOrign to match.
                        Point3d pt3 = new Point3d(pointOrign.X - 400.0, pointOrign.Y - 400.0, pointOrign.Z);
                        Point3d pt4 = new Point3d(pointOrign.X + 400.0, pointOrign.Y + 400.0, pointOrign.Z);
                        foreach (ObjectId item in bratetecEdit.GetSelectionCrossingWindow(pt3, pt4, new SelectionFilter(new TypedValue[]
                        {
                            tvb,
                            tv
                        })))
                        {
                            ((BlockReference)transaction.GetObject(item, OpenMode.ForWrite)).Position = pointTo;
                            // Only blocks that both lie in the window and match the exact
                            // insertion point are moved and recorded here.
                            objectIdCollection.Add(item);
                        }
                    }
                    // As in the other overloads, an exception before this Commit discards all
                    // edits and the method returns an empty collection.
                    transaction.Commit();
                }
                result = objectIdCollection;
            }
            catch
            {
                result = new ObjectIdCollection();
            }
            return result;
        }

        /// <summary>
        /// Approximates a circle of radius ptjj around Pcen with a 16-vertex polygon and runs a
        /// crossing-polygon selection with the given filter.
        /// </summary>
        public ObjectIdCollection GetSelectionCrossingCircle(Point3d Pcen, double ptjj, SelectionFilter tvb)
        {
            ObjectIdCollection result;
            try
            {
                BratetecEditInput bratetecEdit = new BratetecEditInput();
                Point3dCollection point3dCollection = new Point3dCollection();
                // Angles run from π/8 (i = 0) to 2π (i = 15) in steps of π/8, or 22.5°, giving 16
                // vertices; the distance argument is 1.2 × ptjj, so for ptjj 10 each vertex is
                // requested 12 units from Pcen.
                for (int i = 0; i < 16; i++)
                {
                    point3dCollection.Add(Tools.GetPolarPoint(Pcen, Math.PI * (i + 1) / 8.0, 1.2 * ptjj));
                }
                result = bratetecEdit.GetSelectionCrossingPolygon(point3dCollection, tvb);
            }
            catch
            {
                // Any failure, including one inside Tools.GetPolarPoint, yields an empty
                // collection rather than an exception.
                result = new ObjectIdCollection();
            }
            return result;
        }
    }
}
