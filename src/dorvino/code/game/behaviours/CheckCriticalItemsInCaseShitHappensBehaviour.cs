/*
 * On Start, for each backup entry whose checks all pass and whose item is missing from the
 * player's inventory, adds one of that item, so that items the progress checks require are
 * restored if they were lost.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class CheckCriticalItemsInCaseShitHappensBehaviour : MonoBehaviour
    {
        [System.Serializable]
        public class CriticalItemBackup
        {
            public List<Check> checks;
            public string itemId;
        }
        public CriticalItemBackup[] backups;


        void Start()
        {
            var inv = DorvinoGame.CurrentGame.Player.Inventory;

            foreach(var backup in backups)
            {
                if(Check.EvaluateAll(backup.checks) && !inv.HasItem(backup.itemId, 1))
                {
                    inv.AddItem(backup.itemId, 1, true);
                }
            }
        }
    }
}
