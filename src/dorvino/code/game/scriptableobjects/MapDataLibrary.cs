/*
 * Lists map data assets using the default name-based lookup.
 */
using dorvino.code.game.map_generation;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class MapDataLibrary : ContentTypeLibrary<MapData>
    {
    }
}
