/*
 * Shifts this object's local x each update by its world x-distance from the in-game camera times
 * ParallaxOffset. For example, a distance of 10 with 0.025 gives 0.25.
 */
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

public class ParallaxBehaviour : DorvinoBehaviour {
    public float ParallaxOffset = 0.025f;


    public override void OnUpdate() {
        if (Globals.Instance) {
            float distToCamX = Globals.Instance.InGameCamera.transform.position.x - transform.position.x;

            transform.localPosition = new Vector3(distToCamX * ParallaxOffset, transform.localPosition.y, transform.localPosition.z);
        }
    }
}
