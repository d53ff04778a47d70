/*
 * On every hit the buff's target lands, deals pure damage to the hit entity equal to the player's
 * bad luck times Multiplier. For example, bad luck 20 × 0.1 gives 2 damage, tagged with this
 * effect's id.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Bad Luck to Damage")]
    class AddBadLuckToDamage : BuffEffect {
        public float Multiplier = 0.1f;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResult = null) {
            if (eventId == BuffEvent.HasHitOther) {
                // Bad luck is read from the current game's player, not from buffTarget.
                CombatRules.DealPureDamage(other, DorvinoGame.CurrentGame.Player.BadLuck * Multiplier, new Vector2(), new Vector2(), false, false, false, Id);            
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
