/*
 * Polls the global persistent event bus for eventUINT on every update until the callback fires.
 * Polling uses an ID made unique per instance. Once the callback fires, the code waits Delay
 * seconds and moves the GameObject to the layer named TargetLayer.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

public class MoveGOToLayerOnEvent : DorvinoBehaviour
{
	public string TargetLayer = "EnvironmentBox";
	public float Delay = 0.5f;
	public uint eventUINT;
	private string UniqueID;
	private bool layerChanged;

	public override void GetReferences()
	{
		base.GetReferences();
		UniqueID = name + GetInstanceID().ToString();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (!layerChanged)
		{
			Globals.Instance.Events.ProcessPersistentEvents(eventUINT, UniqueID, new dorvino.code.engine.systems.DorvinoBusSystem.FrameEventCallback(ChangeLayer));
		}
	}

	void ChangeLayer(DorvinoEventArgs eventArgs)
	{
		// Set before the delay starts, so later updates stop polling while the coroutine is still
		// waiting.
		layerChanged = true;
		StartCoroutine(MoveToLayer());
	}

	System.Collections.IEnumerator MoveToLayer()
	{
		yield return new WaitForSeconds(Delay);
		gameObject.layer = LayerMask.NameToLayer(TargetLayer);
	}
}
