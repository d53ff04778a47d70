/*
 * Story selection card. Setup shows a story's thumbnail and texts, and greys out an unavailable
 * story with a coming-soon indicator. Selected, Deselected, OnMouseOver and Trigger all read
 * storyCardData, so Setup must run first. Hover and select visuals change only for an available
 * story before a choice is made. Trigger records the choice and passes the story data to
 * SaveSlotsMenuManager unless a save is in progress.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.ui.menus;

public class UINavigationElementStorySelectionCard : UINavigationElement
{
	[HideInInspector]
	public SaveSlotsMenuManager SaveSlotsMenuManager;

	[HideInInspector]
	public bool ChoiceMade;

	[HideInInspector]
	public bool StoryIsAvailable = true;

	public Color StoryIsUnavailableTextColor;

	public Sprite StoryIsUnavailableSprite;

	public GameObject ForegroundGlow;

	public GameObject ForegroundBasic;

	public GameObject ComingSoonIndicator;

	public Image StoryThumbnail;

	public Image ForegroundImage;

	public Text StoryTitle;

	public Text StoryDescription;

	private StoryCardData storyCardData;

	public void Setup(StoryCardData storyCardData)
	{
		this.storyCardData = storyCardData;
		StoryThumbnail.sprite = storyCardData.StoryThumbnail;
		StoryTitle.text = storyCardData.StoryTitle;
		StoryDescription.text = storyCardData.StoryDescription;
		// The greyed colours set here persist, because Selected and Deselected skip unavailable
		// stories.
		if (!storyCardData.StoryIsAvailable)
		{
			ForegroundImage.sprite = StoryIsUnavailableSprite;
			StoryTitle.color = StoryIsUnavailableTextColor;
			StoryDescription.color = StoryIsUnavailableTextColor;
			ComingSoonIndicator.SetActive(true);
		}
		else
		{
			ComingSoonIndicator.SetActive(false);
		}
	}

	public override void Selected()
	{
		if (!ChoiceMade && storyCardData.StoryIsAvailable)
		{
			base.Selected();
			StoryTitle.color = SelectedSecondaryTextColor;
			StoryDescription.color = SelectedSecondaryTextColor;
			ForegroundGlow.SetActive(true);
			ForegroundBasic.SetActive(false);
		}
	}

	public override void Deselected()
	{
		if (!ChoiceMade && storyCardData.StoryIsAvailable)
		{
			base.Deselected();
			StoryTitle.color = UnselectedSecondaryTextColor;
			StoryDescription.color = UnselectedSecondaryTextColor;
			ForegroundGlow.SetActive(false);
			ForegroundBasic.SetActive(true);
		}
	}

	public void OnMouseOver()
	{
		if (!ChoiceMade && storyCardData.StoryIsAvailable)
		{
			// Keeping the controller index in step with this card means later keyboard or gamepad
			// navigation continues from here.
			if ((bool)NavController)
			{
				NavController.UpadeUIForMouseOverSelection();
				NavController.UpdateCurrentIndexWithElement(this);
			}
			Selected();
		}
	}

	public override void Trigger()
	{
		base.Trigger();
		// ChoiceMade is set before the manager call, which freezes the hover and selection
		// visuals.
		if (storyCardData.StoryIsAvailable && !SaveSlotsMenuManager.saveOperationInProgress)
		{
			ChoiceMade = true;
			SaveSlotsMenuManager.StorySelected(storyCardData);
		}
	}
}
