/*
 * Moves the attached Slider on left or right input by SlideSpeed times
 * DorvinoTime.GetElapsedUITime(). For example, 0.3 × 0.5 changes the value by 0.15.
 */
using UnityEngine.UI;
using dorvino.code.game.utils;

public class UINavigationElementSlider : UINavigationElement
{
	private Slider slider;

	public float SlideSpeed = 0.3f;

	private void Start()
	{
		// The slider is fetched in Start, so LeftPressed and RightPressed depend on Start having
		// run.
		slider = GetComponent<Slider>();
	}

	public override void Selected()
	{
		base.Selected();
	}

	public override void Deselected()
	{
		base.Deselected();
	}

	public override void LeftPressed()
	{
		slider.value -= SlideSpeed * DorvinoTime.GetElapsedUITime();
	}

	public override void RightPressed()
	{
		slider.value += SlideSpeed * DorvinoTime.GetElapsedUITime();
	}
}
