/*
 * Builds and toggles a rectangular arena wall. PreProcess takes a room size, creates four disabled
 * edge colliders from colliderPrefab as children, and computes VisualsPositions along the same
 * rectangle. Raise enables the colliders and spawns a visual near each position with a random
 * delay; Lower plays those visuals out and disables the colliders. arenaRaised stops a second
 * Raise from spawning a duplicate set until Lower is called.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class CombatBlockerArena : MonoBehaviour
    {
        public GameObject colliderPrefab;
        public GameObject visualPrefab;
        public float VisualDensity = 1.0f;

        public Vector2 RoomSize;
        public List<Vector2> VisualsPositions = null;

        BoxCollider2D[] myColliders;

        List<CombatBlockerVisuals> activeVisuals;

        bool arenaRaised = false;

        void CreateCollider(Vector3 start, Vector3 end)
        {
            // The collider sits at the segment's midpoint and spans its length plus one unit in
            // both axes; for example, (-5, -3) to (5, -3) gives centre (0, -3) and size (11, 1).
            Vector3 mid = (start + end) * 0.5f;

            GameObject go = Instantiate(colliderPrefab);
            go.transform.SetParent(transform);
            go.transform.localPosition = mid;

            BoxCollider2D col = go.GetComponent<BoxCollider2D>();

            if (col == null)
            {
                col = go.AddComponent<BoxCollider2D>();
            }

            Vector2 size;
            size.x = 1 + Mathf.Abs(start.x - end.x);
            size.y = 1 + Mathf.Abs(start.y - end.y);
            col.size = size;

            col.enabled = false;
        }

        [ContextMenu("Test")]
        void Test()
        {
            PreProcess(RoomSize);
        }

        public void PreProcess(Vector2 roomSize)
        {
            RoomSize = roomSize;

            // walking col bounds
            Bounds walkingBounds = MapGenHelpers.GetRoomBounds(Vector2.zero, roomSize, 2);

            // 4 points
            Vector2 p0 = walkingBounds.min;
            // p0 and p1 are the bottom corners and p2 and p3 the top ones, so the four calls below
            // build the bottom, top, left and right walls.
            Vector2 p1 = walkingBounds.min + new Vector3(walkingBounds.size.x, 0, 0);
            Vector2 p2 = walkingBounds.min + new Vector3(0, walkingBounds.size.y, 0);
            Vector2 p3 = walkingBounds.max;

            CreateCollider(p0, p1);
            CreateCollider(p2, p3);
            CreateCollider(p0, p2);
            CreateCollider(p1, p3);

            // Collects every BoxCollider2D under this object, not only the four just created.
            myColliders = GetComponentsInChildren<BoxCollider2D>();

            // Positions for enemy visuals
            VisualsPositions = new List<Vector2>();
            // Top and bottom rows run while x is below width plus one, so with width 10 and
            // density 1 they hold x = 0 to 10 and reach the right corners. VisualDensity must be
            // positive or the loop never ends.
            for (float x = 0.0f; x < walkingBounds.size.x + 1; x += VisualDensity)
            {
                VisualsPositions.Add(p0 + new Vector2(x, 0));
                VisualsPositions.Add(p2 + new Vector2(x, 0));
            }

            // Side columns start at y = 1 and stop below the height, because the row loops already
            // cover the corners.
            for (float y = 1.0f; y < walkingBounds.size.y; y += VisualDensity)
            {
                VisualsPositions.Add(p0 + new Vector2(0, y));
                VisualsPositions.Add(p1 + new Vector2(0, y));
            }
        }

        void SetCollidersEnabled(bool enabled)
        {
            if (myColliders == null) return;

            foreach (BoxCollider2D col in myColliders)
            {
                col.enabled = enabled;
            }
        }

        void Awake()
        {
            // Pools 30 visualPrefab instances for Raise to spawn from.
            ObjectPool.CreatePool(visualPrefab, 30);
            SetCollidersEnabled(false);
            activeVisuals = new List<CombatBlockerVisuals>();

            if (VisualsPositions == null)
            {
                VisualsPositions = new List<Vector2>();
            }
        }

        [ContextMenu("Raise")]
        public void Raise()
        {
            if (arenaRaised) return;
            arenaRaised = true;

            activeVisuals.Clear();

            myColliders = GetComponentsInChildren<BoxCollider2D>();
            SetCollidersEnabled(true);

            foreach (Vector2 p in VisualsPositions)
            {
                // Each visual is jittered by up to 0.2 units and starts rising after a random
                // delay of 0 to 1 second.
                GameObject go = visualPrefab.Spawn(transform, (Vector3)(p + Random.insideUnitCircle * 0.2f));
                CombatBlockerVisuals vis = go.GetComponent<CombatBlockerVisuals>();

                activeVisuals.Add(vis);
                vis.Raise(Random.Range(0.0f, 1.0f));
            }
        }

        [ContextMenu("Lower")]
        public void Lower()
        {
            arenaRaised = false;
            foreach (CombatBlockerVisuals pooledObj in activeVisuals)
            {
                pooledObj.Lower(Random.Range(0.0f, 1.0f));
            }

            SetCollidersEnabled(false);
        }

        private void OnDrawGizmos()
        {
            if (VisualsPositions == null) return;

            foreach (Vector2 p in VisualsPositions)
            {
                DorvinoDebug.DrawCircle(transform.position + (Vector3)p, 0.3f, Color.red);
            }
        }
    }

}
