/*
 * Names four kinds of weapon for a Koschei.
 */
namespace dorvino.code.game.behaviours
{
    public enum KoscheiWeaponType
    {
        /// <summary>
        /// Value 0, so this is the default weapon.
        /// </summary>
        KoscheiWeaponTypeAxe,
        KoscheiWeaponTypeMace,
        KoscheiWeaponTypeLongsword,
        KoscheiWeaponTypeShortsword
    }
}
