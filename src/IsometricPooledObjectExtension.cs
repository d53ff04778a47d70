using dorvino.code.engine;
using UnityEngine;

/// <summary>
/// This behaviours contains the needed extensions for pooled object to have their z-order reevaluated each time they're spawned.
/// </summary>
[RequireComponent(typeof (IsometricObject))]
[ExecuteInEditMode]
public class IsometricPooledObjectExtension : MonoBehaviour
{
	IsometricObject isometricObject; // cached for performance

	void Awake()
	{
		isometricObject = GetComponent<IsometricObject>();
	}

	void OnEnable()
	{
		// IsometricObject disables itself after sorting when static, so it is re-enabled on every
		// spawn to sort at the new position.
		isometricObject.enabled = true;
	}
}
