/*
 * Player block move. After StartAnim completes, LoopAnim loops with the timer reset. "Parry"
 * animation events switch a "shield" tag on the player, which CM_EnemyDash checks. Each update
 * ends the block when the button is released, held past MaxBlockDuration, or superseded by a newer
 * button. The move end plays ShieldLowerSfx and always removes the tag.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.game.components;
using dorvino.code.engine.audio;

namespace dorvino.code.game.combat.moves
{
    class CM_ZaldezoBlock : CombatMoveScript
    {
        public string StartAnim;
        public string LoopAnim;
        public string EndAnim;
        [FMODUnity.EventRef]
        public string ShieldLowerSfx = string.Empty;

        /// <summary>
        /// Longest time in LoopAnim, with the button held, before the block ends by itself.
        /// </summary>
        public float MaxBlockDuration = 2f; 

        float timelapse;

        InputData inputData;
        /// <summary>
        /// Button that started the block; any newer button press ends it.
        /// </summary>
        uint buttonId;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();

            inputData = sourceEntity.GetComponent<InputData>();
            buttonId = inputData.LastButtonPressedId;
            timelapse = 0;
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == StartAnim && eventName == "Complete")
            {
                StartLoop();                
            }

            if(eventName == "Parry")
            {
                // intParam 1 adds the shield tag and any other value removes it.
                EnableShield(intParam == 1);
            }
        }    
        
        private void StartLoop()
        {
            ChangeEntityAnimation(LoopAnim, true);
            timelapse = 0;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            bool shieldIsPressed = inputData.BlockIsPressed;
            // Time counts only in the loop, so the start animation doesn't eat into
            // MaxBlockDuration.
            if (shieldIsPressed && state.CurrentAnimationName == LoopAnim)
            {
                timelapse += DorvinoTime.GetElapsedGameTime(sourceEntity);
            }

            // release
            if (!shieldIsPressed || (shieldIsPressed && timelapse > MaxBlockDuration) || (shieldIsPressed && buttonId != inputData.LastButtonPressedId))
            {
                // Ends on release, on holding past MaxBlockDuration (e.g. more than 2 s in the
                // loop), or on a newer button; releasing during StartAnim goes straight to
                // EndAnim.
                EndLoop();
            }
        }

        private void EndLoop()
        {
            // This runs on every update after release, and the check keeps EndAnim from restarting
            // each frame.
            if (state.CurrentAnimationName == EndAnim)
            {
                return;
            }

            ChangeEntityAnimation(EndAnim, false);
        }

        private void EnableShield(bool enabled)
        {
            string tag = "shield";
            if (enabled)
            {
                sourceEntity.AddTag(tag);
            }
            else
            {
                sourceEntity.RemoveTag(tag);
            }
        }

        public override void OnCombatMoveEnd()
        {
            DorvinoAudioHelper.TryPlaySoundWithID(ShieldLowerSfx, sourceEntity.gameObject, true, true);
            base.OnCombatMoveEnd();
            // Removed after base cleanup, so the shield tag never outlasts the move even when no
            // closing Parry event arrived.
            EnableShield(false);
        }
    }
}
