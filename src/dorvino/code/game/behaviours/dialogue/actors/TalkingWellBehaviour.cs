/*
 * Lets a conversation with the well end it. "escape" fades to black, waits half a second, disables
 * the well's dialogue object and spawns a new actor. That actor's DialogueEncounter is given the
 * configured conversation. "stoptalking" disables the dialogue right away, with no fade.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class TalkingWellBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject dialogueEncounter;
        public GameObject actorToSpawn;
        public string actorConversation;
        public Transform actorSpawnPoint;

        public void Trigger(params string[] parameters)
        {
            // The checks are independent exact matches on the first parameter, which must exist.
            if (parameters[0].Equals("escape"))
            {
                StartCoroutine(RunAway());
            }

            if (parameters[0].Equals("stoptalking"))
            {
                DisableDialogue();
            }
        }

        IEnumerator RunAway()
        {
            FadeToBlack();
            yield return new WaitForSeconds(0.5f);

            DisableDialogue();
            SpawnActor();
        }

        private void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }

        private void DisableDialogue()
        {
            dialogueEncounter.SetActive(false);
        }

        private void SpawnActor()
        {
            // The spawned prefab must have a DialogueEncounter on itself or a child, or the next
            // assignment throws.
            GameObject actor = actorToSpawn.Spawn(actorSpawnPoint.position);
            DialogueEncounter actorDialogue = actor.GetComponentInChildren<DialogueEncounter>();
            actorDialogue.conversation = actorConversation;
        }
    }
}
