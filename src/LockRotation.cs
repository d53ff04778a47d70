/*
 * Resets the object's world rotation to identity every frame, so it stays unrotated whatever its
 * parent does.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour
{
	private void Update()
	{
		base.transform.rotation = Quaternion.identity;
	}
}
