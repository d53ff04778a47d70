/*
 * Shows an entity's prompt in two stages using two child collider sensors. Entering the highlight
 * zone fades in Spine VFX, and entering the action zone registers this prompt with the player.
 * Every frame, each registered prompt checks whether it is the nearest one to the player, and only
 * the nearest shows its button and listens for the press. Pressing it deactivates the prompt,
 * plays a UI sound and posts InteractedWith. GetReferences must run first, since it creates the
 * sensors, button and fader that the other methods use.
 */
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using UnityEngine;
using dorvino.code.game.ui;

namespace dorvino.code.game.behaviours {
    /// <summary>
    /// <para>Visual and audio prompt around an entity.</para>
    /// <para>Reacts when something enters the "highlight zone" and the "action zone" with the player.</para>
    /// <para>Requires the "DorvinoRigidbody", "PromptData" and "ColliderSensor" components.</para>
    /// <para>Flavours include: HiveBell, AskHint, AskAndCollect.</para>
    /// </summary>
    [RequireComponent(typeof(PromptData))]
    public class InteractionPrompt : DorvinoBehaviour {
        /// <summary>
        /// Receiver of the InteractedWith event; when left null, the prompt's own entity receives
        /// it.
        /// </summary>
        [Header("Used for InteractedWith event")]
        public Entity Owner = null;

        public bool TriggerOnEnter = false;

        private PromptData promptData;
        /// <summary>
        /// True between the highlight sensor's enter and exit; VFXFaderFinished reads it to tell
        /// whether the finished fade was a fade-out.
        /// </summary>
        private bool userInHighlight;
        /// <summary>
        /// Gates only the enter handling and the proximity check; exits are still processed while
        /// inactive.
        /// </summary>
        private bool active = false;

        // Visuals
        private ButtonPrompt buttonPrompt;
        private ColliderSensor highlightSensor;
        private ColliderSensor actionSensor;
        private GameObject highlightSensorGO;
        private GameObject actionSensorGO;

        // VFX
        private List<GameObject> visualEffects;
        /// <summary>
        /// Shared alpha for all VFX, from 0 to 1, advanced in OnUpdate and applied to every
        /// skeleton.
        /// </summary>
        private Transition1D vfxFader;
        private const float TransitionTime = 0.5f;
        
        /// <summary>
        /// The player currently inside the action zone; while it is set, further action-zone
        /// entries are ignored, so only one player is tracked at a time.
        /// </summary>
        PlayerController playerController;
        string UniqueName;
                
        /// <summary>
        /// True while this prompt's button is shown and subscribed to the user action;
        /// CheckForPromptProximity reads it so it does not show or hide twice.
        /// </summary>
        public bool promptActive = false;

        public override void GetReferences() {
            UniqueName = "interaction_prompt_"+GetInstanceID(); //Separate different triggers. Any number should work
            base.GetReferences();
            promptData = GetComponent<PromptData>();

            // Highlight sensor (the initial prompt when the user walks near)
            highlightSensorGO = new GameObject("higlight_sensor");
            highlightSensorGO.transform.SetParent(transform);
            highlightSensorGO.transform.localPosition = Vector3.zero;
            highlightSensor = highlightSensorGO.AddComponent<ColliderSensor>();
            highlightSensor.UpdateColliderRadius(promptData.HighlightRadius);
            highlightSensor.Owner = entity;

            // Action sensor (the UI that prompts the user to do something)
            actionSensorGO = new GameObject("action_sensor");
            actionSensorGO.transform.SetParent(transform);
            actionSensorGO.transform.localPosition = Vector3.zero;
            actionSensor = actionSensorGO.AddComponent<ColliderSensor>();
            actionSensor.UpdateColliderRadius(promptData.ActionRadius);
            actionSensor.Owner = entity;

            // Prompt GUI
            buttonPrompt = Instantiate(promptData.ButtonPrompt);
            buttonPrompt.transform.SetParent(transform, false);
            buttonPrompt.transform.localPosition = promptData.VisualsOffset;
            buttonPrompt.transform.localRotation = Quaternion.Euler(promptData.VisualsRotation);
            // Starts hidden; the button only appears once this prompt wins the proximity check.
            buttonPrompt.Hide(true);

            // VFX
            visualEffects = new List<GameObject>();
            foreach (PromptVFX visualEffect in promptData.VisualEffects) {
                GameObject vfx = visualEffect.VFX.SpawnAsVFX(transform);
                vfx.transform.localPosition = visualEffect.Offset;
                vfx.transform.rotation = Quaternion.Euler(60f, 0f, 0f);
                var skeleton = vfx.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton;
                // VFX start fully transparent, so the first highlight entry fades them in from
                // zero.
                skeleton.SetColor(new Color(skeleton.r, skeleton.g, skeleton.b, 0));
                visualEffects.Add(vfx);
            }
            vfxFader = new Transition1D();
            // When a fade finishes, VFXFaderFinished deactivates the VFX if the user has left the
            // highlight zone.
            vfxFader.TransitionEnded += VFXFaderFinished;
        }

        protected override void OnGlobalsLoaded() {

            // A null TextKey keeps whatever key the button prefab already has.
            if(promptData.TextKey != null)
                buttonPrompt.TextKey = promptData.TextKey; //From Inspector

            base.OnGlobalsLoaded();
        }

        /// <summary>
        /// Effectively enables or disables the entire prompt.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            Activate(true);
        }

        /// <summary>
        /// This will shut off the prompt and hide it
        /// </summary>
        public void Activate(bool isActive) {
            active = isActive;
            if (highlightSensorGO) highlightSensorGO.SetActive(isActive);
            if(actionSensorGO) actionSensorGO.SetActive(isActive);
        }
        
        // -- DorvinoBehaviour Overrides -- //
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId) {
                case DorvinoEvents.SensorEnter:
                    var enterSensorData = eventArgs as SensorEventArgs;

                    // An entity has entered the highlight sensor
                    if(enterSensorData.EntityId == highlightSensor.EntityId && active) {
                        UserEnteredHighlightZone();
                    }

                    // An entity has entered the "speech bubble" zone
                    if (enterSensorData.EntityId == actionSensor.EntityId && active && playerController == null) {

                        Entity other = Globals.Instance.EntityStore.GetEntityFromId(enterSensorData.OtherEntityId);

                        if (other == null) {
                            return; // entity might be gone
                        }

                        playerController = other.GetComponent<PlayerController>();
                        // Entering the action zone does not show the button; it only adds this
                        // prompt to the player's list, and OnUpdate decides which prompt shows.
                        AddMultiPrompt(transform);

                        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InteractionPromptShown,
                            new EntityRefEventArgs() { entity = entity});

                        TouchSensorEventArgs touchSensorEventArgs = new TouchSensorEventArgs();
                        touchSensorEventArgs.entityID = actionSensor.EntityId;

                        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.TouchSensorEnter, touchSensorEventArgs);
                    }
                    break;
                case DorvinoEvents.SensorExit:
                    var exitSensorData = eventArgs as SensorEventArgs;

                    // An entity has left the highlight sensor
                    if (exitSensorData.EntityId == highlightSensor.EntityId) {
                        UserLeftHighlightZone();
                    }

                    // An entity has left the "speech bubble" zone
                    Entity exitingEntity = Globals.Instance.EntityStore.GetEntityFromId(exitSensorData.OtherEntityId);
                    // Only the tracked player's exit clears the action state, and an exiting
                    // entity that can no longer be found is treated as that player.
                    if (exitSensorData.EntityId == actionSensor.EntityId && playerController != null
                        && (exitingEntity == null || exitingEntity.GetComponent<PlayerController>() == playerController)) {
                        // Fade away speech bubble
                        playerController.interactionPrompts.Remove(transform);

                        UserLeftActionZone();

                        // Clearing the player lets the next entry into the action zone be tracked.
                        playerController = null;

                        TouchSensorEventArgs touchSensorEventArgs = new TouchSensorEventArgs();
                        touchSensorEventArgs.entityID = actionSensor.EntityId;

                        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.TouchSensorExit, touchSensorEventArgs);
                    }

                    break;
            }
        }

        private void UserEnteredHighlightZone() {
            EnableVFX(true);
            // Fade duration scales with the alpha left to cover: at alpha 0.4 the fade-in takes
            // 0.5 × 0.6 = 0.3 seconds.
            Fade(vfxFader, vfxFader.Value, 1f, TransitionTime * (1f - vfxFader.Value));
            userInHighlight = true;
        }

        private void UserEnteredActionZone() {

            // A disabled player controller gets no button; promptActive stays false, so the next
            // proximity check tries again.
            if (!playerController.enabled)
                return;

            promptActive = true;

            buttonPrompt.Show(playerController);
            // promptActive guards these calls in CheckForPromptProximity, so the handler is not
            // added twice.
            buttonPrompt.ControllerAwarePrompt.OnUserAction += OnUserAction;

            if(playerController)
                playerController.IsNearPrompt = true; //Player can always interact with prompt, that's why it's touching it. Otherwise the touch sensor event exit fires
        }

        public void UserLeftActionZone() {

            promptActive = false;

            buttonPrompt.Hide(false);
            buttonPrompt.ControllerAwarePrompt.OnUserAction -= OnUserAction;

            if(playerController)
                playerController.IsNearPrompt = false;
        }

        private void UserLeftHighlightZone() {
            // Fade-out time is in proportion to the current alpha: from 0.4 it lasts 0.5 × 0.4 =
            // 0.2 seconds.
            Fade(vfxFader, vfxFader.Value, 0f, TransitionTime * vfxFader.Value);
            userInHighlight = false;
        }

        /// <summary>
        /// Disabling sends the same exit notifications that a real sensor exit would, then hides
        /// the button.
        /// </summary>
        private void OnDisable() {

            TouchSensorEventArgs touchSensorEventArgs = new TouchSensorEventArgs();
            touchSensorEventArgs.entityID = actionSensor.EntityId;

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.TouchSensorExit, touchSensorEventArgs);


            SensorEventArgs args = new SensorEventArgs();
            args.EntityId = actionSensor.EntityId;

            // This SensorExit names the action sensor and leaves OtherEntityId unset; the exit
            // branch in OnSelfEvent accepts a lookup that finds no entity.
            entity.PostSelfEvent(DorvinoEvents.SensorExit, args);

            UserLeftActionZone();
        }

        private void OnDestroy() {

            TouchSensorEventArgs touchSensorEventArgs = new TouchSensorEventArgs();
            touchSensorEventArgs.entityID = actionSensor.EntityId;

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.TouchSensorExit, touchSensorEventArgs);
            base.OnDestroy();

            UserLeftActionZone();
        }

        public void AddMultiPrompt(Transform promptTrans)
        {
            // The player's interactionPrompts list is shared by every prompt the player stands in,
            // and this check keeps each transform in it once.
            if (!playerController.interactionPrompts.Contains(promptTrans))
                playerController.interactionPrompts.Add(promptTrans);
        }
        public override void OnUpdate()
        {
            base.OnUpdate();

            // Only a prompt that tracks a player takes part in the nearest check, and only while
            // it is active.
            if (playerController != null && active)
            {
                CheckForPromptProximity();
            }

            // The fader runs on UI time, and every VFX alpha is rewritten each frame even when no
            // fade is running.
            vfxFader.Update(DorvinoTime.GetElapsedUITime());
            foreach (GameObject vfx in visualEffects) {
                var skeleton = vfx.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton;
                skeleton.SetColor(new Color(skeleton.r, skeleton.g, skeleton.b, vfxFader.Value));
            }
        }

        void CheckForPromptProximity()
        {
            // Starting limit: a prompt 10000 units or more away never becomes the nearest.
            var closestDistance = 10000f;
            Transform closestPrompt = null;

            for (int i = 0; i < playerController.interactionPrompts.Count; i++)
            {
                // Distance uses only x and y and ignores depth.
                var closestPosition = new Vector2(playerController.interactionPrompts[i].position.x, playerController.interactionPrompts[i].position.y);
                var playerPosition = new Vector2(playerController.transform.position.x, playerController.transform.position.y);
                var distance = Vector2.Distance(closestPosition, playerPosition);

                if (distance < closestDistance)
                {
                    closestPrompt = playerController.interactionPrompts[i];
                    closestDistance = distance;
                }
            }

            // Every registered prompt runs this same search, so with prompts 2 and 3 units away,
            // the one at 2 shows its button and the other hides; on a tie the earlier list entry
            // wins.
            if (closestPrompt == transform) 
            {
                if (!promptActive)
                    UserEnteredActionZone();
            }
            else
            {
                if (promptActive)
                    UserLeftActionZone();
            }
        }

        private void OnUserAction(ControllerAwarePrompt sender)
        {
            // While a dialogue conversation runs, the press is dropped and the button is hidden;
            // the prompt stays active, so the next proximity check can show the button again.
            if (PixelCrushers.DialogueSystem.DialogueManager.instance.isConversationActive) {
                DorvinoDebug.Log("Tried to enter a second conversation while another one active. Dismissing event");
                UserLeftActionZone();
                return;
            }

            if (!playerController.enabled)
                return;

            Entity other = sender.CurrentController.GetComponent<Entity>();

            OnUserInteraction();

            Entity owner = Owner ?? entity;

            owner.PostSelfEvent(DorvinoEvents.InteractedWith, new InteractedWithEventArgs {
                SourceEntity = other,
            });
        }

        private void OnUserInteraction() {
            // Activate(false) turns both sensors off, so the prompt stays dormant until
            // Activate(true) is called again, for example through Initialize.
            Activate(false);
            UserLeftActionZone();
            UserLeftHighlightZone();
            
            DorvinoEventsHelper.PostUISoundEvent(UISfx.InteractionPromptActivated);
        }

        private void EnableVFX(bool enabled) {
            foreach (GameObject vfx in visualEffects) {
                vfx.SetActive(enabled);
            }
        }

        private void Fade(Transition1D fader, float startAlpha, float endAlpha, float transitionTime) {
            // A NaN duration becomes an instant transition.
            transitionTime = !float.IsNaN(transitionTime) ? transitionTime : 0;
            fader.SetNewParameters(startAlpha, endAlpha, System.TimeSpan.FromSeconds(transitionTime));
        }

        private void VFXFaderFinished() {
            // After a fade-in the user is still in the highlight zone, so the VFX stay on; after a
            // fade-out they are deactivated.
            if (!userInHighlight)
                EnableVFX(false);
        }
    }
}
