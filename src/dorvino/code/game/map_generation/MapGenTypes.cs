/*
 * Shared map generation types: a placed box and a cell reference, each with grid position and cell
 * type, the set of cell kinds, and the generator's phases in order.
 */
namespace dorvino.code.game.map_generation {

    public struct MapBoxInstance {
        public int x;
        public int y;
        public int side;
        public MapCellType CellType;
        public string additionalTag;
    }

    public struct MapCellRef {
        public int x;
        public int y;
        public MapCellType CellType;
    }

    /// <summary>
    /// Values are explicit and not sequential; each _50 kind sits 32 above its base, for example
    /// Wall is 87 and Wall_50 is 119.
    /// </summary>
    public enum MapCellType {
        Empty = 32,
        Border = 35,

       
        Wall = 87,
        Wall_50 = 119,

        Hole = 72,
        Hole_50 = 104,

        Spike = 83,
        Spike_50 = 115,

        Decoration = 68,

        Walkable = 46,
        WalkableClean = 44,
        Interior = 95,
        BorderSpread = 48,
        BorderSpreadMustFill = 50,

       
        Boxed = 64,

    }

    /// <summary>
    /// Phases are listed in order, from Start (0) to Done (6).
    /// </summary>
    public enum MapGenPhase
    {
        Start,
        SelectQuestsAndRooms,
        LayoutRooms,
        InstantiateRooms,
        AddFloor,
        AddBorders,
        Done
    }

}
