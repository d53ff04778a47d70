/*
 * Debug key handler on a character. F2 toggles the UI-hidden setting, and F12 writes a PNG
 * screenshot named with the current local time.
 */
using System;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.map_generation;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game;
using dorvino.code.game.content;
using System.IO;

namespace dorvino.code.game.utils
{
	public class CheatMode : DorvinoBehaviour
	{
		public ScaledCurve speedModeSpeed;

		private CharacterStats characterStats;

		public override void GetReferences()
		{
			base.GetReferences();
			characterStats = GetComponent<CharacterStats>();
		}

		private void Update()
		{
			if (UnityEngine.Input.GetKeyDown(KeyCode.F2))
			{
				DorvinoGame.MetaData.Settings.IsUIHidden = !DorvinoGame.MetaData.Settings.IsUIHidden;
			}

			if (UnityEngine.Input.GetKeyDown(KeyCode.F12))
			{
				// The name carries the time to the second, so shots taken in different seconds get
				// different files.
				string filename = $"dorvino-{DateTime.Now:yyyyMMdd-HHmmss}.png";
				string folder = Application.dataPath + "/screenshots";
				string path = folder + "/" + filename;

				// The screenshots folder under Application.dataPath is created on first use, so
				// the capture has a folder to write into.
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}

				DorvinoDebug.Log("Screenshot taken: " + path);
				ScreenCapture.CaptureScreenshot(path);
			}
		}

	}
}
