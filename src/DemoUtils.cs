/*
 * Starts the looping demo once the player has been idle long enough. It then stops counting until
 * the demo's completion callback fires.
 */
using UnityEngine;
using dorvino.code.game.utils;

public class DemoUtils : MonoBehaviour
{
	public bool restrictToDemoMode;

	public float timeSinceLastInput;

	public bool isWaitingForDemo;

	public float secondsToLoopingDemo = 60f;

	private void Start()
	{
		isWaitingForDemo = true;
	}

	private void Update()
	{
		// Exit early if the game is not loaded yet
		if (!DorvinoGame.Loaded)
		{
			return;
		}

		// With restrictToDemoMode set, nothing runs unless meta data exists and its settings
		// enable demo mode.
		if (restrictToDemoMode)
		{
			// Exit early if there is no settings loaded
			if (DorvinoGame.MetaData == null || !DorvinoGame.MetaData.Settings.IsDemoMode)
			{
				return;
			}
		}

		if(!isWaitingForDemo)
		{
			return;
		}

		if (!DorvinoInput.HasInputThisFrame())
		{
			timeSinceLastInput += Time.deltaTime;
		}
		else
		{
			timeSinceLastInput = 0f;
		}

		// The settings value can only lengthen the wait. A field of 60 with a setting of 90 gives
		// 90; a setting of 30 still gives 60.
		float resolvedSecondsToDemo = secondsToLoopingDemo;

		if (DorvinoGame.MetaData != null)
		{
			resolvedSecondsToDemo = Mathf.Max(resolvedSecondsToDemo, DorvinoGame.MetaData.Settings.DemoModeIdleSecondsToVideo);
		}

		if (timeSinceLastInput > resolvedSecondsToDemo)
		{
			// Cleared before the demo starts, so later frames stop counting until
			// DorvinoDirector_CutsceneFinished resets both fields.
			isWaitingForDemo = false;
			DorvinoGame.Director.DoLoopingDemo(DorvinoDirector_CutsceneFinished);
		}
	}

	private void DorvinoDirector_CutsceneFinished()
	{
		isWaitingForDemo = true;
		timeSinceLastInput = 0f;
	}
}
