/*
 * A component that holds a relative scale factor of 1.1; its Start does nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMobileScaler : MonoBehaviour
{
	float mobileRelativeScale = 1.1f;

	void Start()
	{
	}
}
