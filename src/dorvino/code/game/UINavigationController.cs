/*
 * Keeps a selection index into UIElements and drives it each frame from Rewired player input, with
 * mouse pointer callbacks as a second path. Update waits a few frames, repairs or seeds the
 * selection, then acts on at most one input per frame: A triggers, up/down moves, and left/right
 * either moves or changes the selected element's option. currentIndex of -1 means nothing is
 * selected, and ValidateIndex wraps or clamps any other out-of-range value. Pointer callbacks act
 * only while the last active controller is a mouse.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.game.gameplay;
using dorvino.code.game.enums;

namespace dorvino.code.game
{
	public class UINavigationController : MonoBehaviour
	{
		public delegate void LeftNavigation();
		public delegate void RightNavigation();
		/// <summary>
		/// Raised on a left/right press only when LeftRightNavigation is off and something is
		/// selected, before the option changes.
		/// </summary>
		public event LeftNavigation OnLeftNavigation;
		public event RightNavigation OnRightNavigation;
		public List<UINavigationElement> UIElements;
		public bool FirstElementIsSelected;
		public bool ElementsAreLoopable = true;
		public bool UseLeftStick = true;
		public bool LeftRightNavigation;

		/// <summary>
		/// -1 marks no selection; OnEnable, Update and the left/right branches check for it.
		/// </summary>
		protected int currentIndex = -1;
		private GameObject LastClickedItem;
        private PlayerController playerController;

		/// <summary>
		/// Start sets this to 3, so the first three Update calls return before any input is read.
		/// </summary>
		protected int skipFrames;
		private UINavigationPlatformView _uiNavigationPlatformView;
		private bool checkedForUINavigationPlatformView;

		/// <summary>
		/// The flag lets a missing component be cached as null, so GetComponent runs at most once.
		/// </summary>
		private UINavigationPlatformView uiNavigationPlatformView
		{
			get
			{
				if (!checkedForUINavigationPlatformView)
				{
					checkedForUINavigationPlatformView = true;
					_uiNavigationPlatformView = GetComponent<UINavigationPlatformView>();
				}

				return _uiNavigationPlatformView;
			}
		}

		public void UpdatePlayerController(PlayerController controller)
		{
			playerController = controller;
		}

        protected Rewired.Player TryGetPlayerInput()
        {
            if (playerController != null)
            {
                return playerController.PlayerInput;
            }

			// With no controller assigned, the code falls back to player 0 and keeps its
			// controller for later calls.
			PlayerReference player = Globals.Instance.CurentGameState.GetPlayer(0);
			this.playerController = player.GetComponent<PlayerController>();
            return playerController.PlayerInput;
        }

		void Start()
		{
			skipFrames = 3;
		}

		void OnEnable()
        {
			// Nothing to reselect when there is no selection or no elements.
			if(currentIndex == -1 || UIElements.Count == 0)
			{
				return;
			}

			ValidateIndex();
			UIElements[currentIndex].Selected();
        }

		void Update()
		{
			if (skipFrames > 0)
			{
				skipFrames--;
				return;
			}


			// currentIndex is out of bounds
			if(UIElements.Count <= currentIndex && UIElements.Count > 0)
			{
				currentIndex = 0;
				UIElements[currentIndex].Selected();
			}

			if (FirstElementIsSelected == true && UIElements.Count > 0 && currentIndex == -1)	//Need first item selected and no current selection
			{
				// The first item should be seleted
				currentIndex = 0;
				UIElements[currentIndex].Selected();
			}

		
			// The selection fixes above still run while a disconnect is in progress; only input
			// handling stops.
			if (UIControllerDisconnect.disconnectInProgress)
				return;

			Rewired.Player playerInput = TryGetPlayerInput();

			// Fires on release, and the bounds check skips it when nothing is selected.
			if (playerInput.GetButtonUp("AButton") && currentIndex >= 0 && currentIndex < UIElements.Count)
			{
				UIElements[currentIndex].Trigger();
			}
			else if (playerInput.GetButtonDown(UseLeftStick ? "MenuUp" : "RightMenuUp"))
			{
				HandleMenuMovement(-1);
			}
			else if (playerInput.GetButtonDown(UseLeftStick ? "MenuDown" : "RightMenuDown"))
			{
				HandleMenuMovement(1);
			}
			else if (LeftRightNavigation && playerInput.GetButtonDown(UseLeftStick ? "MenuRight" : "RightMenuRight"))
			{
				HandleMenuMovement(1);
			}
			else if (LeftRightNavigation && playerInput.GetButtonDown(UseLeftStick ? "MenuLeft" : "RightMenuLeft"))
			{
				HandleMenuMovement(-1);
			}
			else if (playerInput.GetButtonDown(UseLeftStick ? "MenuLeft" : "RightMenuLeft"))
			{
				if (currentIndex == -1)
				{
					return;
				}

				if (OnLeftNavigation != null)
				{
					OnLeftNavigation();
				}

				// Navigation-only elements move the selection instead of cycling an option.
				if (UIElements[currentIndex].isNavigationOnly)
				{
					HandleMenuMovement(-1);
				}
				else
				{
					UIElements[currentIndex].PreviousOption();
				}

			}
			else if (playerInput.GetButtonDown(UseLeftStick ? "MenuRight" : "RightMenuRight"))
			{
				if (currentIndex == -1)
				{
					return;
				}

				if (OnRightNavigation != null)
				{
					OnRightNavigation();
				}

				if (UIElements[currentIndex].isNavigationOnly)
				{
					HandleMenuMovement(1);
				}
				else
				{
					UIElements[currentIndex].NextOption();
				}

			}
			else if (playerInput.GetButton(UseLeftStick ? "MenuLeft" : "RightMenuLeft"))
			{
				if (currentIndex == -1)
				{
					return;
				}

				UIElements[currentIndex].LeftPressed();
			}
			else if (playerInput.GetButton(UseLeftStick ? "MenuRight" : "RightMenuRight"))
			{
				if (currentIndex == -1)
				{
					return;
				}

				UIElements[currentIndex].RightPressed();
			}
		}

		public void OnPointerClick(BaseEventData eventData)
		{
			if(eventData.selectedObject != LastClickedItem)
				LastClickedItem = eventData.selectedObject;
		}

		public void PointerEnteredObject(UINavigationElement selectedObject)
		{
			if(IsUsingMouse() == false)
			{
				return;
			}

			// Everything is deselected before the index is looked up by reference; IndexOf gives
			// -1 for an unknown element, which ValidateIndex turns into the last or first index.
			UpadeUIForMouseOverSelection();
			UpdateCurrentIndexWithElement(selectedObject);
			ValidateIndex();
			DorvinoEventsHelper.PostUISoundEvent (UISfx.MenuMove);
			UIElements[currentIndex].Selected();
		}

		public void PointerEntered(int index)
		{
			if(IsUsingMouse() == false)
			{
				return;
			}

			if(uiNavigationPlatformView != null)
			{
				// An attached platform view can remap the raw index before it is used.
				index = uiNavigationPlatformView.GetMappedIndex(index);
			}

			// Skips sound and reselection when the pointer re-enters the already selected element.
			if(currentIndex == -1  || currentIndex != index)
			{
				DeselectAllHighlightedButtons();
				currentIndex = index;
				ValidateIndex();
				DorvinoEventsHelper.PostUISoundEvent (UISfx.MenuMove);
				UIElements[currentIndex].Selected();
			}
		}

		public void PointerExit()
		{
			if(IsUsingMouse() == false)
			{
				return;
			}

			DeselectAllHighlightedButtons();
			currentIndex = -1;
		}

		public void UpdateCurrentIndexWithElement(UINavigationElement element)
		{
			currentIndex = UIElements.IndexOf(element);
		}

		public void UpadeUIForMouseOverSelection()
		{
			DeselectAllHighlightedButtons();
		}
		
		/// <summary>
		/// Steps in the given direction, skipping elements whose GameObject is inactive, for at
		/// most UIElements.Count steps. With 4 loopable elements at index 3 and direction +1,
		/// ValidateIndex wraps to 0; if element 0 is inactive, 1 is tried next.
		/// </summary>
		protected virtual void HandleMenuMovement(int direction)
		{
			if(UIElements.Count == 0)
			{
				return;
			}

			DorvinoEventsHelper.PostUISoundEvent (UISfx.MenuMove);
			int lastIndex = currentIndex;
			int steps = 0;
			do 
			{
				currentIndex += direction;
				ValidateIndex();
				steps++;
			} while(UIElements[currentIndex].gameObject.activeSelf == false && steps < UIElements.Count);

			// Every element was inactive, so the previous index is kept without changing
			// highlights.
			if(UIElements[currentIndex].gameObject.activeSelf == false)
			{
				currentIndex = lastIndex;
				return;
			}


			// At a non-loopable edge, the index clamps back to itself and nothing is reselected.
			if(currentIndex != lastIndex)
			{
				DeselectAllHighlightedButtons();
				UIElements[currentIndex].Selected();
			}
		}

		protected virtual void ValidateIndex()
		{
			// With 5 elements, -1 becomes 4 when loopable or 0 otherwise, and 5 becomes 0 or 4. An
			// empty list still leaves an index that cannot be read, so callers need at least one
			// element.
			if(currentIndex < 0)
			{
				currentIndex = ElementsAreLoopable ? UIElements.Count - 1 : 0;
			}
			else if(currentIndex >= UIElements.Count)
			{
				currentIndex = ElementsAreLoopable ? 0 : UIElements.Count - 1;
			}
		}
		
		public void ResetNavigationData()
		{
			DeselectAllHighlightedButtons();
			currentIndex = -1;
		}

		public void DeselectAllHighlightedButtons()
		{
			for(int i = 0; i < UIElements.Count; i++)
			{
				// Null entries in the list are skipped.
				if(UIElements[i] != null)
					UIElements[i].Deselected();
			}
		}

		public void SetAllItemsInteractable(bool value)
		{
			foreach(UINavigationElement item in UIElements)
			{
				item.SetInteractable(value);
			}
		}

		/// <summary>
		/// Out-of-range indices are wrapped or clamped before selection.
		/// </summary>
		public void SelectElementAtIndex(int index)
		{
			currentIndex = index;
			ValidateIndex();
			UIElements[currentIndex].Selected();
		}

		/// <summary>
		/// Unlike ResetNavigationData, this empties the element list and does not deselect
		/// anything.
		/// </summary>
		public void ResetNavigationController()
		{
			currentIndex = -1;
			UIElements.Clear();
		}

		public UINavigationElement GetCurrentElement()
		{
			// Validation turns -1 into a real element, so this returns an element even when
			// nothing was selected.
			ValidateIndex();
			return UIElements[currentIndex];
		}

		public int CurrentSelectedItemIndex()
		{
			return currentIndex;
		}

		protected bool IsUsingMouse()
		{
			// Uses only an assigned controller, not the player-0 fallback, so pointer callbacks do
			// nothing until one is set.
			if(playerController == null)
			{
				return false;
			}

			var controller = playerController.GetLastActiveController();
			if(controller == null)
			{
				return false;
			}

			// Detects a mouse by a case-insensitive "mouse" in the device name.
			var deviceName = controller.name.ToLower();
			return deviceName != null && deviceName.Contains("mouse");
		}
	}
}
