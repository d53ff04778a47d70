/*
 * Static helpers that convert between world positions and cells of a grid whose bounds.min is cell
 * (0,0) and whose cells are one world unit wide, and that paint cells or draw debug rectangles for
 * placed boxes. World-to-grid conversion floors or rounds the offset from bounds.min, while
 * GridToWorld adds half a unit to return a cell center. PaintOnGrid goes through MouseToGrid and
 * WorldToGrid and writes only when that lookup succeeds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.game.map_generation
{
    public class MapGridHelpers
    {
        /// <summary>
        /// Maps a world point to a cell by flooring its offset from bounds.min; points on or
        /// outside the edges return false with x and y set to -1.
        /// </summary>
        public static bool WorldToGrid(Bounds bounds, Vector3 world, out int x, out int y)
        {
            Vector3 local = world - bounds.min;

            if (local.x > 0 && local.y > 0 && world.x < bounds.max.x && world.y < bounds.max.y)
            {
                x = Mathf.FloorToInt(local.x);
                y = Mathf.FloorToInt(local.y);
                return true;
            }

            x = y = -1;
            return false;
        }

        /// <summary>
        /// Rounds the offset from bounds.min with no bounds test, so the result may fall outside the grid.
        /// </summary>
        public static void WorldToGridComputed(Bounds bounds, Vector3 world, out int x, out int y)
        {
            Vector3 local = world - bounds.min;

            x = Mathf.RoundToInt(local.x);
            y = Mathf.RoundToInt(local.y);
        }

        /// <summary>
        /// Returns the center of cell (i, j) as bounds.min + (i, j) + 0.5; with bounds.min at
        /// (-5,-3), cell (2,1) gives (-2.5,-1.5). The z component is dropped in the Vector2 result.
        /// </summary>
        public static Vector2 GridToWorld(Bounds bounds, int i, int j)
        {
            Vector3 cellSize = Vector3.one;
            var a = new Vector3(i, j) + bounds.min;
            return a + cellSize * 0.5f;
        }

        /// <summary>
        /// Scales the cell offset by cellSizeMultiplier and then adds a fixed half unit; with
        /// multiplier 2 and bounds.min at the origin, cell (1,1) gives (2.5,2.5).
        /// </summary>
        public static Vector2 GridToWorld(Bounds bounds, int i, int j, float cellSizeMultiplier)
        {
            Vector3 cellSize = Vector3.one;
            var a = new Vector3(i, j) * cellSizeMultiplier + bounds.min;
            return a + cellSize * 0.5f;
        }

        public static bool MouseToGrid(Bounds bounds, MapGridData grid, out int x, out int y)
        {
            Vector2 mousePos = Vector2.zero;
            return WorldToGrid(bounds, mousePos, out x, out y);
        }

        /// <summary>
        /// Writes brush only when MouseToGrid reports an in-bounds cell, so out-of-range positions
        /// leave the grid unchanged.
        /// </summary>
        public static void PaintOnGrid(Bounds bounds, MapGridData grid, MapCellType brush)
        {
            int x, y;
            if (MouseToGrid(bounds, grid, out x, out y))
            {
                grid[x, y] = brush;
            }
        }

        public static void DrawCell(Vector2 gridStart, int x, int y, MapCellType cell, Color outline,
            bool label = false)
        {
            Rect rect = new Rect(gridStart + new Vector2(x, y), Vector2.one);
            Color col = MapGridResources.GetCellColor(cell);
            if (label)
            {
                var style = new GUIStyle();
                style.alignment = TextAnchor.LowerCenter;
                style.normal.textColor = Color.blue;
                var specialName = MapGridResources.GetCellName(cell);
                var text = $"{specialName} ({x},{y})";
            }
        }

        /// <summary>
        /// Each box becomes a side by side square at (box.x, box.y) offset by bounds.min and is
        /// drawn green; a box with a non-null additionalTag is drawn again in blue at the same
        /// place.
        /// </summary>
        public static void DrawBoxes(Bounds bounds, List<MapBoxInstance> boxes)
        {
            foreach (var box in boxes)
            {
                Rect rect = new Rect(new Vector2(box.x, box.y) + (Vector2)bounds.min, new Vector2(box.side, box.side));
                MapGeneratorDebug.DrawRect(rect.center, Color.green, rect.size);
                if (box.additionalTag != null)
                {
                    MapGeneratorDebug.DrawRect(rect.center, Color.blue, rect.size);
                }
            }
        }

        public static void DrawGrid(Bounds bounds, MapGridData grid, bool invalid = false,
            bool useIcons = false, bool drawLabels = false)
        {
        }
    }
}
