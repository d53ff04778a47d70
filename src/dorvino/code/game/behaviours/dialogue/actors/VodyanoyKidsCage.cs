/*
 * Shows a dialogue object once the combat encounter in this cage's room is cleared, by polling
 * persistent CombatEncounterCleared events every frame.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors 
{
    public class VodyanoyKidsCage : MonoBehaviour
    {

        /// <summary>
        /// One fixed key is shared by every cage instance.
        /// </summary>
        const string UniqueId = "VodyanoyKidsCage";

        [SerializeField]
        private GameObject dialogue;

        private void Update()
        {
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CombatEncounterCleared, VodyanoyKidsCage.UniqueId, this.OnCombatCleared);
        }

        private void OnCombatCleared(DorvinoEventArgs eventArgs)
        {
            RoomRefEventArgs args = eventArgs as RoomRefEventArgs;
            DorvinoRoom room = GetComponentInParent<DorvinoRoom>();
            // Clears in other rooms are ignored.
            if(args.room == room)
            {
                 this.dialogue.SetActive(true);
            }
        }
    }
}
