/*
 * Save slot card. Setup fills the card from SaveSlotCardData, or shows a new-slot placeholder for
 * an unused slot. Selection clears other highlights, swaps the foregrounds and text colours,
 * scales the card up and reports it to SaveSlotsMenuManager. Trigger sets ChoiceMade once and
 * passes the slot data to the manager. After that, hover, select and deselect calls leave the card
 * unchanged. SaveSlotsMenuManager must be assigned before Selected or Trigger.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.ui.menus;
using dorvino.code.game;

public class UINavigationElementSaveSlotCard : UINavigationElement
{
	public GameObject ForegroundSelected;

	public GameObject ForegroundBasic;

	public Image StoryThumbnail;

	public Image AvatarThumbnail;

	public TextMeshProUGUI SaveGameSlotText;

	public TextMeshProUGUI StoryText;

	public TextMeshProUGUI TimePlayedText;

	public TextMeshProUGUI LastPlayedText;

	public Sprite NewSaveThumbnail;

	[HideInInspector]
	public bool ChoiceMade;

	[HideInInspector]
	public SaveSlotsMenuManager SaveSlotsMenuManager;

	public SaveSlotCardData SaveSlotData;

	public void Setup(SaveSlotCardData saveSlotData)
	{
		SaveSlotData = saveSlotData;
		// An unused slot shows the placeholder sprite in both images, the localized new-slot label
		// and empty detail texts.
		if (!saveSlotData.UsedSaveSlot)
		{
			StoryThumbnail.sprite = NewSaveThumbnail;
			AvatarThumbnail.sprite = NewSaveThumbnail;
			SaveGameSlotText.text = LocalizedStrings.GetString("Ui.Save.NewSlot");
			StoryText.text = string.Empty;
			TimePlayedText.text = string.Empty;
			LastPlayedText.text = string.Empty;
		}
		else
		{
			StoryThumbnail.sprite = saveSlotData.StoryThumbnail;
			AvatarThumbnail.sprite = saveSlotData.AvatarThumbnail;
			SaveGameSlotText.text = saveSlotData.SaveGameSlotText;
			StoryText.text = saveSlotData.StoryText;
			TimePlayedText.text = saveSlotData.TimePlayedText;
			LastPlayedText.text = saveSlotData.LastPlayedText;
			// Bold marks the slot that holds the active game.
			LastPlayedText.fontStyle = ((!saveSlotData.IsActiveGame) ? FontStyles.Normal : FontStyles.Bold);
		}
	}

	/// <summary>
	/// Marks the stored data as unused and restores the same placeholder visuals that Setup uses
	/// for an empty slot.
	/// </summary>
	public void ResetSaveSlot()
	{
		SaveSlotData.UsedSaveSlot = false;
		StoryThumbnail.sprite = NewSaveThumbnail;
		AvatarThumbnail.sprite = NewSaveThumbnail;
		SaveGameSlotText.text = LocalizedStrings.GetString("Ui.Save.NewSlot");
		StoryText.text = string.Empty;
		TimePlayedText.text = string.Empty;
		LastPlayedText.text = string.Empty;
	}

	public void OnPointerEnter()
	{
		if (!ChoiceMade)
		{
			// Kill any running tween first so scale tweens don't stack, then scale to 1.1 over 0.2
			// seconds.
			base.transform.DOKill();
			base.transform.DOScale(1.1f, 0.2f);
		}
	}

	public void OnPointerLeave()
	{
		if (!ChoiceMade)
		{
			base.transform.DOKill();
			base.transform.DOScale(1f, 0.2f);
		}
	}

	public override void Selected()
	{
		if (ChoiceMade)
		{
			return;
		}
		// NavController may be unassigned, so it is checked before each use.
		if ((bool)NavController)
		{
			// Clearing other highlighted buttons first leaves this card as the only one that looks
			// selected.
			NavController.DeselectAllHighlightedButtons();
		}
		base.Selected();
		if ((bool)NavController)
		{
			NavController.UpdateCurrentIndexWithElement(this);
		}
		SetVisualSelectedState(true);
		base.transform.DOKill();
		base.transform.DOScale(1.1f, 0.2f);
		// The manager is told only after the visuals and the controller index are updated.
		SaveSlotsMenuManager.SaveSlotSelected(this);
	}

	private void SetVisualSelectedState(bool isSelected)
	{
		TimePlayedText.color = ((!isSelected) ? UnselectedSecondaryTextColor : SelectedSecondaryTextColor);
		LastPlayedText.color = ((!isSelected) ? UnselectedSecondaryTextColor : SelectedSecondaryTextColor);
		SaveGameSlotText.color = ((!isSelected) ? UnselectedTextColor : SelectedTextColor);
		ForegroundSelected.SetActive(isSelected);
		ForegroundBasic.SetActive(!isSelected);
	}

	public override void Deselected()
	{
		if (!ChoiceMade)
		{
			base.Deselected();
			SetVisualSelectedState(false);
			base.transform.DOKill();
			base.transform.DOScale(1f, 0.2f);
		}
	}

	public override void Trigger()
	{
		base.Trigger();
		// A choice happens at most once and not while the manager reports a save in progress.
		// ChoiceMade is set before the manager call.
		if (!ChoiceMade && !SaveSlotsMenuManager.saveOperationInProgress)
		{
			ChoiceMade = true;
			SaveSlotsMenuManager.SaveSlotTriggered(SaveSlotData);
		}
	}
}
