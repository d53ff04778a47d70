/*
 * Room exit. When interacted with, it posts a room-transition request carrying TargetSpawnPoint
 * and this transform, clears the interacting player's prompt list and calls Activate(true) on its
 * InteractionPrompt. It can also post one extra configured event. Other behaviours can rewrite
 * TargetSpawnPoint at runtime, and the value is read at the moment of interaction.
 * TogglePortalUsage shows or hides the child button prompt.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.ui;

namespace dorvino.code.game.behaviours
{
    class Portal : DorvinoBehaviour
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+SpawnPoints.Values")]
        public string TargetSpawnPoint;
        /// <summary>
        /// Event ID posted after the transition request. A value of 0 posts nothing.
        /// </summary>
        public uint postExtraEvent;

        InteractionPrompt prompt;

        public override void GetReferences ()
		{
			base.GetReferences ();

			prompt = GetComponent<InteractionPrompt> ();
		}

        protected override void OnSelfEvent (uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent (eventId, eventArgs);

            switch (eventId) {
            case DorvinoEvents.InteractedWith:
                InteractedWithEventArgs interactedWithEventArgs = eventArgs as InteractedWithEventArgs;

                // Event TransitionToAnotherRoom asks for the room change, carrying this portal so arrival can be
                // placed relative to it.
                Globals.Instance.Events.PostPersistentEvent (DorvinoEvents.TransitionToAnotherRoom, new TransitionToAnotherRoomEventArgs () {
                    Entity = interactedWithEventArgs.SourceEntity,
                    SpawnPointName = TargetSpawnPoint,
                    PortalUsed = transform
                });

                // Prompt clearing applies only when a PlayerController interacted.
                PlayerController playerController = interactedWithEventArgs.SourceEntity.GetComponent<PlayerController> ();

                // Clear prompts

                if (playerController)
                    playerController.interactionPrompts.Clear ();

                // Disable your buttonprompt

                if (prompt)
                    prompt.Activate (true);

                // Extra, delayed event (Saving game in, for example, portal PostQuestBase)

                if (postExtraEvent != 0)
                    Globals.Instance.Events.PostPersistentEvent (postExtraEvent, null);

                break;
            }
        }

        public void TogglePortalUsage(bool canUse)
        {
            // The true argument finds the prompt even while it is inactive, so it can be shown
            // again.
            ButtonPrompt prompt = GetComponentInChildren<ButtonPrompt>(true);
            if(prompt)
            {
                prompt.gameObject.SetActive(canUse);
            }
        }
    }
}
