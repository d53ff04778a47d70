/*
 * Grants the player one random rune that is not yet unlocked when this object is interacted with.
 * OnEnable collects every enhancement whose name contains "rune_" and is not yet unlocked, and
 * turns the object off if none remain. An InteractedWith self event picks one at random and starts
 * BeginUnlockSequence. That sequence freezes the actor registered as "Zaldezo", plays the learning
 * animation and VFX, waits waitTillUnlock seconds, unlocks the rune and hands control back.
 */
using System.Collections;
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class RuneBehaviour : DorvinoBehaviour
    {
        private const uint PlayAnimationEventId = DorvinoEvents.AnimationChanging;
        private const uint FollowUpAnimationEventId = DorvinoEvents.QueueAnimation;

        public GameObject learnVFX;
        /// <summary>
        /// Seconds between the start of the learning animation and the actual unlock; 2 by default.
        /// </summary>
        public float waitTillUnlock = 2f;
        
        /// <summary>
        /// Refilled on every enable, so it reflects unlocks made while the object was disabled.
        /// </summary>
        private List<EnhancementDefinition> availableRunes = new List<EnhancementDefinition>();

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.InteractedWith)
            {
                UnlockRune();
            }
        }

        void OnEnable()
        {
            this.availableRunes.Clear();
            List<EnhancementDefinition> list = Globals.Instance.ContentLibrary.Enhancements.Items;
            for(int i = 0; i < list.Count; i++){
                if(list[i].name.Contains("rune_") && !DorvinoGame.CurrentGame.Player.Runes.IsRuneUnlocked(list[i].name)){
                    this.availableRunes.Add(list[i]);
                }
            }

            if (availableRunes.Count == 0)
            {//turn this off, too bad your cluster fcked up
                // With no rune left to give, the object is switched off; enabling it again
                // rebuilds the list and checks once more.
                gameObject.SetActive(false);
            }
        }
        
        private void UnlockRune()
        {
            // Random.Range with integer bounds excludes the maximum, so the index runs from 0 to
            // Count - 1; for example, three runes give 0, 1 or 2.
            int index = UnityEngine.Random.Range(0, availableRunes.Count);
            string runeId = availableRunes[index].name;
            StartCoroutine(BeginUnlockSequence(runeId));
            
        }

        private IEnumerator BeginUnlockSequence(string id)
        {
            Transform zaldezo = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform("Zaldezo");
            Entity zaldezoEntity = zaldezo.GetComponent<Entity>();
            MovementData move = zaldezo.GetComponent<MovementData>();
            PlayerController playerController = zaldezo.GetComponent<PlayerController>();
            
            // Movement is stopped and input zeroed first, so the actor stands still for the
            // animation.
            if (move)
            {
                move.StopMovement();
                move.InputDirection = Vector2.zero;
                move.ResetDesiredSpeed();
            }

            combat.ZaldezoCombatMoves zaldezoCM = zaldezo.GetComponent<combat.ZaldezoCombatMoves>();
            if (zaldezoCM)
            {
                // Buffered moves are flushed and the active move cancelled, so no attack carries
                // on during the learning animation.
                zaldezoCM.FlushBufferedMoves();
                zaldezoCM.ForceCancelActiveMove(true);
            }
            
            // Player input stays off until the unlock below.
            if(playerController)
                playerController.enabled = false;

            // The first event plays learn_new_rune once; the second queues a looping idle after
            // it.
            zaldezoEntity.PostSelfEvent(PlayAnimationEventId, 
                new AnimationChangingEventArgs()
                {
                    AnimationName = "learn_new_rune", 
                    Loop = false,
                });
            zaldezoEntity.PostSelfEvent(FollowUpAnimationEventId, 
                new AnimationChangingEventArgs()
                {
                    AnimationName = "idle",
                    Loop = true,
                });
            
            GameObject vfx = learnVFX.SpawnAsVFX(zaldezo, true);
            vfx.transform.localPosition = Vector3.zero;
            
            yield return new WaitForSeconds(waitTillUnlock);
            
            // The unlock is granted only after the wait, while the animation plays out.
            DorvinoGame.CurrentGame.Player.Runes.UnlockRune(id);

            if (playerController != null)
                playerController.enabled = true;
            // Input direction and speed are reset again, so movement does not pick up old input
            // when control returns.
            if (move)
            {
                move.InputDirection = Vector2.zero;
                move.ResetDesiredSpeed();
            }
        }
    }
}
