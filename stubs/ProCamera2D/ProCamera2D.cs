// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): a 2D camera that follows the weighted
// middle of its targets with smoothing, eases target influences in and out, eases the orthographic size,
// and keeps inside numeric boundaries. BaseTrigger reports when the targets' middle enters or leaves its shape.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public enum EaseType
    {
        EaseInOut,
        EaseOut,
        EaseIn,
        Linear
    }

    public enum TriggerShape
    {
        CIRCLE,
        RECTANGLE
    }

    /// <summary>
    /// Targets here carry no offset. In ProCamera2D each target also has a TargetOffset that is
    /// added to its position.
    /// </summary>
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f;
        public float TargetInfluenceV = 1f;

        public float TargetInfluence
        {
            set
            {
                TargetInfluenceH = value;
                TargetInfluenceV = value;
            }
        }

        internal float weight = 1f;
        internal float weightFrom = 1f;
        internal float weightTo = 1f;
        internal float weightTime;
        internal float weightDuration;
    }

    public class ProCamera2D : MonoBehaviour
    {
        private static ProCamera2D instance;
        private readonly HashSet<Transform> dirty = new HashSet<Transform>();
        private Camera gameCamera;
        private float sizeFrom;
        private float sizeTo;
        private float sizeTime;
        private float sizeDuration;
        private EaseType sizeEase;
        private bool sizing;

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();
        public float HorizontalFollowSmoothness = 0.15f;
        public float VerticalFollowSmoothness = 0.15f;
        public float UniversalOrthographicZoomMultiplier = 1f;

        public static ProCamera2D Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<ProCamera2D>();
                }
                return instance;
            }
        }

        public Camera GameCamera => gameCamera != null ? gameCamera : (gameCamera = GetComponent<Camera>());

        // The influence-weighted middle of the targets, or the camera's own position without targets.
        public Vector3 TargetsMidPoint
        {
            get
            {
                // Positions are read and moved on x and y only. ProCamera2D follows on whichever
                // axis pair its Axis option selects.
                float x = 0f, y = 0f, wx = 0f, wy = 0f;
                foreach (CameraTarget t in CameraTargets)
                {
                    if (t == null || t.TargetTransform == null)
                    {
                        continue;
                    }
                    Vector3 p = t.TargetTransform.position;
                    float h = t.TargetInfluenceH * t.weight;
                    float v = t.TargetInfluenceV * t.weight;
                    x += p.x * h;
                    y += p.y * v;
                    wx += h;
                    wy += v;
                }
                Vector3 own = transform.position;
                return new Vector3(wx > 0f ? x / wx : own.x, wy > 0f ? y / wy : own.y, own.z);
            }
        }

        protected virtual void Awake()
        {
            instance = this;
        }

        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f)
        {
            var target = new CameraTarget
            {
                TargetTransform = targetTransform,
                TargetInfluenceH = targetInfluenceH,
                TargetInfluenceV = targetInfluenceV
            };
            CameraTargets.Add(target);
            if (duration > 0f)
            {
                target.weight = 0f;
                Fade(target, 1f, duration);
            }
            return target;
        }

        public void RemoveCameraTarget(Transform targetTransform, float duration = 0f)
        {
            for (int i = CameraTargets.Count - 1; i >= 0; i--)
            {
                CameraTarget t = CameraTargets[i];
                if (t.TargetTransform != targetTransform)
                {
                    continue;
                }
                if (duration > 0f)
                {
                    Fade(t, 0f, duration);
                }
                else
                {
                    CameraTargets.RemoveAt(i);
                }
            }
        }

        public void RemoveAllCameraTargets(float duration = 0f)
        {
            if (duration <= 0f)
            {
                CameraTargets.Clear();
                return;
            }
            foreach (CameraTarget t in CameraTargets)
            {
                Fade(t, 0f, duration);
            }
        }

        // Marks a transform so that GetNonDirtyTargets leaves it out from then on.
        public void SetTransformDirty(Transform targetTransform)
        {
            if (targetTransform != null)
            {
                dirty.Add(targetTransform);
            }
        }

        public List<CameraTarget> GetNonDirtyTargets()
        {
            return CameraTargets.FindAll(t => t.TargetTransform != null && !dirty.Contains(t.TargetTransform));
        }

        public void CenterOnTargets()
        {
            transform.position = Clamp(TargetsMidPoint);
        }

        // Eases the orthographic size (times UniversalOrthographicZoomMultiplier) to newSize over duration.
        public void UpdateScreenSize(float newSize, float duration = 0f, EaseType easeType = EaseType.EaseInOut)
        {
            Camera cam = GameCamera;
            if (cam == null)
            {
                return;
            }
            float target = newSize * UniversalOrthographicZoomMultiplier;
            if (duration <= 0f)
            {
                sizing = false;
                cam.orthographicSize = target;
                return;
            }
            sizeFrom = cam.orthographicSize;
            sizeTo = target;
            sizeTime = 0f;
            sizeDuration = duration;
            sizeEase = easeType;
            sizing = true;
        }

        protected virtual void LateUpdate()
        {
            float dt = Time.deltaTime;
            for (int i = CameraTargets.Count - 1; i >= 0; i--)
            {
                CameraTarget t = CameraTargets[i];
                if (t == null || t.weightDuration <= 0f)
                {
                    continue;
                }
                t.weightTime += dt;
                float k = Mathf.Clamp01(t.weightTime / t.weightDuration);
                t.weight = Mathf.Lerp(t.weightFrom, t.weightTo, k);
                if (k >= 1f)
                {
                    t.weightDuration = 0f;
                    if (t.weightTo <= 0f)
                    {
                        CameraTargets.RemoveAt(i);
                    }
                }
            }

            if (sizing && GameCamera != null)
            {
                sizeTime += dt;
                float k = Mathf.Clamp01(sizeTime / sizeDuration);
                GameCamera.orthographicSize = Mathf.Lerp(sizeFrom, sizeTo, Ease(sizeEase, k));
                sizing = k < 1f;
            }

            Vector3 pos = transform.position;
            Vector3 goal = TargetsMidPoint;
            var forwardFocus = GetComponent<ProCamera2DForwardFocus>();
            if (forwardFocus != null && forwardFocus.enabled)
            {
                goal += (Vector3)forwardFocus.Offset;
            }
            pos.x = Mathf.Lerp(pos.x, goal.x, Follow(HorizontalFollowSmoothness, dt));
            pos.y = Mathf.Lerp(pos.y, goal.y, Follow(VerticalFollowSmoothness, dt));
            transform.position = Clamp(pos);
        }

        private static void Fade(CameraTarget t, float to, float duration)
        {
            t.weightFrom = t.weight;
            t.weightTo = to;
            t.weightTime = 0f;
            t.weightDuration = duration;
        }

        private static float Follow(float smoothness, float dt)
        {
            return smoothness <= 0f ? 1f : 1f - Mathf.Exp(-dt / smoothness);
        }

        internal static float Ease(EaseType ease, float k)
        {
            switch (ease)
            {
                case EaseType.EaseIn: return k * k;
                case EaseType.EaseOut: return 1f - (1f - k) * (1f - k);
                case EaseType.EaseInOut: return k < 0.5f ? 2f * k * k : 1f - 2f * (1f - k) * (1f - k);
                default: return k;
            }
        }

        // Keeps the camera's view inside the numeric boundaries on the same object, if they are used.
        private Vector3 Clamp(Vector3 p)
        {
            var b = GetComponent<ProCamera2DNumericBoundaries>();
            if (b == null || !b.enabled || !b.UseNumericBoundaries)
            {
                return p;
            }
            Camera cam = GameCamera;
            float halfH = cam != null ? cam.orthographicSize : 0f;
            float halfW = cam != null ? halfH * cam.aspect : 0f;
            p.x = ClampAxis(p.x, halfW, b.UseLeftBoundary, b.LeftBoundary, b.UseRightBoundary, b.RightBoundary);
            p.y = ClampAxis(p.y, halfH, b.UseBottomBoundary, b.BottomBoundary, b.UseTopBoundary, b.TopBoundary);
            return p;
        }

        private static float ClampAxis(float v, float half, bool useMin, float min, bool useMax, float max)
        {
            if (useMin && useMax && max - min < 2f * half)
            {
                return (min + max) * 0.5f;
            }
            if (useMin && v - half < min)
            {
                v = min + half;
            }
            if (useMax && v + half > max)
            {
                v = max - half;
            }
            return v;
        }
    }

    public class ProCamera2DNumericBoundaries : MonoBehaviour
    {
        public bool UseNumericBoundaries = true;
        public bool UseTopBoundary = true;
        public float TopBoundary = 10f;
        public float TargetTopBoundary;
        public bool UseBottomBoundary = true;
        public float BottomBoundary = -10f;
        public float TargetBottomBoundary;
        public bool UseLeftBoundary = true;
        public float LeftBoundary = -10f;
        public float TargetLeftBoundary;
        public bool UseRightBoundary = true;
        public float RightBoundary = 10f;
        public float TargetRightBoundary;
    }

    // Pushes the camera ahead of where the targets move; OnReset forgets the motion seen so far.
    public class ProCamera2DForwardFocus : MonoBehaviour
    {
        public float LeftFocus = 0.25f;
        public float RightFocus = 0.25f;
        public float TopFocus = 0.25f;
        public float BottomFocus = 0.25f;

        private Vector3 lastMidPoint;
        private bool hasLast;

        public Vector2 Offset { get; private set; }

        public void OnReset()
        {
            hasLast = false;
            Offset = Vector2.zero;
        }

        protected virtual void LateUpdate()
        {
            var cam = GetComponent<ProCamera2D>();
            if (cam == null)
            {
                return;
            }
            Vector3 mid = cam.TargetsMidPoint;
            if (hasLast)
            {
                Vector3 d = mid - lastMidPoint;
                float halfH = cam.GameCamera != null ? cam.GameCamera.orthographicSize : 0f;
                float halfW = cam.GameCamera != null ? halfH * cam.GameCamera.aspect : 0f;
                // The offset jumps at once to a fixed share of the half view toward the motion,
                // and it holds when the motion stops. ProCamera2D's ForwardFocus eases the offset
                // in over time.
                float x = d.x > 0f ? RightFocus * halfW : d.x < 0f ? -LeftFocus * halfW : Offset.x;
                float y = d.y > 0f ? TopFocus * halfH : d.y < 0f ? -BottomFocus * halfH : Offset.y;
                Offset = new Vector2(x, y);
            }
            lastMidPoint = mid;
            hasLast = true;
        }
    }

    // Reports when the middle of the camera's targets enters or leaves the shape of this object's
    // transform (a rectangle of its scale, or a circle of half its largest scale).
    public class BaseTrigger : MonoBehaviour
    {
        public ProCamera2D ProCamera2D;
        public TriggerShape TriggerShape = TriggerShape.CIRCLE;
        public float UpdateInterval = 0.1f;

        private bool inside;
        private float timer;

        protected virtual void Awake()
        {
            if (ProCamera2D == null)
            {
                ProCamera2D = ProCamera2D.Instance;
            }
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void EnteredTrigger()
        {
        }

        protected virtual void ExitedTrigger()
        {
        }

        protected virtual void Update()
        {
            timer -= Time.deltaTime;
            if (timer > 0f)
            {
                return;
            }
            timer = UpdateInterval;
            ProCamera2D cam = ProCamera2D != null ? ProCamera2D : ProCamera2D.Instance;
            if (cam == null || cam.CameraTargets.Count == 0)
            {
                return;
            }
            bool now = Contains(cam.TargetsMidPoint);
            if (now && !inside)
            {
                inside = true;
                EnteredTrigger();
            }
            else if (!now && inside)
            {
                inside = false;
                ExitedTrigger();
            }
        }

        private bool Contains(Vector3 point)
        {
            Vector3 c = transform.position;
            Vector3 s = transform.localScale;
            if (TriggerShape == TriggerShape.RECTANGLE)
            {
                return Mathf.Abs(point.x - c.x) <= Mathf.Abs(s.x) * 0.5f && Mathf.Abs(point.y - c.y) <= Mathf.Abs(s.y) * 0.5f;
            }
            float r = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)) * 0.5f;
            return ((Vector2)(point - c)).sqrMagnitude <= r * r;
        }
    }
}
