/*
 * Keeps this object unrotated in world space by resetting its rotation every LateUpdate.
 */
using dorvino.code.engine;
using UnityEngine;

namespace dorvino.code.game.utils
{
    class IgnoreParentRotation : MonoBehaviour
    {

        void LateUpdate()
        {
            transform.rotation = Quaternion.identity;
        }
    }
}
