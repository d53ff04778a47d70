/*
 * Quest actor for a box whose state is driven by dialogue. "allow_unlocked" only disables the
 * dialogue encounter, while "lock_box" fades to black, waits half a second, switches to the locked
 * animation and disables the dialogue. SetGlow and LockBox set the AnimationPlayback default
 * animation name and call Initialize again, and both appear in the inspector context menu. The two
 * checks are independent, so a parameter containing both strings does both.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class KoscheiBoxBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public string lockedBox;

        public string glowBox;

        public AnimationPlayback animPlay;

        public GameObject dialogueEncounter;

        public void Trigger(params string[] parameters)
        {
            if(parameters[0].Contains("allow_unlocked"))
            {
                dialogueEncounter.SetActive(false);
            }
            if(parameters[0].Contains("lock_box"))
            {
                StartCoroutine(CorLockBox());
            }
        }

        [ContextMenu("Test Glow")]
        public void SetGlow()
        {
            animPlay.defaultAnimationName = glowBox;
            animPlay.Initialize();
        }

        [ContextMenu("Test Locked")]
        void LockBox()
        {
            animPlay.defaultAnimationName = lockedBox;
            animPlay.Initialize();
        }

        System.Collections.IEnumerator CorLockBox()
        {
            FadeToBlack();

            yield return new WaitForSeconds(0.5f);

            LockBox();
            dialogueEncounter.SetActive(false);

        }
        void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }
        
    }
}
