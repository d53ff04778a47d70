/*
 * Holds two sprite renderer references for other code to drive and has no logic.
 */
using UnityEngine;

namespace dorvino.code.game.components
{
    class HammerProjectileVisualData : MonoBehaviour
    {
        public SpriteRenderer HammerSprite;
        public SpriteRenderer HammerSpiral;
    }
}
