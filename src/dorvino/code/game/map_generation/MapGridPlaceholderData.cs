/*
 * A serializable placeholder slot on the map grid that holds size, type, tags and grid position,
 * with a key built from type and size.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.map_generation
{
    [System.Serializable]
    public struct MapGridPlaceholderData
    {
        public MapPlaceholderSize Size;
        public MapPlaceholderType Type;
        public TagList Tags;
        public Vector2 GridPosition;

        public string GetKey() {
            return "placeholder_" + Type.ToString().ToLower() + "_" +Size.ToString().Substring(5);
        }
    }
}
