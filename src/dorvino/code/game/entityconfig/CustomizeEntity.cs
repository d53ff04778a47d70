/*
 * Base for components that adjust a given GameObject; the default does nothing.
 */
using UnityEngine;

namespace dorvino.code.game.entityconfig
{
    public class CustomizeEntity : MonoBehaviour
    {
        public virtual void Customize(GameObject obj) { }
    }
}
