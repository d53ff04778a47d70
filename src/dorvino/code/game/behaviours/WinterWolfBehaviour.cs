/*
 * Keeps a list of this enemy's minions and reports how many are still alive, dropping destroyed or
 * zero-willpower entries from the list as it counts.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    public class WinterWolfBehaviour : DorvinoBehaviour
    {
        private List<CharacterStats> MinionsRoot;

        private void Start()
        {
            if (this.MinionsRoot == null)
            {
                this.MinionsRoot = new List<CharacterStats>();
            }
        }

        public int GetMinionsCount()
        {
            if(this.MinionsRoot == null)
            {
                return 0;
            }

            // Counting backwards lets RemoveAt run inside the loop without skipping the next
            // entry.
            for (int i = this.MinionsRoot.Count - 1; i >= 0; --i)
            {
                if (this.MinionsRoot[i] == null || this.MinionsRoot[i].CurrentWillpower <= 0)
                {
                    this.MinionsRoot.RemoveAt(i);
                }
            }

            return this.MinionsRoot.Count;
        }

        /// <summary>
        /// Also creates the list if called before Start has run.
        /// </summary>
        public void AddMinion(GameObject Minion)
        {
            if (this.MinionsRoot == null)
            {
                this.MinionsRoot = new List<CharacterStats>();
            }
            this.MinionsRoot.Add(Minion.GetComponent<CharacterStats>());
        }
    }
}
