/*
 * Draws frame time and frames per second in the top-left corner, from a smoothed UI elapsed time.
 */
using UnityEngine;

namespace dorvino.code.game.utils
{
	public class FPSDisplay : MonoBehaviour
	{
		float deltaTime = 0;

		void Update()
		{
			// The average moves 10% toward the latest value each frame, so 0.020 with a 0.030
			// frame becomes 0.021.
			deltaTime += (DorvinoTime.GetElapsedUITime() - deltaTime) * 0.1f;
		}

		private void OnGUI()
		{
			var w = Screen.width;
			var h = Screen.height;

			var style = new GUIStyle();

			// Integer maths: a 1080-pixel-high screen gives a 21-pixel label height and font size.
			var rect = new Rect(0, 0, w, h * 2 / 100);
			style.alignment = TextAnchor.UpperLeft;
			style.fontSize = h * 2 / 100;
			style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			float msec = deltaTime * 1000.0f;
			float fps = 1.0f / deltaTime;
			string message = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
			GUI.Label(rect, message, style);
		}
	}
}
