/*
 * Quest list cell that remembers whether its quest is finished and shows a checkmark and a
 * finished background for it. Selection raises OnCellSelected. Mouse entry counts only while the
 * mouse is the last active Rewired controller; it syncs the navigation controller and then
 * selects. Mouse exit deselects and raises OnCellDeselected.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game;
using dorvino.code.game.user_data.data;

public class UINavigationElementQuest : UINavigationElement
{
	public delegate void CellDeselected(UINavigationElementQuest cell);

	public delegate void CellSelected(UINavigationElementQuest cell);

	public GameObject QuestFinishedCheckmark;

	public Sprite QuestFinishedBackground;

	public Image QuestThumbnail;

	public TextMeshProUGUI QuestState;

	[HideInInspector]
	public QuestMenuManager QuestMenuManager;

	private bool questIsFinished;

	public event CellSelected OnCellSelected;

	public event CellDeselected OnCellDeselected;

	/// <summary>
	/// Replaces the base behaviour entirely. A finished quest falls back to its finished background
	/// rather than the plain unselected one, and nothing changes while the cell is not
	/// interactable.
	/// </summary>
	public override void Deselected()
	{
		if (isInteractable)
		{
			isSelected = false;
			if ((bool)BackgroundImage)
			{
				BackgroundImage.sprite = ((!questIsFinished) ? UnSelectedBackground : QuestFinishedBackground);
			}
			if ((bool)DisplayedText)
			{
				DisplayedText.color = UnselectedTextColor;
			}
			if ((bool)DisplayedSecondaryText)
			{
				DisplayedSecondaryText.color = UnselectedSecondaryTextColor;
			}
		}
	}

	public override void Selected()
	{
		base.Selected();
		if (this.OnCellSelected != null)
		{
			this.OnCellSelected(this);
		}
	}

	public void MouseExit()
	{
		Deselected();
		if (this.OnCellDeselected != null)
		{
			this.OnCellDeselected(this);
		}
	}

	/// <summary>
	/// Declared with new, so it only runs when called through this type. Hovering changes the
	/// selection only while the mouse is the active input device.
	/// </summary>
	public new void MouseEnter()
	{
		Controller lastActiveController = ReInput.controllers.GetLastActiveController();
		if (lastActiveController.type != ControllerType.Mouse)
		{
			return;
		}
		if ((bool)NavController)
		{
			NavController.UpadeUIForMouseOverSelection();
			NavController.UpdateCurrentIndexWithElement(this);
		}
		Selected();
	}

	public void UpdateForFinishedState(ProgressState questState)
	{
		// The flag is stored so that a later Deselected restores the matching background.
		questIsFinished = questState == ProgressState.Finished;
		QuestFinishedCheckmark.SetActive(questIsFinished);
		BackgroundImage.sprite = ((!questIsFinished) ? UnSelectedBackground : QuestFinishedBackground);
	}
}
