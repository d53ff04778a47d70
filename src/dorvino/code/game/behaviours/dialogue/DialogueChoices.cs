/*
 * Presents a dialogue's four reply slots plus an optional leave button and select prompt, and
 * relays the player's pick from the DialogueInput child to listeners of OnPlayerResponse.
 * GetReferences must run first, because it builds every per-slot array and subscribes to the
 * input. An empty string in choices marks an unused slot, and navigation, HasChoice and Show all
 * rely on that. Hide and Show scale the widgets with DOTween and flip the hidden flag, and each
 * one does nothing if the flag already matches. Once an interactable pick is made, input stays
 * disabled until Show enables it again.
 */
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue
{
	public class DialogueChoices : DorvinoBehaviour
	{
		public const int NrChoices = 4;

		public event PlayerResponse OnPlayerResponse;

		private string[] choices;
		private bool[] choicesInteractable;
		private RectTransform[] choiceTransforms;
		private DialogueChoiceFrame[] choiceFrames;
		private RectTransform leaveChoice;
		private DialogueChoiceFrame leaveChoiceFrame;
		private TextMeshProUGUI[] choiceTexts;
		private Image[] choiceThumbnails;
		private Image[] costIconThumbnails;

		private DialogueInput dialogueInput;
		private RectTransform selectPrompt;
		private bool hidden;
		public bool Hidden { get { return hidden; } }

		public override void GetReferences()
		{
			base.GetReferences();

			// Subscribing here means each pick made through the input reaches
			// OnPlayerResponseHandler before it reaches outside listeners.
			dialogueInput = transform.Find("input").GetComponent<DialogueInput>();
			dialogueInput.SetChoices(this);
			dialogueInput.OnPlayerResponse += OnPlayerResponseHandler;

			choices = new string[NrChoices];
			choicesInteractable = new bool[NrChoices];
			choiceTransforms = new RectTransform[NrChoices];
			choiceTexts = new TextMeshProUGUI[NrChoices];
			choiceFrames = new DialogueChoiceFrame[NrChoices];
			choiceThumbnails = new Image[NrChoices];
			costIconThumbnails = new Image[NrChoices];
			for (int i = 0; i < NrChoices; i++)
			{
				// A slot may be a direct child or nested under a matching thought_ node; if
				// neither exists, the Find on the next lines throws.
				var selectionTransform = transform.Find("selection_" + i) as RectTransform;
				if (selectionTransform == null)
				{
					selectionTransform = transform.Find("thought_" + i + "/selection_" + i) as RectTransform;
				}
				choiceTransforms[i] = selectionTransform;
				choiceFrames[i] = selectionTransform.Find("frame").GetComponent<DialogueChoiceFrame>();
				choiceTexts[i] = selectionTransform.Find("frame/text").GetComponent<TextMeshProUGUI>();
				choiceThumbnails[i] = selectionTransform.Find("frame").GetComponent<DialogueChoiceFrame>().Thumbnail;
				costIconThumbnails[i] = selectionTransform.Find("frame").GetComponent<DialogueChoiceFrame>().CostIcon;
			}

			leaveChoice = transform.Find("leave") as RectTransform;
			if (leaveChoice)
			{
				leaveChoiceFrame = (leaveChoice).Find("frame").GetComponent<DialogueChoiceFrame>();
			}

			// Clears slot text and deactivates every slot, so no stale slot shows before SetChoice
			// is called.
			ResetChoices();


			selectPrompt = transform.Find("select_prompt") as RectTransform;
		}
	

		public void SetLeaveChoiceEnabled(bool enabled)
		{
			if (leaveChoice)
			{
				leaveChoice.gameObject.SetActive(enabled);
			}

			dialogueInput.SetLeaveEnabled(enabled);
		}

		public void ResetChoices()
		{
			for (int i = 0; i < NrChoices; i++)
			{
				choices[i] = string.Empty;
				choicesInteractable[i] = true;
			}
			for (int i = 0; i < NrChoices; i++)
			{
				choiceTransforms[i].gameObject.SetActive(false);
			}
		}

		public void SetChoice(int i, string choice, bool choiceInteractable, PlayerController playerController, string avatarId)
		{
			// Sets no cost icon or cost text, no bad-luck cost and no entry id.
			SetChoice(i, choice, choiceInteractable, playerController, avatarId, null, null);
		}

		public void SetThumbnails(List<Sprite> thumbnails)
		{
			for (int i = 0; i < choiceFrames.Length; i++)
			{
				Sprite thumbnail = null;
				// Slots past the end of the list, or with a null sprite, get their thumbnail
				// images turned off rather than keeping an old sprite.
				if (thumbnails != null && i < thumbnails.Count)
				{
					thumbnail = thumbnails[i];
				}
				if (thumbnail != null)
				{
					choiceFrames[i].EnableThumbnailsImages(true);
					choiceThumbnails[i].sprite = thumbnail;
				}
				else
				{
					choiceFrames[i].EnableThumbnailsImages(false);
				}
			}
		}

		public void SetChoice(int i, string choice, bool choiceInteractable, PlayerController playerController, string avatarId, string cost = null, string costIconID = null, int badLuckCost = 0, string entryLocId = null)
		{
			if (LocalizedStrings.IsRTL())
			{
				// Text containing the '↕' character skips the right-to-left fix.
				if (!choice.Contains('↕'.ToString()))
				{
					choice = LocalizationManager.ApplyRTLfix(choice);
				}
			}

			if (LocalizationManager.CurrentLanguageCode == "fr")
			{
				choice = LocalizationManager.ApplyFRFix(choice);
			}

			choices[i] = choice;
			SetInteractable(i, choiceInteractable);
			// The text is first set with no cost, and the cost icon is cleared, so a slot reused
			// from an earlier choice keeps no old cost.
			choiceFrames[i].SetText(choice, playerController, avatarId, string.Empty);
			choiceFrames[i].EntryLocId = entryLocId;
			choiceFrames[i].EnableCostIconImages(false);
			if (costIconThumbnails != null && costIconThumbnails[i] != null)
			{
				costIconThumbnails[i].sprite = null;
			}

			if (!string.IsNullOrEmpty(costIconID))
			{
				Sprite costIcon = Globals.Instance.CostIconData.GetIconForID(costIconID);
				// The cost text is shown only when the icon ID resolves to a sprite and a cost
				// string is given; with no icon, the cost string is dropped.
				if (costIcon)
				{
					choiceFrames[i].EnableCostIconImages(true);
					if (costIconThumbnails != null && costIconThumbnails[i] != null)
					{
						costIconThumbnails[i].sprite = costIcon;
					}
					if (!string.IsNullOrEmpty(cost))
					{
						choiceFrames[i].SetText(choice, playerController, avatarId, cost);
					}
				}
			}

			choiceFrames[i].SetupBadLuckCost(badLuckCost);
			choiceTransforms[i].gameObject.SetActive(true);
		}

		/// <summary>
		/// Scans upward from currentChoice inclusive, so the current slot counts if it is filled.
		/// With choices {"a","","c",""}, calling it with 1 returns 2, and calling it with 3 returns
		/// -1. currentChoice must not be negative.
		/// </summary>
		public int GetNextAvailableChoice(int currentChoice)
		{
			for (int i = currentChoice; i < choices.Length; ++i)
			{
				if (!string.IsNullOrEmpty(choices[i]))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Scans downward from currentChoice inclusive. With choices {"a","","c",""}, calling it
		/// with 1 returns 0. A negative start returns -1 without scanning.
		/// </summary>
		public int GetPreviousAvailableChoice(int currentChoice)
		{
			for (int i = currentChoice; i >= 0; --i)
			{
				if (!string.IsNullOrEmpty(choices[i]))
				{
					return i;
				}
			}

			return -1;
		}

		public bool HasChoice(int i)
		{
			// Only the upper bound is checked, so a negative index throws.
			return i < choices.Length && choices[i] != string.Empty;
		}

		public bool IsChoiceInteractable(int i)
		{
			return choicesInteractable[i];
		}


		public void SetInteractable(int index, bool choiceInteractable)
		{
			choicesInteractable[index] = choiceInteractable;
			var canvasGrp = choiceTransforms[index].GetComponent<CanvasGroup>();
			// Each slot needs a CanvasGroup. Non-interactable slots stay visible but dimmed to 60%
			// alpha.
			canvasGrp.alpha = choiceInteractable ? 1f : 0.6f;
		}

		public void Hide(float delay, TweenCallback callback = null, bool fast = false)
		{
			if (hidden)
			{
				return;
			}

			dialogueInput.Hide(delay, fast);

			for (int i = 0; i < NrChoices; i++)
			{
				if (fast)
				{
					choiceTransforms[i].DOKill();
					// The fast path kills running tweens and collapses the slots at once, and the
					// callback is never invoked.
					choiceTransforms[i].localScale = Vector2.zero;
				}
				else
				{
					Tween tween = HideChoice(i, delay);
					if (i == 0 && callback != null)
					{
						// Slot 0 has the longest hide tween (0.4 s against 0.3, 0.2 and 0.1 s), so
						// its completion is the point where every slot has finished.
						tween.OnComplete(callback);
					}
				}
			}
			if (fast)
			{
				selectPrompt.DOKill();
				selectPrompt.localScale = Vector2.zero;
				if (leaveChoice)
				{
					leaveChoice.DOKill();
					leaveChoice.localScale = Vector2.zero;
				}
			}
			else
			{
				selectPrompt.DOKill();
				Tweener promptTween = selectPrompt.DOScale(0, 0.4f);
				promptTween.SetEase(Ease.InBack);
				promptTween.SetDelay(delay);

				if (leaveChoice)
				{
					leaveChoice.DOKill();
					Tweener leaveTween = leaveChoice.DOScale(0, 0.4f);
					leaveTween.SetEase(Ease.InBack);
					leaveTween.SetDelay(delay);
				}
			}
			// The flag is set at once, not when the tweens end, so a second Hide during the
			// animation returns early.
			hidden = true;
		}

		private Tween HideChoice(int i, float delay)
		{
			// Later slots shrink faster: i=0 gives 0.4 s and i=3 gives 0.1 s, and the clamp keeps
			// the duration from dropping below 0.1 s.
			float duration = Mathf.Max(0.4f - 0.1f * i, 0.1f);
			choiceTransforms[i].DOKill();
			Tweener t = choiceTransforms[i].DOScale(0, duration);
			t.SetDelay(delay);
			t.SetEase(Ease.InBack);
			return t;
		}
	

		public void Show(PlayerController playerController)
		{
			// hidden starts false, so Show does nothing until Hide has run once.
			if (!hidden)
			{
				return;
			}
			dialogueInput.enabled = true;
			dialogueInput.Show(playerController);
			for (int i = 0; i < NrChoices; i++)
			{
				if (choices[i] == string.Empty)
				{
					continue;
				}
				// Growth times are staggered by slot: 0.2, 0.3, 0.4 and 0.5 s after a 0.1 s delay.
				// Empty slots are skipped and keep their scale.
				float duration = 0.2f + 0.1f * i;
				choiceTransforms[i].DOKill();
				Tweener t = choiceTransforms[i].DOScale(1, duration);
				t.SetDelay(0.1f);
				t.SetEase(Ease.OutBack);

				choiceFrames[i].Blocked = false;
				choiceFrames[i].Deselect();
			}
			selectPrompt.DOKill();
			Tweener promptTween = selectPrompt.DOScale(1, 0.4f);
			promptTween.SetEase(Ease.OutBack);

			if (leaveChoice)
			{
				leaveChoice.DOKill();
				Tweener tleave = leaveChoice.DOScale(1, 0.4f);
				tleave.SetEase(Ease.OutBack);
				leaveChoiceFrame.Blocked = false;
				leaveChoiceFrame.Deselect();
			}

			hidden = false;
			// Called after hidden is cleared, so the input sees the slots as shown.
			dialogueInput.PresentFirstChoice();
		}

		private void OnPlayerResponseHandler(int index, bool choiceInteractable)
		{
			if (!dialogueInput.enabled)
			{
				return;
			}

			// Index -1 stands for the leave button, so no slot matches and all four slots are
			// hidden.
			if (choiceInteractable)
			{
				for (int i = 0; i < choiceTransforms.Length; i++)
				{
					if (i != index)
					{
						HideChoice(i, 0);
					}
				}

				// Disabling the input makes later responses return early at the check above until
				// Show enables it again.
				dialogueInput.enabled = false;
				if (index == -1)
				{
					if (leaveChoiceFrame)
					{
						leaveChoiceFrame.Blocked = true;
					}
				}
				else
				{
					choiceFrames[index].Blocked = true;
				}
				dialogueInput.DisableSelectAction();
			}

			// Listeners are told of both interactable and non-interactable picks; only
			// interactable picks hide the other slots and lock input.
			if (OnPlayerResponse != null)
			{
				OnPlayerResponse(index, choiceInteractable);
			}
		}
	}
}
