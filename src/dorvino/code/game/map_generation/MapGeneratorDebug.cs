/*
 * Draws map-generation debugging shapes. Rooms, room groups and exits become rectangle outlines
 * built from Gizmos lines, and roads become Debug lines drawn in the scene view.
 */
using UnityEngine;

namespace dorvino.code.game.map_generation
{
    public class MapGeneratorDebug
    {
        public static void DrawRect(Vector3 pos, Color col, Vector3 scale, bool fillWithColor = false)
        {
            Vector3 halfScale = scale * 0.5f;
            // The corners run around the rectangle in order, so consecutive lines form its
            // outline; all four sit at pos.z plus half the z scale.
            Vector3[] corners = new Vector3[4]
            {
                pos + new Vector3(halfScale.x, halfScale.y, halfScale.z),
                pos + new Vector3(-halfScale.x, halfScale.y, halfScale.z),
                pos + new Vector3(-halfScale.x, -halfScale.y, halfScale.z),
                pos + new Vector3(halfScale.x, -halfScale.y, halfScale.z)
            };

            if (fillWithColor)
            {
            }
            else
            {
                // The previous gizmo color is restored so that callers keep their own color.
                Color oldCol = Gizmos.color;
                Gizmos.color = col;
                Gizmos.DrawLine(corners[0], corners[1]);
                Gizmos.DrawLine(corners[1], corners[2]);
                Gizmos.DrawLine(corners[2], corners[3]);
                Gizmos.DrawLine(corners[3], corners[0]);
                Gizmos.color = oldCol;
            }
        }

        public static void DrawRoad(SpawnedRoad road)
        {
            // Debug.DrawLine draws in the scene view independently of the Gizmos calls.
            UnityEngine.Debug.DrawLine(road.Start, road.End);
        }

        public static void DrawExit(MapGenRoomExit exit, Color c)
        {
            Vector2 exitPos = MapGenHelpers.ComputeExitPosition(exit);
            // Marks the exit with a 0.3-unit square centered on the parent room position plus the
            // exit offset.
            DrawRect(exitPos, c, new Vector3(0.3f, 0.3f, 0.3f));
        }

        internal static void DrawRoomGroupGizmos(DorvinoRoomGroup roomGroup)
        {
            DrawRect(roomGroup.transform.position, Color.magenta, roomGroup.Size);
        }

        internal static void DrawRoomGizmos(DorvinoRoom room)
        {
            DrawRect(room.transform.position, Color.white, room.Size);
        }
        internal static void DrawRoomGizmos(SpawnedRoom room)
        {
            DrawRoomGizmos(room, Color.white);
        }
        internal static void DrawRoomGizmos(SpawnedRoom room, Color color)
        {
            DrawRect(room.Position, color, room.Room.Size);
        }
    }
}
