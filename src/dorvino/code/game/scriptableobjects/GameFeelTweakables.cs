/*
 * Asset of game-feel tuning values: pushback and pull curves, camera shakes, auto-targeting angles
 * per input and attack type, camera sizes, and vfx settings. GetCameraSize returns the smaller
 * camera size only on Android or iOS devices whose screen diagonal, computed from pixel size and
 * reported DPI, is under 6.7 inches; every other device gets the default size.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.game.scriptableobjects
{
    [CreateAssetMenu]
    public class GameFeelTweakables : ScriptableObject {

        public Texture DefaultCameraLUT;

        public ScaledCurve PushbackCurve;
        public ScaledCurve PushbackOnAttackedCurve;
        public ScaledCurve FocusedPushbackCurve;
        public ScaledCurve PullCurve;
        public float PromptInputDelay;
        public List<CameraShakeParams> CameraShakeParams;
        public GameObject GreetingBubblePrefab;
        public float GreetingBubbleRadius = 5;

        /// <summary>
        /// Each of these angles is limited to 0–180 degrees in the inspector.
        /// </summary>
        [Range(0, 180)]
        public int AutoTargettingAngleControllerMelee = 180;
        [Range(0, 180)]
        public int AutoTargettingAngleControllerRanged = 90;
        [Range(0, 180)]
        public int AutoTargettingAngleKeyboardMelee = 90;
        [Range(0, 180)]
        public int AutoTargettingAngleKeyboardRanged = 45;
        [Header("Target Indication")]
        public GameObject TargetIndicatorPrefab;
        public float DefaultInGameCameraSize = 5.5f;
        public float SmallScreenCameraSize = 5f;

        //Polar snap control
        public float ZaldezoRangedPolarSnap = 45f;
        public float ZaldezoBearClawPolarSnap = 60f;
        public float CombatTargetHighlightDuration = 0.3f;
        public float AutoAimHighMultiplier = 2;

        [Header("Vfx")]
        public GameObject deathVfx;

        public AnimationCurve RegularOutlineCurve;
        
        [Header("Layers for some vfx animations")]
        public List<VFXAnimationLayer> VFXAnimationLayers;

        public float GetCameraSize()
        {
            // The platform test is evaluated first, so the screen size, and its log line, are
            // computed only on Android and iOS.
            bool phonePlatform = (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer) &&
                 ComputePhysicalScreenSizeInches() < 6.7f;

            if (phonePlatform)
            {
                return SmallScreenCameraSize;
            }
            return DefaultInGameCameraSize ;
        }
        public static float ComputePhysicalScreenSizeInches()
        {
            // For example, 2400×1080 pixels at 400 dpi gives √6926400 ≈ 2631.8 pixels, which is ≈
            // 6.58 inches, below 6.7, so the small size is used. If Screen.dpi reports 0, the
            // result is infinity, and the default size applies.
            float x2 = Screen.width * Screen.width;
            float y2 = Screen.height * Screen.height;
            float diagonalPixels = Mathf.Sqrt(x2 + y2);

            float diagonalInches = diagonalPixels / Screen.dpi;

            Debug.Log("Screen diagonal in inches: " + diagonalInches);
            return diagonalInches;
        }
    }

    /// <summary>
    /// Inspector entry that maps an object name and an animation name to a layer index.
    /// </summary>
    [System.Serializable]
    public class VFXAnimationLayer
    {
        public string ObjectName;
        public string AnimationName;
        public int Layer;
    }
}
