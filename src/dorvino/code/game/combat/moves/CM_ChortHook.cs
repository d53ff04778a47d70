/*
 * Grappling-hook move. When the hook_pull_start animation completes, the caster switches to a
 * looping pull animation and spawns a hook damager aimed at the current target. The hook reports
 * back through two events. A target it reaches is remembered. When the hook returns, the loop
 * ends, and if that target is still alive the caster plays a heal animation, gains a buff and the
 * target is killed outright. Cancelling or ending the move detaches the return handler.
 */
using DG.Tweening;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves {
    class CM_ChortHook : CombatMoveScript {
        public LayerMask TargetLayer;
        public Buff BuffToBeApllied;

        /// <summary>
        /// Hook spawned by the latest SpawnDamager; cancel and end use this reference to
        /// unsubscribe.
        /// </summary>
        DMG_ChortHook grapplingHook;
        Entity hookTarget;

        public override void OnCombatMoveStart() {
            base.OnCombatMoveStart();
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam) {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (animationName == "hook_pull_start" && eventName == "Complete") {
                StartLoop();
                SpawnDamager();
            }
            
        }

        void StartLoop() {
            ChangeEntityAnimation("hook_pull_loop", true);
        }

        public override void OnUpdate() {
            base.OnUpdate();
        }

        private void OnTargetReached(Entity target) {
            hookTarget = target;
        }

        /// <summary>
        /// Runs when the hook comes back whether or not it caught anything; hookTarget stays null
        /// if nothing was reached.
        /// </summary>
        private void OnHookReturned() {
            EndLoop();

            if (hookTarget && !hookTarget.IsDead) {
                ChangeEntityAnimation("heal", false);
                var buffHolder = sourceEntity.GetComponent<BuffHolder>();
                buffHolder.AddBuff(BuffToBeApllied);
                var characterStats = hookTarget.GetComponent<CharacterStats>();

                if (characterStats) {
                    characterStats.ForceKillEnemy();
                }
            }
        }
        void EndLoop() {
            // Keeps the end animation from restarting if it is already playing.
            if (state.CurrentAnimationName == "hook_pull_end") {
                return;
            }
            ChangeEntityAnimation("hook_pull_end", false);
        }

        public override void OnCanceled() {
            base.OnCanceled();
            if (grapplingHook) {
                grapplingHook.OnHookReturned -= OnHookReturned;
                // On cancel the hook is also told to abort, while a normal end only detaches the
                // handler.
                grapplingHook.OnMoveCanceled();
            }
        }

        public override void OnCombatMoveEnd() {
            if (grapplingHook) {
                grapplingHook.OnHookReturned -= OnHookReturned;
            }
            base.OnCombatMoveEnd();
        }

        private void SpawnDamager() { 
            var damagerId = Globals.Content.Damagers.GetById("ChortGraplingHook");
            var damagerObj = damagerId.Spawn(transform);
            var damager = damagerObj.GetComponent<DMG_ChortHook>();
            grapplingHook = damager;
            // Cleared on each spawn so that a target caught by an earlier hook cannot trigger the
            // heal.
            hookTarget = null;
            var instancingDamager = GetComponent<Damager>();
            // The hook starts at the caster's hand, using the chain offset from this object's own
            // Damager data rather than the hook's.
            damagerObj.transform.position = sourceEntity.transform.position + (Vector3)instancingDamager.DamagerData.GrapplingHookChainHandOffset;
            damager.OnTargetReached += OnTargetReached;
            damager.OnHookReturned += OnHookReturned;
            var attackValues = CombatRules.ComputeAttackValues(entity, instancingDamager, null);
            damager.SetProperties(instancingDamager.DamagerData, attackValues, new CombatMoveInstanceData(), 1f);
            // Needs state.CurrentTarget to be set; the launch direction is the unit vector from
            // the hook's start to the target.
            damager.Configure(sourceEntity, new CombatMoveData(),
                (state.CurrentTarget.transform.position - damagerObj.transform.position).normalized, TargetLayer, state.CurrentTarget);
        }
    }
}
