/*
 * Reacts to the same SpawnPointActivated self event as a spawn point. If an InteractionPrompt is
 * assigned, it tells the prompt the user left its action zone, once at once and again 0.2 seconds
 * later. If unpauseMapDrawingAfterSpawn is set, it posts a persistent ExitedHiddenRoom event.
 */
using System.Collections;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.components
{
    class SpawnPointInteraction : DorvinoBehaviour
    {
        public InteractionPrompt prompt;
        public bool unpauseMapDrawingAfterSpawn;
		
        /// <summary>
        /// Other self events are ignored.
        /// </summary>
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            switch (eventId)
            {
                case DorvinoEvents.SpawnPointActivated:
                    OnSpawnPointActivated(eventArgs);
                    break;
            }
        }

        private void OnSpawnPointActivated(DorvinoEventArgs eventArgs)
        { 
            // Without an assigned prompt, no coroutine is started.
            if (prompt)
            {
                StartCoroutine(ToggleOffOnPrompt());
            }

            if (unpauseMapDrawingAfterSpawn)
            {
                // Event ExitedHiddenRoom with a value of 1.0 resumes map drawing.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ExitedHiddenRoom, 1.0f);
            }
        }

        IEnumerator ToggleOffOnPrompt()
        {
            prompt.UserLeftActionZone();
            yield return new WaitForSeconds(0.2f);
            prompt.UserLeftActionZone();
        }
    }
}
