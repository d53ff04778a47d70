/*
 * Turns a held dodge into a sprint. When a "ZaldezoDodge" combat move ends while Dodge is still
 * held and stamina is above zero, StartSprint speeds up animation, adds a speed mod and a
 * zero-recovery mod, and stops stamina regeneration. OnUpdate reads the Dodge button each frame
 * and drains stamina while the character moves. It calls EndSprint, which undoes each of those
 * changes, when Dodge is released, a new combat request arrives, or stamina runs out. Nothing
 * happens until SetPlayerIndex binds PlayerInput.
 */
using Rewired;
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using dorvino.code.game.user_data;
using dorvino.code.game.enums;

namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// Lets the player keep sprinting by holding dodge after a dodge, draining stamina while moving.
    /// </summary>

    public class PlayerSprint : DorvinoBehaviour
    {
        public ParticleSystem SprintVFX;
        public float SprintSpeed = 1.3f;
        public float SprintAnimationTimescale = 1.3f;

        public float StaminaDrainRate = 5;



        /// <summary>
        /// These keys are passed to both AddStatMod and RemoveStatMod, so EndSprint removes exactly
        /// the mods StartSprint added.
        /// </summary>
        private string uniqueNameSpeedMod = "uniqueNameSpeedMod";
        private string uniqueNameStaminaRecoveryMod = "uniqueNameStaminaRecoveryMod";

        private InputData inputData;

        private Rewired.Player PlayerInput;

        private bool isDuringSprint;
        /// <summary>
        /// Holds LastButtonPressedId at sprint start. PlayerController raises that value on every
        /// combat request, so a mismatch means a new press.
        /// </summary>
        private uint buttonId;

        private CharacterStats characterStats;
        private SkeletonAnimation skelAnim;
        private AnimationPlayback animPlayBack;
        private PlayerStaminaController staminaController;
        private MovementData movementData;

        public override void GetReferences()
        {
            inputData = GetComponent<InputData>();
            inputData.LastButtonPressedId = 0;
            characterStats = GetComponent<CharacterStats>();

            skelAnim = GetComponent<SkeletonAnimation>();
            animPlayBack = GetComponent<AnimationPlayback>();
            staminaController = GetComponent<PlayerStaminaController>();
            movementData = GetComponent<MovementData>();
        }

        public override void OnUpdate()
        {
            if (PlayerInput != null)
            {
                inputData.DodgeIsPressed = PlayerInput.GetButton("Dodge");
                inputData.DodgeIsDown = PlayerInput.GetButtonDown("Dodge");
                inputData.DodgeIsUp = PlayerInput.GetButtonUp("Dodge");



                // The sprint ends on any of three conditions: Dodge released, a new combat request
                // while Dodge is held, or stamina at or below zero.
                if ( (!inputData.DodgeIsPressed && isDuringSprint)
                    || (inputData.DodgeIsPressed && inputData.LastButtonPressedId != buttonId && isDuringSprint)
                    || (characterStats.CurrentStamina <= 0 && isDuringSprint) )
                {
                    EndSprint();
                }

                //Change the stats here
                if (isDuringSprint && movementData.InputDirection != Vector2.zero)
                {
                    // The drain scales with this entity's game time and applies only while there
                    // is an input direction. Example: a rate of 5 over 0.02 s gives
                    // RecoverStamina(-0.1).
                    var staminaDelta = -StaminaDrainRate * DorvinoTime.GetElapsedGameTime(this.entity);
                    characterStats.RecoverStamina(staminaDelta);
                }

            }
        }
        public void SetPlayerIndex(int index)
        {
            PlayerInput = ReInput.players.GetPlayer("Player" + index);
        }

        private void StartSprint() {
            skelAnim.timeScale = SprintAnimationTimescale;
            animPlayBack.baseTimeScale = SprintAnimationTimescale;
            isDuringSprint = true;

            staminaController.DisableStaminaRegeneration();

            // Example: SprintSpeed 1.3 and a SprintSpeedMultiplier stat of 1 give a Speed mod of
            // 1.3.
            float modSpeedNumber = SprintSpeed * characterStats[Stat.SprintSpeedMultiplier];

            characterStats.AddStatMod(uniqueNameSpeedMod, Stat.Speed, modSpeedNumber, 0f);
            // The recovery rate is set to 0 on top of disabling regeneration. EndSprint restores
            // both.
            characterStats.AddStatMod(uniqueNameStaminaRecoveryMod, Stat.StaminaRecoveryRate, 0, 0f);

            if (SprintVFX)
            {
                SprintVFX.Play();
            }

        }
         private void EndSprint() {
            skelAnim.timeScale = 1;
            animPlayBack.baseTimeScale = 1;
            isDuringSprint = false;

            staminaController.EnableStaminaRegeneration();

            characterStats.RemoveStatMod(uniqueNameSpeedMod);
            characterStats.RemoveStatMod(uniqueNameStaminaRecoveryMod);

            if (SprintVFX)
            {
                SprintVFX.Stop();
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.CombatMoveEnded:

                    var endedArgs = eventArgs as CombatMoveEndedEventArgs;

                    if (endedArgs.Name == "ZaldezoDodge") 
                    {
                        // The sprint requires Dodge to still be held when the dodge move ends. The
                        // Dodge state checked here comes from the most recent OnUpdate.
                        if (inputData.DodgeIsPressed && !isDuringSprint && characterStats.CurrentStamina > 0) {
                            buttonId = inputData.LastButtonPressedId;
                            StartSprint();
                        }
                    }
                    break;
            }
        }

    }
}
