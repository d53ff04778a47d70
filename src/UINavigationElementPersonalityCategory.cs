/*
 * Drives one category row of a personality menu, where each category has five rank buttons.
 * Selection swaps the indicator sprite and the name colour, keeps CurrentSubcategoryIndex inside
 * the rank range, selects the matching rank button and raises OnUpdateRankDescription with
 * ReputationData and that index. Previous, Next and mouse hover only change the index and then go
 * through the same validate, select and notify steps. Deselected resets the index so that the next
 * selection starts at the first rank.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using dorvino.code.game.user_data.data;

public class UINavigationElementPersonalityCategory : UINavigationElement
{
	public delegate void UpdateRankDescription(ReputationData reputationValue, int selectedRank);

	public Image SelectionImage;

	public Text CategoryNameText;

	public Text CategoryRankText;

	public Sprite PersonalitySelectionIndicator;

	public Sprite PersonalityUnselectedIndicator;

	public Sprite UnlockedSelectionIndicator;

	public Sprite UnlockedUnselectedIndicator;

	public Sprite LockedSelectionIndicator;

	public Sprite LockedUnselectedIndicator;

	public Color SelectedColor;

	public Color UnselectedColor;

	public List<Button> ButtonRanks;

	public bool ElementsAreLoopable;

	[HideInInspector]
	public int UnlockedElementsCount;

	[HideInInspector]
	public ReputationData ReputationData;

	public event UpdateRankDescription OnUpdateRankDescription;

	public override void PreviousOption()
	{
		base.PreviousOption();
		// Decrement first and validate after, so stepping back from rank 0 lands on 4 or stays at
		// 0, depending on ElementsAreLoopable.
		CurrentSubcategoryIndex--;
		ValidateIndex();
		ButtonRanks[CurrentSubcategoryIndex].Select();
		this.OnUpdateRankDescription(ReputationData, CurrentSubcategoryIndex);
	}

	public override void NextOption()
	{
		base.NextOption();
		CurrentSubcategoryIndex++;
		ValidateIndex();
		ButtonRanks[CurrentSubcategoryIndex].Select();
		this.OnUpdateRankDescription(ReputationData, CurrentSubcategoryIndex);
	}

	public void OnMouseOver(int buttonIndex)
	{
		if ((bool)NavController)
		{
			NavController.UpadeUIForMouseOverSelection();
		}
		// The hovered index is stored before the controller sync and Selected, so both use the
		// rank under the pointer.
		CurrentSubcategoryIndex = buttonIndex;
		// NavController is only used here when it is assigned.
		if ((bool)NavController)
		{
			NavController.UpdateCurrentIndexWithElement(this);
		}
		Selected();
	}

	public override void Selected()
	{
		base.Selected();
		SelectionImage.sprite = PersonalitySelectionIndicator;
		CategoryNameText.color = SelectedColor;
		ValidateIndex();
		ButtonRanks[CurrentSubcategoryIndex].Select();
		this.OnUpdateRankDescription(ReputationData, CurrentSubcategoryIndex);
	}

	public override void Deselected()
	{
		base.Deselected();
		SelectionImage.sprite = PersonalityUnselectedIndicator;
		CategoryNameText.color = UnselectedColor;
		// Resetting here means a later Selected always starts on rank 0.
		CurrentSubcategoryIndex = 0;
	}

	/// <summary>
	/// The range is fixed at 0..4 and is not taken from ButtonRanks.Count. When looping, -1 becomes
	/// 4 and 5 becomes 0. When not looping, -1 clamps to 0 and 5 clamps to 4.
	/// </summary>
	protected void ValidateIndex()
	{
		if (CurrentSubcategoryIndex < 0)
		{
			CurrentSubcategoryIndex = ((!ElementsAreLoopable) ? 0 : 4);
		}
		else if (CurrentSubcategoryIndex >= 5)
		{
			CurrentSubcategoryIndex = ((!ElementsAreLoopable) ? 4 : 0);
		}
	}

	/// <summary>
	/// rank is the number of unlocked buttons: indices below it get the unlocked sprites. For
	/// example, rank 2 unlocks buttons 0 and 1 and locks the rest, and rank 0 locks every button.
	/// </summary>
	public void UpdateCellForRank(int rank)
	{
		for (int i = 0; i < ButtonRanks.Count; i++)
		{
			// A new SpriteState is built on each pass, so only highlightedSprite is set and the
			// other transition sprites stay at their defaults.
			SpriteState spriteState = default(SpriteState);
			spriteState.highlightedSprite = ((i < rank) ? UnlockedSelectionIndicator : LockedSelectionIndicator);
			ButtonRanks[i].GetComponent<Image>().sprite = ((i >= rank) ? LockedUnselectedIndicator : UnlockedUnselectedIndicator);
			ButtonRanks[i].spriteState = spriteState;
		}
	}
}
