// Stand-in for Rewired: touch controls (Rewired.ComponentControls). Nothing is drawn; the state is kept.
using UnityEngine;

namespace Rewired.ComponentControls
{
    public class TouchButton : MonoBehaviour
    {
        public bool visible { get; set; } = true;
    }
}
