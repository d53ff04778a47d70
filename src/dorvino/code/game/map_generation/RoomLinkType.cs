/*
 * How a room links into the layout, from Root to Oven.
 */
namespace dorvino.code.game.map_generation {
    public enum RoomLinkType
    {
        Root,
        Before,
        Branch,
        After,
        Isolated,
        Oven
    }
}
