/*
 * Selection-with-arrows widget whose only reaction to a changed choice is a debug log line.
 */
using dorvino.code.engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacteristicSelectionWidget : SelectionWithArrowsWidget {


	public override void HandleSelection() {
		DorvinoDebug.Log("CHARACTERISTICS Changed");
	}
}
