/*
 * Each update sets the camera vignette intensity from an animation curve scaled by lost willpower:
 * curve(totalTime) times (1 minus WillpowerRatio), plus MinIntensity. totalTime adds up game time
 * and resets to zero whenever the Zaldezo UI is shown or hidden, which restarts the curve. After
 * the entity's Destroyed event the pulsing stops and the last intensity stays.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.utils;
using UnityStandardAssets.ImageEffects;
using dorvino.code.engine.systems;

namespace dorvino.code.game.behaviours
{
    class PulsatingVignette : DorvinoBehaviour
    {
        /// <summary>
        /// The floor added to every intensity, and the only value used at full willpower.
        /// </summary>
        public float MinIntensity = 0.036f;
        public AnimationCurve PulsatingCurve;

        private bool pulsatingAllowed;
        CharacterStats charStats;
        VignetteAndChromaticAberration vignette;
        private float totalTime;

        /// <summary>
        /// Key under which the two UI events are processed each update.
        /// </summary>
        private const string UniqueIdentifier = "Pulsating Vignette";

        public override void GetReferences ()
        {
            base.GetReferences ();

            charStats = GetComponent<CharacterStats>();
            Camera cameraInstance = Globals.Instance.InGameCamera;
            vignette = cameraInstance.GetComponent<VignetteAndChromaticAberration>();
            // Fetching references also resets the timer and re-enables pulsing.
            totalTime = 0;
            pulsatingAllowed = true;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowZaldezoUI, UniqueIdentifier, OnShowZaldezoUI);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideZaldezoUI, UniqueIdentifier, OnHideZaldezoUI);
            if (pulsatingAllowed == true)
            {
                Pulsate();
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent (eventId, eventArgs);

            if (eventId == DorvinoEvents.Destroyed) // My EntityStoreDetachedEntity (OnKill)
            {
                pulsatingAllowed = false;
            }
        }

        void OnShowZaldezoUI (DorvinoEventArgs eventArgs)
        {
            totalTime = 0;
        }

        void OnHideZaldezoUI (DorvinoEventArgs eventArgs)
        {
            totalTime = 0;
        }

        void Pulsate()
        {
            float willPowerRatio = 1.0f - charStats.WillpowerRatio;
            totalTime += DorvinoTime.GetElapsedGameTime(entity);
            
            float intensity = PulsatingCurve.Evaluate(totalTime);
            // For example, a curve value of 0.5 with a willpower ratio of 0.4 gives 0.5 × 0.6 +
            // 0.036 = 0.336.
            float targetIntensity = intensity * willPowerRatio + MinIntensity;
            vignette.intensity = targetIntensity;
        }
    }
}
