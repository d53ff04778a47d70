/*
 * Bounces the buff target along from one contact to the next while it is in the FocusedPushback
 * state, for at most NoOfJumps contacts. Each touch of another entity posts a focused pushback to
 * the target itself, away from the touched entity, and spends one jump. CheckExpired ends the buff
 * once the jumps run out.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;
using Rewired;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.components;
using dorvino.code.game.combat.moves;

namespace dorvino.code.game.buffs
{
    class PushbackTowardsNextEnemyOnContact : BuffEffect
    {
        public int NoOfJumps = 3;

        public float PushbackDistance = 3;

        private CharacterState charState;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            // Cached once, because every contact needs the state check.
            charState = buffTarget.GetComponent<CharacterState>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);

            // All three conditions are required. Contacts outside FocusedPushback neither push nor
            // use up a jump.
            if ( (eventId == BuffEvent.HasTouchedOther) && (charState.HasActiveState(LifecycleState.FocusedPushback)) && (NoOfJumps > 0) )
            {
                // The inspector field itself is the counter. With the default 3, the third
                // qualifying contact brings it to 0, and CheckExpired then reports the buff as
                // expired.
                --NoOfJumps;
                // The pushback is posted to the buff target, not to the touched entity. Its
                // direction runs from the touched entity to the target, so the target rebounds
                // away from what it hit.
                buffTarget.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs
                {
                    Distance = PushbackDistance,
                    PusherPosition = (Vector2)other.transform.position,
                    PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve,
                    PusherWeight = buffTarget.GetComponent<CharacterStats>()[Stat.Weight],
                    PushbackType = PushbackType.Focused,
                    PushDirection = (charState.transform.position - other.transform.position).normalized
                });
            }
        }

        public override bool CheckExpired()
        {
            if (NoOfJumps <= 0)
                return true;

            return false;
        }
    }
}
