/*
 * Drives a radial dialogue choice wheel. Each frame it turns number-key shortcuts, menu up/down,
 * the analog stick direction or pointer hover into one highlighted DialogueChoiceFrame, and
 * rotates the wheel to face it. When the player confirms, it raises OnPlayerResponse with the
 * chosen index and whether that choice was interactable. GetReferences must run before any input
 * because it fills simpleAngles from the frames' positions, and SetChoices supplies the
 * DialogueChoices data that the keyboard, arrow and stick paths query. Show attaches a player
 * controller and subscribes to the select prompt, and Hide drops both. Every path shares
 * selectedChoice, where index -1 stands for LeaveChoice.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue
{
	public class DialogueInput : DorvinoBehaviour
	{
        public bool HideZaldezo = true;
        public List<DialogueChoiceFrame> Choices;

		public GameObject HoverTextContainer;
		public TextMeshProUGUI HoverText;

		public DialogueChoiceFrame LeaveChoice;

		/// <summary>
		/// Starts false, so Show does nothing until Hide has run once and set it.
		/// </summary>
		bool hidden = false;

		protected PlayerController playerController = null;

		private List<float>                        simpleAngles;
		private List<KeyValuePair<float, float>>   angles;

		private DialogueChoiceFrame selectedChoice;

		private ControllerAwarePrompt  selectAction;
		private Transform              NavigationPrompt;

        private Image zaldezoAvatar;

		private SupportedController lastFrameController;
		private int                 shortcutChoice;

		private DialogueChoices choices;

        public event PlayerResponse OnPlayerResponse;

        /// <summary>
        /// Returns -1 when nothing is highlighted and 0 when Choices is empty. Otherwise it returns
        /// the highlighted frame's position, so LeaveChoice also yields -1 when it is not in
        /// Choices.
        /// </summary>
        protected int GetCurrentIndex()
        {
	        if (selectedChoice == null)
        		return -1;

	        if (Choices.Count == 0)
		        return 0;

	        return Choices.IndexOf(selectedChoice); 
        }

		public override void GetReferences()
		{
			base.GetReferences();
			selectAction = transform.parent.Find("select_prompt").GetComponent<ControllerAwarePrompt>();
			NavigationPrompt = transform.parent.Find("prompt_navigate");
			if (NavigationPrompt)
				NavigationPrompt.gameObject.SetActive(false);

            if (transform.Find("zaldezo_profile"))
                zaldezoAvatar = transform.Find("zaldezo_profile").GetComponent<Image>();

			ComputeAngles();

			if (HoverTextContainer != null)
				HoverTextContainer.SetActive(false);
		}

        bool isLeaveAllowed;
        public void SetLeaveEnabled(bool enabled) => isLeaveAllowed = enabled;

        public void SetChoices(DialogueChoices choices)
        {
            this.choices = choices;
		}

		/// <summary>
		/// Computes and stores the minimum and maximum angle each button handles
		/// </summary>
		private void ComputeAngles()
		{
			// first calculate the raw angle to each button from our position
			simpleAngles = new List<float>();

			Vector3 origin = transform.position;
            foreach (DialogueChoiceFrame choice in Choices)
			{
				Vector3 buttonPosition = choice.transform.parent.position;
				Vector3 betweenVector = buttonPosition - origin;

				betweenVector = betweenVector.normalized;
				// Atan2 gives degrees in (-180, 180]; adding 360 keeps every raw angle positive,
				// in (180, 540].
				simpleAngles.Add(Mathf.Atan2(betweenVector.y, betweenVector.x) * Mathf.Rad2Deg + 360f);
			}

            // now split the raw angle for each button into an angle range
			angles = new List<KeyValuePair<float, float>>();
			for (int i = 0; i < simpleAngles.Count; i++)
			{
				float low;
				float high;

				float rightGap;
				float leftGap;

				// The first and last entries read their single neighbour, so this loop needs at
				// least two choices; each end reuses its one gap on both sides.
				if (i == 0)
				{
					rightGap = leftGap = Mathf.Abs(simpleAngles[i + 1] - simpleAngles[i]);
		        }
                else if (i == simpleAngles.Count - 1)
		        {
			        rightGap = leftGap = Mathf.Abs(simpleAngles[i] - simpleAngles[i - 1]);
 				}
 				else
                {
					rightGap = Mathf.Abs(simpleAngles[i] - simpleAngles[i - 1]);
					leftGap  = Mathf.Abs(simpleAngles[i + 1] - simpleAngles[i]);
 				}

				// Worked example with buttons up, diagonal and right (raw 450, 405, 360): the
				// middle one has both gaps 45, giving 427.5 and 382.5. After the -360 shift these
				// are stored as (67.5, 22.5), with Key as the upper bound and Value as the lower.
				low = simpleAngles[i] + rightGap / 2f;
				high = simpleAngles[i] - leftGap / 2f;

				angles.Add(new KeyValuePair<float, float>(low - 360f, high - 360f));
			}
		}

		public virtual void Show(PlayerController playerController)
		{
			if (!hidden)
				return;

			// Kills any running hide tween first, so the pop-in to full scale (0.6 s after a 0.1 s
			// delay) does not compete with a shrink still in flight.
			transform.DOKill();

				transform.DOScale(1f, 0.6f).SetDelay(0.1f).SetEase(Ease.OutBack);

			this.playerController = playerController;

            // The select prompt is only wired up when Globals.Instance exists; Hide unsubscribes
            // either way, which has no effect when nothing was added.
            if (Globals.Instance)
            {
			    selectAction.SetPlayerController(playerController, Globals.Instance.GameFeelTweakables.PromptInputDelay);
			    selectAction.OnUserAction  += OnSelectAction;
		    }

			hidden = false;
		}

		public virtual void Hide(float delay, bool fast = false)
		{
			if (hidden)
				return;

			// A fast hide snaps the scale to zero with no tween; the slow path shrinks after the
			// given delay.
			if (fast == true)
			{
				transform.DOKill();
				transform.localScale = Vector2.zero;
			}
			else
			{
                // With HideZaldezo false, a non-fast hide leaves the wheel at its current scale and
                // only clears state.
                if(HideZaldezo)
                {
					transform.DOKill();
					transform.DOScale(0f, 0.4f).SetDelay(delay).SetEase(Ease.InExpo);
				}
			}

			if (HoverTextContainer != null)
				HoverTextContainer.SetActive(false);

			// Clearing playerController makes HandleInput and HandleArrowSelection return early
			// until the next Show.
			playerController = null;
			selectAction.OnUserAction -= OnSelectAction;

			hidden = true;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			HandleInput();

			// A controller switch in HandleInput can clear the highlight while the pointer is
			// still over a button; this restores the hovered choice (or LeaveChoice for -1) and
			// its wheel angle.
			if (mouseHovering && selectedChoice == null)
			{
				OnChoiceSelected(lastHoveredChoice);
				float angle = (lastHoveredChoice != -1) ? simpleAngles[lastHoveredChoice] : -180f;
				RotateBackground(angle);
			}

			// The select prompt only accepts input while something is highlighted.
			selectAction.Blocked = (selectedChoice == null);

			if (NavigationPrompt)
			{
				if (playerController)
				{
					SupportedController controller = DorvinoInput.GetCurrentDorvinoController(playerController);
					NavigationPrompt.gameObject.SetActive(controller != SupportedController.Keyboard);
				}
				else
				{
					NavigationPrompt.gameObject.SetActive(false);
				}
			}

			// With no highlight, the avatar falls back to the neutral icon every frame.
			if (selectedChoice == null)
			{
				UpdateAvatar(fromUpdate: true);

				if (HoverTextContainer != null)
					HoverTextContainer.SetActive(false);
			}
		}

		public void DisableSelectAction()
		{
            selectAction.Blocked = true;
			if (NavigationPrompt)
				NavigationPrompt.gameObject.SetActive(false);
		}

		bool mouseHovering;
		int lastHoveredChoice;

		/// <summary>
		/// index is a position in Choices, or -1 for LeaveChoice, which points the wheel at -180
		/// degrees.
		/// </summary>
		public void OnPointerEnter(int index)
		{
			mouseHovering = true;
			lastHoveredChoice = index;
			
			OnChoiceSelected(index);
			float angle = (index != -1) ? simpleAngles[index] : -180f;
			RotateBackground(angle);
		}

		public void OnPointerExit(int index)
		{
			mouseHovering = false;
			OnChoiceDeselected();
		}

		/// <summary>
		/// Confirms whatever is currently highlighted, the same way the select prompt does.
		/// </summary>
		public void OnPointerClick()
		{
			OnSelectAction(null);
		}

        public void OnPointerSelect(int index)
		{
        }

        private void HandleInput()
		{
			if (playerController == null)
				return;

			if (UIControllerDisconnect.disconnectInProgress)
				return;

			SupportedController controller = DorvinoInput.GetCurrentDorvinoController(playerController);
			bool keyboardMode = controller == SupportedController.Keyboard;
			// The hardware cursor is shown only in keyboard mode and hidden for every other
			// controller type.
			Cursor.visible = keyboardMode;

			// Switching input device drops the current highlight, so the new device starts from
			// nothing.
			if (lastFrameController != controller)
			{
				if (selectedChoice != null)
					OnChoiceDeselected();
			}

			if (keyboardMode)
			{
				HandleKeyboard();
				HandleArrowSelection();
			}
			else
			{
				HandleWheelRotation();
			}

			lastFrameController = controller;
		}

		private void HandleKeyboard()
		{
			// Shortcut key i maps to choice i; keys for choices that DialogueChoices reports as
			// absent are skipped.
			string[] mappings = new string[] { "Dialogue0", "Dialogue1", "Dialogue2", "Dialogue3" };
			for (int i = 0; i < mappings.Length; i++)
			{
				if (choices.HasChoice(i) == false || playerController == null)
					continue;

				if (playerController.PlayerInput.GetButtonDown(mappings[i]))
				{
					shortcutChoice = i;
					OnChoiceSelected(i);
					RotateBackground(simpleAngles[i]);
				}

				if (playerController.PlayerInput.GetButton(mappings[i]))
				{
                    selectAction.Blocked = true;
					selectAction.SetPressedState();
				}

				// Release only confirms the key pressed most recently. For example, press
				// Dialogue1 then Dialogue2: releasing Dialogue1 does nothing because
				// shortcutChoice is now 2.
				if (playerController.PlayerInput.GetButtonUp(mappings[i]) && shortcutChoice == i)
				{
                    selectAction.Blocked = false;
					selectAction.SetIdleState();
					OnChoiceConfirmed(i);
				}
			}
		}

		protected virtual void HandleArrowSelection()
		{
			if (playerController == null)
				return;

			bool next = playerController.PlayerInput.GetButtonDown("MenuDown");
			bool previous = playerController.PlayerInput.GetButtonDown("MenuUp");

			if (next)
				ChangeSelection(1);
			if (previous)
				ChangeSelection(-1);

		}

		protected int ChangeSelection(int amount)
		{
			// find our current index
			int indexStart;
			int resultingChoice = -1;

			// With no highlight, or with LeaveChoice highlighted, the search starts at the last
			// slot when moving up (amount <= 0) and at slot 0 when moving down.
			if (selectedChoice == null || !Choices.Contains(selectedChoice))
			{
				indexStart = 0;
				resultingChoice = amount <= 0 ? Choices.Count - 1 : 0;
				resultingChoice = amount <= 0 ? choices.GetPreviousAvailableChoice(resultingChoice) : choices.GetNextAvailableChoice(resultingChoice);
			}
			else
			{
				indexStart = Choices.IndexOf(selectedChoice);

				// move us in the desired direction
				resultingChoice = amount <= 0
					? choices.GetPreviousAvailableChoice(indexStart + amount)
					: choices.GetNextAvailableChoice(indexStart + amount);
			}

			// When the search reports -1, the selection stays at indexStart, which is 0 if nothing
			// was highlighted before.
			if(resultingChoice == -1)
			{
				resultingChoice = indexStart;
			}

			RotateBackground(simpleAngles[resultingChoice]);
			OnChoiceSelected(resultingChoice);

			return resultingChoice;
		}

		protected virtual void HandleWheelRotation()
		{
			Rewired.Player input = playerController.PlayerInput;

			float deadzone = 0.5f;
			Vector2 axis = new Vector2();

			axis.x = input.GetAxis("AxisHorizontal");
			axis.y = input.GetAxis("AxisVertical");

			// Stick input shorter than 0.5 leaves the current highlight untouched.
			if (axis.magnitude < deadzone)
				return;

			axis = axis.normalized;

			float axisAtan = Mathf.Atan2(axis.y, axis.x) * Mathf.Rad2Deg;

			RotateBackground(axisAtan);

			bool somethingHovered = false;

			// The right half of the stick circle picks a numbered choice. The left half, including
			// exactly -90 and 90 degrees, picks LeaveChoice.
			if (axisAtan > -90 && axisAtan < 90)
			{
				// compute the closest button to our current angle
				int indexClosest     = -1;
				float closestAngleDistance  = 180;
				float angleMidButton = 0;
				for (int i = 0; i < DialogueChoices.NrChoices; i++)
				{
					if (choices.HasChoice(i) == false)
						continue;

					// Slot centres are fixed 45 degrees apart from the top: i = 0..3 give 67.5,
					// 22.5, -22.5 and -67.5. A stick at 30 degrees is 7.5 from slot 1 and 37.5
					// from slot 0, so slot 1 wins and the wheel snaps to 22.5.
					float angleMid      = 90f - i * 45f - 22.5f;
					float choiceAngleDistance = Mathf.Abs(angleMid - axisAtan);

					if (choiceAngleDistance < closestAngleDistance)
					{
						indexClosest  = i;
						closestAngleDistance = choiceAngleDistance;
						angleMidButton = angleMid;
					}
				}

				// indexClosest stays -1 only when no slot has a choice, which falls through to
				// deselecting below.
				if (indexClosest != -1)
				{
					OnChoiceSelected(indexClosest);
					RotateBackground(angleMidButton);
					somethingHovered = true;
				}
			}
			else
			{
				OnChoiceSelected(-1);
				RotateBackground(180);
				somethingHovered = true;
			}

			if (!somethingHovered)
				OnChoiceDeselected();
		}

		private void RotateBackground(float angle)
		{
			transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}

		public void OnChoiceSelected(int index)
		{
			// Clearing the old highlight first leaves only the new frame selected.
			OnChoiceDeselected();

			if (index == -1)
			{
				selectedChoice = LeaveChoice;
			}
			else
			{
				selectedChoice = Choices[index];
			}

			selectedChoice.Select();

            UpdateAvatar(selectedChoice.AvatarId);
			
			// The persistent event carries the raw index, so listeners receive -1 when LeaveChoice
			// is highlighted.
			Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RaltenexDialogOptionsSelected, new RaltenexDialogOptionsSelectedEventArgs() {ChoiseIndex = index});
			
			// Set hover text if the hover container is available.
			if (HoverTextContainer != null)
			{
				string hoverText = selectedChoice.GetHoverText;

				// Change the display to loc IDs if the game settings show loc helpers.
				if (DorvinoGame.MetaData != null && DorvinoGame.MetaData.Settings.ShowLocHelpers)
				{
					hoverText = selectedChoice.EntryLocId;
				}

				// Disable the hover text container if there's no hover text.
				if (string.IsNullOrEmpty(hoverText))
				{
					HoverTextContainer.SetActive(false);
				}
				else
				{
					// Line breaks are stripped before the text is shown.
					hoverText = hoverText.Replace("\n", string.Empty);
					HoverTextContainer.SetActive(true);
					if (HoverText != null)
					{
						HoverText.text = hoverText;
					}
				}
			}
		}

		/// <summary>
		/// Needs at least one choice and simpleAngles already filled by GetReferences.
		/// </summary>
		public void PresentFirstChoice()
		{
			OnChoiceSelected(0);
			RotateBackground(simpleAngles[0]);
		}

		private void OnChoiceDeselected()
		{
			if (selectedChoice == null)
				return;

			selectedChoice.Deselect();
			selectedChoice = null;

			if (HoverTextContainer != null)
				HoverTextContainer.SetActive(false);
		}

		private void OnSelectAction(ControllerAwarePrompt sender)
		{
			// Choices.IndexOf yields -1 for LeaveChoice when it is not in Choices, and
			// OnChoiceConfirmed treats -1 as the leave option.
			if (selectedChoice != null)
				OnChoiceConfirmed(Choices.IndexOf(selectedChoice));
		}

		private void OnChoiceConfirmed(int index)
		{
			// Numbered choices ask DialogueChoices whether they can be taken; the leave option
			// counts as interactable whenever a LeaveChoice frame is assigned.
			bool choiceInteractable = true;
			if (index >= 0)
			{
				choiceInteractable = choices.IsChoiceInteractable(index);
			}
			else
			{
				choiceInteractable = LeaveChoice != null;
			}

			// Leave is ignored outright, with no response raised, while leave is disabled, which
			// is the default until SetLeaveEnabled(true).
			if (index < 0 && !isLeaveAllowed)
				return;

            // Only an accepted choice clears the highlight. A non-interactable one stays selected,
            // and the response is still raised with choiceInteractable false.
            if (choiceInteractable)
			    selectedChoice = null;

            NotifyPlayerChoiceIndex(index, choiceInteractable);
		}

        protected virtual void NotifyPlayerChoiceIndex(int index, bool choiceInteractable)
        {
            if(OnPlayerResponse != null)
            {
                OnPlayerResponse.Invoke(index, choiceInteractable);
            }
	}

		private void UpdateAvatar(string avatarId = null, bool fromUpdate = false)
		{
			// Icon ids are looked up in lower case; the neutral icon is used when no id is given
			// or the library has no entry for it.
			DialogueIcon icon = Globals.Content.DialogueIconLibrary.GetById("neutral");
			if (avatarId != null)
			{
				avatarId = avatarId.ToLowerInvariant();

				// The hidden-avatar setting only replaces an explicit id, so the neutral fallback
				// for a null id is unaffected.
				if (DorvinoGame.MetaData.Settings.DialogueAvatarsHidden)
				{
					avatarId = "hidden";
				}
				
				DialogueIcon overrideForChoice = Globals.Content.DialogueIconLibrary.GetById(avatarId);
				if (overrideForChoice != null)
                {
					icon = overrideForChoice;
				}
            }

			if (zaldezoAvatar)
            {
				zaldezoAvatar.sprite = icon.Icon;
			}
		}
	}
}
