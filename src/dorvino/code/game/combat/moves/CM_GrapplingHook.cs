/*
 * Player grappling-hook move. At start it records which button triggered the move and shows a
 * straight cursor trail. After hook_throw_start completes, hook_throw_loop plays. Each update
 * checks that the chained fork is still equipped and cancels the move if not. Once the secondary
 * button is released, or another button is pressed, it releases the hook and posts the release
 * events. The hook damager is wired up in OnDamagerPostConfig, and its return callback plays
 * hook_throw_end; cancel and end both unsubscribe from it.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_GrapplingHook : CombatMoveScript
    {
        InputData inputData;
        /// <summary>
        /// Button that started the move; a different LastButtonPressedId later counts as a release.
        /// </summary>
        uint buttonId;

        DMG_GrapplingHook grapplingHook;
        /// <summary>
        /// Set once the hook is released, so the release steps run only once.
        /// </summary>
        bool hookShot;

        public bool ShouldDoPushback;
        public float PushbackDistance = 3;
        public HookBehaviourType HookBehaviourType;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            
            inputData = sourceEntity.GetComponent<InputData>();
            buttonId = inputData.LastButtonPressedId;
            sourceEntity.GetComponent<PlayerController>().EnableCursorTrail(true);
            sourceEntity.GetComponent<PlayerController>().SetCursorTrailType(CursorTrailType.Straight);
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == "hook_throw_start" && eventName == "Complete")
            {
                StartLoop();
            }            
        }

        private void StartLoop()
        {
            ChangeEntityAnimation("hook_throw_loop", true);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Posted on every update for the whole move, before and after release.
            sourceEntity.PostSelfEvent(DorvinoEvents.GrapplingHookActivated, null);

            bool secondaryIsPressed = inputData.SecondaryIsPressed;

            Weapon weaponCurrent = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;

            // Cancels as soon as the equipped tool is missing or is not the chained fork,
            // including after the hook has left.
            if (weaponCurrent == null || (weaponCurrent != null && weaponCurrent.Id != "tool_chained_fork"))
            {
                // Tool was swapped while the hook moved... cast interupted
                sourceEntity.GetComponent<ZaldezoCombatMoves>().ForceCancelActiveMove(true);
                return;
            }

            if (!hookShot)
            {
                // release
                if (!secondaryIsPressed || (secondaryIsPressed && buttonId != inputData.LastButtonPressedId))
                {
                    movementData.LookAtEnabled = false;
                    // Releasing the secondary button, or pressing another button while it is still
                    // held, throws the hook.
                    hookShot = true;
                    sourceEntity.GetComponent<PlayerController>().EnableCursorTrail(false);
                    sourceEntity.PostSelfEvent(DorvinoEvents.StateEnded, null);
                    entity.PostSelfEvent(DorvinoEvents.ZaldezoHookReleased, null);
                }
            }
        }

        /// <summary>
        /// Runs once the hook damager is configured: keeps a reference to it, listens for its
        /// return and copies this move's pushback and behaviour settings onto it.
        /// </summary>
        public override void OnDamagerPostConfig(DamagerAttackScript damager)
        {
            base.OnDamagerPostConfig(damager);

            grapplingHook = damager.GetComponent<DMG_GrapplingHook>();
            grapplingHook.OnHookReturned += OnHookReturned;
            grapplingHook.ShouldDoPushback = ShouldDoPushback;
            grapplingHook.PushbackDistance = PushbackDistance;
            grapplingHook.HookBehaviourType = HookBehaviourType;
        }

        private void OnHookReturned()
        {
            EndLoop();
        }

        private void EndLoop()
        {
            // Keeps the end animation from restarting if the return is reported while it already
            // plays.
            if(state.CurrentAnimationName == "hook_throw_end")
            {
                return;
            }

            ChangeEntityAnimation("hook_throw_end", false);
        }

        /// <summary>
        /// Turns the cursor trail off, stops listening to the hook and tells the hook the move was
        /// canceled.
        /// </summary>
        public override void OnCanceled()
        {
            base.OnCanceled();
            sourceEntity.GetComponent<PlayerController>().EnableCursorTrail(false);
            if(grapplingHook)
            {
                grapplingHook.OnHookReturned -= OnHookReturned;
                grapplingHook.CombatMoveCanceled();
            }
        }

        /// <summary>
        /// Unsubscribes before base cleanup, so a later hook return no longer reaches this move.
        /// </summary>
        public override void OnCombatMoveEnd()
        {
            if (grapplingHook)
            {
                grapplingHook.OnHookReturned -= OnHookReturned;
            }

            base.OnCombatMoveEnd();
        }
    }
}
