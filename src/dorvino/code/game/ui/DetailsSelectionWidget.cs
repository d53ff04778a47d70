/*
 * Arrow selector over the project's quality levels: it lists their names at Start, shows the first
 * one, and applies the chosen index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace dorvino.code.game.ui
{
public class DetailsSelectionWidget : SelectionWithArrowsWidget {

	void Start() {
		OptionsStrings = new List<string>(UnityEngine.QualitySettings.names);
		CurrentIndex = 0;
		CurrentSelectionText.text = OptionsStrings[CurrentIndex];
    }

	public override void HandleSelection() {
		QualitySettings.SetQualityLevel(CurrentIndex);
	}
}
}
