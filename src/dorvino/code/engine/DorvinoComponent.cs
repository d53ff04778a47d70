using UnityEngine;

namespace dorvino.code.engine
{
    /// <summary>
    /// Replaces DorvinoBehaviour, but do not work with events. Do no expect our framework to call its methods (like a normal Monobehaviour).
    /// Since classes created by this don't have to deal with the DorvinoEventargs, they are easier to test.
    /// </summary>
    public class DorvinoComponent : MonoBehaviour
    {
        /// <summary>
        /// Runs when Unity creates the component; it does no setup.
        /// </summary>
        public DorvinoComponent()
        {
        }
    }
}
