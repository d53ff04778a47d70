/*
 * Makes the second subject's Entity buy, from the first subject's Vendor, the item at the index
 * given in the third parameter. It then refreshes the response menu so that conditions depending
 * on the purchase are evaluated again. It finishes within Start, and stops early with a warning
 * when either component is missing.
 */
using PixelCrushers;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandVendorBuyItem : SequencerCommand
    {

        private Vendor vendor;
        private Entity buyer;
        private int itemIndex;

        public SequencerCommandVendorBuyItem()
        {
        }

        public void Start()
        {
            vendor = GetSubject(0).GetComponent<Vendor>();
            buyer = GetSubject(1).GetComponent<Entity>();
            itemIndex = GetParameterAsInt(2);

            if (vendor == null || buyer == null)
            {
                DorvinoDebug.LogWarning($"SequencerCommandVendorBuyItem: Invalid vendor and buyer");
                Stop();
                return;
            }

            vendor.BuyItem(buyer, itemIndex);


            DialogueManager.UpdateResponses();
            Stop();
        }

    }

}
