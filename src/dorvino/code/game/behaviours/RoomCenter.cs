/*
 * Computes Center once, in GetReferences, as the average world position of the BorderChunk
 * components on this object and its children.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class RoomCenter : DorvinoBehaviour
    {
        public Vector3 Center;

        public override void GetReferences()
        {
            base.GetReferences();

            BorderChunk[] comps = GetComponentsInChildren<BorderChunk>();
            foreach (var comp in comps)
            {
                Center += comp.transform.position;
            }

            // For example, starting from a zero Center, chunks at (0, 0, 0) and (4, 2, 0) sum to
            // (4, 2, 0), and dividing by 2 gives (2, 1, 0).
            Center /= comps.Length;
        }
    }
}
