/*
 * Dialogue actor for a sheep that answers exactly "teleport" or "transform". Both outcomes show a
 * puff effect at this actor's position, disable the dialogue and hide the sheep's parent object.
 * Teleport then asks the MagicalSheepLoader under the enclosing DorvinoQuest to place a sheep in
 * the pen. Transform restarts the combat encounter found two levels up from this object.
 */
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class MagicalSheep : DorvinoBehaviour, ITriggeredActor
    {
        public string shepherdActorID = "RiddledShepherd";

        public GameObject vfxPuff;

        public GameObject sheep;

        public GameObject dialogueEncounter;

        GameObject spawnedWolf;

        CombatEncounter combatEncounter;


        public void Trigger(params string[] parameters)
        {
            // Parameters are compared with Equals, so only the exact words match; a longer string
            // does nothing.
            if(parameters[0].Equals("teleport"))
            {
                Teleport();
            }
            else if(parameters[0].Equals("transform"))
            {
                TransformIntoWolf();
            }
        }

        void Teleport()
        {
            Puff();
            DisableDialogue();
            TeleportSheep();
        }

        void TransformIntoWolf()
        {
            Puff();
            DisableDialogue();
            sheep.transform.parent.gameObject.SetActive(false);


            StartCombat();

        }

        void Puff()
        {
            var puff = vfxPuff.Spawn();
            // The puff is placed at this actor's position, not the sheep's.
            puff.transform.position = transform.position;
        }

        void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }

        void DisableDialogue()
        {
            dialogueEncounter.SetActive(false);
        }

        void StartCombat()
        {
            if(combatEncounter == null)
            {
                // The search starts from the grandparent, so this object needs at least two
                // ancestors; the result is cached for later calls.
                combatEncounter = transform.parent.parent.GetComponentInChildren<CombatEncounter>();
            }
            if(combatEncounter != null)
            {
                // The placeholder may be inactive, hence the includeInactive search; it is
                // reactivated, re-enabled and has hasSpawned cleared before the triggers are reset
                // and combat starts.
                var ep = combatEncounter.GetComponentInChildren<EntityPlaceholder>(true);
                ep.gameObject.SetActive(true);
                ep.enabled = true;
                ep.hasSpawned = false;
                combatEncounter.ResetTriggers();
                combatEncounter.StartCombat();
            }
        }
        void TeleportSheep()
        {
            sheep.transform.parent.gameObject.SetActive(false);


            // Throws if the sheep is not under a DorvinoQuest.
            var roomOwner = GetComponentInParent<dorvino.code.game.map_generation.DorvinoQuest>().transform;
            // When the quest has no pen, the sheep is only hidden.
            var pen = roomOwner.GetComponentInChildren<MagicalSheepLoader>();
            if (pen != null)
            {
                pen.AddSheepToPen();
            }


        }




    }
}
