/*
 * Modes for the Bukavac ranged attack: Normal, Random, or AllDirections.
 */
namespace dorvino.code.game.enums
{
    public enum BukavacRangedAttack
    {
        Normal,
        Random,
        AllDirections
    }
}
