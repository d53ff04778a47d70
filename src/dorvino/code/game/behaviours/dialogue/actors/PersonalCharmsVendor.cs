/*
 * Vendor that sells personal charms and needs a VendorData component on the same object. Listings
 * are built from every charm carrying a tag and priced in the currency returned by
 * GetVendorCurrency, which subclasses can override. A purchase adds the charm as a blessing, marks
 * the slot sold with a null id, increments the Lua counter nr_of_bought_items, and stores the
 * charm's description in last_charm_hint for dialogue.
 */
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    [RequireComponent(typeof(game.components.VendorData))]
    internal class PersonalCharmsVendor : Vendor
    {
        protected virtual CurrencyType GetVendorCurrency()
        {
            return CurrencyType.Kopeks;
        }

        protected override IEnumerable<VendorItemData> GetItemsWithTag(string tag)
        {
            List<VendorItemData> dataList = new List<VendorItemData>();

            IEnumerable<PersonalCharmDefinition> charms = Globals.Content.PersonalCharms.GetCharmsWithTag(tag);
            foreach(var charm in charms)
            {
                // Every listing uses rarity 1 and the charm's Price as its price.
                var data = new VendorItemData()
                {
                    Currency = GetVendorCurrency(),
                    NameText = charm.GetDisplayName(),
                    DescriptionText = charm.GetDescription(),
                    PriceValue = charm.Price,
                    Rarity = 1,
                    SellableId = charm.Id,
                    unlocalizedName = charm.name
                };
                dataList.Add(data);
            }
            return dataList;
        }

        protected override void OnUserBoughtItem(Entity playerEntity, int index)
        {
            // The id is saved before the slot is cleared, and both the blessing and the hint
            // lookup use the saved copy.
            string sellableId = itemsForSale[index].SellableId;
            Globals.Instance.GameActions.AddBlessing(playerEntity, sellableId);
            itemsForSale[index].SellableId = null;
            int actorNrItems = DialogueLua.GetVariable("nr_of_bought_items").asInt;
            DialogueLua.SetVariable("nr_of_bought_items", (actorNrItems + 1));

            var charm = Globals.Content.PersonalCharms.GetById(sellableId);
            if (charm != null)
            {
                DialogueLua.SetVariable("last_charm_hint", charm.GetDescription());
            }

        }
    }
}
