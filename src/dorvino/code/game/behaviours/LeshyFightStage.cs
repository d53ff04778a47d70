namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// NotInFight is 0, the stage a corrupted Leshy starts in before stage 2.
    /// </summary>
    public enum LeshyFightStage
    {
        NotInFight,
        LeshyFightStage2,
        LeshyFightStage3
    }
}
