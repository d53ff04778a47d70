/*
 * On Start, in edit mode too, clears hideFlags on every GameObject that FindObjectsOfType returns
 * and that is active in the hierarchy, which makes hidden objects show again.
 */
using UnityEngine;

namespace dorvino.code.game.utils {
	[ExecuteInEditMode]
	internal class ShowHiddenGameObjects : MonoBehaviour {
		void Start() {
			GameObject[] allObjects = FindObjectsOfType<GameObject>();
			foreach(GameObject go in allObjects) {
				if(go.activeInHierarchy) {
					go.hideFlags = HideFlags.None;
				}
			}
		}
	}
}
