/*
 * Every frame, checks whether this transform has any children and recycles it on the first frame
 * it has none.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class DestroyIfNoChildren : MonoBehaviour
    {
        public void Update()
        {
            if (transform.childCount == 0)
            {
                transform.Recycle();
            }
        }

    }
}
