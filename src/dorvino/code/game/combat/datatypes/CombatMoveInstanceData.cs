using dorvino.code.game.user_data;

namespace dorvino.code.game.combat.datatypes
{
    /// <summary>
    /// What one use of a combat move was started with. A struct, so default(...) is an empty
    /// instance and every script gets its own copy at setup.
    /// </summary>
    public struct CombatMoveInstanceData
    {
        public Weapon weapon;
        public AttackValues attackValues;
    }
}
