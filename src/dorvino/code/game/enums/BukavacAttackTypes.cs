/*
 * The two Bukavac attack kinds, Spit (0) and Jump (1).
 */
namespace dorvino.code.game.enums
{
    public enum BukavacAttackTypes
    {
        Spit,
        Jump
    }
}
