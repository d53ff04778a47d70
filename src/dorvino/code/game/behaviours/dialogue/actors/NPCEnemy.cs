/*
 * Dialogue actor that turns hostile: a first parameter containing "fight", or a FightActor self
 * event, makes every minion hostile and starts an NPC combat on the CombatEncounter of the
 * enclosing DorvinoRoom. The "fight" trigger also hides the dialogue root, and "disableDialogue"
 * only hides it.
 */
using PixelCrushers.DialogueSystem;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;
using UnityEngine;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    class NPCEnemy : DorvinoBehaviour, ITriggeredActor
    {
        CombatEncounter combatEncounter;

        public Minions[] minions;

        public GameObject DialogueSysRoot;

        public void Trigger(params string[] parameters)
        {
            if(parameters[0].Contains("fight"))
            {
                StartCombat();
                DisableDialogue();
            }
            if(parameters[0].Contains("disableDialogue"))
            {
                DisableDialogue();
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.FightActor:
                    StartCombat();
                    break;
            }
        }

        void StartCombat()
        {

            // Minions become hostile on every call, even when no combat encounter is found
            // afterwards.
            for (int i = 0; i < minions.Length; i++)
            {
                minions[i].SetHostile();
            }

            if (combatEncounter == null)
            {
                var room = GetComponentInParent<DorvinoRoom>();
                if (room != null)
                {
                    // Cached after the first find; stays null if the NPC is not inside a DorvinoRoom.
                    combatEncounter = room.GetComponentInChildren<CombatEncounter>();
                }
            }
            if (combatEncounter != null)
            {
                // This NPC's own transform is passed as the combat's starting NPC.
                combatEncounter.StartNPCCombat(transform);
            }


        }

        void DisableDialogue()
        {
            DialogueSysRoot.SetActive(false);
        }
    }
}
