/*
 * On the first late update it checks the spider setting once; if spiders are disabled, it spawns
 * the replacement under the same parent and position and recycles itself.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;
using UnityEngine;

public class ArachnophobiaReplaceCreature : DorvinoBehaviour {

	public GameObject ReplacementCreature;

	private bool checkedForReplacement;

	public override void OnLateUpdate() {
		base.OnLateUpdate();

		if (!checkedForReplacement) {
			checkedForReplacement = true;
			ReplaceSpider();
		}
	}

	public void ReplaceSpider() {
		if (!DorvinoGame.MetaData.Settings.SpidersEnabled) {
			var replacement = ReplacementCreature.Spawn();
			replacement.transform.SetParent(this.transform.parent);
		    replacement.transform.position = this.transform.position;
			// The flag is reset before recycling so a reused instance checks again.
			checkedForReplacement = false;
			gameObject.Recycle();
		}
	}
}
