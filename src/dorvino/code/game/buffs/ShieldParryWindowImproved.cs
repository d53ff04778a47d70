/*
 * Parries melee hits that land within a short timed window after the holder starts the combat move
 * named TargetCombatMove. The entity-event handler starts the timer when that move begins. Each
 * Update buff event advances the timer and opens or closes the window. A WasHit buff event that
 * arrives while the window is open calls ParryAttack. ParryAttack cancels the attacker's active
 * move, and optionally the holder's own move. It then pushes the attacker back, stuns it and posts
 * a global parry effect event, and it can also damage the attacker if the attacker carries every
 * tag in EnemyTags.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using Rewired;
using dorvino.code.game.combat;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    internal class ShieldParryWindowImproved : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        public bool CancelShieldBlockOnParry;

        /// <summary>
        /// Seconds of game time after the move starts before the window opens; with the defaults
        /// the window runs from 0.03 s to 0.13 s.
        /// </summary>
        public float TimeOfParryEvent = 0.030f;
        public float ParryWindowDuration = 0.1f;

        [Header("Parry Effects")] public float PushbackDistance = 1.0f;
        public float StunDuration = 1.0f;
        [Header("Damage Effect")]
        public float Damage;
        public string[] EnemyTags;

        /// <summary>
        /// Game time since TargetCombatMove last started. It is only advanced while updateTimelapse
        /// is set.
        /// </summary>
        float timelapse = 0;
        /// <summary>
        /// True while the parry window is open; it gates the WasHit branch below.
        /// </summary>
        bool shouldhandleParryEvent;
        bool updateTimelapse = false;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.RegisterForEvents(OnEntityEvents);
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);

            // The timer runs from the start of the target move until the window closes. After
            // that, Update events do nothing until the move starts again.
            if (updateTimelapse && eventId == BuffEvent.Update)
            {
                // Uses per-entity game time, so slowing the holder's time stretches the window in
                // real time.
                timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);

                // The window closes on the first Update where the timer passes TimeOfParryEvent +
                // ParryWindowDuration. If one frame carries the timer from below TimeOfParryEvent
                // to past that end, the window never opens for that move.
                if (shouldhandleParryEvent && timelapse > TimeOfParryEvent + ParryWindowDuration)
                {
                    shouldhandleParryEvent = false;
                    updateTimelapse = false;
                }
                else if (!shouldhandleParryEvent && timelapse >= TimeOfParryEvent && timelapse < TimeOfParryEvent + ParryWindowDuration)
                {
                    shouldhandleParryEvent = true;

                }
            }

            // Runs after the timer step, so a hit delivered in the same call as the Update that
            // opens the window is already parried.
            if (shouldhandleParryEvent && eventId == BuffEvent.WasHit)
            {
                // Ranged hits and hits without a reported attacker are taken normally.
                if (hitResults != null && hitResults.IsMelee)
                {
                    if(hitResults.Attacker != null)
                    {
                        ParryAttack(buffTarget, hitResults.Attacker.transform);
                    }
                }
            }
        }

        /// <summary>
        /// Requires a CombatMoves component on the holder when CancelShieldBlockOnParry is set. The
        /// attacker needs CombatMoves, CharacterStats and Entity components.
        /// </summary>
        private void ParryAttack(Entity source, Transform target)
        {
            if(CancelShieldBlockOnParry)
            {
                var shieldMoves = source.GetComponent<CombatMoves>();

                shieldMoves.ForceCancelActiveMove(true);
            }


            // Interrupts the attack that was parried.
            var targetCombatMoves = target.GetComponent<CombatMoves>();
            targetCombatMoves.ForceCancelActiveMove(true);

            var targetStats = target.GetComponent<CharacterStats>();
            var sourceStats = source.GetComponent<CharacterStats>();

            Entity targetEntity = target.GetComponent<Entity>();


            // The pushback is directed from the holder's position and uses the holder's Weight
            // stat.
            targetEntity.PostSelfEvent(DorvinoEvents.PushbackEvent,
                new PushbackEventArgs()
                {
                    Distance = PushbackDistance,   
                    PusherPosition = source.transform.position,
                    PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackOnAttackedCurve,
                    PusherWeight = sourceStats[Stat.Weight],
                });


            targetEntity.PostSelfEvent(DorvinoEvents.StunnedEvent, new StunnedEventArgs()
            {
                Duration = StunDuration,

            });

            // Posted through the global event system rather than on either entity.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ParryEffect, new ParryEffectArgs() { Source = source.transform, Target = target });

            // A Damage of 0 skips the tag check, so the parry deals no damage at all.
            if(Damage != 0)
            {
                // Damage is dealt only when the attacker has every tag listed in EnemyTags.
                if (targetEntity.HasAllTags(EnemyTags))
                {
                    targetStats.DealDamage(Damage, false, source, false);
                }
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            // Matches the registration in OnApply, so the handler stops receiving the holder's
            // events once the buff is gone.
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }


        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.CombatMoveStarted)
            {
                var data = eventArgs as CombatMoveEventArgs;
                // Restarting the move restarts the window from zero, even if a previous window was
                // still open.
                if (data.Settings.Name == TargetCombatMove)
                {
                    updateTimelapse = true;
                    shouldhandleParryEvent = false;
                    timelapse = 0;
                }
            }
        }
    }
}
