/*
 * On every hit, lowers the attacking entity's bad luck by LuckRestored through that entity's
 * CharacterStats. The target is ignored.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Restore Luck")]
    public class DamagerReduceBadLuckOnHitOther : DamagerEffect
    {
        /// <summary>
        /// The current attacker's stats; the asset is shared by every attack that uses it.
        /// </summary>
        CharacterStats state;

        public float LuckRestored = 1.0f;

        public override void Apply(Entity target,
                                   AttackData attackData,
                                   Vector2 direction,
                                   AttackValues damageValues,
                                   DamagerAttackScript damager)
        {
            // The stats are fetched fresh from the source entity on each call, and the field is
            // overwritten every time. Precondition: the source entity must carry CharacterStats.
            state = attackData.SourceEntity.GetComponent<CharacterStats>();

            state.DecreaseBadLuck(LuckRestored, false);
        }
    }
}
