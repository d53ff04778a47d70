/*
 * Vendor that fills its slots with items chosen by tag, shows them as sprites on child preview
 * objects, and pays gold to whoever gives it an item. GetReferences must run first: it subscribes
 * to the entity's events and fills itemPreviews, which ItemsGenerated, UpdateItemPreviews and
 * OnUserBoughtItem index. GenerateItemsForSale picks one item per slot from the slot's category
 * tags combined with each vendor tag, falling back to the vendor tags alone, then refreshes the
 * previews. A purchase hides that slot's preview, gifts the item from the preview position, marks
 * the slot sold with a null id and posts price and trade-animation events.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.items;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    internal class ItemsVendor : Vendor
    {
        GameObject[] itemPreviews;
        public TagList[] categories;
        public bool hasItemPreviews = true;

        public override void GetReferences()
        {
            base.GetReferences();
            Entity vendorEntity = GetComponent<Entity>();
            vendorEntity.RegisterForEvents(OnMerchantEvent);
            // The array always has NrItems entries, but it is only filled when hasItemPreviews is
            // set.
            itemPreviews = new GameObject[vendorData.NrItems];
            if(hasItemPreviews)
            {
                for(int i = 0; i < vendorData.NrItems; ++i)
                {
                    // Children named item_preview_0 up to item_preview_{NrItems-1} must exist;
                    // Find returns null for a missing one and reading gameObject then throws.
                    itemPreviews[i] = transform.Find("item_preview_" + i).gameObject;
                }
            }
        }

        protected override void ItemsGenerated()
        {
            base.ItemsGenerated();
            if(hasItemPreviews)
            {
                UpdateItemPreviews();
            }
        }

        void OnMerchantEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            switch(eventId)
            {
                case DorvinoEvents.ItemReceived:
                    OnItemReceived(eventArgs);
                    break;
            }
        }

        void OnItemReceived(DorvinoEventArgs eventArgs)
        {
            // The as-cast yields null if the event carries a different args type.
            ItemReceivedEventArgs itemReceivedArgs = eventArgs as ItemReceivedEventArgs;
            Item itemReceived = Globals.Content.Items.GetById(itemReceivedArgs.ItemId);
            Entity giver = Globals.Instance.EntityStore.GetEntityFromId(itemReceivedArgs.SourceEntityId);
            var stats = giver != null ? giver.GetComponent<CharacterStats>() : null;
            // Gold paid is the item value times the giver's sell multiplier, rounded up: value 10
            // with multiplier 0.35 gives 3.5, paid as 4.
            if(itemReceived != null && giver != null)
                Globals.Instance.GameActions.ChangeGold(giver, Mathf.CeilToInt(itemReceived.MonetaryValue * stats[Stat.SellPriceMultiplier]));
        }

        /// <summary>
        /// A single tag is wrapped in a TagList so both searches share one item lookup.
        /// </summary>
        protected override IEnumerable<VendorItemData> GetItemsWithTag(string tag)
        {
            return GetItemsWithTags(new TagList(tag));
        }

        IEnumerable<VendorItemData> GetItemsWithTags(TagList tags)
        {
            List<VendorItemData> dataList = new List<VendorItemData>();

            IEnumerable<Item> items = Globals.Content.Items.GetItemsWithTags(tags, null);
            foreach(Item item in items)
            {
                // Every listing is priced in kopeks at the item's MonetaryValue, with rarity fixed
                // at 1.
                var data = new VendorItemData()
                {
                    Currency = CurrencyType.Kopeks,
                    NameText = item.DisplayName,
                    DescriptionText = item.DisplayHint,
                    PriceValue = item.MonetaryValue,
                    Rarity = 1,
                    SellableId = item.Id,
                    unlocalizedName = item.name
                };
                dataList.Add(data);
            }
            return dataList;
        }

        protected override void GenerateItemsForSale()
        {
            itemsForSale = new VendorItemData[vendorData.NrItems];

            // Both lists are reused across slots and cleared at the start of each slot.
            List<VendorItemData> itemsForThisItem = new List<VendorItemData>();
            List<VendorItemData> itemsForThisTagOnly = new List<VendorItemData>();

            for(int i = 0; i < itemsForSale.Length; ++i)
            {
                itemsForThisItem.Clear();
                itemsForThisTagOnly.Clear();
                foreach(string tag in vendorData.ItemTags)
                {
                    // categories needs at least NrItems entries, since slot i reads categories[i].
                    var tagList = categories[i].Union(tag);
                    itemsForThisItem.AddRange(GetItemsWithTags(tagList));
                    itemsForThisTagOnly.AddRange(GetItemsWithTag(tag));
                }
                // A slot uses the combined-tag results only when they hold two or more items; with
                // one or none it draws from the broader tag-only list.
                if(itemsForThisItem.Count > 1)
                    itemsForSale[i] = GetRandomItem(itemsForThisItem);
                else
                    itemsForSale[i] = GetRandomItem(itemsForThisTagOnly);
            }

            ItemsGenerated();
        }

        protected override void OnUserBoughtItem(Entity playerEntity, int index)
        {
            string sellableId = itemsForSale[index].SellableId;
            Vector3 offsetPosition;
            if(hasItemPreviews)
            {
                // The preview is hidden first, and its position becomes the starting point of the
                // gift animation.
                itemPreviews[index].SetActive(false);
                offsetPosition = itemPreviews[index].transform.position;
            }
            else
            {
                offsetPosition = transform.position;

            }
            Globals.Instance.TradeAnimationsStackController.GiftItem(sellableId, offsetPosition, EntityId, playerEntity.Id, false);
            // A null SellableId marks the slot as sold.
            itemsForSale[index].SellableId = null;
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.PricesChanged, null);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartTradeStackAnimation, null);
        }

        public void UpdateItemPreviews()
        {
            for(int i = 0; i < vendorData.NrItems; ++i)
            {
                // Each slot's sprite comes from the item looked up by its SellableId; when no item
                // is found, the renderer is hidden.
                var itemSR = itemPreviews[i].GetComponent<SpriteRenderer>();
                string id = itemsForSale[i].SellableId;
                Item item = Globals.Content.Items.GetById(id);

                if(item != null)
                {
                    itemSR.sprite = item.UISprite;
                    itemSR.enabled = true;
                }
                else
                {
                    itemSR.enabled = false;
                }
            }
        }
    }
}
