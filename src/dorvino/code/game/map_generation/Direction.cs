/*
 * Four compass directions, with None as the zero default.
 */
namespace dorvino.code.game.map_generation {
    public enum Direction {
        None,
        North,
        East,
        South,
        West
    }
}
