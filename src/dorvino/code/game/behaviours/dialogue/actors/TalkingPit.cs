/*
 * Carries out the two endings of the pit conversation. Trigger picks "save_wife" or "cover_pit"
 * from its first parameter and starts a coroutine. That coroutine starts a fade to black and waits
 * half a second. It then turns off the pit's dialogue object and either spawns the wife or swaps
 * the boulder for its pushed version.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;
using System.Collections;
using UnityEngine;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class TalkingPit : DorvinoBehaviour, ITriggeredActor
    {
        [Header("Wife Manipulation")]
        public GameObject wife;
        public Transform wifeSpawnPoint;

        public GameObject pitDialogueEncounter;

        [Header("Pit Manipulation")]
        public GameObject boulderUnpushed;
        public GameObject boulderPushed;
        
        public void Trigger(params string[] parameters)
        {
            // The first parameter must exist; any other value is ignored.
            if (parameters[0].Equals("save_wife"))
            {
                StartCoroutine(SaveWife());
            }
            else if (parameters[0].Equals("cover_pit"))
            {
                StartCoroutine(CoverPit());
            }
        }

        IEnumerator SaveWife()
        {
            FadeToBlack();
            // The scene change comes only after this wait, so the fade has time to run first.
            yield return new WaitForSeconds(0.5f);

            // The dialogue object is turned off so the pit can no longer be talked to after the
            // choice.
            DisablePitDialogue();
            SpawnWife();
        }

        IEnumerator CoverPit()
        {
            FadeToBlack();
            yield return new WaitForSeconds(0.5f);

            DisablePitDialogue();
            PushBoulder();
        }

        private void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }

        private void DisablePitDialogue()
        {
            pitDialogueEncounter.SetActive(false);
        }

        private void SpawnWife()
        {
            wife.Spawn(wifeSpawnPoint.position);
        }

        private void PushBoulder()
        {
            boulderUnpushed.SetActive(false);
            // Pushed and unpushed are separate objects; exactly one of them is left active.
            boulderPushed.SetActive(true);
        }
    }
}
