using UnityEngine;
using UnityEngine.UI;/// For nintendo switch video!!!

public class NintendoSwitchVideoCopyAlphaFromCanvas : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public RawImage switchVideoSurface;

	// Update is called once per frame.
	void Update()
	{
		if (canvasGroup == null) return;

		// Copies the canvas group alpha into the video material every frame so the video fades
		// with the UI.
		switchVideoSurface.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, canvasGroup.alpha));
	}
}
