/*
 * Checks each frame until the buff is applied, overlapping a circle against CollisionLayers. Every
 * matching collider found that frame gets the buff, and checking stops after the first success.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;

namespace dorvino.code.game.behaviours {
	internal class BoarCloudBehaviour : DorvinoBehaviour {

		public LayerMask CollisionLayers;
		public float CollisionRadius = 0.3f;
		public Buff Buff;

		private Collider2D[] hits;
		
		private bool buffAdded;

		private void Start() {
			
		}

		private void Update() {
			if (!this.buffAdded) {
				CheckHit();
			}
		}

		private void CheckHit() {
			if (hits == null) {
				hits = new Collider2D[10];
			}

			// The buffer holds 10 results, so any colliders beyond that are not seen.
			int hitCount = Physics2D.OverlapCircleNonAlloc(this.transform.position, CollisionRadius, hits, CollisionLayers);

			if (hitCount > 0) {
				for (int i = 0; i < hitCount; i++) {
					Collider2D hit = hits[i];
					if (hit) {
						var hitEntity = hit.GetComponent<Entity>();
						// Only a hit whose Entity name equals this exact string is buffed.
						if (hitEntity != null && hitEntity.EntityName == "Zaldezo") {
							var buffHolder = hit.GetComponent<BuffHolder>();
							if (buffHolder) {
								this.buffAdded = true;	
								buffHolder.AddBuff(Buff);
							}
						}
					}
				}
			}
		}
	}
}
