/*
 * Prices and performs item duplication paid in body parts. The price for 1, 3 or 5 copies is the
 * item's MonetaryValue divided by 10 with integer division, times 5, 12 or 18, raised to a fixed
 * minimum when lower. Trigger writes the same three prices to Dialogue System Lua variables, along
 * with whether the player can afford each one, so the conversation can show them. DuplicateItem
 * then charges the buyer and queues the gifted items for the trade animation.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using dorvino.code.game.items;
using dorvino.code.game.utils;
using Random = UnityEngine.Random;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    [RequireComponent(typeof(VendorData))]
    internal class DorvinoVendor : PersonalCharmsVendor, ITriggeredActor
    {
        /// <summary>
        /// Price floors for 1, 3 and 5 copies; they apply whenever the scaled value is at or below
        /// them.
        /// </summary>
        private const int COST_1_MINIMUM = 25;
        private const int COST_3_MINIMUM = 60;
        private const int COST_5_MINIMUM = 90;

        protected override CurrencyType GetVendorCurrency()
        {
            return CurrencyType.BodyParts;
        }

        public override void DuplicateItem(Vendor vendor, Entity buyer, string itemID, int count)
        {
            var item = Globals.Content.Items.GetById(itemID);
            int actualCost = 0;

            switch (count)
            {
                case 1:
                    // Example: MonetaryValue 237 gives 237/10 = 23, and 23*5 = 115, which is above
                    // 25, so the cost is 115. With value 40 you get 4*5 = 20, so the cost is the
                    // minimum 25.
                    actualCost = item.MonetaryValue / 10 * 5 <= COST_1_MINIMUM ? COST_1_MINIMUM : item.MonetaryValue / 10 * 5;
                    break;
                case 3:
                    // With value 237 this is 23*12 = 276; with 40 it is 48, so the cost is 60.
                    actualCost = item.MonetaryValue / 10 * 12 <= COST_3_MINIMUM ? COST_3_MINIMUM : item.MonetaryValue / 10 * 12;
                    break;
                case 5:
                    // With value 237 this is 23*18 = 414; with 40 it is 72, so the cost is 90.
                    actualCost = item.MonetaryValue / 10 * 18 <= COST_5_MINIMUM ? COST_5_MINIMUM : item.MonetaryValue / 10 * 18;
                    break;

            }

            // Any count other than 1, 3 or 5 leaves actualCost at 0, so nothing is deducted.
            Globals.Instance.GameActions.ChangeBodyParts(buyer, -actualCost);

            // Runs count + 1 times, so a count of 1 gifts two items and a count of 5 gifts six.
            for (int i = 0; i < (count + 1); i++)
            {
                Globals.Instance.TradeAnimationsStackController.GiftItem(item.Id, vendor.transform.position, EntityId, buyer.Id);
            }

            // Posted after all gifts are queued, so the animation starts with the full stack.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartTradeStackAnimation);
        }

        // Dynamic conversation vendor functions
        public void Trigger(params string[] parameters)
        {
            // parameters[0] is the item ID and must be present.
            string itemID = parameters[0];
            Item selectedItem = Globals.Content.Items.GetById(itemID);
            // For an unknown ID the Lua variables keep whatever values they had before.
            if (selectedItem == null) return;

            // Same formula as the count 1 case in DuplicateItem, so the shown price matches what
            // is charged.
            int tripleDuplicationCost = selectedItem.MonetaryValue / 10 * 5 <= COST_1_MINIMUM ? COST_1_MINIMUM : selectedItem.MonetaryValue / 10 * 5;
            DialogueLua.SetVariable("dorvino_copy_1_cost", tripleDuplicationCost);
            // Affordability compares against the player's current body parts and is read when
            // Trigger runs.
            DialogueLua.SetVariable("dorvino_copy_1_enabled", tripleDuplicationCost <= DorvinoGame.CurrentGame.Player.NrOfBodyParts);

            int fiveTimesDuplicationCost = selectedItem.MonetaryValue / 10 * 12 <= COST_3_MINIMUM ? COST_3_MINIMUM : selectedItem.MonetaryValue / 10 * 12;
            DialogueLua.SetVariable("dorvino_copy_3_cost", fiveTimesDuplicationCost);
            DialogueLua.SetVariable("dorvino_copy_3_enabled", fiveTimesDuplicationCost <= DorvinoGame.CurrentGame.Player.NrOfBodyParts);

            int sevenTimesDuplicationCost = selectedItem.MonetaryValue / 10 * 18 <= COST_5_MINIMUM ? COST_5_MINIMUM : selectedItem.MonetaryValue / 10 * 18;
            DialogueLua.SetVariable("dorvino_copy_5_cost", sevenTimesDuplicationCost);
            DialogueLua.SetVariable("dorvino_copy_5_enabled", sevenTimesDuplicationCost <= DorvinoGame.CurrentGame.Player.NrOfBodyParts);

            // Re-evaluates the responses on screen so the new enabled flags take effect in the
            // open conversation.
            DialogueManager.UpdateResponses();
        }
    }
}
