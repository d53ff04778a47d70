/*
 * Lays out items of type T on a radial menu split into pages of maxItemsPerPage slots. CreateItems
 * spawns one template per slot, pads the last page with null-data slots, places each slot on a
 * circle around the parent, and records each slot's angular range. Only the active page's entries
 * are enabled. Stick and mouse input are turned into an angle, and every entry on the active page
 * is checked against it so the entry containing it is selected and the rest unselected. WheelPage
 * holds a page's entries, and WheelEntry owns a slot's angle range, selection state and highlight
 * tweens.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using DG.Tweening;

namespace dorvino.code.game.UI
{
    /// <summary>
    /// A Wheel class for UI.
    /// It operates on circular containers (normally menus).
    /// It can spawn fixed (or not) number of elements on each "page"
    /// The wheel uses a template object to spawn the entries.
    /// The pages seemlessly integrate into eachother. This class also handles user input for mouse and analog input.
    /// </summary>
    /// <typeparam name="T">The type to spawn</typeparam>
    class UIWheel<T> where T : class
    {
        /// <summary>
        /// Raised with the entry's data when an entry becomes selected; the data is null for
        /// padding slots.
        /// </summary>
        public delegate void SelectionChanged(T item = null);
        public delegate void CustomizeItem(GameObject template, T item);
        public event SelectionChanged OnSelectionChanged;

        private int maxItemsPerPage;

        private float distanceFromCenter;
        private GameObject parent;

        /// <summary>
        /// Pages are built in order, and each page holds exactly maxItemsPerPage entries because
        /// the slot count is rounded up to a multiple of it.
        /// </summary>
        private List<WheelPage<T>> pages;

        private WheelPage<T> activePage;
        private int currentPageNr;
        private WheelEntry<T> selectedItem;

        /// <summary>
        /// The raw item array as passed in, without the null padding slots.
        /// </summary>
        public T[] Items;
        // Used to calculate the angle depending on mouse movement in update
        private Vector3 totalMouseDeltas;
        private Vector3 previousMousePos;

        public float DistanceFromCenter { get { return distanceFromCenter; } }
        public WheelEntry<T> SelectedItem { get { return selectedItem; } }
        public int CurrentPage => currentPageNr;
        public int PageCount => pages.Count;

        /// <summary>
        /// Must be called before any input or paging method, because it creates the page list,
        /// resets the current page to -1 and activates page 0. equippedId may be null, in which
        /// case equipped markers are left as the template has them.
        /// </summary>
        public void CreateItems(GameObject parent, GameObject template, CustomizeItem customizeItem, float startAngle, float distanceFromCenter, int maxItemsPerPage, T equippedId, params T[] itemDefs)
        {
            this.distanceFromCenter = distanceFromCenter;
            currentPageNr = -1;

            // setup pages
            this.parent = parent;
            pages = new List<WheelPage<T>>();
            this.maxItemsPerPage = maxItemsPerPage;
            selectedItem = null;
            Items = itemDefs;

            // Rounds the item count up to whole pages, with at least one page: 7 items and 6 per
            // page give 6 + 6 = 12 slots; 0 items give 0, raised to 6.
            int totalCount = itemDefs.Length / maxItemsPerPage * maxItemsPerPage;
            if (itemDefs.Length % maxItemsPerPage != 0)
            {
                totalCount += maxItemsPerPage;
            }
            totalCount = Mathf.Max(totalCount, maxItemsPerPage);

            // Each slot covers an equal share of the circle: 6 per page gives 60 degrees.
            float entryAngle = 360f / maxItemsPerPage;

            for (int i = 0; i < totalCount; i++)
            {
                // Calculate angle & add UI Entry
                float angle = startAngle + (i % maxItemsPerPage) * entryAngle;
                float startingAngle = angle - (entryAngle / 2);
                float endingAngle = angle + (entryAngle / 2);

                GameObject spawnedItem = template.Spawn();
                DorvinoMath.RotateAndPlaceOnCircle(spawnedItem, angle, 90, distanceFromCenter);

                // Slots past the end of itemDefs receive null, so customizeItem must accept a null
                // item.
                T currentItem = (i >= itemDefs.Length) ? null : itemDefs[i];
                customizeItem(spawnedItem, currentItem);

                // adjust angle
                startingAngle += 90;
                endingAngle += 90;
                if (startingAngle > 180) { startingAngle -= 360; }
                if (endingAngle > 180) { endingAngle -= 360; }

                spawnedItem.transform.SetParent(parent.transform, false);

                T id = (i >= itemDefs.Length) ? null : itemDefs[i];
                // check if equipped and set equip visual
                if (i < itemDefs.Length && equippedId != null)
                {
                    var eq_indicator = spawnedItem.transform.Find("equipped");
                    eq_indicator.gameObject.SetActive(equippedId.Equals(id));
                }

                AddItemToPage(spawnedItem, id, startingAngle, endingAngle);
            }

            // currentPageNr is -1 at this point, so this call never returns early and always
            // enables page 0's entries, which WheelEntry creates disabled.
            SetActivePage(0);
        }

        /// <summary>
        /// Moving past either end wraps to the opposite end rather than by the full amount: from
        /// page 0 of 3, -1 goes to page 2; from page 2, +5 gives 7 and goes to page 0.
        /// </summary>
        public void IncreasePage(int amount)
        {
            int pageCount = pages.Count;
            int newPageNr = currentPageNr + amount;
            if (newPageNr < 0)
            {
                newPageNr = pages.Count - 1;
            }
            if (newPageNr >= pages.Count)
            {
                newPageNr = 0;
            }

            SetActivePage(newPageNr);
        }

        private void SetActivePage(int pageNr)
        {
            // Asking for the current page again does nothing, so its entries are not toggled.
            if (currentPageNr == pageNr)
            {
                return;
            }

            if (activePage != null)
            {
                foreach (var item in activePage.Items)
                {
                    item.EnableEntry(false);
                }
            }

            activePage = pages[pageNr];
            currentPageNr = pageNr;
            foreach (var item in activePage.Items)
            {
                item.EnableEntry(true);
            }
        }

        /// <summary>
        /// Clears all selection listeners and recycles every child of the parent, including any
        /// children that were not spawned by this wheel.
        /// </summary>
        public void DestroyAllItems()
        {
            this.OnSelectionChanged = null;
            foreach(Transform child in parent.transform)
            {
                child.Recycle();
            }
        }

        private void AddItemToPage(GameObject spawnedItem, T itemDef, float startAngle, float endAngle)
        {
            // Create page and add item to page.
            // Theoretically, we could have changed pages at start of the game and at each 6th item, but this is easier.
            if (pages.Count == 0)
            {
                pages.Add(new WheelPage<T>());
            }
            // A new page starts once the last one holds maxItemsPerPage entries, so entries fill
            // pages in spawn order.
            if (pages[pages.Count - 1].Count >= maxItemsPerPage)
            {
                pages.Add(new WheelPage<T>());
            }

            pages[pages.Count - 1].AddItem(spawnedItem, itemDef, startAngle, endAngle);
        }

        /// <summary>
        /// Used to handle the analog input of a gamepad and return the angle
        /// </summary>
        /// <param name="inputDir"></param>
        /// <returns></returns>
        public float? HandleInput(Vector2 inputDir)
        {
            inputDir = inputDir.normalized;
            float mouseAngle = Mathf.Atan2(inputDir.y, inputDir.x) * Mathf.Rad2Deg;

            foreach (var item in activePage.Items)
            {
                if (item.ContainsAngle(mouseAngle))
                {
                    SelectEntry(item);
                }
                else
                {
                    UnselectEntry(item);
                }
            }

            return mouseAngle;
        }

        public float? HandleMouseMovement()
        {
            // Mouse input
            Vector3 currentMousePos = Input.mousePosition;
            // A zero previous position means no baseline yet: the first call records the position
            // and reports no angle.
            if (previousMousePos == default(Vector3))
            {
                previousMousePos = currentMousePos;
                return null;
            }

            Vector3 mouseDeltas = currentMousePos - previousMousePos;
            // Moves with a squared length under 0.1 are ignored without updating previousMousePos,
            // so slow movement builds up against the old position until it passes the threshold.
            if (mouseDeltas.sqrMagnitude < 0.1)
            {
                return null;
            }
            totalMouseDeltas += mouseDeltas;
            // Clamping to distanceFromCenter keeps the virtual pointer inside the wheel radius, so
            // a reversal of direction changes the angle quickly instead of first having to undo a
            // long drift.
            totalMouseDeltas = Vector2.ClampMagnitude(totalMouseDeltas, distanceFromCenter);
            float mouseAngle = Mathf.Atan2(totalMouseDeltas.y, totalMouseDeltas.x) * Mathf.Rad2Deg;
            foreach (var item in activePage.Items)
            {
                if (item.ContainsAngle(mouseAngle))
                {
                    SelectEntry(item);
                }
                else
                {
                    UnselectEntry(item);
                }
            }

            previousMousePos = currentMousePos;

            return mouseAngle;
        }

        /// <summary>
        /// OnSelected returns false for an entry that is already selected, so the event fires only
        /// when an entry becomes selected, not on every frame the pointer stays inside it.
        /// </summary>
        private void SelectEntry(WheelEntry<T> item)
        {
            selectedItem = item;
            bool playSound = selectedItem.OnSelected();

            if(playSound)
            {
                OnSelectionChanged?.Invoke(item.Data);
            }
        }

        /// <summary>
        /// Searches every page, not only the active one, and updates every entry whose data equals
        /// entryData; padding slots with null data are skipped.
        /// </summary>
        public void SetEntryInteractable(T entryData, bool interactable)
        {
            foreach (WheelPage<T> page in pages)
            {
                foreach (WheelEntry<T> entry in page.Items)
                {
                    T data = entry.Data;
                    if(data != null && data.Equals(entryData))
                    {
                        entry.SetInteractable(interactable);
                    }                    
                }
            }
        }

        private void UnselectEntry(WheelEntry<T> item)
        {
            item.OnUnselected();
        }
    }

    /// <summary>
    /// An ordered list of the entries spawned for one page, in slot order.
    /// </summary>
    class WheelPage<T> where T : class
    {
        private List<WheelEntry<T>> items;

        public WheelPage()
        {
            items = new List<WheelEntry<T>>();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public List<WheelEntry<T>> Items
        {
            get { return items; }
        }

        public void AddItem(GameObject spawnedItem, T itemDef, float startAngle, float endAngle)
        {
            items.Add(new WheelEntry<T>(spawnedItem, itemDef, startAngle, endAngle));
        }
    }

    // A container to define the angle, entry, rotation and more
    class WheelEntry<T> where T : class
    {
        /// <summary>
        /// The spawned object must have a "foreground" child and, for selection and interactable
        /// changes, "active_frame", "disabled" under foreground, and "background_disabled";
        /// "foreground_background" is optional.
        /// </summary>
        private GameObject spawnedItem;
        private T itemDef;
        private float startAngle;
        private float endAngle;
        private bool selected;

        private Transform foreground;
        private Transform foregroundBackground;
        private float cachedForegroundPosY;
        private float cachedForegroundScaleX;

        private bool interactable = true;

        /// <summary>
        /// Entries start disabled until their page is activated. The foreground's starting y
        /// position and x scale are cached so selection offsets are always applied from, and
        /// restored to, those values.
        /// </summary>
        public WheelEntry(GameObject spawnedItem, T itemDef, float startAngle, float endAngle)
        {
            this.spawnedItem = spawnedItem;
            this.itemDef = itemDef;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
            selected = false;
            EnableEntry(false);

            foreground = spawnedItem.transform.Find("foreground");
            foregroundBackground = spawnedItem.transform.Find("foreground_background");
            cachedForegroundPosY = foreground.localPosition.y;
            cachedForegroundScaleX = foreground.localScale.x;
        }

        public T Data { get { return itemDef; } }
        public Quaternion Rotation { get { return spawnedItem.transform.localRotation; } }

        public bool Interactable => interactable;

        public bool ContainsAngle(float angle)
        {
            // Both bounds are shifted by +1 degree: a 60..120 slot accepts 61..121.
            float currStart = startAngle + 1, currEnd = endAngle + 1;

            // Check if in between
            if (startAngle <= endAngle)
            {
                return angle >= currStart && angle <= currEnd;
            }
            // my implementation has the issue with 180-(-180) angles, that's why we need the second condition
            else
            {
                return ((angle >= currStart && angle <= 180) || (angle >= -180 && angle <= currEnd));
            }
        }

        public bool OnSelected()
        {
            if (selected)
            {
                return false;
            }

            selected = true;
            // Padding slots and non-interactable entries are marked selected and still report a
            // change, but get no highlight, tween or sound.
            if(itemDef == null || !interactable)
            {
                return true;
            }

            EnableActiveFrame(true);
            ModifyForeground(0.20f, 30);
            DorvinoEventsHelper.PostUISoundEvent(UISfx.MenuMove);

            return true;
        }

        public void OnUnselected()
        {
            if (!selected)
            {
                return;
            }
            selected = false;

            // Zero offsets tween the foreground back to its cached position and scale.
            ModifyForeground(0, 0);
            EnableActiveFrame(false);
        }

        /// <summary>
        /// The offsets are added to the cached values, not to the current ones: with a cached y of
        /// 10 and scale of 1, selecting tweens to y 40 and uniform scale 1.2 over 0.2 s. DOScale
        /// with a single float sets all three axes to that value.
        /// </summary>
        private void ModifyForeground(float scaleOffset,
                                      float posOffsetY)
        {
            float posOffsetX = cachedForegroundPosY + posOffsetY;
            float scaleOffsetX = cachedForegroundScaleX + scaleOffset;

            ShortcutExtensions.DOLocalMoveY(foreground, posOffsetX, 0.20f);
            ShortcutExtensions.DOScale(foreground, scaleOffsetX, 0.20f);

            if (foregroundBackground)
            {
                ShortcutExtensions.DOLocalMoveY(foregroundBackground, posOffsetX, 0.20f);
                ShortcutExtensions.DOScale(foregroundBackground, scaleOffsetX, 0.20f);
            }
        }

        private void EnableActiveFrame(bool enabled)
        {
            var outlineObj = spawnedItem.transform.Find("active_frame").gameObject;
            outlineObj.SetActive(enabled);
        }

        public void EnableEntry(bool enabled)
        {
            spawnedItem.SetActive(enabled);
        }

        /// <summary>
        /// Toggles the disabled overlays under the foreground and the slot. A currently highlighted
        /// entry keeps its highlight until it is unselected.
        /// </summary>
        public void SetInteractable(bool interactable)
        {
            this.interactable = interactable;

            var disabledForeground = foreground.Find("disabled");
            disabledForeground.gameObject.SetActive(!this.interactable);

            var disabledBackground = spawnedItem.transform.Find("background_disabled");
            disabledBackground.gameObject.SetActive(!this.interactable);
        }
    }
}
