using UnityEngine;

namespace dorvino.code.game.utils
{
    /// <summary>
    /// Keeps the other behaviours on its object enabled only while the object's renderer is
    /// visible to a camera.
    /// </summary>
    public class OffScreenDisabler : MonoBehaviour
    {
        private Renderer myRenderer;
        private MonoBehaviour[] behaviours;

        private void Awake()
        {
            myRenderer = GetComponent<Renderer>();
            behaviours = GetComponents<MonoBehaviour>();
        }

        private void Update()
        {
            if (!myRenderer)
            {
                return;
            }

            bool visible = myRenderer.isVisible;
            foreach (var behaviour in behaviours)
            {
                if (behaviour && behaviour != this)
                {
                    behaviour.enabled = visible;
                }
            }
        }
    }
}
