/*
 * On start it shows the child object named throw_indicator, sets the "zaldezo_hammer" skeleton
 * slot to the attachment named after the held object's sprite, and hides the world object; on end
 * it hides the indicator again. The anticipation animation hands over to ranged_loop. Each update
 * advances a timer in the entity's game time and plays ThrowAnimation once the release,
 * other-button or timeout condition holds.
 */
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;
namespace dorvino.code.game.combat.moves
{
	/// <summary>
	/// Holds a picked-up object on Zaldezo's skeleton while the inventory button is held, then plays
	/// the throw animation on release, on another button press, or after ThrowTime seconds.
	/// </summary>
	internal class CM_ZaldezoThrowObject : CombatMoveScript
	{
		public float ThrowTime = 2f;
		public string ThrowAnimation;
		private uint buttonId;
		private InputData inputData;
		private HeldObjectData heldObjectData;

		private float timer;

		public override void OnCombatMoveStart()
		{
			base.OnCombatMoveStart();

			// The timer is reset on each use so that ThrowTime counts from the start of every
			// throw.
			timer = 0;

			inputData = sourceEntity.GetComponent<InputData>();
			heldObjectData = sourceEntity.GetComponent<HeldObjectData>();
			// Records the starting button so that a press of a different button is detected while
			// the inventory button is held.
			buttonId = inputData.LastButtonPressedId;
			EnableThrowIndicator(true);
			EnableIvansHammer(false);
			AddObjectToIvansSkeleton(heldObjectData.Object);
			// The world object is hidden and shown as a skeleton attachment in the "zaldezo_hammer"
			// slot instead.
			heldObjectData.Object.gameObject.SetActive(false);
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if (animationName == "attack_anticipation" && eventName == "Complete")
			{
				ChangeEntityAnimation("ranged_loop", true);
			}
		}

		public override void OnUpdate()
		{
			var input = inputData.InventoryIsPressed;

			timer += DorvinoTime.GetElapsedGameTime(sourceEntity);

			// The timeout is strict: with ThrowTime 2, the throw starts on the first update where
			// the timer exceeds 2 seconds.
			if (!input || input && inputData.LastButtonPressedId != buttonId || timer > ThrowTime)
			{
				EndRangedLoop();
			}
		}

		public override void OnCombatMoveEnd()
		{
			base.OnCombatMoveEnd();
			EnableThrowIndicator(false);
			EnableIvansHammer(true);
		}

		private void EndRangedLoop()
		{
			ChangeEntityAnimation(ThrowAnimation, false);
		}


		private void EnableThrowIndicator(bool enable)
		{
			// Find looks for a direct child named throw_indicator on the source entity.
			var indicator = sourceEntity.transform.Find("throw_indicator");
			indicator.gameObject.SetActive(enable);
		}

		private void EnableIvansHammer(bool enable)
		{
		}

		private void AddObjectToIvansSkeleton(Entity worldObject)
		{
			var playback = sourceEntity.GetComponent<AnimationPlayback>();
			SkeletonAnimation skeletonAnimation = playback.CurrentSkeleton;
			var pickable = worldObject.GetComponent<PickableObjectData>();
			if (pickable == null)
			{
				DorvinoDebug.LogError("Entity with tag pickable_object does not PickableObjectData component attached");
				return;
			}

			// The skeleton must contain an attachment with exactly the sprite's name for the slot
			// to show it.
			var attachmentName = pickable.Sprite.name;
			skeletonAnimation.skeleton.SetAttachment("zaldezo_hammer", attachmentName);
		}
	}
}
