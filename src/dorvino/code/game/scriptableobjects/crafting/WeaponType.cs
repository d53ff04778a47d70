/*
 * Weapon slot kind; Undefined is the zero default.
 */
namespace dorvino.code.game.scriptableobjects.crafting {
    public enum WeaponType {
        Undefined,
        Primary,
        Secondary
    }
}
