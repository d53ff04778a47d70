/*
 * Publishes the first subject Vendor's offer for the second subject's Entity as Lua variables that
 * dialogue responses can read, then refreshes the responses and stops, all within Start. Missing
 * components only log a warning and stop the command.
 */
using PixelCrushers;
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.components;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandVendorGetOffer : SequencerCommand
    {

        private Vendor vendor;
        private Entity buyer;

        public SequencerCommandVendorGetOffer()
        {
        }

        public void Start()
        {
            vendor = GetSubject(0).GetComponent<Vendor>();
            buyer = GetSubject(1).GetComponent<Entity>();

            if (vendor == null || buyer == null)
            {
                DorvinoDebug.LogWarning($"SequencerCommandOpenInventory: Invalid vendor and buyer");
                Stop();
                return;
            }

            List<Vendor.VendorItemDisplayData> vendorItems = vendor.GetVendorItemsForDialogue(buyer);

            // Each entry i writes vendor_item_i_name, vendor_item_i_cost and
            // vendor_item_i_enabled; with two items only indices 0 and 1 are set, and any higher
            // index keeps whatever value it held before.
            for (int i = 0; i < vendorItems.Count; i++)
            {
                DialogueLua.SetVariable($"vendor_item_{i}_name", vendorItems[i].DisplayText);
                DialogueLua.SetVariable($"vendor_item_{i}_cost", vendorItems[i].PriceText);
                DialogueLua.SetVariable($"vendor_item_{i}_enabled", vendorItems[i].CanBuy);
            }

            DialogueManager.UpdateResponses();

            Stop();
        }

    }

}
