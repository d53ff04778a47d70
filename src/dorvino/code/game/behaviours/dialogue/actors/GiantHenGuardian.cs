/*
 * Handles the hen guardian's exits and quest events. GetMad and the "teleport" trigger both spawn
 * a vanish VFX, disable the entity, recycle this object and deactivate its parent. GetMad does
 * this after a two-second wait, plus half a second for the VFX. QuestComplete posts
 * ChickenReachedDestination, and a "move_chicken" trigger asks the scene's GiantHenNPC to step
 * aside.
 */
using UnityEngine;
using System.Collections;
using dorvino.code.engine;
using dorvino.code.game.utils;
using PixelCrushers.DialogueSystem;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class GiantHenGuardian : DorvinoBehaviour, ITriggeredActor
    {
        public PlayerMoveAndLock PlayerMoveAndLock;
        public GameObject DissapearVFX;

        /// <summary>
        /// Starts the delayed departure, signals anger with event HenGuardianGotMad, returns the player to world
        /// mode and closes the dialogue.
        /// </summary>
        public void GetMad()
        {
            StartCoroutine(GoAway());
            entity.PostSelfEvent(DorvinoEvents.HenGuardianGotMad, null);
            PlayerMoveAndLock.TransitionToWorldMode();
            DialogueManager.StopConversation();
        }

        public void QuestComplete()
        {
            entity.PostSelfEvent(DorvinoEvents.ChickenReachedDestination, null);
        }


        private IEnumerator GoAway()
        {
            // By the time this wait ends, GetMad has already returned the player to world mode and
            // closed the dialogue.
            yield return new WaitForSeconds(2);
            DissapearVFX.SpawnAsVFX(this.transform, false);
            yield return new WaitForSeconds(.5f);
            entity.DisableEntity();
            this.gameObject.Recycle();
            this.transform.parent.gameObject.SetActive(false);
        }

        private void GoAwayWithoutWait()
        {
            DissapearVFX.SpawnAsVFX(this.transform, false);
            entity.DisableEntity();
            this.gameObject.Recycle();
            this.transform.parent.gameObject.SetActive(false);
        }

        private void MoveChicken()
        {
            // Finds the first GiantHenNPC in the scene, so one must be active for the call below
            // to work.
            var chicken = GameObject.FindObjectOfType<GiantHenNPC>();
            chicken.MoveOutOfTheWay();
        }

        public void Trigger(params string[] parameters)
        {
            // Both substring checks run, so one parameter may trigger both actions.
            if (parameters[0].Contains("move_chicken"))
            {
                MoveChicken();
            }
            if (parameters[0].Contains("teleport"))
            {
                GoAwayWithoutWait();
            }
        }
    }
}
