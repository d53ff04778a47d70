/*
 * Keeps a list of this boss's minions, so their live count can be queried and all listed minions
 * are force-killed when the boss is destroyed.
 */
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.game.combat;
using UnityEngine;

namespace dorvino.code.game.behaviours {
	public class BigBearBehaviour : DorvinoBehaviour {
	    private List<CharacterStats> MinionsRoot;
	    private CombatMoves cm;

		public override void GetReferences() {
			base.GetReferences();
			cm = GetComponent<CombatMoves> ();
			MinionsRoot = new List<CharacterStats>();
		}

		public int GetMinionsCount() {
			if (MinionsRoot == null) {return 0;}
			// Iterating backwards lets RemoveAt run without skipping entries. For example, minions
			// with willpower 5, 0 and 3 leave two entries and return 2. Destroyed objects compare
			// equal to null and are dropped too.
			for (int i = MinionsRoot.Count - 1; i >= 0; i--) {
				if (MinionsRoot[i] == null || MinionsRoot[i].CurrentWillpower <= 0) {
					MinionsRoot.RemoveAt (i);
				}
			}
			return MinionsRoot.Count;
		}

		public void AddMinion(GameObject Minion) {
			// The list is created lazily in case a minion is added before GetReferences runs.
			if (MinionsRoot == null) {
				MinionsRoot = new List<CharacterStats> ();
			}
			// A minion without CharacterStats adds a null entry, which GetMinionsCount later
			// prunes.
			MinionsRoot.Add(Minion.GetComponent<CharacterStats>());
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
			base.OnSelfEvent(eventId, eventArgs);

			// When the boss is destroyed, all listed minions are killed. Entries that are destroyed
			// or null are not skipped here.
			if (eventId == DorvinoEvents.Destroyed)
			{
				OnDestroyedHandler(eventArgs);
			}

		}

	    private void OnDestroyedHandler(DorvinoEventArgs eventArgs) {
			foreach (var minion in MinionsRoot) {
				minion.ForceKillEnemy();
			}
	    }
	}

}
