/*
 * Breaks a painted grid into square boxes, working directly on the MapGridData passed in, so the
 * caller's grid changes. ResolveMapCells settles the 50 percent and spread cell types;
 * GatherFillableCells puts each cell that is not Empty, Interior or WalkableClean into
 * CellsToFill; GenerateBlocks draws candidates at random, places the largest allowed box around
 * each, records it in Boxes and marks its cells Boxed or WalkableClean. ComputeAdditionalTags then
 * tags the recorded boxes. GenerateBlocks consumes CellsToFill, so GatherFillableCells must run
 * first, and ComputeAdditionalTags only sees boxes already in Boxes.
 */
using System.Collections.Generic;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.map_generation
{
    public class MapGridSolver
    {
        MapGridData gridData;

        /// <summary>
        /// Counts placed boxes of side 8 or more; once it reaches
        /// MapGridResources.MaxLandmarkBoxes, Border cells fall back to the small size list.
        /// </summary>
        int landmarksAdded = 0;

        /// <summary>
        /// Keeps a reference to originalGrid rather than a copy.
        /// </summary>
        public MapGridSolver(MapGridData originalGrid)
        {
            gridData = originalGrid;
            CellsToFill = new List<MapCellRef>();
            Boxes = new List<MapBoxInstance>();
        }

        public List<MapCellRef> CellsToFill { get; private set; }

        public List<MapBoxInstance> Boxes { get; private set; }

        /// <summary>
        /// Clears earlier candidates first. Each entry records the cell type at gather time;
        /// TryFillCell later rechecks the live value, because boxes placed in between change cells.
        /// </summary>
        public void GatherFillableCells()
        {
            CellsToFill.Clear();
            for (int x = 0; x < gridData.SizeX; x++)
            {
                for (int y = 0; y < gridData.SizeY; y++)
                {
                    var cellType = gridData[x, y];
                    if (cellType != MapCellType.WalkableClean
                        && cellType != MapCellType.Empty
                        && cellType != MapCellType.Interior)
                    {
                        CellsToFill.Add(new MapCellRef() {x = x, y = y, CellType = cellType});
                    }
                }
            }
        }

        /// <summary>
        /// The _50 types become their full type or Walkable through Chance100(50),
        /// BorderSpreadMustFill always becomes Border, BorderSpread becomes Border or Empty, and
        /// Interior becomes WalkableClean; other types stay as they are.
        /// </summary>
        public void ResolveMapCells(float borderFillProbability = 1)
        {
            for (int x = 0; x < gridData.SizeX; x++)
            {
                for (int y = 0; y < gridData.SizeY; y++)
                {
                    var cell = gridData[x, y];
                    switch (cell)
                    {
                        case MapCellType.Wall_50:
                            gridData[x, y] = MathHelpers.Chance100(50) ? MapCellType.Wall : MapCellType.Walkable;
                            break;
                        case MapCellType.Hole_50:
                            gridData[x, y] = MathHelpers.Chance100(50) ? MapCellType.Hole : MapCellType.Walkable;
                            break;
                        case MapCellType.Spike_50:
                            gridData[x, y] = MathHelpers.Chance100(50) ? MapCellType.Spike : MapCellType.Walkable;
                            break;
                        case MapCellType.BorderSpreadMustFill:
                            gridData[x, y] = MapCellType.Border;
                            break;
                        case MapCellType.BorderSpread:
                            // borderFillProbability is a fraction scaled to a percentage here, so
                            // the default 1 passes 100 and 0.25 passes 25.
                            gridData[x, y] =
                                MathHelpers.Chance100(borderFillProbability * 100)
                                    ? MapCellType.Border
                                    : MapCellType.Empty;
                            break;
                        case MapCellType.WalkableClean:
                        case MapCellType.Interior:
                            gridData[x, y] = MapCellType.WalkableClean;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A count of -1 means one attempt per gathered candidate. Count limits attempts, not
        /// placed boxes, because it drops even when TryFillCell fails.
        /// </summary>
        public void GenerateBlocks(int count = -1)
        {
            if (count == -1)
            {
                count = CellsToFill.Count;
            }

            while (count > 0 && CellsToFill.Count > 0)
            {
                // choose a random cell from candidates
                int index = Random.Range(0, CellsToFill.Count);
                MapCellRef cell = CellsToFill[index];
                // Removing the pick means each candidate is tried at most once.
                CellsToFill.RemoveAt(index);

                List<int> allowed_boxes = MapGridResources.AllowedBoxSizes;
                // Border cells get sizes up to 8 only while fewer than MaxLandmarkBoxes such boxes
                // exist; Walkable cells always do, and their side-8 boxes also raise the count.
                if (cell.CellType == MapCellType.Border && landmarksAdded < MapGridResources.MaxLandmarkBoxes)
                {
                    allowed_boxes = MapGridResources.AllowedBoxSizesBig;
                }

                if (cell.CellType == MapCellType.Walkable)
                {
                    allowed_boxes = MapGridResources.AllowedBoxSizesBig;
                }

                TryFillCell(cell, allowed_boxes);

                count--;
            }
        }

        /// <summary>
        /// Looks at row y + box_size + 1 from column x - 1 to x + box_size, skipping cells off the
        /// grid, and counts Walkable, WalkableClean or Empty cells. A side-4 box at y 2 covers rows
        /// 2 to 5, so row 7 is checked, and at least 3 of its up to 6 cells must be free, since 4 /
        /// 2 is 2.
        /// </summary>
        bool BoxHasSpaceAbove(int x, int y, int box_size)
        {
            int free_count = 0;
            for (int i = -1; i < box_size + 1; i++)
            {
                int lx = x + i;
                int ly = y + box_size + 1;
                if (lx >= gridData.SizeX || ly >= gridData.SizeY || lx < 0 || ly < 0)
                {
                    continue;
                }

                var cellType = gridData[lx, ly];
                if (cellType == MapCellType.Walkable
                    || cellType == MapCellType.WalkableClean
                    || cellType == MapCellType.Empty)
                {
                    free_count++;
                }
            }

            return free_count > box_size / 2;
        }

        /// <summary>
        /// Border boxes wider than one cell get the "low" tag when BoxHasSpaceAbove succeeds; Wall
        /// boxes are turned into Border boxes tagged "low" without that test.
        /// </summary>
        public void ComputeAdditionalTags()
        {
            for (int i = 0; i < Boxes.Count; i++)
            {
                var box = Boxes[i];
                if (box.CellType == MapCellType.Border && box.side > 1 && BoxHasSpaceAbove(box.x, box.y, box.side))
                {
                    box.additionalTag = "low";
                }

                if (box.CellType == MapCellType.Wall)
                {
                    box.CellType = MapCellType.Border;
                    box.additionalTag = "low";
                }

                // MapBoxInstance is a struct, so the edited copy must be written back or the
                // change is lost.
                Boxes[i] = box;
            }
        }

        /// <summary>
        /// Skips cells already covered by a box or cleaned, judged by the live grid value rather
        /// than the gathered type.
        /// </summary>
        bool TryFillCell(MapCellRef cell, List<int> allowedBoxSizes)
        {
            var cellValue = gridData[cell.x, cell.y];
            if (cellValue == MapCellType.Boxed
                || cellValue == MapCellType.WalkableClean
                || cellValue == MapCellType.Empty)
            {
                return false;
            }

            // The search uses the gathered type, so every on-grid cell of the box must match that
            // type.
            MapBoxInstance? chosenBox = GetLargestBox(cell.x, cell.y, cell.CellType, allowedBoxSizes);
            if (chosenBox == null)
            {
                return false;
            }

            Boxes.Add(chosenBox.Value);
            // Marks the box Boxed, then re-marks it WalkableClean when the cell was Walkable;
            // either way, later candidates inside it fail the check above.
            MarkBox(chosenBox.Value, MapCellType.Boxed);

            if (cellValue == MapCellType.Walkable)
            {
                MarkBox(chosenBox.Value, MapCellType.WalkableClean);
            }

            if (chosenBox.Value.side >= 8)
            {
                landmarksAdded++;
            }

            return true;
        }

        /// <summary>
        /// Tries each allowed size and keeps the last one that fits, so with ascending lists the
        /// largest wins; returns null when no size fits.
        /// </summary>
        MapBoxInstance? GetLargestBox(int x, int y, MapCellType cellType, List<int> allowedBoxSizes)
        {
            MapBoxInstance? chosenBox = null;
            foreach (int n in allowedBoxSizes)
            {
                if (CanFindSurroundingBox(x, y, cellType, n, out int boxStartX, out int boxStartY))
                {
                    chosenBox = new MapBoxInstance()
                        {x = boxStartX, y = boxStartY, side = n, CellType = cellType};
                }
            }

            return chosenBox;
        }

        /// <summary>
        /// Tries every start corner that keeps (x, y) inside the box, moving down and left; for
        /// size 2 at (5,5) the order is (5,5), (5,4), (4,5), (4,4). The first valid corner is
        /// returned, and on failure both outs are 0.
        /// </summary>
        bool CanFindSurroundingBox(int x, int y, MapCellType cellType, int size, out int boxStartX, out int boxStartY)
        {
            boxStartX = 0;
            boxStartY = 0;
            for (int dx = 0; dx < size; dx++)
            {
                for (int dy = 0; dy < size; dy++)
                {
                    int tryX = x - dx;
                    int tryY = y - dy;
                    if (IsValidBox(tryX, tryY, size, cellType))
                    {
                        boxStartX = tryX;
                        boxStartY = tryY;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Writes markValue into the box's cells, skipping any that fall off the grid.
        /// </summary>
        void MarkBox(MapBoxInstance box, MapCellType markValue)
        {
            for (int bi = 0; bi < box.side; bi++)
            {
                for (int bj = 0; bj < box.side; bj++)
                {
                    int cellx = box.x + bi;
                    int celly = box.y + bj;
                    if (cellx >= gridData.SizeX
                        || celly >= gridData.SizeY || cellx < 0 || celly < 0)
                    {
                        continue;
                    }

                    gridData[cellx, celly] = markValue;
                }
            }
        }

        /// <summary>
        /// Cells off the grid are skipped, so a box may overhang the edge and still pass. A Border
        /// brush accepts Border or Empty cells, letting Border boxes spread over empty space; any
        /// other brush needs an exact match in every checked cell.
        /// </summary>
        bool IsValidBox(int x, int y, int box_size, MapCellType brushType)
        {
            for (int bi = 0; bi < box_size; bi++)
            {
                for (int bj = 0; bj < box_size; bj++)
                {
                    int cellx = x + bi;
                    int celly = y + bj;
                    if (cellx >= gridData.SizeX
                        || celly >= gridData.SizeY || cellx < 0 || celly < 0)
                    {
                        continue;
                    }

                    var checkedBrush = gridData[cellx, celly];
                    if (brushType == MapCellType.Border)
                    {
                        if (checkedBrush != MapCellType.Border
                            && checkedBrush != MapCellType.Empty)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (checkedBrush != brushType)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same acceptance rules as IsValidBox, but the box is centered on (x, y): it starts at x -
        /// box_size / 2, so size 4 at (10,10) spans 8 to 11 and size 1 covers (x, y) alone.
        /// </summary>
        bool CanBeBoxed(int x, int y, int box_size, MapCellType brushType)
        {
            int Shift = box_size / 2;

            for (int bi = 0; bi < box_size; bi++)
            {
                for (int bj = 0; bj < box_size; bj++)
                {
                    int cellx = x - Shift + bi;
                    int celly = y - Shift + bj;
                    if (cellx >= gridData.SizeX
                        || celly >= gridData.SizeY || cellx < 0 || celly < 0)
                    {
                        continue;
                    }

                    var checkedBrush = gridData[cellx, celly];

                    if (brushType == MapCellType.Border)
                    {
                        if (checkedBrush != MapCellType.Border
                            && checkedBrush != MapCellType.Empty)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (checkedBrush != brushType)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }
}
