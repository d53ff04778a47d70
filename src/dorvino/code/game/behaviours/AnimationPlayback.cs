/*
 * Drives a Spine skeleton for an entity: self events ask it to change, queue or replay animations,
 * swap skeletons or return to the default, and Spine start, complete, interrupt and custom events
 * are posted back to the entity as AnimationEvent. Changes go through TryChangeAnimation, which
 * picks a directional variant from MovementData facing, updates horizontal flip, honours a
 * death-animation lock and saves and restores the position of tracked animations. It then hands
 * off to PlayAnimation for blood-free swaps, time scale and sorting order. GetReferences has to
 * run before Initialize, because skeleton setup plays the default animation using state prepared
 * there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Spine;
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using Event = Spine.Event;

namespace dorvino.code.game.behaviours {
    public class AnimationPlayback : DorvinoBehaviour {
        [SpineAnimation]
        [Header("Default Animation Values")]
        public string defaultAnimationName = "idle";
        public float baseTimeScale = 1f;
        public float FlipThreshold = 0.01f;
        public bool DefaultLoop = true;
        public bool AllowFaceUpdate = true;

        [Header("Animations that are resumed when played again")]
        public bool EnableTimeTracking;
        public List<string> TrackedAnimations;
        public bool ForceReverseFlip;
        public SkeletonAnimation CurrentSkeleton;

        private MovementData movementData;
        private bool UpDownActive;
        private float lastFacingX;
        private Dictionary<string, float> animationTimes;
        private MeshRenderer skeletonMesh;
        private StringBuilder animationNameBuilder;
        private HashSet<string> availableAnimations;
        private string deathAnimation;

        //events
        private AnimationEventArgs onAnimationCompleteArgs;

        private AnimationEventArgs onAnimationInterruptedArgs;

        private AnimationEventArgs onAnimationStartArgs;


        public override void GetReferences() {
            // The three argument objects are built once and reused: the Spine callbacks overwrite
            // their name fields and post the same instance each time.
            onAnimationCompleteArgs = new AnimationEventArgs {
                AnimationEvent = "Complete",
                FloatParam = 0f,
                IntParam = 0,
                StringParam = null,
            };

            onAnimationInterruptedArgs = new AnimationEventArgs {
                AnimationEvent = "Interrupted",
                FloatParam = 0f,
                IntParam = 0,
                StringParam = null,
            };

            onAnimationStartArgs = new AnimationEventArgs {
                AnimationEvent = "Start",
                FloatParam = 0f,
                IntParam = 0,
                StringParam = null,
            };

            base.GetReferences();

            movementData = GetComponent<MovementData>();
            animationTimes = new Dictionary<string, float>();
            skeletonMesh = GetComponent<MeshRenderer>();
            animationNameBuilder = new StringBuilder();
            var charState = GetComponent<CharacterState>();
            // Without a CharacterState, deathAnimation stays null and the death lock in
            // TryChangeAnimation never applies.
            if (charState) {
                this.deathAnimation = charState.DeathAnimation;
            }
        }

        public void SetMoveData(MovementData moveData) {
            this.movementData = moveData;
        }

        private void InitializeSkeletonAnimation(SkeletonAnimation skeleton = null, bool? defaultLoop = null) {
            // The skeleton is chosen in this order: the one passed in, the one already in use,
            // then a SkeletonAnimation on this object. If all are null, nothing is set up.
            CurrentSkeleton = skeleton ?? CurrentSkeleton ?? GetComponent<SkeletonAnimation>();

            if (CurrentSkeleton != null) {
                CurrentSkeleton.Initialize(true);
                CurrentSkeleton.state.Event += animation_Event;
                CurrentSkeleton.state.Start += animation_Start;
                CurrentSkeleton.state.Complete += animation_Complete;
                CurrentSkeleton.state.Interrupt += animation_EndOrInterrupted;

                // Clearing the cache before the default animation plays means any HasAnimation
                // lookup during that play rebuilds the set from the new skeleton's data. The call
                // after it adds the same names again, which the set ignores.
                availableAnimations = null;
                PlayDefaultAnimation(baseTimeScale, defaultLoop);
                CacheAvailableAnimations();
            }
        }

        public override void Initialize() {
            base.Initialize();
            InitializeSkeletonAnimation();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId) {
                case DorvinoEvents.AnimationChanging:
                    AnimationChangedHandler(eventArgs);
                    break;
                case DorvinoEvents.QueueAnimation:
                    AnimationQueuedHandler(eventArgs);
                    break;
                case DorvinoEvents.SkeletonChanging:
                    SkeletonChangedHandler(eventArgs);
                    break;
                case DorvinoEvents.PlayDefaultAnimation:
                    OnPlayDefaultAnimation(eventArgs);
                    break;
                case DorvinoEvents.PlayCurrentAnimation:
                    PlayCurrentAnimation();
                    break;
            }
        }

        public bool HasAnimation() {
            // This overload reports whether any animation is set; the private overload checks a
            // name against the cached set.
            return CurrentSkeleton.AnimationName != null;
        }

        public void Update() {
            UpdateFacing();
        }

        private void CacheAvailableAnimations() {
            // The set is only ever added to here; it is reset whenever a skeleton is initialized.
            if (availableAnimations == null) {
                availableAnimations = new HashSet<string>();
            }
                
            var animations = CurrentSkeleton.skeleton.Data.Animations;
            for (int i = 0, n = animations.Count; i < n; i++) {
                var anim = animations.Items[i];
                availableAnimations.Add(anim.name);
            }  
        }

        private bool HasAnimation(string animationName) {
            if (availableAnimations == null) {
                CacheAvailableAnimations();
            }

            return availableAnimations.Contains(animationName);
        }

        /// <summary>
        /// Appends the facing postfix to the base name and returns the result only if the skeleton
        /// has that animation; otherwise it returns the base name. UpDownActive ends true only when
        /// a different, existing name was produced. Without MovementData, the name comes back
        /// unchanged and UpDownActive keeps its old value.
        /// </summary>
        private string GetDirectionalAnimationName(string animation, MovementData movementData) {
            if (movementData == null) {
                return animation;
            }

            this.UpDownActive = false;

            // Setting Length to 0 clears the shared builder so it is reused without a new
            // allocation.
            this.animationNameBuilder.Length = 0;
            this.animationNameBuilder.Append(animation);
            this.animationNameBuilder.Append(DorvinoAnimsHelper.GetDirectionalPostfix(movementData.Facing));

            var newName = this.animationNameBuilder.ToString();

            this.UpDownActive = newName != animation;

            if (!HasAnimation(newName)) {
                this.UpDownActive = false;

                return animation;
            }

            return newName;
        }

        /// <summary>
        /// Sets FlipX from the horizontal facing. A negative x flips unless an up/down variant is
        /// active, ForceReverseFlip inverts the result, and an x of zero leaves the flip as it is.
        /// Without MovementData, the flip is just ForceReverseFlip.
        /// </summary>
        public void UpdateFacing(bool ignoreThreshold = false, bool ignoreUpDown = false) {
            if (ignoreUpDown) {
                this.UpDownActive = false;
            }

            if (!AllowFaceUpdate) {
                return;
            }

            if (movementData == null) {
                CurrentSkeleton.skeleton.FlipX = ForceReverseFlip;
                return;
            }

            if (movementData.Facing.x == 0 && !UpDownActive) {
                return;
            }

            var lookingLeft = movementData.Facing.x < 0 && !UpDownActive;
            if (ForceReverseFlip) {
                lookingLeft = !lookingLeft;
            }

            var flipped = Mathf.Sign(movementData.Facing.x) != Mathf.Sign(this.lastFacingX);

            // A sign change whose sum with the previous x is below FlipThreshold keeps the old
            // flip for one frame. For example, going from 0.5 to -0.6 gives a sum of -0.1, which
            // is under 0.01, so FlipX is kept. lastFacingX becomes -0.6, and the next frame at
            // -0.6 has no sign change, so it flips then. Going from 0.5 to -0.3 gives 0.2, so it
            // flips at once. Mathf.Sign(0) is 1.
            var noMoveBothSides = movementData.Facing.x + this.lastFacingX < FlipThreshold;
            if (!ignoreThreshold &&
                flipped &&
                noMoveBothSides) {
                lookingLeft = CurrentSkeleton.skeleton.FlipX;
            }

            CurrentSkeleton.skeleton.FlipX = lookingLeft;
            this.lastFacingX = movementData.Facing.x;
        }

        private void OnPlayDefaultAnimation(DorvinoEventArgs eventArgs) {
            var ea = eventArgs as AnimationChangingEventArgs;
            PlayDefaultAnimation(ea.TimeScale);
        }

        private void PlayDefaultAnimation(float timeScale, bool? defaultLoop = null) {
            TryChangeAnimation(defaultAnimationName, defaultLoop ?? DefaultLoop);
        }

        /// <summary>
        /// Replays the track-0 animation with its own loop and time scale. Because
        /// doNothingIfSameAnimation is true, it only switches when the directional name for the
        /// present facing differs from the one playing. Track 0 must have an entry.
        /// </summary>
        private void PlayCurrentAnimation() {
            var animationName = CurrentSkeleton.AnimationName;
            var loop = CurrentSkeleton.state.GetCurrent(0).loop;
            var timeScale = CurrentSkeleton.timeScale;
           
            TryChangeAnimation(animationName, loop, timeScale, true);
        }

        private void AnimationChangedHandler(DorvinoEventArgs eventArgs) {
            var ea = eventArgs as AnimationChangingEventArgs;

            TryChangeAnimation(ea.AnimationName, ea.Loop, ea.TimeScale, ea.DoNothingIfSameAnimation, ea.OverrideDeathAnimation);
        }

        private void TryChangeAnimation(string simpleAnimationName, bool loop, float timeScale = 1f, bool doNothingIfSameAnimation = false, bool overrideDeath = false) {
            simpleAnimationName = DorvinoAnimsHelper.TrimModifiedAnimationName(simpleAnimationName);

            var animationName = GetDirectionalAnimationName(simpleAnimationName, movementData);
            // Facing is updated with the threshold ignored, so the flip matches the new animation
            // before the checks below read the current name.
            UpdateFacing(true);
            CurrentSkeleton.Update(0);
            
            if (doNothingIfSameAnimation && animationName == CurrentSkeleton.AnimationName) {
                return;
            }
        
            // Once the death animation is playing, only a request with overrideDeath replaces it.
            if (deathAnimation != null && CurrentSkeleton.AnimationName == deathAnimation && !overrideDeath) {
                return;
            }

            if (EnableTimeTracking && CurrentSkeleton.AnimationName != null) {
                var currentAnimationName = CurrentSkeleton.AnimationName;
                currentAnimationName = DorvinoAnimsHelper.TrimModifiedAnimationName(currentAnimationName);
                // When a tracked animation is left, its time is stored under its own name so it
                // can be resumed when played again.
                if (IsAnimationTracked(currentAnimationName)) {
                    var currentAnimationTime = CurrentSkeleton.state.GetCurrent(0).TrackTime;
                    animationTimes[currentAnimationName] = currentAnimationTime;
                }
            }


            PlayAnimation(animationName, loop, timeScale);

            // Restoring after PlayAnimation resumes from the stored TrackTime. Replaying the same
            // tracked animation with doNothingIfSameAnimation false saves and then restores its
            // time, so it continues instead of restarting. Keys are trimmed names.
            if (EnableTimeTracking && IsAnimationTracked(simpleAnimationName) && animationTimes.ContainsKey(simpleAnimationName)) {
                CurrentSkeleton.state.GetCurrent(0).TrackTime = animationTimes[simpleAnimationName];
            }
        }

        private void AnimationQueuedHandler(DorvinoEventArgs eventArgs) {
            var ea = eventArgs as AnimationChangingEventArgs;
            // Queued animations get the directional name but skip trimming, facing updates, the
            // death lock, time tracking, and the blood and sorting steps of PlayAnimation.
            var animationName = GetDirectionalAnimationName(ea.AnimationName, movementData);

            QueueAnimation(animationName, ea.Loop, ea.TimeScale);
        }

        private void SkeletonChangedHandler(DorvinoEventArgs eventArgs) {
            var ea = eventArgs as SkeletonChangingEventArgs;

            InitializeSkeletonAnimation(ea.Skeleton, ea.LoopFirstAnim);
        }

        /// <summary>
        /// Each Spine custom event is forwarded with fresh arguments. "Translation" also copies its
        /// int into MovementData, and "Screenshake" posts a tiny camera shake when Globals exists.
        /// </summary>
        private void animation_Event(TrackEntry trackEntry, Event e) {
            if (e.Data.Name == "Translation" && movementData != null) {
                movementData.AnimationTranslationFlag = e.Int;
            }

            if (e.data.name == "Screenshake" && Globals.Instance) {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShakeCameraCustom, new CameraShakeEventArgs() {Type = ShakeType.Tiny});
            }

            entity.PostSelfEvent(DorvinoEvents.AnimationEvent, new AnimationEventArgs() {
                AnimationName = DorvinoAnimsHelper.TrimModifiedAnimationName(trackEntry.Animation.Name),
                AnimationRawName = trackEntry.Animation.Name,
                AnimationEvent = e.Data.name,
                FloatParam = e.Float,
                IntParam = e.Int,
                StringParam = e.String,
            });
        }

        private void animation_Start(TrackEntry trackEntry) {
            onAnimationStartArgs.AnimationName = DorvinoAnimsHelper.TrimModifiedAnimationName(trackEntry.Animation.Name);
            onAnimationStartArgs.AnimationRawName = trackEntry.Animation.Name;
            entity.PostSelfEvent(DorvinoEvents.AnimationEvent, onAnimationStartArgs);
        }

        /// <summary>
        /// Complete and Interrupted refresh only AnimationName on their shared args, while Start
        /// also sets the raw name.
        /// </summary>
        private void animation_Complete(TrackEntry trackEntry) {
            onAnimationCompleteArgs.AnimationName = DorvinoAnimsHelper.TrimModifiedAnimationName(trackEntry.Animation.Name);
            entity.PostSelfEvent(DorvinoEvents.AnimationEvent, onAnimationCompleteArgs);
        }

        private void animation_EndOrInterrupted(TrackEntry trackEntry) {
            onAnimationInterruptedArgs.AnimationName = DorvinoAnimsHelper.TrimModifiedAnimationName(trackEntry.Animation.Name);
            entity.PostSelfEvent(DorvinoEvents.AnimationEvent, onAnimationInterruptedArgs);
        }

        private void PlayAnimation(string animationName, bool loop, float timeScale = 1f) {
            // A bloody animation is swapped for its no-blood name only when blood is disabled and
            // the skeleton has that variant; otherwise the bloody one plays.
            if (DorvinoAnimsHelper.IsAnimationBloody(animationName) && !DorvinoGame.MetaData.Settings.IsBloodEnabled) {
                var noBloodName = DorvinoAnimsHelper.GetNoBloodName(animationName);
                if (HasAnimation(noBloodName)) {
                    animationName = noBloodName;
                }
            }

            // The two scales multiply: a baseTimeScale of 1.5 and a timeScale of 2 give 3.
            CurrentSkeleton.timeScale = baseTimeScale * timeScale;
            CurrentSkeleton.state.SetAnimation(0, animationName, loop);
            // The sorting order changes only when a VFX layer entry matches both this object's
            // name and the final animation name; otherwise the previous order stays.
            var newSortLayer = TryGetAnimationLayer(this.gameObject.name, animationName);
            if (newSortLayer != null) {
                this.skeletonMesh.sortingOrder = newSortLayer.Value;
            }
        }

        private bool IsAnimationTracked(string animationName) {
            foreach (var trackedAnimation in TrackedAnimations) {
                // Matching is by substring, so a tracked entry "walk" matches any name containing
                // "walk".
                if (animationName.Contains(trackedAnimation)) {
                    return true;
                }
            }
            return false;
        }

        private int? TryGetAnimationLayer(string objectName, string animationName) {
            if (Globals.Instance == null) { return null;}
            // The first matching entry wins, and with no Globals there is no override.
            foreach (var vfxAnimationLayer in Globals.Instance.GameFeelTweakables.VFXAnimationLayers) {
                if (vfxAnimationLayer.ObjectName == objectName && vfxAnimationLayer.AnimationName == animationName) {
                    return vfxAnimationLayer.Layer;
                }
            }
            return null;
        }

        private void QueueAnimation(string animationName, bool loop, float timeScale = 1f) {
            // With a delay of 0, Spine starts the queued entry when the current track-0 entry
            // reaches the end of its duration.
            CurrentSkeleton.state.AddAnimation(0, animationName, loop, 0);
        }
    }
}
