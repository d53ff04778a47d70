/*
 * Direction stored as a sign, Forward 1 and Backward -1; the default of 0 has no name.
 */
namespace dorvino.code.game.utils {
    public enum TransitionDirection
    {
        Forward = 1,
        Backward = -1
    }
}
