/*
 * Tracks a boss's minions by their CharacterStats. GetMinionsCount first prunes destroyed entries
 * and those at zero or less willpower, so it returns only living minions. The list is created
 * lazily by Start or AddMinion, whichever runs first.
 */
namespace dorvino.code.game.behaviours
{
    using engine;
    using System.Collections.Generic;
    using UnityEngine;

    public class StuhacWindcallerBehaviour : DorvinoBehaviour
    {
        List<CharacterStats> MinionsRoot;
        private void Start()
        {
            if (MinionsRoot == null)
            {
                MinionsRoot = new List<CharacterStats>();
            }
        }

        public int GetMinionsCount()
        {
            if (MinionsRoot == null){ return 0; }

            // Iterating backwards lets RemoveAt run without skipping the element that shifts into
            // the removed slot.
            for (int i = MinionsRoot.Count - 1; i >= 0; i--)
            {
                if (MinionsRoot[i] == null || MinionsRoot[i].CurrentWillpower <= 0)
                {
                    MinionsRoot.RemoveAt(i);
                }
            }

            return MinionsRoot.Count;
        }
        public void AddMinion(GameObject Minion)
        {
            if(MinionsRoot == null)
            {
                MinionsRoot = new List<CharacterStats>();
            }
            // A minion without CharacterStats adds a null entry, which the next count prunes.
            MinionsRoot.Add(Minion.GetComponent<CharacterStats>());
        }
    }
}
