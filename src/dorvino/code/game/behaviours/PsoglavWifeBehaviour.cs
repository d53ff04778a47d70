/*
 * Keeps a list of minion stats for a summoner. The list is created in Start or on the first
 * AddMinion, whichever comes first. GetMinionsCount removes entries with no willpower before
 * counting. GetLowestHPMinion scans the list as it stands, without removing anything, so it may
 * include entries that have not been pruned yet.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.map_generation;
using dorvino.code.game.behaviours;


namespace dorvino.code.game.behaviours
{
    public class PsoglavWifeBehaviour : DorvinoBehaviour
    {
        #region Actor Spawning
        private List<CharacterStats> MinionsRoot;

        private void Start ()
        {
            if (MinionsRoot == null)
                MinionsRoot = new List<CharacterStats> ();
        }

        #region Get lowest HP minion
        public CharacterStats GetLowestHPMinion ()
        {
            CharacterStats lowestStat = null;

            // Returns null for an empty list. Ties keep the earlier entry: ratios 0.8, 0.3, 0.3
            // return the second one.
            for (int i = 0; i < MinionsRoot.Count; i++) {
                if (lowestStat == null) {
                    lowestStat = MinionsRoot [i];
                    continue;
                }

                if (MinionsRoot [i].HealthRatio < lowestStat.HealthRatio) {
                    lowestStat = MinionsRoot [i];
                }
            }

            return lowestStat;
        }
        #endregion

        #region Get Minions (< Max_Minions)
        public int GetMinionsCount ()
        {
            if (MinionsRoot == null)
                return 0;

            // Walks backwards so removals do not skip entries. For example, [dead, alive] removes
            // index 0 and returns 1.
            for (int i = MinionsRoot.Count - 1; i >= 0; i--) {
                if (MinionsRoot [i].CurrentWillpower <= 0) {
                    MinionsRoot.RemoveAt (i);
                }
            }

            return MinionsRoot.Count;
        }

        public void AddMinion (GameObject Minion)
        {
            if (MinionsRoot == null) {
                MinionsRoot = new List<CharacterStats> ();
            }

            MinionsRoot.Add (Minion.GetComponent <CharacterStats> ());
        }
        #endregion
        #endregion
    }
}
