// Stand-in for the Spine Unity runtime (Spine.Unity): SkeletonDataAsset, SkeletonRenderer,
// SkeletonAnimation, SkeletonGraphic, their interfaces, inspector attributes and extension methods.
// Components keep a Skeleton and an AnimationState and advance them each Update; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

    public interface ISkeletonComponent
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
        Skeleton Skeleton { get; }
    }

    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
        event UpdateBonesDelegate UpdateWorld;
        event UpdateBonesDelegate UpdateComplete;
        Skeleton Skeleton { get; }
    }

    // Holds a SkeletonData made in code (see SkeletonData); fromAnimation/toAnimation/duration give mixes.
    public class SkeletonDataAsset : ScriptableObject
    {
        public float defaultMix;
        public string[] fromAnimation = new string[0];
        public string[] toAnimation = new string[0];
        public float[] duration = new float[0];

        [SerializeField]
        SkeletonData skeletonData;
        AnimationStateData stateData;

        // Stand-in only: an asset holding the given data.
        public static SkeletonDataAsset CreateRuntimeInstance(SkeletonData skeletonData)
        {
            var asset = CreateInstance<SkeletonDataAsset>();
            asset.SetSkeletonData(skeletonData);
            if (skeletonData != null && skeletonData.name != null)
            {
                asset.name = skeletonData.name + "_SkeletonData";
            }
            return asset;
        }

        // Stand-in only.
        public void SetSkeletonData(SkeletonData data)
        {
            skeletonData = data;
            stateData = null;
        }

        /// <summary>
        /// Spine reads the data from the asset's exported JSON or binary file and its atlas, then
        /// caches it. This stub only returns what SetSkeletonData stored.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData == null && !quiet)
            {
                Debug.LogError("SkeletonDataAsset '" + name + "' has no SkeletonData.");
            }
            return skeletonData;
        }

        public AnimationStateData GetAnimationStateData()
        {
            if (stateData == null && skeletonData != null)
            {
                stateData = new AnimationStateData(skeletonData) { DefaultMix = defaultMix };
                FillStateData();
            }
            return stateData;
        }

        public void FillStateData()
        {
            if (stateData == null)
            {
                return;
            }
            stateData.DefaultMix = defaultMix;
            int n = Math.Min(fromAnimation.Length, Math.Min(toAnimation.Length, duration.Length));
            for (int i = 0; i < n; i++)
            {
                // Spine skips pairs with an empty name and passes the names to
                // AnimationStateData.SetMix, which throws for an unknown animation. This stub
                // skips unresolved pairs silently and stops at the shortest of the three arrays.
                Animation from = skeletonData.FindAnimation(fromAnimation[i]);
                Animation to = skeletonData.FindAnimation(toAnimation[i]);
                if (from != null && to != null)
                {
                    stateData.SetMix(from, to, duration[i]);
                }
            }
        }
    }

    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public bool initialFlipX, initialFlipY;

        [NonSerialized]
        public Skeleton skeleton;
        // Instantiate copies every field of a stand-in, so the instance that built the skeleton is
        // remembered: a copy is not valid until it builds its own.
        [NonSerialized]
        int builtFor;

        public bool valid
        {
            get { return builtFor != 0 && builtFor == GetInstanceID(); }
            set { builtFor = value ? GetInstanceID() : 0; }
        }

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        public virtual void ClearState()
        {
            skeleton = null;
            valid = false;
        }

        // Builds the skeleton from skeletonDataAsset (again if overwrite) and applies initialSkinName.
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            ClearState();
            if (skeletonDataAsset == null)
            {
                return;
            }
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            if (data == null)
            {
                return;
            }
            valid = true;
            skeleton = new Skeleton(data) { flipX = initialFlipX, flipY = initialFlipY };
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
            {
                skeleton.SetSkin(initialSkinName);
            }
            skeleton.UpdateWorldTransform();
        }
    }

    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, IAnimationStateComponent
    {
        [NonSerialized]
        public AnimationState state;
        [SerializeField]
        protected string _animationName;
        public bool loop;
        public float timeScale = 1f;

        public event UpdateBonesDelegate UpdateLocal;
        public event UpdateBonesDelegate UpdateWorld;
        public event UpdateBonesDelegate UpdateComplete;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        // The animation on track 0; setting it plays it with the current loop flag (null or empty clears the track).
        public string AnimationName
        {
            get
            {
                if (!valid)
                {
                    return _animationName;
                }
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                _animationName = value;
                if (!valid)
                {
                    return;
                }
                TrackEntry entry = state.GetCurrent(0);
                if (entry != null && entry.Animation.Name == value && entry.loop == loop)
                {
                    return;
                }
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTrack(0);
                }
                else
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        public override void ClearState()
        {
            if (valid && state != null)
            {
                state.ClearTracks();
            }
            state = null;
            base.ClearState();
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            base.Initialize(overwrite);
            if (!valid)
            {
                return;
            }
            state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
                Update(0f);
            }
        }

        public virtual void Update()
        {
            Update(Time.deltaTime);
        }

        // Advances the skeleton and the state by deltaTime * timeScale and raises the state's events.
        // A component whose asset was assigned after Awake is initialized here.
        public virtual void Update(float deltaTime)
        {
            if (!valid)
            {
                Initialize(false);
                if (!valid)
                {
                    return;
                }
            }
            deltaTime *= timeScale;
            skeleton.Update(deltaTime);
            state.Update(deltaTime);
            state.Apply(skeleton);
            UpdateLocal?.Invoke(this);
            skeleton.UpdateWorldTransform();
            if (UpdateWorld != null)
            {
                UpdateWorld(this);
                skeleton.UpdateWorldTransform();
            }
            UpdateComplete?.Invoke(this);
        }
    }

    public class SkeletonGraphic : MaskableGraphic, ISkeletonComponent, IAnimationStateComponent, ISkeletonAnimation
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public bool initialFlipX, initialFlipY;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;
        public bool unscaledTime;

        protected Skeleton skeleton;
        protected AnimationState state;
        // The instance that built skeleton and state (a copy made by Instantiate builds its own).
        int builtFor;

        public event UpdateBonesDelegate UpdateLocal;
        public event UpdateBonesDelegate UpdateWorld;
        public event UpdateBonesDelegate UpdateComplete;

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        public bool IsValid
        {
            get { return skeleton != null && builtFor == GetInstanceID(); }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize(false);
        }

        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite)
            {
                return;
            }
            if (IsValid && state != null)
            {
                state.ClearTracks();
            }
            skeleton = null;
            state = null;
            builtFor = 0;
            if (skeletonDataAsset == null)
            {
                return;
            }
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            if (data == null)
            {
                return;
            }
            skeleton = new Skeleton(data) { flipX = initialFlipX, flipY = initialFlipY };
            state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
            builtFor = GetInstanceID();
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
            {
                skeleton.SetSkin(initialSkinName);
            }
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                state.SetAnimation(0, startingAnimation, startingLoop);
                Update(0f);
            }
            skeleton.UpdateWorldTransform();
        }

        public virtual void Update()
        {
            if (freeze)
            {
                return;
            }
            Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (!IsValid)
            {
                Initialize(false);
                if (!IsValid)
                {
                    return;
                }
            }
            deltaTime *= timeScale;
            skeleton.Update(deltaTime);
            state.Update(deltaTime);
            state.Apply(skeleton);
            UpdateLocal?.Invoke(this);
            skeleton.UpdateWorldTransform();
            if (UpdateWorld != null)
            {
                UpdateWorld(this);
                skeleton.UpdateWorldTransform();
            }
            UpdateComplete?.Invoke(this);
        }
    }

    public static class SkeletonExtensions
    {
        public static Vector2 GetLocalPosition(this Bone bone)
        {
            return new Vector2(bone.x, bone.y);
        }

        // The bone's world position (from the last UpdateWorldTransform) through the skeleton object's transform.
        public static Vector3 GetWorldPosition(this Bone bone, Transform spineGameObjectTransform, float positionScale = 1f)
        {
            return spineGameObjectTransform.TransformPoint(new Vector3(bone.worldX * positionScale, bone.worldY * positionScale, 0f));
        }
    }

    // Inspector pickers for Spine names: the arguments only steer Unity's editor, so nothing keeps them.
    public abstract class SpineAttributeBase : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : SpineAttributeBase
    {
        public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : SpineAttributeBase
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : SpineAttributeBase
    {
        public SpineSkin(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false, bool defaultAsEmptyString = false)
        {
        }
    }
}
