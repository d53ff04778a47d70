/*
 * Shows the equipped talismans, the magic item with its charge count, and the tool in the HUD, and
 * scales those panels in and out. The component does not subscribe to events: each frame Update
 * polls the event bus under one name for a fixed set of events and hands them to callback
 * delegates that Start caches. Showing stores the player controller from the event arguments,
 * points the button prompts at it, and turns the magic and tool groups on or off by what the
 * controller allows. It then redraws the sprites. Hiding snaps the three panels to zero scale.
 * Sprite redraws read the current game's inventory and look up item definitions by id.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.items;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class UIItemsDisplayController : MonoBehaviour
    {
        [Header("Talismans")]
        public Image Talisman_1;
        public Image Talisman_2;
        public Image Talisman_3;

        [Header("UI")]
        public Image MagicItemSprite;
        public Image SecondaryWeaponSprite;
        public TextMeshProUGUI MagicItemCharges;

        public GameObject SecondaryWeaponGameobject;
        public GameObject MagicItemWeaponGameobject;
        public GameObject TalismansGameobject;
        public GameObject CurrentItemsGameobject;
        public GameObject MagicItemsDisabledIndicator;
        public RectTransform TalismansMobileAnchor;

        private const string UniqueName = "items_display_ui_manager";
        private PlayerController playerController;
        /// <summary>
        /// Kept so the hide handler can kill a running scale tween before starting a new one on the
        /// same transform.
        /// </summary>
        private Tween secondaryWeaponTween, magicItemTween, talismansTween;

        /// <summary>
        /// Cached in fields so the same delegate instances are passed every frame instead of
        /// converting the method groups anew in each Update.
        /// </summary>
        private DorvinoBusSystem.FrameEventCallback OnHideZaldezoUI_cb;
        private DorvinoBusSystem.FrameEventCallback OnShowZaldezoUI_cb;
        private DorvinoBusSystem.FrameEventCallback UpdateItemIndicatorsSprites_cb;
        private DorvinoBusSystem.FrameEventCallback ShowItemDisplay_cb;
        private DorvinoBusSystem.FrameEventCallback MagicItemDisabled_cb;
        private DorvinoBusSystem.FrameEventCallback MagicItemEnabled_cb;

        /// <summary>
        /// Draws the sprites once before any event arrives; playerController is still null then, so
        /// the dimming steps are skipped.
        /// </summary>
        private IEnumerator Start()
        {
            UpdateItemIndicatorsSprites(null);

            OnHideZaldezoUI_cb = OnHideZaldezoUI;
            OnShowZaldezoUI_cb = OnShowZaldezoUI;
            UpdateItemIndicatorsSprites_cb = UpdateItemIndicatorsSprites;
            ShowItemDisplay_cb = ShowItemDisplay;
            MagicItemDisabled_cb = MagicItemUseDisabled;
            MagicItemEnabled_cb = MagicItemUseEnabled;
            yield break;
        }

        private void Update()
        {
            // A language change and an item update both redraw the sprites. GoToCutscene reuses
            // the hide handler, and DialogueUIWasHidden reshows the panels.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ApplicationLanguageChanged, UniqueName, UpdateItemIndicatorsSprites_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.UpdateItemsUIDisplay, UniqueName, UpdateItemIndicatorsSprites_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowZaldezoUI, UniqueName, OnShowZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideZaldezoUI, UniqueName, OnHideZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GoToCutscene, UniqueName, OnHideZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.DialogueUIWasHidden, UniqueName, ShowItemDisplay_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.MagicItemUseDisabled, UniqueName, MagicItemDisabled_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.MagicItemUseEnabled, UniqueName, MagicItemEnabled_cb);
        }

        private void OnHideZaldezoUI(DorvinoEventArgs eventArgs)
        {
            if (secondaryWeaponTween != null)
            {
                secondaryWeaponTween.Kill();
            }
            // A zero duration makes the shrink take effect immediately rather than animate.
            secondaryWeaponTween = SecondaryWeaponSprite.transform.parent.gameObject.transform.DOScale(0, 0);
            secondaryWeaponTween.SetEase(Ease.OutBack);

            if (magicItemTween != null)
            {
                magicItemTween.Kill();
            }
            magicItemTween = MagicItemSprite.transform.parent.gameObject.transform.DOScale(0, 0);
            magicItemTween.SetEase(Ease.OutBack);

            if (talismansTween != null)
            {
                talismansTween.Kill();
            }
            talismansTween = TalismansGameobject.transform.DOScale(0, 0);
            talismansTween.SetEase(Ease.OutBack);
        }

        private void MagicItemUseDisabled(DorvinoEventArgs eventArgs)
        {
            MagicItemsDisabledIndicator.SetActive(true);
        }

        private void MagicItemUseEnabled(DorvinoEventArgs eventArgs)
        {
            MagicItemsDisabledIndicator.SetActive(false);
        }

        private void ShowItemDisplay(DorvinoEventArgs eventArgs)
        {
            // EnableUI may carry a conversation argument with the player controller. When it does
            // not, and when called with null from OnShowZaldezoUI, the previously stored controller
            // is used.
            StartConversastionEventArgs args = eventArgs as StartConversastionEventArgs;
            if (args != null)
            {
                playerController = args.PlayerController;
            }

            // Each panel grows back to full scale over 0.4 seconds; the OutBack ease overshoots
            // slightly before settling.
            secondaryWeaponTween = SecondaryWeaponSprite.transform.parent.gameObject.transform.DOScale(1, 0.4f);
            secondaryWeaponTween.SetEase(Ease.OutBack);

            // magic_item
            magicItemTween = MagicItemSprite.transform.parent.gameObject.transform.DOScale(1, 0.4f);
            magicItemTween.SetEase(Ease.OutBack);

            // talismans
            talismansTween = TalismansGameobject.transform.DOScale(1, 0.4f);
            talismansTween.SetEase(Ease.OutBack);

            // The prompts receive the controller before their objects are turned on or off.
            UpdatePrompts(SecondaryWeaponGameobject, MagicItemWeaponGameobject);

            // Requires playerController to have been set by now, either by an earlier event or by
            // OnShowZaldezoUI.
            MagicItemWeaponGameobject.SetActive(playerController.CanZaldezoUseMagic);
            SecondaryWeaponGameobject.SetActive(playerController.CanZaldezoUseTools);

            // The redraw comes last so the dimming uses the controller that was just set.
            UpdateItemIndicatorsSprites(null);
        }

        private void OnShowZaldezoUI(DorvinoEventArgs eventArgs)
        {
            // Expects the ShowZaldezoUI event to carry UIRequestedEventArgs; any other argument
            // type leaves args null.
            UIRequestedEventArgs args = eventArgs as UIRequestedEventArgs;
            playerController = args.PlayerController;

            ShowItemDisplay(null);
        }

        /// <summary>
        /// Each object passed must carry a ControllerAwarePrompt component.
        /// </summary>
        private void UpdatePrompts(params GameObject[] prompts)
        {
            DorvinoDebug.Assert(playerController != null, "Player controller not found");

            foreach (GameObject p in prompts)
            {
                ControllerAwarePrompt prompt = p.GetComponent<ControllerAwarePrompt>();
                prompt.SetPlayerController(playerController);
            }
        }

        /// <summary>
        /// The image is hidden first, so an empty slot or an id with no matching item leaves it
        /// off. The index selects one of the three equipped talisman slots, 0 to 2.
        /// </summary>
        private void UpdateTalismanUI(Image uiImage, int index)
        {
            if (DorvinoGame.CurrentGame == null)
            {
                return;
            }

            uiImage.enabled = false;
            string itemId = DorvinoGame.CurrentGame.Player.Inventory.EquippedTalismans[index];
            if (string.IsNullOrEmpty(itemId))
            {
                return;
            }

            Item item = Globals.Content.Items.GetById(itemId);
            if (item != null)
            {
                uiImage.enabled = true;
                uiImage.sprite = item.UISprite;
            }
        }

        private void UpdateTalismanSprites()
        {
            UpdateTalismanUI(Talisman_1, 0);
            UpdateTalismanUI(Talisman_2, 1);
            UpdateTalismanUI(Talisman_3, 2);
        }

        /// <summary>
        /// Everything is hidden first and turned back on only for what is equipped, so with no
        /// current game all three stay hidden.
        /// </summary>
        private void UpdateWeaponsSprites()
        {
            GameObject magicItemNumberGO = MagicItemCharges.transform.parent.gameObject;
            magicItemNumberGO.SetActive(false);
            MagicItemSprite.gameObject.SetActive(false);
            SecondaryWeaponSprite.gameObject.SetActive(false);

            if (DorvinoGame.CurrentGame == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem))
            {
                Item magicItem = Globals.Content.Items.GetById(DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem);
                if (magicItem)
                {
                    magicItemNumberGO.SetActive(true);
                    MagicItemSprite.gameObject.SetActive(true);
                    MagicItemSprite.sprite = magicItem.UISprite;
                    MagicItemCharges.text = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem).ToString();
                    // Without a controller, the sprite keeps whatever colour it had before and the
                    // count stays visible.
                    if (playerController != null)
                    {
                        // Color.white * 0.5 scales alpha as well, giving a half-grey,
                        // half-transparent icon when magic is not allowed; the charge number is
                        // also hidden then.
                        float multiplier = !playerController.CanZaldezoUseMagic ? 0.5f : 1.0f;
                        MagicItemSprite.color = Color.white * multiplier;

                        magicItemNumberGO.SetActive(playerController.CanZaldezoUseMagic);
                    }
                }
            }

            // The tool is held as an item object rather than an id, so no lookup is needed.
            if (DorvinoGame.CurrentGame.Player.Inventory.EquippedTool != null)
            {
                SecondaryWeaponSprite.gameObject.SetActive(true);
                SecondaryWeaponSprite.sprite = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool.UISprite;
                if (playerController != null)
                {
                    // Same dimming as the magic item: 0.5 grey and half alpha when tools are not
                    // allowed.
                    float multiplier = !playerController.CanZaldezoUseTools ? 0.5f : 1.0f;
                    SecondaryWeaponSprite.color = Color.white * multiplier;
                }
            }
        }

        private void UpdateItemIndicatorsSprites(DorvinoEventArgs eventArgs)
        {
            UpdateTalismanSprites();
            UpdateWeaponsSprites();
        }
    }
}
