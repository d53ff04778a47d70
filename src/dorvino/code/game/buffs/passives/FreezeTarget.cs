/*
 * Freezes the wearer for the buff's lifetime. OnApply acts only when the target can enter the
 * Stunned state, has positive CurrentWillpower, and carries both MovementData and
 * PathfinderBehaviour. In that case it cancels the active move, stops movement, saves and disables
 * the pathfinder, sets the time scale multiplier to 0, announces a status effect and spawns the
 * VFX. While isActive is set, each buff Update stops movement again. OnRemoved undoes the freeze
 * only when apliedEffect is set, and a Destroyed event resets the time scale separately.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using DG.Tweening;


namespace dorvino.code.game.buffs.passives
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Freeze")]
    class FreezeTarget : BuffEffect
    {
        [Header("VFX")]
        [Strings.DorvinoProperty("dorvino.code.game.Strings+VFXNames.Values")]
        public string EffectName;
        public List<GameObject> VFX;

        private Entity buffTarget;
        private CharacterStats stats;
        private CharacterState state;
        /// <summary>
        /// Set once OnApply has actually frozen the target. OnRemoved checks it, so a buff that
        /// froze nothing posts no removal event and does not touch the time scale.
        /// </summary>
        private bool apliedEffect;
        private MovementData movementData;
        private PathfinderBehaviour pathFinder;
        private bool moveBehaviourState;
        private bool pathFinderState;
        
        /// <summary>
        /// True from OnApply until OnRemoved, whether or not the freeze itself was applied.
        /// </summary>
        private bool isActive;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.Update)
            {
                // movementData is fetched as soon as the state and willpower checks pass. A target
                // with MovementData but no pathfinder is therefore still stopped on each update,
                // without the rest of the freeze.
                if (isActive && movementData != null)
                {
                    movementData.StopMovement();
                }
            }
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
        }

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            stats = buffTarget.GetComponent<CharacterStats>();
            state = buffTarget.GetComponent<CharacterState>();

            if (state && state.HasAvailableState(LifecycleState.Stunned) && stats && stats.CurrentWillpower > 0)
            {
                CombatMoves cm = buffTarget.GetComponent<CombatMoves>();
                movementData = buffTarget.GetComponent<MovementData>();
                pathFinder = buffTarget.GetComponent<PathfinderBehaviour>();
                if (movementData && pathFinder)
                {
                    apliedEffect = true;
                    if (cm != null)
                    {
                        cm.ForceCancelActiveMove();
                    }

                    this.buffTarget = buffTarget;

                    this.buffTarget.RegisterForEvents(OnExecutorEvent);
                
                    movementData.StopMovement();
                    // Saving this flag lets OnRemoved return the pathfinder to its previous state
                    // instead of forcing it on.
                    pathFinderState = pathFinder.enabled;
                    pathFinder.enabled = false;
                    // Zero stops the target's own game time. OnRemoved and the Destroyed handler
                    // set it back to 1, not to a saved value.
                    buffTarget.TimeScaleMultiplier = 0;
                    // SourceID is this component's instance ID, the same one the removal event
                    // sends, so the two events can be matched.
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.NewStatusEffect,
                        new StatusEffectEventArgs()
                        {
                            Duration = buffDuration,
                            Entity = buffTarget,
                            EffectName = EffectName,
                            SourceID = GetInstanceID()
                        });

                    foreach (GameObject vfx in VFX)
                    {
                        vfx.Spawn(buffTarget.transform);
                    }
                }
            }
            isActive = true;
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            if (apliedEffect)
            {
                // Unregistering uses the buffTarget cached in OnApply, while the time scale is
                // reset on the method parameter.
                this.buffTarget.UnregisterFromEvents(OnExecutorEvent);
                buffTarget.TimeScaleMultiplier = 1;
                if (pathFinder)
                {
                    pathFinder.enabled = pathFinderState;
                }
            
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RemoveStatusEffect,
                    new RemoveStatusEffectEventArgs() 
                    {
                        Entity = buffTarget,
                        EffectName = EffectName,
                        SourceID = GetInstanceID()
                    });
            }
            
            isActive = false;
        }
        
        private void OnExecutorEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            // A target destroyed while frozen gets its time scale back to 1 here, without waiting
            // for OnRemoved.
            if (eventId == DorvinoEvents.Destroyed)
            {
                buffTarget.TimeScaleMultiplier = 1;
            }
        }
    }
}
