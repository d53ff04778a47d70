/*
 * When the buff target lands a ranged hit with its primary weapon, the struck entity may be pulled
 * toward the target. The pull is a pushback event posted to the victim, aimed from the victim
 * toward the target and covering PullDistance, and it is gated by a percentage roll against
 * ChanceToPull.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class PullOnRangedAttack : BuffEffect
    {
        private const string UniqueId = "PullOnRangedAttack";

        public float PullDistance = 2;

        [Range(0, 100)]
        public float ChanceToPull = 100;

        private Entity buffTarget;
        private CombatMoves cm;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;
            cm = buffTarget.GetComponent<CombatMoves>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            // The conditions short-circuit from left to right, so the random roll happens only
            // after the event, a non-null victim and hit results, a ranged hit and the primary
            // weapon type have all passed. Melee hits and other weapon types never pull.
            if (eventId == BuffEvent.HasHitOther && other && hitResults != null && !hitResults.IsMelee && hitResults.WeaponType == WeaponType.Primary && MathHelpers.Chance100(ChanceToPull)) 
            {
                // The direction is target minus victim, which turns the pushback into a pull
                // toward the attacker.
                other.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs
                {
                    Distance = PullDistance,
                    PusherPosition = (Vector2)buffTarget.transform.position,
                    PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve,
                    PusherWeight = buffTarget.GetComponent<CharacterStats>()[Stat.Weight],
                    PushbackType = PushbackType.Normal,
                    PushDirection = (buffTarget.transform.position - other.transform.position).normalized
                });
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
