using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace dorvino.code.game.map_generation
{
    /// <summary>
    /// Stateless helpers for room placement geometry and seeded shuffling; Direction.None or any
    /// unhandled value maps to None or a zero vector.
    /// </summary>
    public class MapGenHelpers
    {
        /// <summary>
        /// Gives the direction a child room's exit must face to meet the parent's exit, e.g. a
        /// North exit is met by a South exit.
        /// </summary>
        public static Direction Invert(Direction direction) {
            switch (direction) {
                case Direction.North: return Direction.South;
                case Direction.East: return Direction.West;
                case Direction.South: return Direction.North;
                case Direction.West: return Direction.East;
            }
            return Direction.None;
        }
        /// <summary>
        /// Each result is the exit vector rotated by -90 degrees, e.g. North (0,1) gives (-1,0);
        /// the sign does not matter to callers that scale it by a value in -1..1.
        /// </summary>
        public static Vector2 GetPerpendicularVector(Direction direction) {
            //we return -90* and 90* from the original exit vector
            switch (direction)
            {
                case Direction.North: return new Vector2(-1, 0);
                case Direction.South: return new Vector2(1, 0);
                case Direction.East: return new Vector2(0, -1);
                case Direction.West: return new Vector2(0, 1);
            }
            return Vector2.zero;
        }

        public static Vector2 GetExitVector(Direction direction) {
            switch (direction)
            {
                case Direction.North: return new Vector2(0, 1);
                case Direction.East: return new Vector2(1, 0);
                case Direction.South: return new Vector2(0, -1);
                case Direction.West: return new Vector2(-1, 0);
            }
            return Vector2.zero;
        }
        
        /// <summary>
        /// An exit with no parent room is treated as relative to the origin, so its offset is its
        /// world position.
        /// </summary>
        public static Vector2 ComputeExitPosition(MapGenRoomExit exit) {
            Vector2 parentRoomPos = Vector2.zero;
            if (exit.ParentRoom != null) {
                parentRoomPos = exit.ParentRoom.Position;
            }

            Vector2 exitPos = parentRoomPos + exit.ExitData.Offset;
            return exitPos;
        }
        /// <summary>
        /// If the room has several exits with the same direction the last one wins; with none it
        /// returns zero.
        /// </summary>
        public static Vector2 ComputeExitOffset(RoomData room, Direction exit) {
            Vector2 exitOffset = Vector2.zero;
            foreach (RoomExitData exitData in room.Exits) {
                if (exit == exitData.Direction) {
                    exitOffset = exitData.Offset;
                }
            }
            return exitOffset;
        }

        /// <summary>
        /// Picks where a child room goes: step out from the parent exit by a random road length,
        /// slide sideways by up to RoomSlideRatio of the room size, then shift so the child's
        /// opposite exit lines up.
        /// </summary>
        public static Vector2 GetRandomizedRoomPosition(RoomData room, MapGenRoomExit exit, MapGenStateData state) {
            //we compute the exit position where we need to place another room and use as base
            Vector2 exitPos = ComputeExitPosition(exit);

            //based on where the exit is on the parent room, we compute the room exit that will be used by the child room
            Vector2 roomExitOffset = Vector2.zero;
            // Last matching exit wins; a room with no exit facing back gives a zero offset, so the
            // room centre sits on the road end.
            foreach (RoomExitData d in room.Exits) {
                if (exit.ExitData.Direction == Invert(d.Direction) ) {
                    roomExitOffset = d.Offset;
                }
            }

            //we need the exitVector, which represents the grid alignment for the dugeon
            Vector2 exitVector = GetExitVector(exit.ExitData.Direction);

            //we need to know which is the "perpendicular" vector to the room
            Vector2 perpVector = GetPerpendicularVector(exit.ExitData.Direction);

            //we obtain a random vector for room sliding and -1 and 1 using state.RandomRange
            Vector2 slide = Vector2.Scale( perpVector * state.RandomRange(-1f, 1f), room.Size * state.metrics.RoomSlideRatio);

            //this is the new roomPosition where we want to place the room that will be added
            Vector2 newRoomPos = exitPos + exitVector * state.RandomRange(state.metrics.RoadLengthMin, state.metrics.RoadLengthMax) + slide;
            // Subtracting the child's exit offset turns the desired exit point into the room
            // centre.
            Vector2 roomExitPos = newRoomPos - roomExitOffset;
            //we snap to the whole grid, odd sized rooms get a 0.5f offset
            float roomOffsetSizeX = room.Size.x % 2 != 0 ? 0.5f : 0; 
            float roomOffsetSizeY = room.Size.y % 2 != 0 ? 0.5f : 0;
            // The int cast truncates toward zero, so negative coordinates round up, e.g. -2.7
            // becomes -2, then 0.5 is added for an odd width giving -1.5; an odd-sized room's
            // centre sits on a half cell so its edges land on whole cells.
            roomExitPos.x = (int)roomExitPos.x + roomOffsetSizeX;
            roomExitPos.y = (int)roomExitPos.y + roomOffsetSizeY;
            
            return roomExitPos;
        }

        public static Bounds GetRoomBounds(RoomData room, Vector2 position, float borderWidth = 0) {
            return GetRoomBounds(position, room.Size, borderWidth);
        }
        /// <summary>
        /// Bounds are centred on position; the border is added on every side, so size grows by
        /// twice borderWidth, e.g. a 4x6 room with border 1 gives 6x8.
        /// </summary>
        public static Bounds GetRoomBounds(Vector2 position, Vector2 roomSize, float borderWidth = 0) {
            Vector2 size = roomSize + borderWidth * 2 * Vector2.one;
            return new Bounds(position, size);
        }

        /// <summary>
        /// Unlike Bounds, Rect takes its minimum corner, so the centre is moved back by half the
        /// padded size.
        /// </summary>
        public static Rect GetRoomRect(RoomData room, Vector2 position, float borderWidth = 0) {
            Vector2 size = room.Size + borderWidth * 2 * Vector2.one;
            return new Rect(position - 0.5f* size, size);
        }

        /// <summary>
        /// Fisher-Yates shuffle driven by the generator's random source, so the order is
        /// reproducible for a seed; lists of 0 or 1 item are left unchanged.
        /// </summary>
        public static void ShuffleList(System.Collections.IList list, MapGenStateData state) {
            int n = list.Count;
            while (n > 1) {
                n--;
                // k is in 0..n inclusive, letting an element stay in place.
                int k = state.RandomInt(n + 1);

                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
