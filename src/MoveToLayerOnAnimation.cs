/*
 * Reacts to the Start event of the entity's "death" animation, but only when a MeshRenderer was
 * found. It then waits Delay seconds, moves that renderer to the TargetLayer sorting layer and
 * sets its sorting order to 0.
 */
using UnityEngine;
using dorvino.code.engine;

public class MoveToLayerOnAnimation : DorvinoBehaviour
{
	public string TargetLayer = "GroundFX";
	public float Delay = 0.5f;

	MeshRenderer skeletonRenderer;

	public override void GetReferences()
	{
		base.GetReferences();
		this.skeletonRenderer = GetComponent<MeshRenderer>();
	}

	protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
	{
		base.OnSelfEvent(eventId, eventArgs);

		if (eventId == DorvinoEvents.AnimationEvent)
		{
			OnAnimationEvent(eventArgs);
		}
	}

	void OnAnimationEvent(DorvinoEventArgs eventArgs)
	{
		var eventArgument = eventArgs as AnimationEventArgs;
		if (eventArgument.AnimationName == "death" && eventArgument.AnimationEvent == "Start")
		{
			// The bool cast uses Unity's object check, so a missing or destroyed renderer skips
			// the move.
			if ((bool)this.skeletonRenderer)
			{
				StartCoroutine(MoveToLayer());
			}
		}
	}

	System.Collections.IEnumerator MoveToLayer()
	{
		yield return new WaitForSeconds(Delay);
		skeletonRenderer.sortingLayerName = TargetLayer;
		skeletonRenderer.sortingOrder = 0;
	}
}
