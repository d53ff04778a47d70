/*
 * Names three states of a Bukavac, one of which it is in.
 */
namespace dorvino.code.game.behaviours
{
    public enum BukavacState
    {
        /// <summary>
        /// Value 0, so this is the default state.
        /// </summary>
        BukavacStateLand,
        BukavacStateAttack,
        BukavacStateJump
    }
}
