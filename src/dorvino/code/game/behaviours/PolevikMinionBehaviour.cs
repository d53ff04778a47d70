/*
 * Handles dialogue triggers for a group of minions. Each check is a separate, case-sensitive
 * substring test on the first parameter, so one string can fire several branches. "crazy_talk"
 * enables dialogue on the room's CrazyManBehaviour. "fight" makes every minion hostile, hides the
 * room's dialogue encounter and this dialogue root, and starts the combat encounter found under
 * the grandparent. "teleport" fades to black and, half a second later, hides the dialogue and
 * deactivates every minion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.map_generation;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;


namespace dorvino.code.game.behaviours
{
    public class PolevikMinionBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public Minions[] minions;
        public GameObject DialogueSysRoot;

        private CombatMoves cm;
        private CharacterStats stats;
        private CombatBlockerArena blockerArena;
        private CombatEncounter combatEncounter;
        private GameObject dialogueEnc;

        public override void GetReferences ()
        {
            base.GetReferences ();

            cm = GetComponent<CombatMoves> ();
            stats = GetComponent<CharacterStats> ();
        }

        private void Update ()
        {
        }

        public void Trigger (params string[] parameters)
        {

            if (parameters[0].Contains ("crazy_talk"))
            {
                DorvinoRoom room = transform.GetComponentInParent<DorvinoRoom>();
                // Expects a CrazyManBehaviour somewhere under the room.
                CrazyManBehaviour crazy = room.GetComponentInChildren<CrazyManBehaviour>();
                crazy.EnableDialogue();
            }
                

            if (parameters[0].Contains ("fight")) {
                for (int i = 0; i < minions.Length; i++) {
                    minions[i].SetHostile ();
                }

                DorvinoRoom room = transform.GetComponentInParent<DorvinoRoom>();
                DialogueEncounter enc = room.GetComponentInChildren<DialogueEncounter> ();

                if (enc != null) {
                    // dialogueEnc keeps its value between calls. If no encounter is found this
                    // time, one cached earlier is still deactivated.
                    dialogueEnc = enc.gameObject;
                }

                if (dialogueEnc != null) {
                    dialogueEnc.SetActive (false);
                }

                DisableDialogue ();
                StartCombat ();
            }

            if (parameters [0].Contains ("teleport")) {
                StartCoroutine (Teleport ());
            }
        }

        private void StartCombat ()
        {
            if (combatEncounter == null)
            {
                // Looked up once and then cached. The search runs under the grandparent, not under
                // the DorvinoRoom.
                combatEncounter = transform.parent.parent.GetComponentInChildren<CombatEncounter>();
            }

            if (combatEncounter != null)
            {
                combatEncounter.StartNPCCombat(transform);
            }
        }

        private void EndCombat ()
        {
            if (blockerArena != null)
                blockerArena.Lower ();
        }

        private System.Collections.IEnumerator Teleport ()
        {
            FadeToBlack ();

            // The half-second pause places the disabling after the fade has begun.
            yield return new WaitForSeconds (.5f);

            DisableDialogue ();
            DisableActor ();
        }

        private void DisableActor ()
        {
            for (int i = 0; i < minions.Length; i++) {
                // Deactivates each minion's GameObject, not this controller.
                minions [i].gameObject.SetActive (false);
            }
        }

        void FadeToBlack ()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack (null);
        }

        private void DisableDialogue ()
        {
            DialogueSysRoot.SetActive (false);
        }
    }
}
