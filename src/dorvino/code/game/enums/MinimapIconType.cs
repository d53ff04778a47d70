/*
 * Kinds of icon shown on the minimap.
 */
namespace dorvino.code.game.enums {
    public enum MinimapIconType {
        Camp,
        Exit,
        Quest,
        Altar,
        Anvil,
        Merchant,
        /// <summary>
        /// Pinned to 7, so 6 has no name; Secret and EnemyTracker follow as 12 and 13.
        /// </summary>
        Encounter = 7,
        OvenBoilingPuddle = 8,
        OvenBurningRock = 9,
        OvenFrozenMushroom = 10,
        OvenPetrifiedTree = 11,
        Secret,
        EnemyTracker
    }
}
