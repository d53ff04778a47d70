/*
 * Stuns the struck entity on every hit, with no chance roll, by posting a stunned event.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Stun")]
    public class DamagerStun : DamagerEffect
    {
        public override void Apply(Entity target,
                                   AttackData attackData,
                                   Vector2 direction,
                                   AttackValues damageValues,
                                   DamagerAttackScript damager)
        {
            // The duration comes from the hit's computed values, unlike the on-hit stun, which
            // uses a fixed duration from its settings.
            target.PostSelfEvent(DorvinoEvents.StunnedEvent, new StunnedEventArgs()
            {
                Duration = damageValues.StunDuration
            });
        }
    }
}
