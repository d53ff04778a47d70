/*
 * Sets the renderer's sorting order from the Target's y position, so lower objects draw in front,
 * and copies it to a SortingGroup if present. Awake resolves the Target, caches components and
 * picks offsets. It also marks objects without MovementData static unless KeepDynamic is set. A
 * static object disables itself after one play-mode computation. A separately assigned Target also
 * gets one computation delayed by a second.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// This behaviours applies a dynamic SortingOrder for an object by taking into account its y-axis position.
/// Move it above/below its center to fix a Target, or its transform.
/// </summary>
[ExecuteInEditMode]
public class IsometricObject : MonoBehaviour
{
	/// <summary>
	/// Sorting steps per world unit of y; e.g. y = 2.5 gives -(int)100 = -100 before offsets.
	/// </summary>
	const int IsometricRangePerYUnit = 40;

	[Header("Depth Sorting")]
	[Tooltip("If Static, will only compute z-order once.")]
	public bool IsStatic = false;

    public bool KeepDynamic = false;

	[Tooltip("Will use this object to compute z-order")]
	public Transform Target;

	[Tooltip("Used to offset the object in front or behind the Target")]
	[Range(-10, 10)]
	public int TargetOffset = 0;

	Renderer myRenderer;
	SortingGroup sortingGroup;
	int randOffset = 0;
	int extraOffset = 0;

	void Awake()
	{
		if(Target == null)
		{
			Target = transform;
		}
		else
		{
			// A separate Target with zero offset still gets +1, so it sorts one step in front of
			// its Target.
			if(TargetOffset == 0) extraOffset++;

			StartCoroutine(DelayComputeSortingOrder());
		}

		if(myRenderer == null)
		    myRenderer = GetComponent<Renderer>();

		if(sortingGroup == null)
			sortingGroup = GetComponent<SortingGroup>();

		if(IsStatic)
		{
			// Integer Random.Range excludes the upper bound, giving -1, 0 or 1 to break ties at
			// equal heights.
			randOffset = Random.Range(-1, 2);

			if(TargetOffset < 0) extraOffset--;
			if(TargetOffset > 0) extraOffset++;
		}

		// check if object should be set to static
		if (GetComponent<dorvino.code.game.components.MovementData>() == null && KeepDynamic == false)
		{
			IsStatic = true;
		}

	}

	System.Collections.IEnumerator DelayComputeSortingOrder()
	{
		yield return new WaitForSeconds(1f);
		AdjustSortingOrder();
	}

	void Update()
	{
		AdjustSortingOrder();
	}

	void AdjustSortingOrder()
	{
		if(Target == null)
		{
			Target = transform;
		}

		if(myRenderer != null)
		{
			myRenderer.sortingOrder = -(int)(Target.position.y * IsometricRangePerYUnit) + TargetOffset + extraOffset;
			myRenderer.sortingOrder += randOffset;

			if(sortingGroup != null)
			{
				sortingGroup.sortingOrder = myRenderer.sortingOrder;
			}
		}
		else
		{
			if (Application.isPlaying)
				dorvino.code.engine.DorvinoDebug.LogWarning("game object does not have a renderer attached: " + gameObject.name);
			else
				dorvino.code.engine.DorvinoDebug.LogWarning("game object does not have a renderer attached: " + gameObject.name + " [shown hundreds of times because it's in an Edit Mode loop]");
		}

		if(IsStatic && Application.isPlaying) // dyn in editor
		{
			enabled = false;
		}
	}
}
