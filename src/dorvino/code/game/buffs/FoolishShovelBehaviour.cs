/*
 * Gives a timed chance to cut the wearer's shovel loop short while a damager is out. Entity events
 * drive the damager: an AnimationChanging to TargetAnimation spawns it on first use and activates
 * it, and any other animation or a CombatMoveEnded deactivates it. Buff Update events arm
 * testForTouching once JumpUpTickDuration of game time has passed. The next HasTouchedOther while
 * the damager is active then rolls ChanceForJump, and on success calls EndLoop on the active
 * move's CM_ZaldezoShovel. After that the flag is disarmed so the timer runs again. OnApply
 * registers the entity handler and OnRemoved unregisters it.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.utils;
using DG.Tweening;
using dorvino.code.game.buffs.passives;

namespace dorvino.code.game.buffs
{
    class FoolishShovelBehaviour : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        public string TargetAnimation;
        
        public float JumpUpTickDuration = 1f;
        [Range(0,1)]
        public float ChanceForJump = 0.25f;

        public LayerMask TargetLayer;
        
        private CharacterState state;
        private CombatMoves cm;

        private Entity buffTarget;
        /// <summary>
        /// Created once by SpawnDamager and afterwards only switched with SetActive. It is never
        /// destroyed here, so the same object is reused for every later TargetAnimation.
        /// </summary>
        private GameObject damagerInstance;

        /// <summary>
        /// Game time summed since the flag was last disarmed. It is reset to zero when it reaches
        /// JumpUpTickDuration.
        /// </summary>
        private float timelapse;

        /// <summary>
        /// True from the tick until the next qualifying touch. While it is true, the timer does not
        /// advance.
        /// </summary>
        private bool testForTouching;
        
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;
            // Takes the ZaldezoCombatMoves component but keeps it as the base type. On an entity
            // without one, cm stays null and the early end never happens.
            cm = buffTarget.GetComponent<ZaldezoCombatMoves>();
            state = buffTarget.GetComponent<CharacterState>();
            buffTarget.RegisterForEvents(OnEntityEvents);
        }
        
        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
            if (damagerInstance)
            {
                // The damager is deactivated rather than destroyed, so none stays active after the
                // buff ends.
                damagerInstance.SetActive(false);
            }
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.AnimationChanging)
            {
                
                AnimationChangingEventArgs args = eventArgs as AnimationChangingEventArgs;
                if (args.AnimationName == TargetAnimation)
                {
                    if (damagerInstance == null)
                    {
                        damagerInstance = SpawnDamager();
                    }

                    damagerInstance.SetActive(true);
                }
                else if (damagerInstance && damagerInstance.activeInHierarchy 
                                         && args.AnimationName != TargetAnimation)
                {
                    damagerInstance.SetActive(false);
                }
                
            }
            
            // Ending the combat move switches the damager off even if the animation has not
            // changed.
            if (eventId == DorvinoEvents.CombatMoveEnded)
            {
                if (damagerInstance && damagerInstance.activeInHierarchy)
                {
                    damagerInstance.SetActive(false);
                }
            }
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
            if (BuffEvent.Update == eventId && testForTouching == false)
            {
                // Example: with JumpUpTickDuration 1 and frame times of 0.4, 0.4 and 0.3, the sum
                // reaches 1.1 on the third update. That arms the flag and resets the sum to 0,
                // dropping the extra 0.1.
                timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);
                if (timelapse >= JumpUpTickDuration)
                {
                    testForTouching = true;
                    timelapse = 0f;
                }
                
            }

            // A touch counts only while the flag is armed and the damager exists and is active.
            // Any such touch disarms the flag, whether or not the roll succeeds.
            if (BuffEvent.HasTouchedOther == eventId && testForTouching && damagerInstance &&
                damagerInstance.activeInHierarchy)
            {
                // cm must be set, which needs a ZaldezoCombatMoves on the wearer, and it must have
                // an active move. That move must also carry CM_ZaldezoShovel, or nothing ends.
                if (MathHelpers.Chance01(ChanceForJump) && cm && cm.ActiveCombatMove)
                {
                    CM_ZaldezoShovel zaldezoShovel = cm.ActiveCombatMove.GetComponent<CM_ZaldezoShovel>();
                    if (zaldezoShovel)
                    {
                        zaldezoShovel.EndLoop();
                    }
                }
                testForTouching = false;
            }
        }

        /// <summary>
        /// Takes the damager registered as "Circular" and spawns it with the wearer's transform. It
        /// is then placed at this effect's own position. Attack values come from the Damager on the
        /// same object as this effect, computed for the wearer. The script is then configured with
        /// the wearer, empty move data, a zero vector and TargetLayer.
        /// </summary>
        private GameObject SpawnDamager()
        {
            DamagerID prefab = Globals.Content.Damagers.GetById("Circular");
            DamagerID instance = prefab.Spawn<DamagerID>(buffTarget.transform);
            instance.transform.position = transform.position;
            DamagerAttackScript script = instance.GetComponent<DamagerAttackScript>();
            Damager damagerTemplate = base.GetComponent<Damager>();
            
            AttackValues attack = CombatRules.ComputeAttackValues(this.buffTarget, damagerTemplate);
            script.SetProperties(damagerTemplate.DamagerData, attack, new CombatMoveInstanceData(), 1);
            script.Configure(this.buffTarget, new CombatMoveData(), Vector2.zero, TargetLayer);
            
            
            return instance.gameObject;
        }
    }
}
