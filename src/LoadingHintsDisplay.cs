/*
 * Shows a random localized loading hint and fades it in or out. ShowHint picks a term key and
 * starts a fade-in one frame later, and Hide can cancel that fade-in before it begins through the
 * cancelShowHint flag.
 */
using I2.Loc;
using TMPro;
using dorvino.code.game.utils;
using UnityEngine;
using UnityEngine.UI;
using Loc = I2.Loc.Localize;

public class LoadingHintsDisplay : MonoBehaviour
{
	private void Start()
	{
		this.SetHintText(string.Empty);
		// A zero duration hides the text at once, so nothing shows before the first hint.
		this.hintsText.CrossFadeAlpha(0f, 0f, true);
	}

	public void Hide()
	{
		this.cancelShowHint = true;
		this.hintsText.CrossFadeAlpha(0f, 1f, false);
	}

	public void ShowHint()
	{
		string randomHint = this.GetRandomHint();
		this.SetHintText(randomHint);
		this.cancelShowHint = false;
		base.StartCoroutine(this.StartCrossFade());
	}

	private void SetHintText(string textKey)
	{
		if (this.hintsText)
		{
			Loc localize = this.hintsText.GetComponent<Loc>();
			if (localize)
			{
				// With an I2 Localize localize the key is treated as a term; otherwise the raw
				// key is shown.
				localize.SetTerm(textKey);
				return;
			}
			this.hintsText.text = textKey;
		}
	}

	private string GetRandomHint()
	{
		int hintNumber = Random.Range(0, this.HintsCount);
		// Random.Range with ints excludes the upper bound, so keys run from hint_000 to one below
		// HintsCount. Index 7 gives "loadinghint.hint_007".
		return string.Format(LoadingHintsDisplay.LOCALIZED_RESOURCE_NAME, hintNumber);
	}

	private System.Collections.IEnumerator StartCrossFade()
	{
		// Waiting one frame lets a Hide call in the same frame set cancelShowHint before the
		// fade-in starts.
		yield return null;
		if (!this.cancelShowHint)
		{
			this.hintsText.CrossFadeAlpha(1f, 1f, false);
		}
		yield break;
	}

	public TextMeshProUGUI hintsText;

	public int HintsCount;

	public const string LOCALIZED_RESOURCE_NAME = "loadinghint.hint_{0:D3}";

	private bool cancelShowHint;
}
