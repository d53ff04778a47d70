/*
 * Builds a horizontal row of slots from names or name/reference pairs, highlights one selected
 * slot and moves the selection with left and right menu input. CreateAllItems with a controller
 * stores it, resets the selection, rebuilds the slots under ScrollViewContent and then snaps the
 * scroll view to the selection. After that, OnUpdate reads input every frame while a controller is
 * set and no disconnect is in progress. The items and item_refs lists are filled in step, so one
 * index gives both a slot and its reference. OnSelectionChanged fires after each rebuild and each
 * move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using DG.Tweening;
using dorvino.code.game.behaviours;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.ui {

    internal class ScrollableItemList : DorvinoBehaviour {

        public event SelectionChanged OnSelectionChanged;
        
        public int NumberOfVisibleItems;
        public GameObject ItemTemplate;
        public Sprite BackgroundSelectedSlot;
        public Sprite BackgroundUnselectedSlot;
        public GameObject ScrollViewContent;

        private ScrollRect scrollRect;
        /// <summary>
        /// Normalized horizontal position the view is pulled toward: 0 for the first item and 1 for
        /// the last.
        /// </summary>
        private float scrollTargetH = 0;
        /// <summary>
        /// Input can push this out of range for a moment; UpdateSelectionBackground clamps it, but
        /// only when there are items.
        /// </summary>
        private int selectedIndex = 0;
        private List<GameObject> items;
        /// <summary>
        /// Kept index-aligned with items: entry i is the Ref of the data that built slot i, and it
        /// is null for slots made from plain strings.
        /// </summary>
        private List<object> item_refs;

        /// <summary>
        /// Stays null until CreateAllItems runs; while it is null, no input is read.
        /// </summary>
        private PlayerController playerController;

        public int SelectedIndex {
            get {
                return selectedIndex;
            }
        }
        public GameObject SelectedItem {
            get {
                // With an empty list the index is never clamped, so the Count checks keep the
                // getter from indexing out of range.
                if (items.Count == 0 || selectedIndex >= items.Count) {
                    return null;
                }
                return items[selectedIndex];
            }
        }
        public object SelectedItemRef {
            get {
                if (item_refs.Count == 0 || selectedIndex >= item_refs.Count) {
                    return null;
                }
                return item_refs[selectedIndex];
            }
        }
        public int NrItems {get{ return items.Count; }}

        
        /// <summary>
        /// The lists and the ScrollRect are created only here, so this has to run before any items
        /// are built or read.
        /// </summary>
        public override void GetReferences() {
            base.GetReferences();

            items = new List<GameObject>();
            item_refs = new List<object>();

            scrollRect = GetComponent<ScrollRect>();
        }
        
        public delegate void SelectionChanged();
        public struct ScrollableListItem {
            public string Name;
            public object Ref;
        }
        public delegate void CustomizeItem(GameObject template, ScrollableListItem item);

        /// <summary>
        /// Wraps each string with a null Ref, so SelectedItemRef returns null for lists built this
        /// way.
        /// </summary>
        public void CreateAllItems(PlayerController controller, IEnumerable<string> itemsData, CustomizeItem customizeItemDel = null) {
            List<ScrollableListItem> converted = new List<ScrollableListItem>();
            foreach (string s in itemsData) {
                converted.Add(new ScrollableListItem() { Name = s, Ref = null });
            }
            CreateAllItems(controller,converted,customizeItemDel);
        }

        /// <summary>
        /// Reset comes first so the selection starts at item 0, and the closing unanimated scroll
        /// puts the view on that item at once.
        /// </summary>
        public void CreateAllItems(PlayerController controller, List<ScrollableListItem> itemsData, CustomizeItem customizeItemDel = null) {
            playerController = controller;
            Reset();
            CreateAllItems(itemsData, customizeItemDel);
            UpdateSelectionBackground();
            UpdateScrollRect(false);
        }
        

        /// <summary>
        /// Only returns the selection and scroll target to the start; the existing slots are left
        /// in place.
        /// </summary>
        public override void Reset() {
            scrollTargetH = 0;
            selectedIndex = 0;
        }

        public override void Initialize() {
            base.Initialize();
            
            UpdateAllSelectionIndicators();
        }
        
        public override void OnUpdate() {
            base.OnUpdate();

            if (UIControllerDisconnect.disconnectInProgress) {
                return;
            }

            // if no player, don't listen for input
            if (playerController != null) {
                HandleUserInput();
            }
        }

        private void HandleUserInput() {
            Player p = playerController.PlayerInput;
            // Each press moves one step without wrapping, so pressing left at index 0 still plays
            // the sound and raises OnSelectionChanged before the clamp returns the index to 0.
            if (p.GetButtonDown("MenuLeft")) {
                DorvinoEventsHelper.PostUISoundEvent(UISfx.MenuMove);
                selectedIndex--;
                UpdateAllSelectionIndicators();
            }
            if (p.GetButtonDown("MenuRight")) {
                DorvinoEventsHelper.PostUISoundEvent(UISfx.MenuMove);
                selectedIndex++;
                UpdateAllSelectionIndicators();
            }
            // Runs every frame, not only on a press, so the view keeps easing toward the target.
            UpdateScrollRect();
        }

        private void UpdateAllSelectionIndicators(bool animated = true) {            
            UpdateSelectionBackground();
            if (OnSelectionChanged != null) {
                OnSelectionChanged();
            }
        }
        
        private void UpdateSelectionBackground() {
            
            if (items.Count == 0) {
                return;
            }
            
            // Example: with 4 items, an index of 4 becomes 3 and -1 becomes 0.
            selectedIndex = Mathf.Clamp(selectedIndex, 0, items.Count-1);
            for (int i = 0; i < items.Count; i++) {
                // Expects every slot to have a child named background that carries an Image.
                Transform tr = items[i].transform.Find("background");
                Image img = tr.GetComponent<Image>();
                img.sprite = i == selectedIndex ? BackgroundSelectedSlot : BackgroundUnselectedSlot;
            }
        }

        private void UpdateScrollRect(bool animated = true) {

            
            // Example: 5 items with index 2 gives 2/4 = 0.5. One item or none gives 0, which
            // avoids dividing by zero.
            scrollTargetH = items.Count > 1 ? selectedIndex / (float)(items.Count-1) : 0;

            // Lerp moves the fraction t of the remaining distance toward the target; Mathf.Lerp
            // clamps t at 1, so any t of 1 or more jumps straight to the target.
            float t = DorvinoTime.GetElapsedUITime()*10;
            
            // scroll always moves towards the same point
            float prevScrollH = scrollRect.horizontalNormalizedPosition;
            scrollRect.horizontalNormalizedPosition = animated ? Mathf.Lerp(prevScrollH, scrollTargetH, t) : scrollTargetH;
        }

        private void CreateAllItems(List<ScrollableListItem> itemsData, CustomizeItem customizeItemDel = null) {

            // Both lists are cleared together so they stay index-aligned.
            items.Clear();
            item_refs.Clear();
            
            // Destroy previous
            foreach (Transform child in ScrollViewContent.transform) {
                // Unity's Destroy takes effect at the end of the frame, so the old children still
                // exist while the new ones spawn.
                GameObject.Destroy(child.gameObject);
            }
            
            RectTransform rTransform = ItemTemplate.transform as RectTransform;
            RectTransform contentTransform = ScrollViewContent.transform as RectTransform;
            RectTransform thisTransform = this.transform as RectTransform; // the actual scroll view

            // calculate padding between items
            float itemPadding = (thisTransform.rect.width - NumberOfVisibleItems * rTransform.rect.width) / (NumberOfVisibleItems - 1);
            
            // Set size of content, taking into account the number of items and the padding between them
            // always use same number of elements in the r_transform, so sliding is consistent
            int elemsInScrollRect = (itemsData.Count > NumberOfVisibleItems) ? itemsData.Count : NumberOfVisibleItems;
            // The padding spreads the space left after NumberOfVisibleItems slots over the gaps
            // between them. For example, a 1000-wide view with 3 visible slots of width 200 gives
            // (1000-600)/2 = 200. With 5 items the content is 5*200 + 4*200 = 1800 wide. With
            // fewer items it is still sized for NumberOfVisibleItems slots.
            float preferredWidth = elemsInScrollRect * rTransform.rect.width + (elemsInScrollRect - 1) * itemPadding;
            // The content is sized and offset by how much it exceeds the view width, which is
            // 1800-1000 = 800 in the example.
            contentTransform.sizeDelta = new Vector2(preferredWidth - thisTransform.rect.width,0);
            contentTransform.localPosition = new Vector2(preferredWidth - thisTransform.rect.width,0);

            // Create all items
            float leftPos = -preferredWidth/2 + rTransform.rect.width/2;
            // Slots start at the left edge of the content, measured from its centre plus half a
            // slot, and each step adds one slot width plus padding. In the example that gives
            // -800, -400, 0, 400 and 800.
            for (int i = 0; i < itemsData.Count; i++) {
                GameObject go = CreateItem(leftPos);
                // The delegate gets the spawned slot and its data so it can fill in visuals; the
                // slot joins the lists only after this.
                if (customizeItemDel != null) {
                    customizeItemDel(go, itemsData[i]);
                }
                items.Add(go);
                item_refs.Add(itemsData[i].Ref);
                
                leftPos += rTransform.rect.width + itemPadding;
            }
            
            // Fill missing slots with empty ones
            if (itemsData.Count < NumberOfVisibleItems) {
                int emptySlotCount = NumberOfVisibleItems-itemsData.Count;
                for (int i = 0; i < emptySlotCount; i++) { 
                    CreateEmptyItemSlot(leftPos);
                    leftPos += rTransform.rect.width + itemPadding;
                }
            }

            UpdateAllSelectionIndicators();
        }

        /// <summary>
        /// Hides the foreground child, so only the unselected background shows.
        /// </summary>
        private void CreateEmptyItemSlot(float xPos) {
            GameObject item = SpawnItem(xPos);

            // disable foreground
            Transform tr = item.transform.Find("foreground");
            tr.gameObject.SetActive(false);
        }
        
        private GameObject CreateItem(float xPos) {
            GameObject go = SpawnItem(xPos);
            return go;
        }

        /// <summary>
        /// The slot is parented without keeping its world position, so localPosition is set in
        /// content space with the content's own z. Its background starts unselected until
        /// UpdateSelectionBackground runs.
        /// </summary>
        private GameObject SpawnItem(float xPos) {
            GameObject go = ItemTemplate.Spawn();
            
            go.transform.SetParent(ScrollViewContent.transform,false);
            go.transform.localPosition = new Vector3() {
                x = xPos,
                y = 0,
                z = ScrollViewContent.transform.localPosition.z
            };
        
            Transform tr = go.transform.Find("background");
            Image img = tr.GetComponent<Image>();
            img.sprite = BackgroundUnselectedSlot;

            return go;
        }

    }
}
