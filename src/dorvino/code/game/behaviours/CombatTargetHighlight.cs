/*
 * Shows a target indicator on this entity for a fixed time whenever the entity receives the
 * Targeted event. The indicator is spawned once as a child and scaled by the X scale of a
 * vfx_bleeding bone when the skeleton has one. OnUpdate recycles it after the configured duration
 * of game time, and further Targeted events reset the timer.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using dorvino.code.game.enums;
using Spine.Unity;
using Spine;

namespace dorvino.code.game.behaviours
{
    public class CombatTargetHighlight : DorvinoBehaviour
    {
        public float ColorId;
        
        GameObject targetIndicator;
        float duration;
        float elapsed;
        private float boneScale = 1f;
        private const string boneName = "vfx_bleeding";
        private bool boneScaleComputed = false;

        public override void GetReferences()
        {
            base.GetReferences();
            // Forces the bone scale to be read again on the next highlight.
            boneScaleComputed = false;
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.Targeted)
            {
                EnableOutline();
            }
        }

        private void ComputeBoneScale()
        {
            if (boneScaleComputed) return;

            boneScaleComputed = true;
            boneScale = 1;

            var skeletonAnim = GetComponent<SkeletonAnimation>();
            if (skeletonAnim == null) return;

            // Takes the first bone whose name contains boneName; with no match or no
            // SkeletonAnimation the scale stays 1.
            var bone = skeletonAnim.skeleton.bones.Find(x => x.data.name.Contains(boneName));
            if (bone == null) return;

            boneScale = bone.scaleX;
        }

        void EnableOutline()
        {
            ComputeBoneScale();
            GameFeelTweakables gameFeel = Globals.Instance.GameFeelTweakables;

            if (targetIndicator == null)
            {
                // A repeated Targeted event reuses the existing indicator instead of spawning
                // another.
                targetIndicator = gameFeel.TargetIndicatorPrefab.Spawn(transform, Vector3.zero);
            }

            targetIndicator.SetActive(true);
            targetIndicator.transform.localScale = Vector3.one * boneScale;

            elapsed = 0.0f;
            duration = gameFeel.CombatTargetHighlightDuration;
        }

        void DisableOutline()
        {
            targetIndicator.SetActive(false);
            targetIndicator.Recycle();
            targetIndicator = null;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (targetIndicator != null)
            {
                // The check runs before time is added, so with duration 0.5 and steps of 0.2 the
                // indicator goes on the update after elapsed reaches 0.6.
                if (elapsed > duration)
                {
                    DisableOutline();
                }
                else
                {
                    elapsed += DorvinoTime.GetElapsedGameTime(entity);
                }
            }
        }
    }
}
