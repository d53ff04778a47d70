/*
 * Fades hammer trail effects in and out. FadeOut stops the sparkle, smoke and glow particles and
 * starts a coroutine that shrinks the trail's time toward zero. FadeIn replays the particles,
 * cancels any running shrink and restores the trail time saved before fading. Each reference is
 * optional and checked before use.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
	[RequireComponent( typeof( HammerTrailSelfdrestuct ) )]
	internal class HammerTrail : DorvinoBehaviour
	{
		public ParticleSystem
			PsSparkles,
			PsSmoke;

		public TrailRenderer TrailRenderer;

		public ParticleSystem Glow;
		public float TransitionOutSpeed = 0.1f;

		float oldTrailTime;
		Coroutine decreaseTrailRoutine;

		public void Awake()
		{
			if( TrailRenderer ) { oldTrailTime = TrailRenderer.time; }
		}

		public void FadeOut()
		{
			if( PsSparkles ) { PsSparkles.Stop(); }
			if( PsSmoke ) { PsSmoke.Stop(); }
			if( Glow )
			{
				Glow.Clear();
				Glow.Stop();
			}

			if( TrailRenderer )
			{
				oldTrailTime = TrailRenderer.time;
				decreaseTrailRoutine = StartCoroutine( DecreaseTrail() );
			}
		}

		public void FadeIn()
		{
			if( PsSparkles ) { PsSparkles.Play(true); }
			if( PsSmoke ) { PsSmoke.Play(true); }
			if( Glow ) { Glow.Play(); }

			if( decreaseTrailRoutine != null )
			{
				StopCoroutine( decreaseTrailRoutine );
				decreaseTrailRoutine = null;
			}

			if( TrailRenderer ) { TrailRenderer.time = oldTrailTime; }
		}

		IEnumerator DecreaseTrail()
		{
			if( TrailRenderer )
			{
				oldTrailTime = TrailRenderer.time;

				while( TrailRenderer.time > 0 )
				{
					// TransitionOutSpeed is removed per second of game time, so at 0.1 a trail
					// time of 0.5 reaches zero in about five seconds; the loop ends at zero or
					// below.
					TrailRenderer.time -= TransitionOutSpeed * DorvinoTime.GetElapsedGameTime(null);
					yield return null;
				}
			}
		}
	}
}
