namespace dorvino.code.game.combat.damagers
{
    /// <summary>
    /// What the grappling hook does when it catches something.
    /// </summary>
    public enum HookBehaviourType
    {
        HookBehaviourTypeDefault,
        HookBehaviourTypeHeavyNoPull,
        HookBehaviourTypeAllPullZaldezo
    }
}
