/*
 * Shows a radial quick menu of favourite slots in two modes: assigning a pending weapon or magic
 * item to a slot, or equipping the item a slot holds. Update polls the event bus each frame for
 * open, close and controller-disconnect events. While the menu is shown, Update also reads button
 * releases and turns the stick or mouse direction into a hovered slot. DisplayFavourites captures
 * the player, pending item and mode from the event, fills the slots from the inventory's
 * favourites and switches input maps, and OnClose undoes these per mode. currentSlot is the shared
 * hover state that OnSelect acts on.
 */
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using dorvino.code.game.scriptableobjects;

namespace dorvino.code.game
{
    public class FavouritesScreenManager : DorvinoBehaviour
    {
        public Canvas Canvas;
        public GameObject Background;
        public GameObject CircleHighlight;

        [Header("Current Selection")]
        public Image CurrentSelectionThumbnail;
        public TextMeshProUGUI CurrentSelectionNameText;
        public GameObject ControllerIndicator;
        public GameObject CircleCenter;
        public Color FragileColorBlend;

        [Header("Slots")]
        public List<UINavigationElementFavouritesItem> Slots;

        /// <summary>
        /// Listener name passed to ProcessPersistentEvents for each bus event this screen handles.
        /// </summary>
        private const string UniqueName = nameof(FavouritesScreenManager);
        /// <summary>
        /// Callbacks are stored in fields in Start so that Update does not build a new delegate
        /// from the method group every frame.
        /// </summary>
        private DorvinoBusSystem.FrameEventCallback DisplayFavourites_cb;
        private DorvinoBusSystem.FrameEventCallback CloseFavourites_cb;
        private DorvinoBusSystem.FrameEventCallback ControllerDisconnected_cb;

        private InventoryMenuManager inventoryMenuManager;

        private PlayerController playerController;
        private UINavigationElementFavouritesItem currentSlot;
        /// <summary>
        /// Pending magic item or weapon to place in a slot in add mode; both are cleared on close.
        /// </summary>
        private InventoryData.InventoryItem magictemToBeAdded;
        private Weapon weaponToBeAdded;
        private FavoritesScreenType FavoritesScreenType;
        /// <summary>
        /// True between DisplayFavourites and OnClose, and gates all input handling in Update.
        /// </summary>
        private bool isOnScreen;
        Vector3 previousMousePos;
        Vector3 totalMouseDeltas;

        void Start()
        {
            DisplayFavourites_cb = DisplayFavourites;
            CloseFavourites_cb = CloseFavourites;
            ControllerDisconnected_cb = ControllerDisconnected;
        }

        void Destroy()
        {

        }

        private void Update()
        {
            // Bus events are polled before the visibility check, so an open event is picked up
            // while the screen is hidden.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.FavouritesMenuOpen, UniqueName, DisplayFavourites_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.FavouritesMenuClose, UniqueName, CloseFavourites_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ControllerDisconnected, UniqueName, ControllerDisconnected_cb);
            if (!isOnScreen || !playerController)
            {
                return;
            }

            // Button releases, not presses, trigger select and close.
            if (playerController.PlayerInput.GetButtonUp("QuickMenuSelect"))
            {
                OnSelect();
            }

            if (playerController.PlayerInput.GetButtonUp("BButton"))
            {
                OnClose();
            }

            // pressing the button again should close the menu if we're in the favorites screen (unequipping)
            if(this.FavoritesScreenType == FavoritesScreenType.FavoritesScreenTypeSelectItem)
            {
                if(playerController.PlayerInput.GetButtonUp("QuickMenu"))
                {
                    OnClose();
                }
            }

            // Keyboard players aim with the mouse relative to the circle centre, and any other
            // controller uses the stick axes.
            if (DorvinoInput.GetCurrentDorvinoController(playerController) != SupportedController.Keyboard)
            {
                HandleWheelRotation();
            }
            else
            {
                HandleMouseMovement();
            }
        }

        /// <summary>
        /// Closing undoes what DisplayFavourites set up for the mode. Select mode restores movement
        /// and gameplay, and add mode pushes the UI map back.
        /// </summary>
        private void OnClose()
        {
            isOnScreen = false;
            weaponToBeAdded = null;
            magictemToBeAdded = null;

            if (this.FavoritesScreenType == FavoritesScreenType.FavoritesScreenTypeSelectItem)
            {
                playerController.GetComponent<MoveBehaviour>().enabled = true;
                DorvinoGame.Director.DoGameplay(true);
                playerController.ResetDelayFrames();
            }
            else
            {
                playerController.PushRewiredMap("UI Map");
            }

            // The hovered slot is deselected, but currentSlot keeps its reference into the next
            // opening.
            if (currentSlot != null)
            {
                currentSlot.Deselected();
            }
            Canvas.gameObject.SetActive(false);
            Cursor.visible = true;

            if (inventoryMenuManager)
            {
                // Tells the inventory menu manager passed in the open event that the favourites
                // screen has closed.
                inventoryMenuManager.FavouritsMenuClosed();
            }
        }

        /// <summary>
        /// Acts on the hovered slot. With no slot hovered, for example with the aim between slots
        /// or no aim yet, nothing happens.
        /// </summary>
        private void OnSelect()
        {
            if (currentSlot == null)
            {
                return;
            }

            // In the case we're adding an item to favorites
            if (this.FavoritesScreenType == FavoritesScreenType.FavoritesScreenTypeAddItem)
            {
                // Slot order in Slots is the favourite position, so the list index is the position
                // stored in the inventory.
                int ZeroIndexPosition = Slots.IndexOf(currentSlot);
                // The target position is emptied first, and the pending item is then removed from
                // any other position, so it does not also stay in its old slot.
                DorvinoGame.CurrentGame.Player.Inventory.RemoveFavouriteItemAtIndex(ZeroIndexPosition);

                string MagicItemID = (magictemToBeAdded == null) ? null : magictemToBeAdded.ItemId;
                WeaponData weaponData = (weaponToBeAdded == null) ? null : weaponToBeAdded.Data;

                DorvinoGame.CurrentGame.Player.Inventory.RemoveFavouriteMagicItem(MagicItemID);
                DorvinoGame.CurrentGame.Player.Inventory.RemoveFavouriteWeapon(weaponData);

                DorvinoGame.CurrentGame.Player.Inventory.AddToFavouriteItems(weaponData, MagicItemID, ZeroIndexPosition);
                // Add mode closes after one assignment, while select mode stays open and only
                // refreshes the equipped markers.
                OnClose();
            }
            else if (this.FavoritesScreenType == FavoritesScreenType.FavoritesScreenTypeSelectItem)
            {
                if(currentSlot.Weapon != null)
                {
                    // A slot holding a weapon takes precedence over an item id.
                    DorvinoGame.CurrentGame.Player.Inventory.EquipWeapon(playerController.Entity, currentSlot.Weapon);
                }
                else if(currentSlot.ItemID != null)
                {
                    DorvinoGame.CurrentGame.Player.Inventory.EquipMagicItem(playerController.Entity, currentSlot.ItemID);
                }
                UpdateCellsEquipState();
            }
        }

        /// <summary>
        /// Handles the open event. Args of another type still show the screen, but they keep the
        /// player, pending item, mode and inventory manager from the previous opening.
        /// </summary>
        private void DisplayFavourites(DorvinoEventArgs args)
        {
            isOnScreen = true;

            FavouritesMenuEventArgs favouritsEventArgs = args as FavouritesMenuEventArgs;
            if (favouritsEventArgs != null)
            {
                playerController = favouritsEventArgs.PlayerController;
                weaponToBeAdded = favouritsEventArgs.WeaponToBeAdded;
                magictemToBeAdded = DorvinoGame.CurrentGame.Player.Inventory.GetInventoryItem(favouritsEventArgs.MagictemToBeAddedID);
                FavoritesScreenType = favouritsEventArgs.FavoritesScreenType;
                inventoryMenuManager = favouritsEventArgs.InventoryMenuManager;
            }
            previousMousePos = Input.mousePosition;

            CurrentSelectionNameText.text = string.Empty;
            CurrentSelectionThumbnail.enabled = false;
            // Fragile weapons are tinted with FragileColorBlend, both in this header and in the
            // slot previews.
            bool isFragileItem = (weaponToBeAdded != null) && weaponToBeAdded.Data.IsFragile();
            CurrentSelectionThumbnail.color = isFragileItem ? FragileColorBlend : Color.white;

            // When both are set, the magic item is shown here, while GetCurrentItemSprite prefers
            // the weapon for the slot previews.
            if (magictemToBeAdded != null)
            {
                var item = Globals.Content.Items.GetById(magictemToBeAdded.ItemId);

                CurrentSelectionThumbnail.enabled = true;
                CurrentSelectionThumbnail.sprite = item.UISprite;
                CurrentSelectionNameText.text = item.DisplayName;
            }
            else if (weaponToBeAdded != null)
            {
                CurrentSelectionThumbnail.enabled = true;
                CurrentSelectionThumbnail.sprite = weaponToBeAdded.UISprite;
                CurrentSelectionNameText.text = weaponToBeAdded.DisplayName;
                CurrentSelectionThumbnail.color = isFragileItem ? FragileColorBlend : Color.white;
            }

            // needs to be below the sprite set above. since we visualy override the value
            PopulateSlots();

            // The backdrop and circle highlight appear only when adding an item.
            Background.SetActive(this.FavoritesScreenType == FavoritesScreenType.FavoritesScreenTypeAddItem);
            CircleHighlight.SetActive(this.FavoritesScreenType == FavoritesScreenType.FavoritesScreenTypeAddItem);

            Canvas.gameObject.SetActive(true);
            Cursor.visible = false;
            // Switches input to the quick-menu map; OnClose later restores either gameplay or the
            // UI map.
            playerController.PushRewiredMap("Quick Menu Map");

            // In select mode the HideZaldezoUI event is posted, the pause post effect is applied
            // and movement is disabled until OnClose re-enables it.
            if (this.FavoritesScreenType == FavoritesScreenType.FavoritesScreenTypeSelectItem)
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.HideZaldezoUI, null);
                Globals.Instance.PostProcEffects.TransitionTo(PostProcType.PauseScreen);
                playerController.GetComponent<MoveBehaviour>().enabled = false;
            }
        }

        private void CloseFavourites(DorvinoEventArgs args)
        {
            OnClose();
        }

        /// <summary>
        /// Closes only if the screen is open, so a disconnect while hidden does not rerun the close
        /// steps.
        /// </summary>
        private void ControllerDisconnected(DorvinoEventArgs args)
        {
            if(isOnScreen)
            {
                OnClose();
            }
        }

        /// <summary>
        /// Rebuilds every slot from the inventory favourites and drops favourites that no longer
        /// refer to something the player owns.
        /// </summary>
        private void PopulateSlots()
        {
            foreach (UINavigationElementFavouritesItem slot in Slots)
            {
                slot.Clearcell();
                // Preview mode and the preview sprite only matter when adding; in select mode
                // GetCurrentItemSprite returns null.
                slot.isInPreviewMode = this.FavoritesScreenType == FavoritesScreenType.FavoritesScreenTypeAddItem;

                bool isFragileItem = (weaponToBeAdded != null) && weaponToBeAdded.Data.IsFragile();
                Color previewColor = isFragileItem ? FragileColorBlend : Color.white;
                // The preview is drawn at alpha 0.5, so a fragile weapon's preview is
                // FragileColorBlend at half opacity.
                slot.ItemPreview.color = new Color(previewColor.r, previewColor.g, previewColor.b, 0.5f); ;
                slot.ItemPreview.sprite = GetCurrentItemSprite();
            }

            // Stale positions are collected here and removed after the loop, so FavouriteItems is
            // not changed while it is being enumerated.
            List<int> positionsToRemove = new List<int>();
            foreach (InventoryData.FavouriteItem item in DorvinoGame.CurrentGame.Player.Inventory.FavouriteItems)
            {
                // Positions beyond the wheel are ignored but kept. With 8 slots, a favourite at
                // position 8 is skipped and not removed.
                if (item.Position > Slots.Count - 1)
                {
                    continue;
                }

                UINavigationElementFavouritesItem slot = Slots[item.Position];
                // A non-empty magic item id takes precedence over weapon data in the same entry.
                if (!string.IsNullOrEmpty(item.MagicItemID))
                {
                    int ItemCount = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(item.MagicItemID);
                    // A magic item the player has run out of, with a count of 0, is scheduled for
                    // removal instead of being shown.
                    if(ItemCount > 0)
                    {
                        var magicItem = Globals.Content.Items.GetById(item.MagicItemID);

                        slot.Foreground.enabled = true;
                        slot.Foreground.sprite = magicItem.UISprite;
                        slot.Foreground.color = Color.white;

                        slot.ItemCountText.gameObject.SetActive(true);
                        slot.ItemCountText.text = ItemCount.ToString();
                        slot.ItemID = item.MagicItemID;
                    }
                    else
                    {
                        positionsToRemove.Add(item.Position);
                    }
                }
                else if (item.WeaponData != null && item.WeaponData.WeaponId != null)
                {
                    // The weapon is looked up by its unique id, so the slot shows the owned
                    // instance. If that weapon is gone, the favourite is dropped.
                    Weapon weapon = DorvinoGame.CurrentGame.Player.Inventory.GetWeapon(item.WeaponData.UniqueId);
                    if (weapon != null)
                    {
                        slot.Foreground.enabled = true;
                        slot.Foreground.sprite = weapon.UISprite;

                        slot.Weapon = weapon;
                        slot.SetWeaponDurabilityHint(slot.Weapon.Data.IsFreshlyMade(), slot.Weapon.Data.IsFragile());
                    } 
                    else
                    {
                        positionsToRemove.Add(item.Position);
                    }
                }
            }

            // Equipped markers are set from the slots just filled, before stale favourites are
            // removed.
            UpdateCellsEquipState();

            foreach (int position in positionsToRemove)
            {
                DorvinoGame.CurrentGame.Player.Inventory.RemoveFavouriteItemAtIndex(position);
            }
        }

        private void HandleMouseMovement()
        {
            RectTransform circleCenterRect = CircleCenter.transform as RectTransform;
            // Subtracting the circle centre's position turns the cursor position into a direction
            // from the centre; any offset over 0.5 counts as aiming.
            Vector3 currentMousePos = Input.mousePosition - circleCenterRect.position;

            Vector2 inputDirection = new Vector2();
            inputDirection = currentMousePos;
            float deadZone = 0.5f;

            HandleInputDirection(inputDirection, deadZone);
        }

        private void HandleWheelRotation()
        {
            Player rewiredPlayer = playerController.PlayerInput;

            Vector2 inputDirection = new Vector2();
            inputDirection.x = rewiredPlayer.GetAxis("AxisHorizontal");
            inputDirection.y = rewiredPlayer.GetAxis("AxisVertical");

            // A stick tilt of (0.3, 0.3) has a magnitude of about 0.42 and is ignored, while (0.5,
            // 0.5), at about 0.71, is used.
            float deadZone = 0.5f;

            HandleInputDirection(inputDirection, deadZone);
        }

        private void HandleInputDirection(Vector2 inputDir, float deadZone)
        {
            // Below the dead zone nothing changes, so the last hovered slot stays selected when
            // the stick is released.
            if (inputDir.magnitude > deadZone)
            {
                float degrees = GetDegrees(inputDir.y, inputDir.x);
                DorvinoMath.RotateAndPlaceOnCircle(ControllerIndicator, degrees, 0f, 80f);

                // find the active hover cell (if any)
                for (int i = 0; i <= Slots.Count - 1; i++)
                {
                    // The first slot within JoystickPointsTowardsCell's margin wins, scanning
                    // Slots in list order.
                    if (JoystickPointsTowardsCell(inputDir, Slots[i].gameObject))
                    {
                        // don't refocus the currentSelection
                        if(currentSlot != Slots[i])
                        {
                            if (currentSlot)
                            {
                                currentSlot.Deselected();
                            }
                            currentSlot = Slots[i];
                            currentSlot.Selected();
                        }
                        return;
                    }
                }
                // Aiming past the dead zone at a gap between slots clears the hover, so select
                // then does nothing.
                if (currentSlot)
                {
                    currentSlot.Deselected();
                }
                currentSlot = null;
            }
        }

        // vec2 of the Angle from the center to the cell
        // relative to the vertical axis
        private float GetCellAngle(GameObject cell)
        {
            RectTransform rtCell = cell.transform as RectTransform;
            RectTransform rtCenter = CircleCenter.transform as RectTransform;

            // Applies the same GetDegrees convention as the stick input to the normalized
            // centre-to-cell direction.
            Vector2 heading = (rtCell.transform.position - rtCenter.transform.position).normalized;
            return GetDegrees(heading.y, heading.x);
        }

        // input x and y ( horizontal is usually the y axis,vertical is usually the x Axis )
        private float GetDegrees(float x, float y)
        {
            // returns relative to the vertical axis, and the heading always starts from up
            float degrees = (float)(Mathf.Atan2(x, y) / Mathf.PI * 180f);

            // makes it always position relative
            if (degrees < 0)
            {
                // The caller passes (y, x), so this is Atan2(y, x) in degrees, counterclockwise
                // from the right. Right (1,0) gives 0 and up (0,1) gives 90, while down (0,-1)
                // gives -90, which wraps to 270, keeping results in 0 up to 360.
                degrees += 360;
            }
            return degrees;
        }

        /// <summary>
        /// True when the aim lies within Margin degrees of the centre-to-cell direction on either
        /// side, so the default 15 gives each slot a 30-degree cone. The direction needs no
        /// normalizing because Vector2.Angle only compares directions.
        /// </summary>
        private bool JoystickPointsTowardsCell(Vector2 direction, GameObject cell, float Margin = 15f)
        {
            RectTransform rtCell = cell.transform as RectTransform;
            RectTransform rtCenter = CircleCenter.transform as RectTransform;

            Vector2 heading = (rtCell.transform.position - rtCenter.transform.position).normalized;

            return Vector2.Angle(direction, heading) <= Margin;
        }

        /// <summary>
        /// Every slot is first marked unequipped. Magic items then match by id against
        /// EquippedMagicItem, and weapons by Data equality with the equipped hammer or tool.
        /// </summary>
        private void UpdateCellsEquipState()
        {
            foreach(UINavigationElementFavouritesItem slot in Slots)
            {
                slot.UpdateEquipedState(false);
                if(slot.ItemID != null)
                {
                    slot.UpdateEquipedState(slot.ItemID == DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem);
                }
                else if(slot.Weapon != null)
                {
                    Inventory playerInventory = DorvinoGame.CurrentGame.Player.Inventory;
                    bool isEquipedHammer = (playerInventory.EquippedHammer != null) && (slot.Weapon.Data.Equals(playerInventory.EquippedHammer.Data));
                    bool isEquipedTool = (playerInventory.EquippedTool != null) && (slot.Weapon.Data.Equals(playerInventory.EquippedTool.Data));
                    slot.UpdateEquipedState(isEquipedHammer || isEquipedTool);
                }
            }
        }

        /// <summary>
        /// Returns null in select mode, so no preview is shown. In add mode a pending weapon wins
        /// over a magic item.
        /// </summary>
        private Sprite GetCurrentItemSprite()
        {
            if(this.FavoritesScreenType == FavoritesScreenType.FavoritesScreenTypeSelectItem)
            {
                return null;
            }

            if(weaponToBeAdded != null)
            {
                return weaponToBeAdded.UISprite;
            }
            else if (magictemToBeAdded != null)
            {
                Item item = Globals.Content.Items.GetById(magictemToBeAdded.ItemId);
                return item.UISprite;
            }
            return null;
        }
    }
}
