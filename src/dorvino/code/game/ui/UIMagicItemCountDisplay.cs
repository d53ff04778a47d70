/*
 * Shows how many of the equipped magic item the player has, as a number, a row of item icons,
 * both, or nothing, depending on ItemsCountDisplay. It redraws on start, on any frame where the
 * mode field differs from the last mode drawn, and on ShowZaldezoUI or UpdateItemsUIDisplay events
 * polled from the event bus. UpdateMagicItemDisplay first turns the number and icon containers on
 * or off by mode and count. UpdateValue then fills in the text and rebuilds the icons. Icons are
 * destroyed and recreated from a prefab on every redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.items;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui
{
    public class UIMagicItemCountDisplay : MonoBehaviour
    {
        public ItemsCountDisplay ItemsCountDisplay = ItemsCountDisplay.ItemsCountDisplayNumber;

        public GameObject CountDisplay;
        public Text CountValue;

        public RectTransform QueueStartLocationRectTransform;
        /// <summary>
        /// Horizontal spacing between icons in local units: with 30 and three icons they sit at x =
        /// 0, 30 and 60.
        /// </summary>
        public float SpriteOffset = 30;

        private const string UniqueName = "zaldezo_magic_item_count_display";
        /// <summary>
        /// Lets Update notice a change to ItemsCountDisplay made after Start and redraw for the new
        /// mode.
        /// </summary>
        private ItemsCountDisplay lastDisplayType;
        private DorvinoBusSystem.FrameEventCallback UpdateMagicItem_cb;

        private void Start()
        {
            UpdateMagicItem_cb = UpdateMagicItem;
            
            lastDisplayType = ItemsCountDisplay;
            UpdateMagicItemDisplay();
        }

        private void Update()
        {
            if (lastDisplayType != ItemsCountDisplay)
            {
                lastDisplayType = ItemsCountDisplay;
                UpdateMagicItemDisplay();
            }

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowZaldezoUI, UniqueName, UpdateMagicItem_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.UpdateItemsUIDisplay, UniqueName, UpdateMagicItem_cb);
        }

        private void UpdateMagicItem(DorvinoEventArgs eventArgs)
        {
            UpdateMagicItemDisplay();
        }

        /// <summary>
        /// The count stays 0 when nothing is equipped, and in every mode both containers are then
        /// hidden.
        /// </summary>
        public void UpdateMagicItemDisplay()
        {
            Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;
            string magicItemId = inventory.EquippedMagicItem;
            int magicItemCount = 0;
            if (magicItemId != null)
            {
                magicItemCount = inventory.GetItemCount(magicItemId);
            }

            // In number mode the icon row stays active too; UpdateValue gives it a single icon
            // through the default spriteCount of 1.
            switch (ItemsCountDisplay)
            {
                case ItemsCountDisplay.ItemsCountDisplayNumber:
                    // This is a bit ugly, but it works ¯\_(ツ)_/¯
                    QueueStartLocationRectTransform.gameObject.SetActive(magicItemCount != 0);
                    CountDisplay.SetActive(magicItemCount != 0);
                    break;
                case ItemsCountDisplay.ItemsCountDisplaySprites:
                    QueueStartLocationRectTransform.gameObject.SetActive(magicItemCount != 0);
                    CountDisplay.SetActive(false);
                    break;
                case ItemsCountDisplay.ItemsCountDisplayMixed:
                    QueueStartLocationRectTransform.gameObject.SetActive(magicItemCount != 0);
                    CountDisplay.SetActive(magicItemCount != 0);
                    break;
                case ItemsCountDisplay.ItemsCountDisplayNone:
                    CountDisplay.SetActive(false);
                    QueueStartLocationRectTransform.gameObject.SetActive(false);
                    break;
            }
            
            UpdateValue();
        }

        /// <summary>
        /// With no equipped id it returns early, so text and icons keep their old contents while
        /// their containers are already hidden.
        /// </summary>
        private void UpdateValue()
        {
            Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;
            string magicItemId = inventory.EquippedMagicItem;

            if (magicItemId == null) { return; }
            int count = inventory.GetItemCount(magicItemId);
            
            // The none mode matches no case, so nothing is refilled.
            switch (ItemsCountDisplay)
            {
                case ItemsCountDisplay.ItemsCountDisplayNumber:
                    CountValue.text = count.ToString();
                    DisplayEquipedMagicItemSprites();
                    break;
                case ItemsCountDisplay.ItemsCountDisplaySprites:
                    DisplayEquipedMagicItemSprites(count);
                    break;
                case ItemsCountDisplay.ItemsCountDisplayMixed:
                    DisplayEquipedMagicItemSprites(count);
                    CountValue.text = count.ToString();
                    break;
            }
        }

        // Reusing the same dots won't work because the hierarchy is completely different for ItemsCountDisplaySprites, so we are constantly creating new ones
        private void DisplayEquipedMagicItemSprites(int spriteCount = 1)
        {
            // Old icons are removed before new ones are added, so icons never pile up across
            // redraws.
            foreach (Transform child in QueueStartLocationRectTransform)
            {
                Destroy(child.gameObject);
            }

            if (string.IsNullOrEmpty(DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem)) { return; }

            float offset = 0;
            Item item = Globals.Content.Items.GetById(DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem);
            if (item == null) { return; }
            Sprite itemSprite = item.UISprite;

            // A count of 0 leaves the row empty; each new icon sits SpriteOffset further right
            // than the one before.
            for (int i = 0; i < spriteCount; ++i)
            {
                GameObject newImage = Instantiate(Globals.Instance.UIPrefabsLibrary.MagicItemTemplate, QueueStartLocationRectTransform);
                newImage.transform.localPosition = new Vector3(offset, 0, 0);
                newImage.transform.localScale = Vector3.one;

                // The prefab must contain a child named magic_item_thumbnail that has an Image
                // component.
                Image image = newImage.transform.Find("magic_item_thumbnail").GetComponent<Image>();
                image.sprite = itemSprite;

                offset += SpriteOffset;
            }
        }
    }
}
