/*
 * Pushes back melee attackers whose hits land on the shield. The target is stored on apply because
 * the handler runs outside OnBuffEvent and needs the target's weight. On every Update buff event,
 * the buff asks the global event system to process persistent IvansShieldWasHit events under the
 * key uniqueName, with HandleShieldHit as the handler. For each hit from a melee combat move, a
 * pushback event is posted to the attacker itself, away from this component's position.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.game.combat;
using dorvino.code.engine.systems;

namespace dorvino.code.game.buffs
{
    ///<summary>
    /// This buffs adds pushback for each shield hit, and has property for adjusting the pushback distance.
    ///</summary>
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Shield Pushback")]
    class AddShieldPushback : BuffEffect
    {
        public float PushbackDistance = 2;
        Entity buffTarget;

        /// <summary>
        /// Key handed to ProcessPersistentEvents together with the event id.
        /// </summary>
        string uniqueName = "AddShieldPushback";
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.Update)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.IvansShieldWasHit, uniqueName, HandleShieldHit);            
            }
        }

        void HandleShieldHit(DorvinoEventArgs eventArgs)
        {
            var shieldHitEventArgs = eventArgs as IvansShieldWasHitEventArgs;
            // Hits whose combat move settings are not marked as melee get no pushback.
            if(shieldHitEventArgs.AttackData.CombatMoveSettings.MeleeAttack)
                {
                var executor = shieldHitEventArgs.Attacker;
                // PusherWeight comes from the target's Weight stat, so the target must carry a
                // CharacterStats component.
                executor.PostSelfEvent(DorvinoEvents.PushbackEvent,
                       new PushbackEventArgs
                       {
                           Distance = PushbackDistance,
                           PusherPosition = transform.position,
                           PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve,
                           PusherWeight = buffTarget.GetComponent<CharacterStats>()[Stat.Weight] 
                       });
            }
          
           
        }
    }
}
