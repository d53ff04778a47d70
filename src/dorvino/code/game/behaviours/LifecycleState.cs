using System;

namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// Character states as bit flags: CharacterState keeps several active at once and masks the
    /// available ones.
    /// </summary>
    [Flags]
    public enum LifecycleState
    {
        Idle = 1 << 0,
        Dead = 1 << 1,
        Attacking = 1 << 2,
        Stunned = 1 << 3,
        PushedBack = 1 << 4,
        FocusedPushback = 1 << 5,
        Running = 1 << 6,
        Parryable = 1 << 7,
        Afraid = 1 << 8,
        Dodging = 1 << 9,
        Deflecting = 1 << 10,
        Flying = 1 << 11,
        Blinded = 1 << 12,
        Underground = 1 << 13,
        Invisible = 1 << 14,
        Charged = 1 << 15,
        Tired = 1 << 16,
        ShieldDashing = 1 << 17,
        Staggered = 1 << 18
    }
}
