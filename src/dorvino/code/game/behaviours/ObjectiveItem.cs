/*
 * Loops IdleAnim once globals are loaded. When something interacts with the item, it plays
 * CollectAnim once and posts a persistent ItemReceived event. The event names the interacting
 * entity and this ItemId, so whatever listens for it does the actual granting.
 */
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
	public class ObjectiveItem : DorvinoBehaviour
    {
		public string ItemId;

		[SpineAnimation("", "")]
		public string IdleAnim;

		[SpineAnimation("", "")]
		public string CollectAnim;

		const string ItemSlot = "item_slot";

		protected override void OnGlobalsLoaded()
		{
			base.OnGlobalsLoaded();
			entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = IdleAnim, Loop = true });
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);
			if (eventId == DorvinoEvents.InteractedWith)
			{
				OnObjectPickup(eventArgs);
			}
		}

		void OnObjectPickup(DorvinoEventArgs eventArgs)
		{
			// Expects InteractedWithEventArgs; the SourceEntity in those args is the entity
			// credited with the item.
			var interactedWithEventArgs = eventArgs as InteractedWithEventArgs;

			entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = CollectAnim, Loop = false });

			Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ItemReceived,
				new ItemReceivedEventArgs {	EntityId = interactedWithEventArgs.SourceEntity.Id, 
											ItemId = ItemId });
		}
	}
}
