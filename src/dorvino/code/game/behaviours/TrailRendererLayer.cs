/*
 * Applies the configured sorting layer name and order to the assigned trail renderer once, when
 * the component starts.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace dorvino.code.game.behaviours
{
    public class TrailRendererLayer : MonoBehaviour
    {
        public TrailRenderer trail;
        public string SortLayer;
        public int SortOrder;

        private void Start()
        {
            trail.sortingLayerName = SortLayer;
            trail.sortingOrder = SortOrder;
        }
    }
}
