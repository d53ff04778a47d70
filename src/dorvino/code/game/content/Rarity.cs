/*
 * Rarity tiers spaced by ten, rising from VeryCommon (0) to VeryRare (40).
 */
namespace dorvino.code.game.content {
    public enum Rarity {
        VeryCommon = 0,
        Common = 10,
        Uncommon = 20,
        Rare = 30,
        VeryRare = 40
    }
}
