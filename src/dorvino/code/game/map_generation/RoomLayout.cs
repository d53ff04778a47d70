/*
 * Room component whose Size, truncated to whole cells, sets the expected LayoutGrid dimensions.
 * Because of ExecuteInEditMode, Update also runs in the editor; each call creates a grid when none
 * exists and flags a size mismatch, which OnDrawGizmos passes to MapGridHelpers.DrawGrid as the
 * invalid flag. The grid is not resized in this class.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace dorvino.code.game.map_generation
{
    [ExecuteInEditMode]
    public class RoomLayout : MonoBehaviour
    {
        public Vector2 Size;

        public MapGridData LayoutGrid;

        public bool IsInterior;
        public bool KeepFloorClean;
        public bool ShowGrid = true;
        public bool ShowPlaceholders = true;
        bool hasValidGrid = false;

        /// <summary>
        /// Flips ShowGrid each time it is run from the context menu.
        /// </summary>
        [ContextMenu("Toggle Grid")]
        void HideGrid()
        {
            ShowGrid = !ShowGrid;
        }

        void CheckGridValidity()
        {
            hasValidGrid = true;
            if (LayoutGrid == null)
            {
                LayoutGrid = new MapGridData((int)Size.x, (int)Size.y);
                hasValidGrid = true;
            }

            // A Size of 7.9 by 5 expects a 7x5 grid; a grid of any other size is marked invalid
            // but left unchanged.
            if (LayoutGrid.SizeX != (int)Size.x || LayoutGrid.SizeY != (int)Size.y)
            {
                hasValidGrid = false;
                return;
            }
        }

        void Update()
        {
            CheckGridValidity();
        }

        public void OnDrawGizmos()
        {
            MapGeneratorDebug.DrawRect(transform.position, Color.white, Size);
            if (ShowGrid)
            {
                // The bounds are centered on the transform, matching the rectangle drawn above.
                var bounds = new Bounds(transform.position, Size);
                MapGridHelpers.DrawGrid(bounds, LayoutGrid, !hasValidGrid);
            }
        }
    }
}
