using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;using dorvino.code.game;using dorvino.code.game.scriptableobjects.datatypes;using dorvino.code.game.utils;


namespace dorvino.code.game.behaviours.dialogue
{
    /* Description:
     * Simple behaviour for highlight and show the choices in a dialogue
     */
    public class DialogueChoiceFrame : DorvinoBehaviour
    {
        public string Index;                                    

        [Header("Elements References")]
        public Image Background;                                
        public Image Thumbnail;
        public Image TailImage;
        public Image CostIcon;
        public TextMeshProUGUI CostText;
        /// <summary>
        /// Shown or hidden as a whole by EnableCostIconImages.
        /// </summary>
        public GameObject CostLabel;
        public Image BackgroundThumbnail;
        public Image ForegroundThumbnail;
        public Image BadLuckIcon;

        [Header("Image References")]
        public Sprite SelectedThumbnailBackgroundImage;
        public Sprite DeselectedThumbnailBackgroundImage;
        public Sprite SelectedThumbnailForegroundImage;
        public Sprite DeselectedThumbnailForegroundImage;

        public Sprite SelectedImage;
        public Sprite DeselectedImage;
        public Sprite TailSelectedImage;
        public Sprite TailDeselectedImage;
        public TextMeshProUGUI text;                            // choice text
        /// <summary>
        /// When set, hover text is never appended, so the box keeps its size.
        /// </summary>
        public bool DontExpandHoverInPlace;             // Set to true if for some reason the box can't grow for hovertext
        /// <summary>
        /// Thumbnails scale to Min when deselected and Max when selected; the values are used only
        /// in Deselect and Select.
        /// </summary>
        public float MinIconScale = 1.7f;
        public float MaxIconScale = 2.0f;

        public Color deselectedColor = new Color32(37, 31, 35, 255);
        public Color selectedColor = new Color32(243, 240, 205, 255);

        /// <summary>
        /// Holds the part of SetText's string before the '↕' separator.
        /// </summary>
        private string choiceText;                              // text displayed only on choice
        private string hoverText;                               // text displayed once highlighted
        private string choiceCostText;                          // text displayed only on choice
        private float scale= 1.0f;
        private bool resetHeight = true;
        private bool selected;
        private float initialHeight;

        private int initialRightPadding;
        private PlayerController playerController;
        private VerticalLayoutGroup verticalLayoutGroup;
        private StringBuilder choiceTextBuilder;

        /// <summary>
        /// Reset on each SetText: Right for right-to-left languages, otherwise the prefab's
        /// original alignment.
        /// </summary>
        private TMPro.TextAlignmentOptions choiceAlignment = TextAlignmentOptions.Left;
        private TMPro.TextAlignmentOptions originalAlignment = TextAlignmentOptions.Left;
        private string avatarId;

        public string GetHoverText => hoverText;
        public string EntryLocId { get; set; }
        public string AvatarId => avatarId;
        public bool Selected => selected;
        private bool blocked;
        public bool Blocked
        {
            get { return blocked; }
            set { blocked = value; }
        }

        public override void GetReferences()
        {
            choiceTextBuilder = new StringBuilder();
            base.GetReferences();

            if (text == null)
                text = transform.FindChild("text").GetComponent<TextMeshProUGUI>();

            verticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
            // Read once here from the layout group on the same object; GetReferences throws if
            // that component is missing.
            initialRightPadding = verticalLayoutGroup.padding.right;
            originalAlignment = text.alignment;
        }

        // Update is called once per frame
        public override void OnUpdate()
        {
            base.OnUpdate();

            UpdateLayout();

            // The height is read one frame after SetText, once the layout has rebuilt.
            if (resetHeight)
            {
                initialHeight = (Background.transform as RectTransform).rect.height;
                resetHeight = false;
            }
        }

        private void UpdateLayout()
        {
            // Nothing renders until SetText has supplied a controller.
            if (playerController == null)
                return;

            // Are we using a keyboard?
            SupportedController controllerType = DorvinoInput.GetCurrentDorvinoController(playerController);
            bool isOnKeyboard = controllerType == SupportedController.Keyboard;

            // Get the base strings to work with, so we can replace colors without destroying original strings
            string choiceTextFinal = choiceText; 
            string hoverTextFinal = hoverText;

            // If this choice is selected, and uses fancy blue text as a shortcut to change label colors,
            // Switch it to a color that is appropriate
            if (selected && (choiceTextFinal.Contains("<color=") || hoverTextFinal.Contains("<color=")))
            {
                // Replace all uses of the color tag with the color we need
                choiceTextFinal = choiceTextFinal.Replace("<color=#364c73ff>",
                    "<color=#66CFFFFF>");
                hoverTextFinal = hoverTextFinal.Replace("<color=#364c73ff>",
                    "<color=#66CFFFFF>");
            }

            // Display our text, and any hover text we need (If the player has selected us)
            // On a keyboard, the hotkey goes in front of our choice text
            choiceTextBuilder.Length = 0;
            if (isOnKeyboard)
            {
                // The Index label is prepended with no separator, so any spacing must be part of
                // Index.
                choiceTextBuilder.Append(Index);
            }
            choiceTextBuilder.Append(choiceTextFinal);
            if (selected && !DontExpandHoverInPlace)
            {
                choiceTextBuilder.Append(hoverTextFinal);
            }
            text.text = choiceTextBuilder.ToString();
            text.alignment = choiceAlignment;

            if(CostText != null)
            {
                CostText.text = choiceCostText;
            }
        }

        public void Select()
        {
            // Blocked frames ignore selection changes, and repeated calls do nothing.
            if (selected || blocked || Background == null || text == null)
                return;

            Background.sprite = SelectedImage;
            text.color = selectedColor;

            selected = true;
            if (TailImage) TailImage.sprite = TailSelectedImage;


            if (BackgroundThumbnail)
            {
                BackgroundThumbnail.sprite = SelectedThumbnailBackgroundImage;
                BackgroundThumbnail.rectTransform.localScale =  Vector2.one * MaxIconScale;
            }

            if (ForegroundThumbnail)
            {
                ForegroundThumbnail.sprite = SelectedThumbnailForegroundImage;
                ForegroundThumbnail.rectTransform.localScale = Vector2.one * MaxIconScale;
            }
        }
        
        public void Deselect()
        {
            // While blocked, a selected frame cannot be deselected either.
            if (!selected || blocked || Background == null || text == null)
                return;
            
            Background.sprite = DeselectedImage;
            text.color = deselectedColor;
            selected = false;
            if (TailImage) TailImage.sprite = TailDeselectedImage;

            if (BackgroundThumbnail)
            {
                BackgroundThumbnail.sprite = DeselectedThumbnailBackgroundImage;
                BackgroundThumbnail.rectTransform.localScale = Vector2.one * MinIconScale;
            }

            if (ForegroundThumbnail)
            {
                ForegroundThumbnail.sprite = DeselectedThumbnailForegroundImage;
                ForegroundThumbnail.rectTransform.localScale = Vector2.one * MinIconScale;
            }
        }

        public void EnableThumbnailsImages(bool shouldEnable)
        {
            if(Thumbnail)
                Thumbnail.enabled = shouldEnable;

            if (BackgroundThumbnail)
                BackgroundThumbnail.enabled = shouldEnable;

            if (ForegroundThumbnail)
                ForegroundThumbnail.enabled = shouldEnable;
        }

        public void EnableCostIconImages(bool shouldEnable)
        {
            if (CostLabel)
                CostLabel.SetActive(shouldEnable);
        }

        /// <summary>
        /// The cost is ignored; the icon is only ever hidden.
        /// </summary>
        internal void SetupBadLuckCost(int badLuckCost)
        {
            if (BadLuckIcon != null)
            {
                BadLuckIcon.enabled = false;
            }
        }

        // set the string on the text component (and decide if there's
        // hover text to display, but since there is no component
        // refreshed needed, set the string first and then refresh)
        public void SetText(string choiceText, PlayerController playerController, string avatarId, string cost)
        { 
            this.choiceText = choiceText;
            this.choiceCostText = cost;
            this.hoverText = string.Empty;
            this.playerController = playerController;
            this.avatarId = avatarId;

            if (LocalizedStrings.IsRTL())
            {
                choiceAlignment = TextAlignmentOptions.Right;
            }
            else
            {
                choiceAlignment = originalAlignment;
            }

            // find the hovertext
            int libID = choiceText.IndexOf('↕');
            if (libID >= 0)
            { 
                this.choiceText = choiceText.Substring(0, libID);
                this.hoverText = choiceText.Substring(libID + 1);
            }
            // Makes OnUpdate read the background height again for the new text.
            resetHeight = true;
        }
    }
}
