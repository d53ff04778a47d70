/*
 * How an item count is shown: none, as a number, as sprites, or mixed.
 */
namespace dorvino.code.game.ui {
    public enum ItemsCountDisplay {
        ItemsCountDisplayNone,
        ItemsCountDisplayNumber,
        ItemsCountDisplaySprites,
        ItemsCountDisplayMixed,
    }
}
