/*
 * Declares an empty MonoBehaviour with no fields or behavior.
 */
using UnityEngine;

namespace dorvino.code.game.utils
{
    class XboxOneState : MonoBehaviour
    {
    }
}
