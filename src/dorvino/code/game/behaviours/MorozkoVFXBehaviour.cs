/*
 * When the entity's "start" animation reports Complete, posts an animation change to loop "idle"
 * at normal speed.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
	internal class MorozkoVFXBehaviour : DorvinoBehaviour
	{
		AnimationPlayback animPlayback;

		void Start()
		{
			animPlayback = GetComponent<AnimationPlayback>();
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);

			if (eventId == DorvinoEvents.AnimationEvent)
			{
				var eventArgument = eventArgs as AnimationEventArgs;
				// Only the Complete event of "start" is handled; other animation events fall
				// through.
				if (eventArgument.AnimationName == "start" && eventArgument.AnimationEvent == "Complete")
				{
					entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "idle", Loop = true, TimeScale = 1f, DoNothingIfSameAnimation = true });
					return;
				}
			}
		}
	}
}
