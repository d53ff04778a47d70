/*
 * Lets dialogue enable or disable this object's Collider2D through the first trigger parameter,
 * "enable" or "disable"; any other string leaves the collider unchanged.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours.dialogue.triggers
{
    public class ColliderTrigger : MonoBehaviour, ITrigger
    {
        Collider2D c;

        private void Awake()
        {
            // The collider must sit on this same object, and Trigger only ever uses this cached
            // reference.
            c = GetComponent<Collider2D>();
        }

        public void Trigger(params string[] parameters)
        {
            if (parameters.Length == 0)
            {
                Debug.LogError("ColliderTrigger: expecting parameter");
            }

            string function = parameters[0];

            switch (function)
            {
                case "enable":
                    c.enabled = true;
                    break;
                case "disable":
                    c.enabled = false;
                    break;
            }
        }
    }
}
