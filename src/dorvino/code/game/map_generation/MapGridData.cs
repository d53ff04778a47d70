/*
 * Stores a rectangular grid of MapCellType values in one flat row-major array, where cell (x, y)
 * sits at index y * SizeX + x. The indexer reads Empty and drops writes for indices outside the
 * array, and Merge, MergeEmpty, Resize and PadWithSpace overwrite or rebuild cells in place.
 * Resize and PadWithSpace swap in a new array together with new SizeX and SizeY, so the array and
 * both sizes change as one; all three are public fields, so other code can still set them
 * separately. It also lists edge cells for a rectangular or elliptical border.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.game.map_generation
{
 /// <summary>
 /// Unity serializes the public fields values, SizeX and SizeY; Size is computed and not stored.
 /// </summary>
 [Serializable]
    public class MapGridData
    {
        public MapCellType[] values;

        /// <summary>
        /// Sets both sizes before calling Reset, because Reset sizes its array from SizeX * SizeY.
        /// </summary>
        public MapGridData(int x, int y)
        {
            SizeX = x;
            SizeY = y;
            values = new MapCellType[x * y];
            Reset();
        }

        public int Size => SizeX * SizeY;

        public int SizeX;

        public int SizeY;

        /// <summary>
        /// Builds a grid of the same size and copies it cell by cell; if values is shorter than
        /// SizeX * SizeY the missing cells come out Empty, and any extra entries are dropped.
        /// </summary>
        public MapGridData Copy()
        {
            MapGridData data = new MapGridData(SizeX, SizeY);
            for (int index = 0; index < data.values.Length; index++)
            {
                if (index < values.Length)
                {
                    data.values[index] = values[index];
                }
                else
                {
                    data.values[index] = MapCellType.Empty;
                }
            }

            return data;
        }

        /// <summary>
        /// Copies source cells into the existing array without changing SizeX or SizeY;
        /// Array.CopyTo throws when source holds more cells than this array, and a shorter source
        /// leaves the remaining cells as they were.
        /// </summary>
        public void CopyFrom(MapGridData source)
        {
            source.values.CopyTo(values, 0);
        }

        /// <summary>
        /// Replaces the array with one of SizeX * SizeY cells, each set to Empty explicitly.
        /// </summary>
        public void Reset()
        {
            values = new MapCellType[SizeX * SizeY];
            for (int index = 0; index < values.Length; index++)
            {
                values[index] = MapCellType.Empty;
            }
        }

        public MapCellType this[int x, int y]
        {
            get
            {
                int index = getIndex(x, y);
                if (index >= 0 && index < values.Length)
                {
                    return values[getIndex(x, y)];
                }

                return MapCellType.Empty;
            }
            set
            {
                int index = getIndex(x, y);
                if (index >= 0 && index < values.Length)
                {
                    values[getIndex(x, y)] = value;
                }
            }
        }

        /// <summary>
        /// Accepts only coordinates above zero and below the sizes; on failure cellType is left
        /// untouched and false is returned.
        /// </summary>
        bool TryGetCellValue(int x, int y, ref MapCellType cellType)
        {
            if (x > 0 && y > 0 && x < SizeX && y < SizeY)
            {
                cellType = this[x, y];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps each offset within kx of the origin whose DorvinoMath.IsometricDistanceHack
        /// distance lies strictly between the half-diagonal and kx, shifted to the truncated grid
        /// center. For a 10x6 grid the center is (5,3), the radius sqrt(34) is about 5.83, so kx is
        /// 7 and offsets -7 to 7 are scanned. Points are not clipped to the grid.
        /// </summary>
        public List<Vector2> GetBorderCellsEllipse()
        {
            var center = new Vector2(SizeX, SizeY) * 0.5f;
            float defaultRadius = center.magnitude;
            int kx = ((int)defaultRadius) + 2;
            List<Vector2> ret = new List<Vector2>();
            for (int dx = -kx; dx < kx + 1; dx++)
            {
                for (int dy = -kx; dy < kx + 1; dy++)
                {
                    float dist = DorvinoMath.IsometricDistanceHack(new Vector2(dx, dy), Vector2.zero);
                    if (dist > defaultRadius && dist < kx)
                    {
                        ret.Add(new Vector2((int)center.x + dx, (int)center.y + dy));
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Adds the full bottom and top rows, then the left and right columns without their
        /// corners, so a 3x3 grid yields 8 cells. With SizeY 1 or SizeX 1 the two rows or the two
        /// columns coincide and cells appear twice.
        /// </summary>
        public List<Vector2> GetBorderCells()
        {
            List<Vector2> ret = new List<Vector2>();
            for (int x = 0; x < SizeX; x++)
            {
                ret.Add(new Vector2(x, 0));
                ret.Add(new Vector2(x, SizeY - 1));
            }

            for (int y = 1; y < SizeY - 1; y++)
            {
                ret.Add(new Vector2(0, y));
                ret.Add(new Vector2(SizeX - 1, y));
            }

            return ret;
        }

        int getIndex(int x, int y)
        {
            return y * SizeX + x;
        }

        /// <summary>
        /// Index for a row width other than SizeX, used while copying between arrays of different
        /// widths.
        /// </summary>
        int getIndex(int x, int y, int size)
        {
            return y * size + x;
        }

        /// <summary>
        /// Grows the grid by the given margins: bottom and left shift existing cells up and right,
        /// top and right add space beyond them. Padding a 4x3 grid with top 1, bottom 2, left 1,
        /// right 0 gives 5x6, with old (0,0) landing at (1,2). Negative margins crop, because
        /// shifted cells that fall outside the new size are skipped.
        /// </summary>
        public void PadWithSpace(
            int top, int bottom,
            int left, int right)
        {
            int newSizeX = SizeX + left + right;
            int newSizeY = SizeY + top + bottom;
            MapCellType[] newValues = new MapCellType[newSizeX * newSizeY];
            for (int index = 0; index < newSizeX * newSizeY; index++)
            {
                newValues[index] = MapCellType.Empty;
            }

            for (int x = 0; x < SizeX; x++)
            {
                for (int y = 0; y < SizeY; y++)
                {
                    int newX = x + left;
                    int newY = y + bottom;
                    if (newX >= newSizeX || newY >= newSizeY)
                    {
                        continue;
                    }

                    if (newX < 0 || newY < 0)
                    {
                        continue;
                    }

                    newValues[getIndex(newX, newY, newSizeX)] = values[getIndex(x, y, SizeX)];
                }
            }


            // The sizes and array are swapped only after the copy, since the copy above still
            // reads the old width through SizeX.
            SizeX = newSizeX;
            SizeY = newSizeY;
            values = newValues;
        }

        /// <summary>
        /// Keeps the bottom-left corner fixed: cells with x below new_x and y below new_y keep
        /// their coordinates, the rest are dropped, and new cells start Empty.
        /// </summary>
        public void Resize(int new_x, int new_y)
        {
            MapCellType[] newValues = new MapCellType[new_x * new_y];
            for (int index = 0; index < new_x * new_y; index++)
            {
                newValues[index] = MapCellType.Empty;
            }

            for (int x = 0; x < SizeX; x++)
            {
                for (int y = 0; y < SizeY; y++)
                {
                    if (x >= new_x || y >= new_y)
                    {
                        continue;
                    }

                    newValues[getIndex(x, y, new_x)] = values[getIndex(x, y, SizeX)];
                }
            }


            SizeX = new_x;
            SizeY = new_y;
            values = newValues;
        }

        /// <summary>
        /// Fills a sizeX by sizeY rectangle at (posX, posY) with replaceEmptyWith, clipped to this
        /// grid; no source grid is read.
        /// </summary>
        public void MergeEmpty(int sizeX, int sizeY, int posX, int posY, MapCellType replaceEmptyWith = MapCellType.Empty)
        {
            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    int destX = posX + x;
                    int destY = posY + y;
                    if (destX > 0 && destY > 0 && destX < SizeX && destY < SizeY)
                    {
                        this[destX, destY] = replaceEmptyWith;
                    }
                }
            }
        }

        /// <summary>
        /// Writes gridData into this grid with its origin at (posX, posY), clipped to this grid.
        /// Empty source cells are written as replaceEmptyWith, so with the default they clear the
        /// destination cell instead of leaving it unchanged.
        /// </summary>
        public void Merge(MapGridData gridData, int posX, int posY, MapCellType replaceEmptyWith = MapCellType.Empty)
        {
            if (gridData == null) return;
            for (int x = 0; x < gridData.SizeX; x++)
            {
                for (int y = 0; y < gridData.SizeY; y++)
                {
                    int destX = posX + x;
                    int destY = posY + y;
                    if (destX > 0 && destY > 0 && destX < SizeX && destY < SizeY)
                    {
                        var val = gridData[x, y];
                        if (val == MapCellType.Empty)
                        {
                            val = replaceEmptyWith;
                        }

                        this[destX, destY] = val;
                    }
                }
            }
        }
    }
}
