/*
 * Pins the main camera to its start position. LateUpdate runs after Update, so any movement made
 * there is undone before rendering.
 */
using UnityEngine;

public class BlackScreenHack : MonoBehaviour
{
	[SerializeField] private Transform mainCamTrans;
	private Vector3 initialPosition;

	private void Start()
	{
		initialPosition = mainCamTrans.position;
	}

    private void LateUpdate()
    {
		mainCamTrans.position = initialPosition;
    }
}
