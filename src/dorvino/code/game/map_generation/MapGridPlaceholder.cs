/*
 * Editor component that places a placeholder on its parent RoomLayout's grid. SnapToGrid, run from
 * the context menu, moves the object to the layout's lower-left corner plus Data.GridPosition, and
 * gizmo drawing stops early when the layout hides placeholders.
 */
using UnityEngine;

// When we need to show a placeholder in grid
namespace dorvino.code.game.map_generation
{
    [ExecuteInEditMode]
    public class MapGridPlaceholder : MonoBehaviour
    {
        public MapGridPlaceholderData Data;
        SpriteRenderer spriteRenderer;

        [ContextMenu("Snap To Grid")]
        void SnapToGrid()
        {
            // Requires a RoomLayout on this object or a parent; without one, layout is null and
            // the next line throws.
            var layout = gameObject.GetComponentInParent<RoomLayout>();
            // The layout's Size is centered on its position, so bounds.min is the grid's (0,0)
            // corner.
            var bounds = new Bounds(layout.transform.position, layout.Size);

            transform.position = bounds.min + (Vector3)Data.GridPosition;
        }

        public void OnDrawGizmos()
        {
            var layout = gameObject.GetComponentInParent<RoomLayout>();

            if (layout && !layout.ShowPlaceholders)
            {
                return;
            }
        }

        public void Update()
        {
        }
    }
}
