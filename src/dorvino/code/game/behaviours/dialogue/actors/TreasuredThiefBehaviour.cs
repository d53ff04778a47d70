/*
 * Runs a guessing game over tombs that share this actor's grandparent object. Dialogue calls
 * "set1" to "set3" to choose the treasured grave. "activatetombs" turns on every tomb's dialogue,
 * and "open1" to "open3" check a guess. Either outcome destroys all tomb dialogue objects. A wrong
 * guess also starts the area's combat encounter.
 */
using dorvino.code.engine;
using dorvino.code.game.combat;
using UnityEngine;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class TreasuredThiefBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        /// <summary>
        /// Holds 0 until a "set" parameter runs; while it is 0, every open call takes the combat
        /// branch.
        /// </summary>
        private int treasuredGrave = 0;
        private CombatEncounter combatEncounter;

        private Tomb[] tombs;

        public void Trigger(params string[] parameters)
        {
            if (parameters[0].Equals("activatetombs"))
            {
                // Tombs are searched under transform.parent.parent, so this actor must sit two
                // levels below the area root.
                tombs = transform.parent.parent.GetComponentsInChildren<Tomb>();
                foreach (Tomb tomb in tombs)
                {
                    tomb.dialogueEncounter.SetActive(true);
                }
            }

            if (parameters[0].Equals("open1"))
            {
                // Example: after "set2", "open2" only removes the tomb dialogues, while "open1"
                // starts combat.
                if (treasuredGrave == 1)
                {
                    DisableTombDialogues();
                }
                else
                {
                    StartCombat();
                }
            }

            if (parameters[0].Equals("open2"))
            {
                if (treasuredGrave == 2)
                {
                    DisableTombDialogues();
                }
                else
                {
                    StartCombat();
                }
            }

            if (parameters[0].Equals("open3"))
            {
                if (treasuredGrave == 3)
                {
                    DisableTombDialogues();
                }
                else
                {
                    StartCombat();
                }
            }

            if (parameters[0].Equals("set1"))
            {
                treasuredGrave = 1;
            }

            if (parameters[0].Equals("set2"))
            {
                treasuredGrave = 2;
            }

            if (parameters[0].Equals("set3"))
            {
                treasuredGrave = 3;
            }
        }

        private void StartCombat()
        {
            // Dialogues are removed before combat, so no tomb can be opened during the fight.
            DisableTombDialogues();

            if (combatEncounter == null)
            {
                // Looked up lazily and cached; if none is found, combat is simply skipped.
                combatEncounter = transform.parent.parent.GetComponentInChildren<CombatEncounter>();
            }

            if (combatEncounter != null)
            {
                combatEncounter.StartCombat();
            }
        }

        private void DisableTombDialogues()
        {
            // Searched again rather than reusing the cached array, so this works even if
            // "activatetombs" never ran.
            tombs = transform.parent.parent.GetComponentsInChildren<Tomb>();
            foreach (Tomb tomb in tombs)
            {
                Destroy(tomb.dialogueEncounter.gameObject);
            }
        }
    }
}
