/*
 * Holds the tunable data for a flying hammer as an asset made from the editor menu. It groups
 * speed curves for the outgoing and return legs, a base speed, an effect prefab for when the
 * hammer is caught, and limits on animation time scale.
 */
using UnityEngine;
using UnityEngine.Serialization;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Hammer/ConfigFile")]
    public class FlyingHammerConfig : ScriptableObject
    {
        [Header("Movement")]
        public AnimationCurve OutgoingSpeedCurve;

        public AnimationCurve ReturnSpeedCurve;

        [Header("VFX")]
        public GameObject VFXOnCaught;

        public float BaseSpeed = 1f;

        [Header("Animations")]
        public float ReferenceMaxSpeed = 10f;
        public float MinAnimationTimeScale = 0.05f;
        public float MaxAnimationTimeScale = 1.5f;
    }
}
