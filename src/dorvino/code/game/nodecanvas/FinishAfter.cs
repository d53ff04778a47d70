/*
 * Chooses whether a step finishes when its animation ends or after a time.
 */
namespace dorvino.code.game.nodecanvas
{
    public enum FinishAfter
    {
        AnimationEnd,
        Time
    }
}
