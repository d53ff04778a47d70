/*
 * Trigger area whose position and scale mark a camera rectangle. On entry, or at Start when
 * SetOnStart is set, ApplyBoundaries writes the rectangle's edges into a
 * ProCamera2DNumericBoundaries component and may change the camera size. The ProCamera2D field is
 * inherited from BaseTrigger; ApplyBoundaries looks it up through Globals or the scene if it is
 * unset, while Initialize just returns without it. Leaving the region changes nothing, so its
 * limits stay until another region applies its own.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

namespace dorvino.code.game.utils
{
    
    public class DorvinoCameraRegion : BaseTrigger
    {
        /// <summary>
        /// If left empty, Initialize takes one from the scene or adds one to the camera, and
        /// ApplyBoundaries takes the one on the camera.
        /// </summary>
        public ProCamera2DNumericBoundaries NumericBoundaries;

        /// <summary>
        /// Each flag turns the matching edge on or off; with all four off, the numeric boundaries
        /// are disabled entirely.
        /// </summary>
        [Header("Boundaries")]
        public bool UseTopBoundary = true;
        public bool UseBottomBoundary = true;
        public bool UseLeftBoundary = true;
        public bool UseRightBoundary = true;
        
        /// <summary>
        /// OrthoSize and ZoomSmoothness are only used when ChangeZoom is set.
        /// </summary>
        [Header("Zoom")]
        public bool ChangeZoom;
        public float OrthoSize = 6.5f;
        public float ZoomSmoothness = 1f;
        
        [Header("Settings")]
        public bool SetOnStart;
        
        float _targetTopBoundary, _targetBottomBoundary, _targetLeftBoundary, _targetRightBoundary;
        
        protected override void Awake()
        {
            base.Awake();
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        private void Start()
        {
            Initialize();

            if (SetOnStart)
            {
                ApplyBoundaries();
            }
        }
        
        
        /// <summary>
        /// Does nothing until ProCamera2D is set, since unlike ApplyBoundaries it does not look the
        /// camera up.
        /// </summary>
        public void Initialize()
        {
            if (ProCamera2D == null)
            {
                return;
            }
            
            if (NumericBoundaries == null)
            {
                var _numericBoundaries = FindObjectOfType<ProCamera2DNumericBoundaries>();
                if (_numericBoundaries != null)
                {
                    NumericBoundaries = _numericBoundaries;
                }
                else
                {
                    NumericBoundaries = ProCamera2D.gameObject.AddComponent<ProCamera2DNumericBoundaries>();
                }
            }
            ComputeTargetBoundaries();

        }

        /// <summary>
        /// Treats localScale as the full width and height around the position, ignoring rotation
        /// and parent scale: position (10, 0) with scale (20, 10) gives left 0, right 20, top 5,
        /// bottom -5.
        /// </summary>
        void ComputeTargetBoundaries()
        {
            Vector3 pos = transform.position;
            Vector3 size = transform.localScale;
            
            _targetTopBoundary = pos.y + (size.y * 0.5f);
            _targetBottomBoundary = pos.y - (size.y * 0.5f);
            _targetLeftBoundary = pos.x - (size.x * 0.5f);
            _targetRightBoundary = pos.x + (size.x * 0.5f);
        }

        protected override void EnteredTrigger()
        {
            base.EnteredTrigger();
            
            ApplyBoundaries();
        }

        protected override void ExitedTrigger()
        {
            base.ExitedTrigger();
        }
        
        void TryGetCamera()
        {
            if (ProCamera2D != null)
            {
                return;
            }
            
            // Prefers the camera held by Globals, then any ProCamera2D in the scene.
            if (Globals.Instance != null && Globals.Instance.InGameCamera != null)
            {
                ProCamera2D = Globals.Instance.InGameCamera.GetComponent<ProCamera2D>();
            }
            else
            {
                ProCamera2D = FindObjectOfType(typeof(ProCamera2D)) as ProCamera2D;
            }
        }

        [ContextMenu("Apply Boundaries")]
        public void ApplyBoundaries()
        {
            TryGetCamera();
            
            if (ProCamera2D == null)
            {
                return;
            }
            if (NumericBoundaries == null)
            {
                NumericBoundaries = ProCamera2D.GetComponent<ProCamera2DNumericBoundaries>();
            }

            if (NumericBoundaries != null)
                NumericBoundaries.UseNumericBoundaries = true;
            
            ComputeTargetBoundaries();
            
            if (NumericBoundaries != null)
            {
                NumericBoundaries.UseLeftBoundary = UseLeftBoundary;
                if (UseLeftBoundary)
                {
                    // The boundary and its target get the same edge; disabled edges keep their old
                    // values.
                    NumericBoundaries.LeftBoundary = NumericBoundaries.TargetLeftBoundary = _targetLeftBoundary;
                }

                NumericBoundaries.UseRightBoundary = UseRightBoundary;
                if (UseRightBoundary)
                {
                    NumericBoundaries.RightBoundary = NumericBoundaries.TargetRightBoundary = _targetRightBoundary;
                }

                NumericBoundaries.UseTopBoundary = UseTopBoundary;
                if (UseTopBoundary)
                {
                    NumericBoundaries.TopBoundary = NumericBoundaries.TargetTopBoundary = _targetTopBoundary;
                }

                NumericBoundaries.UseBottomBoundary = UseBottomBoundary;
                if (UseBottomBoundary)
                {
                    NumericBoundaries.BottomBoundary = NumericBoundaries.TargetBottomBoundary = _targetBottomBoundary;
                }

                // Recomputed here so that the switch-on above is undone when every edge is off.
                if (!UseTopBoundary && !UseBottomBoundary && !UseLeftBoundary && !UseRightBoundary)
                {
                    NumericBoundaries.UseNumericBoundaries = false;
                }
                else
                {
                    NumericBoundaries.UseNumericBoundaries = true;
                }
            }

            
            if (ChangeZoom)
            {
                ProCamera2D.UpdateScreenSize(OrthoSize, ZoomSmoothness, EaseType.EaseInOut);
            }
        }
    }
}
