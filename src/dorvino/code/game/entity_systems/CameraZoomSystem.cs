/*
 * Gives the in-game camera a short zoom pulse whenever a damage event is handled. The orthographic
 * size tweens down by Increment, then back up, each step over TransitionDuration, and is then set
 * back to its starting value. isZooming lets only one pulse run at a time. It is cleared only when
 * the coroutine finishes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.game.entity_systems
{
    class CameraZoomSystem : DorvinoSystem
    {
        public float TransitionDuration = 0.2f;
        public float Increment = 0.01f;
        private bool isZooming;

        private const string UniqueIdentifier = "CameraZoomSystem";

        protected override void OnUpdate()
        {
            base.OnUpdate();
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityDamaged, UniqueIdentifier, OnEntityDamaged);
        }

        private void OnEntityDamaged(DorvinoEventArgs eventArgs)
        {
            // A damage event that arrives while a zoom is running is ignored, so each zoom restores
            // the size it saw at its start.
            if (isZooming) return;
            isZooming = true;
            StartCoroutine(CameraZoomCoroutine());
        }

        private IEnumerator CameraZoomCoroutine()
        {
            var camera = Globals.Instance.InGameCamera;
            // Captured before any tween, so the reset below returns to the pre-pulse size.
            float cachedSize = camera.orthographicSize;
            yield return DOTween.To(() => camera.orthographicSize, x => camera.orthographicSize = x,
                camera.orthographicSize - Increment,
                TransitionDuration).WaitForCompletion();
            // The target is read when this line runs, after the first tween has ended, so it lands
            // back near the original size.
            yield return DOTween.To(() => camera.orthographicSize, x => camera.orthographicSize = x,
                camera.orthographicSize + Increment,
                TransitionDuration).WaitForCompletion();
            // Forces the exact starting size, leaving no rounding drift from the two tweens.
            camera.orthographicSize = cachedSize;
            isZooming = false;
        }
    }
}
