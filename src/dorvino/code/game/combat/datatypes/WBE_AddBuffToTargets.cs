/*
 * Adds the configured Buff to each entity the base class selects for this break effect. Entities
 * that are dead or have no BuffHolder are skipped.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/WeaponBreakEffects/AddBuffToOwner")]
    public class WBE_AddBuffToTargets : WBE_AffectTargets
    {
        public Buff Buff;

        public override void Target(Entity target)
        {
            if (Buff == null)
            {
                return;
            }

            if (target == null)
            {
                return;
            }

            var buffHolder = target.GetComponent<BuffHolder>();
            // The owner and last-hit paths in the base class pass entities unchecked, so the dead
            // test is repeated here.
            if (buffHolder && !target.IsDead)
            {
                buffHolder.AddBuff(Buff);
            }
        }
    }
}
