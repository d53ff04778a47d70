using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

public class DebugConsole : MonoBehaviour
{
	// This script is for the debug console somewhere on the UI - I don't know what the console looks like/uses/does, this
	// is just to hide it with 'backslash'

	public InputField InputField;

	private const string UniqueName = "DebugConsole"; // name for event system to know this script
	private Canvas DebugCanvas;
	// Start is called before the first frame update
	void Start()
	{
		DebugCanvas = transform.GetComponent<Canvas>();
		DebugCanvas.enabled = false;
		InputField.enabled = false;
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Backslash))
		{
			ShowHideCanvas();
            // Runs after the toggle, so the controller is switched off exactly while the console
            // is visible.
            EnablePlayerController();
		}
	}

	/// <summary>
	/// Show or hide the canvas
	/// </summary>
	private void ShowHideCanvas()
	{
		DebugCanvas.enabled = !DebugCanvas.enabled;
		InputField.enabled = DebugCanvas.enabled;
	}

	private void EnablePlayerController()
	{
		// Only player 0 is handled; the PlayerController there must exist or this throws.
		Globals.Instance.CurentGameState.Players[0].GetComponent<PlayerController>().enabled = !DebugCanvas.enabled;
	}

	/// <summary>
	/// Handle input from UI
	/// </summary>
	/// <param name="InputText"></param>
	public void HandleInput(string InputText)
	{
		// The InputText parameter is not used. The item id comes from the field's text component,
		// which can differ from the field's value, for example when a caret character is shown.
		Globals.Instance.GameActions.SpawnItem(InputField.textComponent.text, Globals.Instance.CurentGameState.Players[0].transform.position, "drop");
	}
}
