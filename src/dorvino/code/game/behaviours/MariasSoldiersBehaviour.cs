/*
 * Quest actor that, when triggered with a first parameter containing "teleport", fades the camera
 * to black, waits half a second, then hides the dialogue encounter and the soldier, lowers the
 * extra blockers of the combat encounter in GhostGypsy's room, and deactivates the parents of the
 * GhostGypsy and GhostSister actor transforms. The blockers are also lowered when this entity
 * receives its Destroyed event. Inside RunAway, LowerBlocker runs before GhostGypsy's parent is
 * switched off, so the room lookup still starts from an active object.
 */
using System.Collections;
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class MariasSoldiersBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject soldier;

        public GameObject dialogueEncounter;

        public void Trigger(params string[] parameters)
        {
            // Only the first parameter is read, and it is matched as a substring rather than
            // compared exactly.
            if(parameters[0].Contains("teleport"))
            {
                StartCoroutine(RunAway());
            }  
        }

        IEnumerator RunAway()
        {
            FadeToBlack();

            // The half-second wait lets the fade cover the screen before any object disappears.
            yield return new WaitForSeconds(0.5f);

            DisableDialogue();

            soldier.SetActive(false);

            LowerBlocker();

            var ghostGypsy = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform("GhostGypsy");
            ghostGypsy.parent.gameObject.SetActive(false);

            var ghostSister = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform("GhostSister");
            ghostSister.parent.gameObject.SetActive(false);

            
        }

        void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }

        void DisableDialogue()
        {
            dialogueEncounter.SetActive(false);
        }

        void LowerBlocker()
        {
            var gGypsy = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform("GhostGypsy");
            // Returns without lowering anything when no actor is registered under GhostGypsy.
            if(gGypsy == null)
                return;

            var room = gGypsy.GetComponentInParent<DorvinoRoom>();
            // Only the first CombatEncounter found under the room is used; its AdditionalBlockers
            // are all lowered.
            var encounter = room.GetComponentInChildren<CombatEncounter>();
            if(encounter != null)
            {
                
                foreach(var blocker in encounter.AdditionalBlockers)
                {
                    blocker.Lower();
                }
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch(eventId)
            {
                // Destroying this entity lowers the same blockers, so the path stays open without
                // the teleport dialogue.
                case DorvinoEvents.Destroyed:
                    LowerBlocker();
                    break;
            }
        }

    }
}
