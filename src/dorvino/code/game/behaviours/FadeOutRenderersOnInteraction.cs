/*
 * When the entity is interacted with, fades each object in ToFadeOut to transparent black over one
 * second of UI time. Sprite renderers and Spine skeletons are faded by separate coroutines, after
 * any Animator is disabled.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using Spine.Unity;
using System.Collections;

namespace dorvino.code.game.behaviours {
    class FadeOutRenderersOnInteraction : DorvinoBehaviour
	{
		public GameObject[] ToFadeOut;

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);

			switch (eventId)
			{
				case DorvinoEvents.InteractedWith:
                    {
						OnFadeOut();
						break;
					}
			}
		}

		private void OnFadeOut()
        {
			foreach(GameObject go in ToFadeOut)
            {
				FadeOutGameObject(go);
			}

		}

		private void FadeOutGameObject(GameObject go)
        {
			// Any Animator is switched off first, so the object stops animating during the fade.
			TryDisableAnimator(go);

			SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
			if(spriteRenderer != null)
            {
				StartCoroutine(FadeOutSpriteRenderer(spriteRenderer));
			}

			SkeletonAnimation skeletonAnimation = go.GetComponent<SkeletonAnimation>();
			if (skeletonAnimation != null)
			{
				StartCoroutine(FadeOutSkeletonAnimation(skeletonAnimation));
			}
		}

		private void TryDisableAnimator(GameObject go)
        {
			Animator a = go.GetComponent<Animator>();
			if(a)
            {
				a.enabled = false;
            }
        }

		private IEnumerator FadeOutSpriteRenderer(SpriteRenderer spriteRenderer)
        {
			float elapsed = 0f;
			float target = 1f;
			
			Color initialColor = spriteRenderer.color;
			while (elapsed < target)
			{
				float progress = elapsed / target;
				// The whole colour, alpha included, is scaled by the remaining fraction, so at
				// 0.25 seconds white becomes (0.75, 0.75, 0.75, 0.75).
				spriteRenderer.color = initialColor * (1f-progress);
				// The loop stops once elapsed reaches 1, so the last colour written comes from the
				// last frame before that point.
				elapsed += DorvinoTime.GetElapsedUITime();

				yield return null;
			}
		}

		private IEnumerator FadeOutSkeletonAnimation(SkeletonAnimation skeletonAnimation)
		{
			float elapsed = 0f;
			float target = 1f;

			Color initialColor = skeletonAnimation.skeleton.GetColor();

			while (elapsed < target)
			{
				float progress = elapsed / target;
				// Applies the same scaling as the sprite fade to the skeleton's overall colour.
				skeletonAnimation.skeleton.SetColor(initialColor * (1 - progress));
				elapsed += DorvinoTime.GetElapsedUITime();	

				yield return null;
			}
		}
	}
}
