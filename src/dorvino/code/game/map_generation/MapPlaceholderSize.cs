/*
 * Allowed placeholder sizes, from Size_1x1 up to Size_4x4.
 */
namespace dorvino.code.game.map_generation {
    public enum MapPlaceholderSize {
        Size_1x1,
        Size_1x2,
        Size_2x1,
        Size_2x2,
        Size_1x4,
        Size_4x1,
        Size_4x4
    }
}
