/*
 * Shows which input triggers a UI action and raises OnUserAction when that action's button is
 * released. Each OnUpdate it finds player 0's PlayerController if it has none, and rebuilds its
 * visuals whenever the name of the last active controller changes. On a keyboard with UseLabelType
 * it shows a key label or pictogram read from the Rewired maps; otherwise it shows a sprite from
 * the PromptAssetsLibrary. Input is polled only after the delay given to SetPlayerController has
 * run out and while the prompt is not blocked. A press must begin after SetPlayerController for
 * its release to fire, so a button already held at that moment does nothing. It also zeroes the
 * CanvasGroup alpha while the UI-hidden setting is on and restores it afterwards.
 */
using Rewired;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui {
	public class ControllerAwarePrompt : DorvinoBehaviour {
		/// <summary>
		/// The sender is the prompt itself, so one handler can serve several prompts and tell them
		/// apart.
		/// </summary>
		public delegate void UserAction(ControllerAwarePrompt sender);

		/// <summary>
		/// Raised from CheckUserInput on button-up of UIAction, only after a button-down was seen
		/// while listening, and not while a controller disconnect is in progress.
		/// </summary>
		public event UserAction OnUserAction;

		public PromptType PromptType;

		/// <summary>
		/// Height given to Image in UpdatePromptSprite; the width follows the sprite's aspect
		/// ratio.
		/// </summary>
		public float MaxHeight = 15f;

		public float PromptImageWidth = 30f;

		public float DesiredBoxWidth = 120f;

		/// <summary>
		/// Rewired action polled in CheckUserInput and also one of the keys used to find the
		/// PromptAsset.
		/// </summary>
		[Strings.DorvinoProperty("dorvino.code.game.Strings+UIInteractionsSet.Values")]
		public string UIAction;

		/// <summary>
		/// Third match key for the PromptAsset, together with UIAction and the current controller.
		/// </summary>
		public PromptUsage Usage;

		public Image Image;

		public GameObject AssociatedButton;

		[Header("Char Screen Related")]
		public GameObject ControllerPrompt;

		public TextMeshProUGUI CharScreenPromptText;

		public RectTransform CharScreenTextBox;

		public LayoutElement PromptLayoutElement;

		public HorizontalLayoutGroup CharScreenLayoutGroup;

		[Header("Button Enable/Disable")]
		public Button PromptButton;

		public TextMeshProUGUI ButtonText;

		public Color ButtonTextEnabled;

		public Color ButtonTextDisabled;

		[Header("Prompt Enable/Disable")]

		public Image PromptImage;

		public TextMeshProUGUI PromptText;

		public Color PromptTextEnabled;

		public Color PromptTextDisabled;

		/// <summary>
		/// Action looked up in the keyboard and mouse maps by RefreshText to build the key label;
		/// separate from UIAction.
		/// </summary>
		public string ActionName;
		/// <summary>
		/// Only element maps whose axis contribution equals this value are used for the label.
		/// </summary>
		public Pole AxisContribution;
		/// <summary>
		/// When true and the keyboard is current, a key label or pictogram replaces the PromptAsset
		/// sprite.
		/// </summary>
		public bool UseLabelType;
		/// <summary>
		/// When set, Image's whole GameObject is switched on and off, not only the Image component.
		/// </summary>
		public bool IsWeaponProprietyPrompt;
	

		public TextMeshProUGUI KeyText;
		public LayoutElement LayoutElement;

		//prompts
		public Sprite Background;
		public Sprite BackgroundPressed;
		public Image PictogramImage;

		[Header("Prompt Label Type")]
		public float PreferedHeight = 40f;
		public float PreferedWidth = 40f;
		public float xMargin = 18f;
		public float yMargin = 16f;
		public float yMaxSize = 25f;
		public float MinWidth = 35f;
		public float MinHeight = 35f;
		public Image LabelBackgroundImage;
		


		/// <summary>
		/// Pairs Rewired element identifier names with pictogram sprites; the first entry whose Key
		/// matches wins.
		/// </summary>
		[SerializeField]
        public List<ImageKey> Images;


		private PlayerController playerController;
		private PromptAsset promptAsset;
		private ControllerType lastControllerType = ControllerType.Mouse;
		/// <summary>
		/// Set to empty by GetReferences, so the first named controller seen triggers
		/// ChangePromptVisuals; InteractionAllowed also reads it.
		/// </summary>
		private string lastControllerName;

		/// <summary>
		/// True while the highlighted sprite is shown, so sprites are swapped only on press and
		/// release transitions.
		/// </summary>
		private bool pressed;
		/// <summary>
		/// Seconds of UI time before input is polled; set by SetPlayerController and counted down
		/// each update.
		/// </summary>
		private float delayedInputTime;
		private bool blocked;

		/// <summary>
		/// Armed by button-down and consumed by button-up; SetPlayerController clears it.
		/// </summary>
		private bool canListenToButtonUpEvent;

		public PlayerController CurrentController {  get { return playerController; } }

		private CanvasGroup myCanvasGroup;
		/// <summary>
		/// A value of -1 means no alpha is saved.
		/// </summary>
		private float alphaBeforeUIHidden = -1.0f;
		private TextMeshProUGUI promptText;

		/// <summary>
		/// Set if the button is down when SetPlayerController runs and cleared on the next release.
		/// </summary>
		private bool buttonAlreadyPressed;

		/// <summary>
		/// Map category and layout names passed to Rewired by RefreshText.
		/// </summary>
		const string categoryZaldezoMap = "Zaldezo Map";
		const string keyboardBasicLayout = "ZaldezoKeyboardLayout";
		const string mouseBasicLayout = "ZaldezoMouseLayout";

		const string categoryZaldezoMovement = "Zaldezo Movement Map";
		const string categoryZaldezoPause = "UI Map";

		const string CustomControllsXML = "rewired_custom_controlls";

		ControllerType controllerTypeKeyboard = ControllerType.Keyboard;
		ControllerType controllerTypeMouse = ControllerType.Mouse;
		int selectedControllerId = 0;
		ActionElementMap currentActionElementMap;

		/// <summary>
		/// Always Rewired player 0, fetched again on each access.
		/// </summary>
		private Player player => ReInput.players.GetPlayer(0);
		private Controller controllerKeyboard => player.controllers.GetController(controllerTypeKeyboard, selectedControllerId);
		private Controller controllerMouse => player.controllers.GetController(controllerTypeMouse, selectedControllerId);
		

		/// <summary>
		/// Writes the same text to whichever of PromptText and ButtonText are assigned.
		/// </summary>
		public void TrySetText(string text) {
			if (PromptText != null)
				PromptText.text = text;
			if (ButtonText != null)
				ButtonText.text = text;
		}

		/// <summary>
		/// The setter writes myCanvasGroup.alpha (0.5 when blocked, 1 otherwise), so it relies on
		/// the CanvasGroup found in GetReferences.
		/// </summary>
		public bool Blocked {
			get {
				return blocked;
			}
			set {
				blocked = value;
				myCanvasGroup.alpha = blocked ? 0.5f : 1.0f;
			}
		}

		/// <summary>
		/// Stops input polling without touching the alpha.
		/// </summary>
		public void BlockedButStillVisible() {
			blocked = true;
		}

		public override void GetReferences() {
			base.GetReferences();
			myCanvasGroup = GetComponent<CanvasGroup>();
			lastControllerName = string.Empty;
		}

		public override void Initialize() {
			base.Initialize();
			// The first TextMeshProUGUI among the children is used for showing and hiding the
			// prompt text, which can differ from the PromptText field.
			if (promptText == null) {
				promptText = GetComponentInChildren<TextMeshProUGUI>();
			}

			// Visuals are built here only if a controller was already set; otherwise OnUpdate
			// builds them once one is found.
			if (playerController != null) {
				CheckCurrentControllerType();
			}
		}

		public override void OnUpdate () {
			base.OnUpdate();
			// Looks up player 0 from the game state each frame until a PlayerController is found;
			// nothing below runs before that.
			if (playerController == null) {
				if (Globals.Instance) {
					var player = Globals.Instance.CurentGameState.GetPlayer(0);
					if (player) {
						playerController = player.GetComponent<PlayerController>();
					}
				} else {
					return;
				}
				if (playerController == null) {
					return;
				}
			}
			CheckCurrentControllerType();

			delayedInputTime -= DorvinoTime.GetElapsedUITime();
			// Input is polled only once the delay has run out and while the prompt is not blocked.
			if (delayedInputTime < 0.0f && !blocked) {
				CheckUserInput();
			}

			// While UI is hidden the alpha is saved when nothing is saved yet or the alpha is
			// above zero, so a change made while hidden is kept. Example: alpha 1 is saved and
			// forced to 0; if Blocked later sets 0.5, the next frame saves 0.5. When the setting
			// turns off, the saved value is restored and the marker reset to -1.
			if (myCanvasGroup && DorvinoGame.MetaData.Settings.IsUIHidden) {
				if (alphaBeforeUIHidden < 0.0f || myCanvasGroup.alpha > 0.0f)
					alphaBeforeUIHidden = myCanvasGroup.alpha;
				myCanvasGroup.alpha = 0.0f;
			} else if (myCanvasGroup && alphaBeforeUIHidden >= 0.0f) {
				myCanvasGroup.alpha = alphaBeforeUIHidden;
				alphaBeforeUIHidden = -1.0f;
			}
		}

		private void CheckUserInput() {

			// Loading screens and, for Button and Hidden prompts, mouse or keyboard input stop
			// polling here.
			if(!InteractionAllowed())
				return;

		


			if(buttonAlreadyPressed && playerController.PlayerInput.GetButtonUp(UIAction)) {
				buttonAlreadyPressed = false;
			}

			if(playerController.PlayerInput.GetButtonDown(UIAction)) {
				canListenToButtonUpEvent = true;
			}

			// The release fires only when armed; during a controller disconnect the arming is
			// still consumed but no event is raised.
			if(playerController.PlayerInput.GetButtonUp(UIAction) && canListenToButtonUpEvent) {
				canListenToButtonUpEvent = false;
				if (!UIControllerDisconnect.disconnectInProgress)
				{

					if (this.OnUserAction != null)
					{
						this.OnUserAction(this);
					}
				}
			}

			// Held and armed shows the pressed look; any other case returns to idle every frame.
			if(playerController.PlayerInput.GetButton(UIAction) && canListenToButtonUpEvent) {
				SetPressedState();
			}
			else
			{
				SetIdleState();
			}
		}

		/// <summary>
		/// In keyboard label mode it uses the pressed pictogram when Images maps the current
		/// element, and the pressed background otherwise. In other modes it swaps to the
		/// highlighted sprite only on the first pressed frame.
		/// </summary>
		public void SetPressedState()
		{
			SupportedController controller = DorvinoInput.GetCurrentDorvinoController(playerController);


			if (UseLabelType && controller == SupportedController.Keyboard)
			{
				Sprite mySprite = GetPictogramIfAvailable(true);
				if (mySprite)
                {
					PictogramImage.sprite = mySprite;
				}
				else
					if (BackgroundPressed)
				{
					LabelBackgroundImage.sprite = BackgroundPressed;
			
				}

			
			}
			
			else 
			if (!pressed && promptAsset != null && promptAsset.SpriteHighlighted != null)
			{
					UpdatePromptSprite(promptAsset.SpriteHighlighted);
			} 
			



			// Set in every branch so SetIdleState knows a press happened.
			pressed = true;
			
		}
		/// <summary>
		/// Mirrors SetPressedState: normal pictogram or background in label mode; otherwise the
		/// normal sprite is restored only if a press had swapped in the highlight.
		/// </summary>
		public void SetIdleState()
		{
			SupportedController controller = DorvinoInput.GetCurrentDorvinoController(playerController);
			if (UseLabelType && controller == SupportedController.Keyboard)
			{
				Sprite mySprite = GetPictogramIfAvailable(false);
				if (mySprite)
				{
					PictogramImage.sprite = mySprite;
				}
				else
				 LabelBackgroundImage.sprite = Background;
			}
			else
			if (pressed && promptAsset != null && promptAsset.SpriteHighlighted != null)
			{
				UpdatePromptSprite(promptAsset.Sprite);
			}

			pressed = false;
		}

		/// <summary>
		/// Rebuilds visuals only when the controller's name changes, not its type; with no active
		/// controller the current visuals stay.
		/// </summary>
		private void CheckCurrentControllerType() {
			var controllerType = playerController.GetLastActiveController();
			if (controllerType == null) {
				return;
			}

			if (lastControllerName != controllerType.name) {
				ChangePromptVisuals(controllerType.name, controllerType.type);
			}
		}

		private void ChangePromptVisuals(string name, ControllerType controllerType) {
			// Stored before the switch so UpdatePromptWithPromptAssets and InteractionAllowed see
			// the new controller.
			lastControllerName = name;
			lastControllerType = controllerType;

			switch(PromptType) {
				case PromptType.PromptTypeDefault:
					// Default prompts hide image and text for touch and use prompt assets for
					// every other controller.
					if (lastControllerName == "Touch Controller") {
						Image.enabled = false;
						if (IsWeaponProprietyPrompt)
							Image.gameObject.SetActive(false);
						if (promptText != null)
							promptText.gameObject.SetActive(false);
					} else {
						if (promptText != null)
							promptText.gameObject.SetActive(true);
						UpdatePromptWithPromptAssets();
					}
					break;
				case PromptType.PromptTypeTutorial:
					if (promptText != null)
						promptText.gameObject.SetActive(true);
					UpdatePromptWithPromptAssets();
					break;
				case PromptType.PromptTypeButton:
					// Mouse, keyboard and touch show AssociatedButton instead of the image; other
					// controllers show the prompt sprite.
					if((lastControllerName == "Mouse" || lastControllerName == "Keyboard") || lastControllerName == "Touch Controller") {
						Image.gameObject.SetActive(false);
						AssociatedButton.SetActive(true);
						if (ControllerPrompt)
							ControllerPrompt.SetActive(false);
					} else {
						AssociatedButton.SetActive(false);
						UpdatePromptWithPromptAssets();
					}
					UpdateCharScreenPromptSize();
					break;
				case PromptType.PromptTypeHidden:
					// Hidden prompts vanish for mouse, keyboard and touch and show a sprite for
					// other controllers.
					if((lastControllerName == "Mouse" || lastControllerName == "Keyboard") || lastControllerName == "Touch Controller") {
						Image.gameObject.SetActive(false);
						if (ControllerPrompt)
							ControllerPrompt.SetActive(false);
					} else {
						UpdatePromptWithPromptAssets();
					}
					break;
			}
		}

		private void UpdatePromptSprite(Sprite sprite) {
			if (!Image) {
				return;
			}
			if (sprite == null) {
				return;
			}

			Image.sprite = sprite;
			// Example: sprite bounds of 2 by 1 with MaxHeight 15 give a 30 by 15 rect.
			float aspectRatio = sprite.bounds.size.x / sprite.bounds.size.y;
			Image.rectTransform.sizeDelta = new Vector2() 
			{ 
				x = (MaxHeight * aspectRatio), 
				y = MaxHeight
			};
		}

		/// <summary>
		/// Disarms listening, notes a button already held, rebuilds visuals for the last active
		/// controller or Mouse if there is none, then starts the input delay.
		/// </summary>
		public void SetPlayerController(PlayerController controller, float inputDelay = 0f) {
			canListenToButtonUpEvent = false;
			playerController = controller;

			if (playerController.PlayerInput.GetButtonDown(UIAction)) {
				buttonAlreadyPressed = true;
			}

			// These locals hide the fields of the same name; the fields are updated inside
			// ChangePromptVisuals.
			string lastControllerName = string.Empty;
			ControllerType lastControllerType = ControllerType.Mouse;

			var lastActiveController = playerController.GetLastActiveController();
			if (lastActiveController != null)
			{
				lastControllerName = lastActiveController.name;
				lastControllerType = lastActiveController.type;
			}
			else
			{
				lastControllerName = "Mouse";
				lastControllerType = ControllerType.Mouse;
			}
				
		
			ChangePromptVisuals(lastControllerName, lastControllerType);

			delayedInputTime = inputDelay;
		}

		private void UpdatePromptWithPromptAssets()
		{
			if (Image != null) {
				Image.gameObject.SetActive(true);
				Image.enabled = true;
				Image.type = Image.Type.Simple;
				if (ControllerPrompt)
				{
					ControllerPrompt.SetActive(true);
				}
			}

			List<PromptAsset> knownAssets = Globals.Instance.PromptAssetsLibrary.Assets;
			SupportedController currentController = DorvinoInput.GetCurrentDorvinoController(playerController);

			// Keyboard label path: RefreshText fills KeyText and currentActionElementMap. If
			// Images has a pictogram for that element, it is shown and sized from its own rect and
			// the method returns early. Otherwise the label background is shown and sized around
			// the text.
			if (UseLabelType && currentController == SupportedController.Keyboard)
			{
				RefreshText();
				Image.enabled = false;
				if (IsWeaponProprietyPrompt)
					Image.gameObject.SetActive(false);

				if (currentActionElementMap != null)
				{
					foreach (ImageKey key in Images)
					{
						if (currentActionElementMap.elementIdentifierName == key.Key)
						{
							if (Image)
								KeyText.text = string.Empty;
							if (LabelBackgroundImage)
								LabelBackgroundImage.gameObject.SetActive(false);
							if (PictogramImage)
							{
								PictogramImage.gameObject.SetActive(true);
								PictogramImage.sprite = key.ImageSprite;
								if (LayoutElement)
								{

									RectTransform rt = PictogramImage.transform as RectTransform;
									LayoutElement.preferredHeight = rt.sizeDelta.y;
									LayoutElement.preferredWidth = rt.sizeDelta.x;
								}
							}

							return;
						}
					}
				}

				if (PictogramImage)
					PictogramImage.gameObject.SetActive(false);


				if (LabelBackgroundImage)
				{
					LabelBackgroundImage.gameObject.SetActive(true);
					LabelBackgroundImage.sprite = Background;
				}
			
				UpdateSize();

			}
			else
			{
				// Sprite path: label pieces are cleared and the layout goes back to PreferedHeight
				// and PreferedWidth.
				Image.enabled = true;
				if (IsWeaponProprietyPrompt)
					Image.gameObject.SetActive(true);

				Image.color = Color.white;
				if (PictogramImage)
					PictogramImage.gameObject.SetActive(false);
				if (LabelBackgroundImage)
					LabelBackgroundImage.gameObject.SetActive(false);
				if (KeyText)
					KeyText.text = string.Empty;
				if (LayoutElement)
				{ 
					LayoutElement.preferredHeight = PreferedHeight;
					LayoutElement.preferredWidth = PreferedWidth; 
				}
				
				
				// Takes the first asset matching action, controller type and usage; if none
				// matches, the image is hidden and a warning is logged.
				promptAsset = knownAssets.Find(x => (x.Action == UIAction && x.Type == currentController && x.Usage == Usage));

				if (promptAsset != null)
				{
					UpdatePromptSprite(promptAsset.Sprite);
				}
				else
				{
					Image.gameObject.SetActive(false);
					if (ControllerPrompt)
						ControllerPrompt.SetActive(false);

					DorvinoDebug.LogWarning("Prompt asset missing: " + UIAction + " | " + currentController + " | " + Usage);
				}
			}
		}

	
		/// <summary>
		/// Returns false during loading. Button and Hidden prompts ignore mouse and keyboard, and
		/// all other prompt types accept input.
		/// </summary>
		private bool InteractionAllowed() {

			if(DorvinoGame.Director.IsDuringLoading()) {
				return false;
			}
			switch(PromptType) {
				case PromptType.PromptTypeTutorial:
				case PromptType.PromptTypeDefault:
				{				
					return true;
				}
				case PromptType.PromptTypeButton:
				{
					if (lastControllerName == "Mouse" || lastControllerName == "Keyboard")
					{
						return false;
					}
					return true;
				}
				case PromptType.PromptTypeHidden:
					{
						if (lastControllerName == "Mouse" || lastControllerName == "Keyboard")
						{
							return false;
						}
						return true;
					}
			}
			return true;
		}

		//ativa/desativa prompt
		public void EnablePrompt(bool interact) {
			// A disabled state turns off the button, greys the image and applies the disabled text
			// colours.
			if(PromptButton) {
				PromptButton.interactable = interact;
			}

			if (ButtonText != null)
				ButtonText.color = !interact ? ButtonTextDisabled : ButtonTextEnabled;

			if (PromptImage != null)
				PromptImage.color = !interact ? Color.grey : Color.white;

			if (PromptText != null)
				PromptText.color = !interact ? PromptTextDisabled : PromptTextEnabled;
		}


		#region Action Key To Prompt
		/// <summary>
		/// Tries the keyboard Map, Movement and UI categories, then the mouse Map, and stops at the
		/// first category where the action has a matching element.
		/// </summary>
		public void RefreshText() {
			bool actionExists = AssignAction(ActionName, controllerKeyboard, categoryZaldezoMap, keyboardBasicLayout);

			if (!actionExists)
			{
				actionExists = AssignAction(ActionName, controllerKeyboard, categoryZaldezoMovement, keyboardBasicLayout);
			}

			if (!actionExists)
			{
				actionExists = AssignAction(ActionName, controllerKeyboard, categoryZaldezoPause, keyboardBasicLayout);
			}

			if (!actionExists)
			{
				actionExists = AssignAction(ActionName, controllerMouse, categoryZaldezoMap, mouseBasicLayout);

			}

		}

		/// <summary>
		/// Clears KeyText first, so a failed lookup leaves it empty, and returns false if KeyText
		/// is missing. The parameter hides the ActionName field.
		/// </summary>
		private bool AssignAction(string ActionName, Controller controller, string category, string layout)
		{
			if (KeyText == null)
				return false;

			KeyText.text = string.Empty;

			ControllerMap defaultMouseMap = player.controllers.maps.GetMap(controller.type, controller.id, category, layout);

			ActionElementMap[] maps = defaultMouseMap.ElementMapsWithAction(ActionName);

			foreach (var map in maps)
			{

				// The first element map whose contribution matches sets the label and becomes
				// currentActionElementMap.
				if (map.axisContribution == AxisContribution)
				{
					//showelement identifier name
					KeyText.text = ApplyKeyFilter(map);
					currentActionElementMap = map;
					return true;

				}

			}
			return false;


		}

		/// <summary>
		/// Shortens every occurrence: "Left Shift" becomes "L Shift" and "Right Ctrl" becomes "R
		/// Ctrl". A null or empty name gives an empty string.
		/// </summary>
		private string ApplyKeyFilter(ActionElementMap actionElement)
		{
			if (string.IsNullOrEmpty(actionElement.elementIdentifierName))
				return string.Empty;

			string name = actionElement.elementIdentifierName.Replace("Left", "L");
			name = name.Replace("Right", "R");

			return name;
		}

		/// <summary>
		/// Example: text preferred size 20 by 18 with margins 18 and 16 and minimums of 35 gives
		/// width max(38, 35) = 38 and height max(34, 35) = 35. The background keeps its own height.
		/// </summary>
		void UpdateSize()
		{
			Vector2 desiredSize = KeyText.GetPreferredValues();

			RectTransform kt = KeyText.transform as RectTransform;
			RectTransform bg = LabelBackgroundImage.transform as RectTransform;

			float desWidth = Mathf.Max((desiredSize.x + xMargin), MinWidth);
			float desHeight = Mathf.Max((desiredSize.y + yMargin), MinHeight);
	

			kt.sizeDelta = new Vector2(desWidth, desHeight);
			bg.sizeDelta = new Vector2(desWidth, bg.sizeDelta.y);
			


			if (LayoutElement)
			{
				LayoutElement.minHeight = desHeight;
				LayoutElement.minWidth = desWidth;	
			}
			

		}

		/// <summary>
		/// For controllers other than the keyboard, the box is the image width plus the text's
		/// preferred width, for example 30 + 85 = 115. The keyboard gets the fixed DesiredBoxWidth.
		/// CharScreenTextBox must be assigned.
		/// </summary>
		void UpdateCharScreenPromptSize()
		{
			if (PromptLayoutElement == null || CharScreenPromptText == null)
				return;

			SupportedController controller = DorvinoInput.GetCurrentDorvinoController(playerController);
			if (controller != SupportedController.Keyboard)
			{
				Vector2 newSize = new Vector2(PromptImageWidth + CharScreenPromptText.GetPreferredValues().x, CharScreenTextBox.sizeDelta.y);
				PromptLayoutElement.minWidth = newSize.x;
				CharScreenTextBox.sizeDelta = newSize;
			}
			else
			{
				PromptLayoutElement.minWidth = DesiredBoxWidth;
				CharScreenTextBox.sizeDelta = new Vector2(DesiredBoxWidth, CharScreenTextBox.sizeDelta.y);
			}

			//forces refresh of the prompt box so the text is not cut off
			if (CharScreenLayoutGroup)
			{
				CharScreenLayoutGroup.enabled = false;
				CharScreenLayoutGroup.enabled = true;
			}
		}
		#endregion

		//if there is an actionElementMap and a image mapped to the element identifier, then return it
		//else return null.
		public Sprite GetPictogramIfAvailable(bool pressedState)
		{
			// When the requested slot of the matching entry holds no sprite, null comes back and
			// callers fall back to the label background.
			if (currentActionElementMap != null)
			{
				foreach (ImageKey key in Images)
				{
					if (currentActionElementMap.elementIdentifierName == key.Key)
					{
						if (pressedState)
							return key.PressedImageSprite;
						else
							return key.ImageSprite;

					}

				}
			}

			return null;
		}

	

	}
}
