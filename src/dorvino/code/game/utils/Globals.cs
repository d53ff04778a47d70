/*
 * Scene-wide singleton that holds shared game services. On Awake it destroys any second copy,
 * replaces each serialized ScriptableObject asset with a runtime copy made by Instantiate, caches
 * components from its own GameObject, finds the three cameras by tag and preloads two object
 * pools. Every Update then asks the content library to start loading until it is loaded or
 * loading. Static members give access from anywhere; Instance and Content stay null until an Awake
 * has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.engine.systems;
using dorvino.code.game.entitysystems;
using dorvino.code.game.gameplay;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data.data;
using UnityEngine;
using UnityEngine.Serialization;

namespace dorvino.code.game.utils
{
    public class Globals : MonoBehaviour
    {
        private static Globals _uniqueInstance;

        public static Globals Instance => _uniqueInstance;
        /// <summary>
        /// Looked up with GetComponent on every access, so it needs MainCamera already set by
        /// Awake.
        /// </summary>
        public DorvinoCameraTransition CameraTransitions => MainCamera.GetComponent<DorvinoCameraTransition>();
        /// <summary>
        /// Static shortcut that returns null instead of throwing when no instance exists.
        /// </summary>
        public static ContentLibrary Content => Instance ? Instance.ContentLibrary : null;

        /// <summary>
        /// Serialized asset reference; Awake works on a copy exposed through the public field
        /// below, so runtime changes do not touch the asset itself.
        /// </summary>
        [FormerlySerializedAs("ContentLibrary"), SerializeField, Header("Drag Content Library SO here")]
        private ContentLibrary contentLibraryPrefab;

        [HideInInspector]
        public ContentLibrary ContentLibrary;

        [SerializeField, FormerlySerializedAs("GameFeelTweakables"), Header("Drag Tweakables Here")]
        private GameFeelTweakables gameFeelTweakablesPrefab;

        [HideInInspector]
        public GameFeelTweakables GameFeelTweakables;

        [FormerlySerializedAs("PromptAssetsLibrary"), SerializeField, Header("Drag prompt_assets_library here")]
        private PromptAssetsLibrary promptAssetsLibraryPrefab;

        [HideInInspector]
        public PromptAssetsLibrary PromptAssetsLibrary;

        [FormerlySerializedAs("UIPrefabsLibrary"), SerializeField, Header("Drag UI Prefabs Library Here")]
        private UIPrefabsLibrary uiPrefabsLibraryPrefab;

        [HideInInspector]
        public UIPrefabsLibrary UIPrefabsLibrary;

        [SerializeField, Header("Death Screen Options"), FormerlySerializedAs("DeathOptionsData")]
        private DeathOptionsData deathOptionsDataPrefab;

        [HideInInspector]
        public DeathOptionsData DeathOptionsData;

        [SerializeField, Header("Personality Charms"), FormerlySerializedAs("PersonalitiesCharmsData")]
        private PersonalitiesCharmsData personalitiesCharmsDataPrefab;

        [HideInInspector]
        public PersonalitiesCharmsData PersonalitiesCharmsData;

        [Header("Dialogue Cost Icons"), FormerlySerializedAs("CostIconData"), SerializeField]
        private CostIconData costIconDataPrefab;

        [HideInInspector]
        public CostIconData CostIconData;

        [HideInInspector]
        public PostProcessingEffects PostProcEffects;

        [HideInInspector]
        public DorvinoBusSystem Events;

        [HideInInspector]
        public Camera MainCamera;

        [HideInInspector]
        public Camera InGameCamera;

        [HideInInspector]
        public Camera UICamera;

        [HideInInspector]
        public EntityStore EntityStore;

        [HideInInspector]
        public TargetSelection TargetSelection;

        [HideInInspector]
        public SoundtrackUtils Soundtrack;

        [HideInInspector]
        public string PreviousScene;

        [HideInInspector]
        public GameState CurentGameState;

        [HideInInspector]
        public GameActions GameActions;

        [HideInInspector]
        public TradeAnimationsStackController TradeAnimationsStackController;

        [HideInInspector]
        public PositionSelectionSystem PositionSelectionSystem;

        private static bool fairPlayChecked = false;
        private static CoroutineHolder routinesHolder;

        public static bool NewLevelLoaded;

        public static CoroutineHolder RoutinesHolder
        {
            get
            {
                // Unity's null check also fires once the holder has been destroyed, which sends
                // the lookup through again.
                if (routinesHolder == null)
                {
                    // The holder is found or created by name, given a CoroutineHolder if it lacks
                    // one and marked DontDestroyOnLoad, so coroutines started on it can outlive
                    // scene loads.
                    var routineHolder = GameObject.Find("routines_holder");

                    if (routineHolder == null)
                        routineHolder = new GameObject("routines_holder");

                    routinesHolder = routineHolder.GetComponent<CoroutineHolder>();

                    if (routinesHolder == null)
                        routinesHolder = routineHolder.AddComponent<CoroutineHolder>();

                    DontDestroyOnLoad(routineHolder);
                }
                return routinesHolder;
            }
        }

        public void Awake()
        {
            // A second Globals removes its whole GameObject and stops, so the first instance and
            // its copied assets stay in use.
            if (_uniqueInstance != null && _uniqueInstance != this)
            {
                Destroy(gameObject);
                return;
            }

            ContentLibrary = Instantiate(contentLibraryPrefab);
            GameFeelTweakables = Instantiate(gameFeelTweakablesPrefab);
            PromptAssetsLibrary = Instantiate(promptAssetsLibraryPrefab);
            UIPrefabsLibrary = Instantiate(uiPrefabsLibraryPrefab);
            DeathOptionsData = Instantiate(deathOptionsDataPrefab);
            PersonalitiesCharmsData = Instantiate(personalitiesCharmsDataPrefab);
            CostIconData = Instantiate(costIconDataPrefab);

            // The instance is published only after the asset copies exist, so Content never hands
            // out an uncopied asset.
            _uniqueInstance = this;
            Events = GetComponent<DorvinoBusSystem>();
            EntityStore = GetComponent<EntityStore>();
            TargetSelection = GetComponent<TargetSelection>();
            Soundtrack = gameObject.GetComponentInChildren<SoundtrackUtils>();
            PostProcEffects = GetComponent<PostProcessingEffects>();
            GameActions = GetComponent<GameActions>();
            TradeAnimationsStackController = GetComponent<TradeAnimationsStackController>();
            PositionSelectionSystem = GetComponent<PositionSelectionSystem>();

            // Must run after PostProcEffects is fetched, because GetCameras passes the in-game
            // camera to it.
            GetCameras();

            // Five of each prefab are pooled up front; a missing prefab is skipped.
            if (GameFeelTweakables.TargetIndicatorPrefab)
            {
                GameFeelTweakables.TargetIndicatorPrefab.PreloadInObjectPool(5);
            }
            if (GameFeelTweakables.GreetingBubblePrefab)
            {
                GameFeelTweakables.GreetingBubblePrefab.PreloadInObjectPool(5);
            }
        }

        void Update()
        {
            // Runs every frame, but LoadContent only starts a coroutine when the library is
            // neither loaded nor loading.
            LoadContent();
        }

        private void GetCameras()
        {
            // Objects tagged InGameCamera, UICamera and MainCamera must exist when Awake runs,
            // each with a Camera component.
            InGameCamera = GameObject.FindGameObjectWithTag("InGameCamera").GetComponent<Camera>();
            UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
            MainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

            PostProcEffects.SetCamera(InGameCamera);
        }

        public void ClearGameState()
        {
            ClearProCamera();
        }

        private void ClearProCamera()
        {
            // Requires a ProCamera2D component on InGameCamera.
            var proCam = InGameCamera.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
            proCam.RemoveAllCameraTargets(0f);
        }

        /// <summary>
        /// Drives any float through setter over totalTime; example: start 1, end 0, totalTime 0.5
        /// and a linear lerpFunc give 0.5 once 0.25 has elapsed. The coroutine runs on this
        /// MonoBehaviour, so it stops if Globals is destroyed or its GameObject deactivated.
        /// </summary>
        public void TransitionTimeScale(Action<float> setter, float start, float end, float totalTime, Func<float, float> lerpFunc)
        {
            StartCoroutine(TransitionTime(setter, start, end, 0f, totalTime, lerpFunc));
        }

        public void LoadContent()
        {
            if (ContentLibrary != null && !ContentLibrary.IsContentLoaded() && !ContentLibrary.IsContentLoading())
            {
                StartCoroutine(ContentLibrary.LoadContent());
            }
        }

        IEnumerator TransitionTime(Action<float> setter, float start, float end, float elapsed, float totalTime, Func<float, float> lerpFunc)
        {
            // With totalTime 0 or less the loop is skipped and only the final setter call runs.
            while (elapsed < totalTime)
            {
                elapsed += DorvinoTime.GetElapsedTime();
                // t can pass 1 on the last step; Mathf.Lerp clamps it, and the setter call after
                // the loop lands exactly on end.
                float t = elapsed / totalTime;
                t = lerpFunc(t);
                setter(Mathf.Lerp(start, end, t));
                yield return null;
            }

            setter(end);
        }
    }
}
