/*
 * Base for dialogue vendors that sell a random stock. Once globals load, it collects the sale
 * entries for every tag in VendorData and draws NrItems of them by Rarity weight, without reusing
 * a drawn entry. GetVendorItemsForDialogue turns the stock into three display rows with the
 * buyer's final prices. UpdatePrices copies those rows into Dialogue System Lua variables whenever
 * a PricesChanged event arrives. Because UpdatePrices reuses the last rows, it does nothing until
 * GetVendorItemsForDialogue has run once. BuyItem charges the same price and hands the rest of the
 * purchase to the subclass through OnUserBoughtItem.
 */
using PixelCrushers.DialogueSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using dorvino.code.game.user_data.states;
using dorvino.code.game.utils;
using Random = UnityEngine.Random;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    [RequireComponent(typeof(VendorData))]
    internal abstract class Vendor : DorvinoBehaviour
    {
        /// <summary>
        /// Stock drawn for this vendor; its length is always vendorData.NrItems.
        /// </summary>
        protected VendorItemData[] itemsForSale;
        /// <summary>
        /// One sale entry; Rarity is the draw weight and PriceValue is the base price before
        /// multipliers.
        /// </summary>
        public struct VendorItemData
        {
            public string SellableId;
            public int Rarity;
            public int PriceValue;
            public CurrencyType Currency;
            public string NameText;
            public string DescriptionText;
            public string unlocalizedName;

        }
        
        protected VendorData vendorData;

        /// <summary>
        /// Subclasses supply the sale entries matching one tag from VendorData.ItemTags.
        /// </summary>
        protected abstract IEnumerable<VendorItemData> GetItemsWithTag(string tag);
        
        /// <summary>
        /// One dialogue row, ready to be copied into Lua.
        /// </summary>
        public struct VendorItemDisplayData
        {
            public string DisplayText;
            public string PriceText;
            public bool CanBuy;
        }
        /// <summary>
        /// Reused across calls; stays null until GetVendorItemsForDialogue first runs.
        /// </summary>
        protected List<VendorItemDisplayData> itemsToBeDispalyed;

        /// <summary>
        /// Listener key for PricesChanged; combining name and instance ID keeps vendors with the
        /// same name apart.
        /// </summary>
        private string UniqueID;
        
        public override void GetReferences()
        {
            UniqueID = $"{name}{GetInstanceID()}";

            vendorData = GetComponent<VendorData>();
            var markable = GetComponent<MinimapIconMarker>();
            // A marker that already exists keeps its own icon; only a newly added one is set to
            // Merchant.
            if(markable == null)
            {
                markable = gameObject.AddComponent<MinimapIconMarker>();
                markable.MinimapIcon = MinimapIconType.Merchant;
            }
        }

        protected override void OnGlobalsLoaded()
        {
            base.OnGlobalsLoaded();
            // Stock is drawn once globals are loaded, because the subclass lookups read content
            // from them.
            GenerateItemsForSale();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Each frame this vendor takes its queued PricesChanged events and refreshes the dialogue
            // prices.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PricesChanged, UniqueID, OnPricesChanged);
        }

        protected void UpdatePrices()
        {
            if (itemsToBeDispalyed == null)
            {
                return;
            }

            for (int i = 0; i < itemsToBeDispalyed.Count; i++)
            {
                // Slot i becomes vendor_item_i_name, vendor_item_i_cost and vendor_item_i_enabled,
                // e.g. vendor_item_0_cost.
                DialogueLua.SetVariable($"vendor_item_{(i)}_name", itemsToBeDispalyed[i].DisplayText);
                DialogueLua.SetVariable($"vendor_item_{(i)}_cost", itemsToBeDispalyed[i].PriceText);
                DialogueLua.SetVariable($"vendor_item_{(i)}_enabled", itemsToBeDispalyed[i].CanBuy);
            }
        }

        protected virtual void GenerateItemsForSale()
        {
            itemsForSale = new VendorItemData[vendorData.NrItems];
            var eligibleItems = new List<VendorItemData>();

            foreach (string tag in vendorData.ItemTags)
            {
                var matchedItems = GetItemsWithTag(tag);
                // Entries from all tags go into one pool, in tag order.
                eligibleItems.AddRange(matchedItems);
            }
            
            for (int i = 0; i < vendorData.NrItems; i++)
            {
                var item = GetRandomItem(eligibleItems);
                itemsForSale[i] = item;
                // Removes the first entry equal to the one drawn, so it cannot be drawn again for
                // a later slot.
                eligibleItems.Remove(item);
            }

            // Subclass hook that runs after the stock array is filled.
            ItemsGenerated();
        }

        protected virtual void ItemsGenerated()
        {
            
        }
        
        protected VendorItemData GetRandomItem(List<VendorItemData> eligibleItems)
        {
            // Draw weighted by Rarity, with UnityEngine.Random.Range as the random source.
            var randomItem = eligibleItems.RandomWeightedElement(x => x.Rarity, UnityEngine.Random.Range);

            return randomItem;
        }

        public virtual List<VendorItemDisplayData> GetVendorItemsForDialogue(Entity buyer)
        {
            if (itemsToBeDispalyed == null)
            {
                itemsToBeDispalyed = new List<VendorItemDisplayData>();
            }
            else
            {
                itemsToBeDispalyed.Clear();
            }
            
            // Always builds three rows, whatever NrItems is. A slot beyond the stock, or one with
            // a null SellableId, gets empty text and price and CanBuy false.
            for (var i = 0; i < 3; i++)
            {
                string displayText = string.Empty;
                string priceText = string.Empty;
                bool affordsItem = false;
                
                if (i < itemsForSale.Length)
                {
                    if (itemsForSale[i].SellableId != null)
                    {
                        var itemForSale = itemsForSale[i];

                        CharacterStats statObj = buyer.GetComponent<CharacterStats>();
                        // The factor is vendorData.MondayCharmEffect only while the world flag is
                        // "on"; otherwise it is 1.
                        float mondayCharmEffect = (DorvinoGame.CurrentGame.WorldFlags.FlagHasState("monday_charm_extra_effect", "on"))
                            ? vendorData.MondayCharmEffect
                            : 1;
                        
                        
                        // Example: PriceValue 100, factor 0.5 and multiplier 1.5 give 75; the cast
                        // truncates any fraction.
                        int priceTag = (int)(itemForSale.PriceValue * mondayCharmEffect * statObj[Stat.BuyPriceMultiplier]);

                        PlayerState player = DorvinoGame.CurrentGame.Player;
                        // Only BodyParts is checked against body parts; every other currency is
                        // checked against coins.
                        int currencyNr = itemForSale.Currency == CurrencyType.BodyParts 
                            ? player.NrOfBodyParts 
                            : player.NrOfCoins;

                        affordsItem = priceTag <= currencyNr;
                        // itemForSale is a copy of the struct, so the localized text set here is
                        // not stored back into itemsForSale.
                        itemForSale.NameText = LocalizedStrings.GetString(itemForSale.unlocalizedName + ".name");
                        itemForSale.DescriptionText = LocalizedStrings.GetString(itemForSale.unlocalizedName + ".desc");
                        displayText = $"{itemForSale.NameText} ↕\n{itemForSale.DescriptionText}";
                        priceText = priceTag.ToString();
                    }
                }
                
                // Blank rows are added too, so row i always matches stock slot i and Lua slot i.
                itemsToBeDispalyed.Add(new VendorItemDisplayData
                {
                    DisplayText = displayText,
                    CanBuy = affordsItem,
                    PriceText = priceText
                });
            }

            return itemsToBeDispalyed;
        }

        public virtual void BuyItem(Entity buyer, int itemIndex)
        {
            var item = itemsForSale[itemIndex];
            CharacterStats statObj = buyer.GetComponent<CharacterStats>();
            float mondayCharmEffect = DorvinoGame.CurrentGame.WorldFlags.FlagHasState("monday_charm_extra_effect", "on") ? vendorData.MondayCharmEffect : 1;
            // The same formula as the displayed price, negated before the cast; truncation goes
            // toward zero, so -75.0 gives -75 and matches the 75 shown.
            var nrOfGouldenPiecesBought = (int)(-item.PriceValue * mondayCharmEffect * statObj[Stat.BuyPriceMultiplier]);
            
            // A currency other than these two charges nothing, but OnUserBoughtItem still runs.
            switch (item.Currency)
            {
                case CurrencyType.Kopeks:
                    Globals.Instance.GameActions.ChangeGold(buyer, nrOfGouldenPiecesBought);
                    DorvinoEventsHelper.PostEventS(DorvinoEvents.ShakeCoinsUI);
                    break;
                case CurrencyType.BodyParts:
                    Globals.Instance.GameActions.ChangeBodyParts(buyer, nrOfGouldenPiecesBought);
                    DorvinoEventsHelper.PostEventS(DorvinoEvents.ShakeCoinsUI);
                    break;
            }
            
            OnUserBoughtItem(buyer, itemIndex);
        }

        /// <summary>
        /// Subclasses hand over the bought item at the given stock index.
        /// </summary>
        protected abstract void OnUserBoughtItem(Entity playerEntity, int index);

        /// <summary>
        /// Does nothing by default; subclasses that duplicate items override it.
        /// </summary>
        public virtual void DuplicateItem(Vendor vendor, Entity buyer, string itemID, int duplicationNo)
        {
            
        }

        /// <summary>
        /// Builds the stock like GenerateItemsForSale, except that slot 0 is built directly from
        /// the item whose ID is forcedItemTag.
        /// </summary>
        public void ForceSpecificFirstItem(string forcedItemTag)
        {
            itemsForSale = new VendorItemData[vendorData.NrItems];
            var eligibleItems = new List<VendorItemData>();

            VendorItemData forcedItem;

            foreach (string tag in vendorData.ItemTags)
            {
                var matchedItems = GetItemsWithTag(tag);
                eligibleItems.AddRange(matchedItems);
            }
            
            for (int i = 0; i < vendorData.NrItems; i++)
            {
                if (i == 0)
                {
                    var forcedTag = new TagList();
                    forcedTag.AddTag(forcedItemTag);

                    // The parameter is looked up as an item ID, not as a tag.
                    var forcedItemInfo = Globals.Content.Items.GetById(forcedItemTag);
                    
                    // The forced entry is always priced in Kopeks at the item's MonetaryValue,
                    // with Rarity 1.
                    forcedItem = new VendorItemData {
                        Currency = CurrencyType.Kopeks,
                        NameText = forcedItemInfo.DisplayName,
                        DescriptionText = forcedItemInfo.DisplayHint,
                        PriceValue = forcedItemInfo.MonetaryValue,
                        Rarity = 1,
                        SellableId = forcedItemInfo.Id,
                        unlocalizedName = forcedItemInfo.name
                    };
                }
                else
                {
                    forcedItem = GetRandomItem(eligibleItems);
                }

                itemsForSale[i] = forcedItem;
                eligibleItems.Remove(forcedItem);
            }

            ItemsGenerated();
        }
        
        /// <summary>
        /// The event arguments are ignored; any PricesChanged event rewrites every Lua slot.
        /// </summary>
        private void OnPricesChanged(DorvinoEventArgs eventArgs)
        {
            UpdatePrices();
        }
    }
}
