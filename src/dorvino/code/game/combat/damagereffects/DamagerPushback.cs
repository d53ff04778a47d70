/*
 * On every hit, posts a pushback event to the struck entity. The event carries the push distance
 * and attack weight from the hit's computed values, the global pushback curve, and a push origin.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagereffects
{
    public class DamagerPushback : DamagerEffect
    {
        public override void Apply(Entity target,
                                   AttackData attackData,
                                   Vector2 direction,
                                   AttackValues damageValues,
                                   DamagerAttackScript damager)
        {
            // The push origin is the attack object's own position, not the attacker's, so the push
            // is measured from where the damager sits.
            target.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs()
            {
                Distance = damageValues.PushbackDistance,
                PusherPosition = attackData.transform.position,
                PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve,
                PusherWeight = damageValues.AttackWeight
            });
        }
    }
}
