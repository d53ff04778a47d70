/*
 * While the player does not hold objective_red_cloak, each enable starts polling two quest flags
 * once per second. Once the cloak info has been obtained but the cloak not yet given, it forces
 * the red cloak into the vendor's first slot and refreshes the previews, which ends the polling.
 * The object needs both a Vendor and an ItemsVendor component.
 */
using PixelCrushers.DialogueSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.items;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class RedCloakMerchantBehaviour : DorvinoBehaviour
    {


        private void OnEnable()
        {
            if(!DorvinoGame.CurrentGame.Player.Inventory.HasItem("objective_red_cloak",1))
            {
                StartCoroutine(FlagChecker());

            }
        }

        IEnumerator FlagChecker()
        {
            yield return new WaitForSeconds(1f);

            bool infoGot = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("onion_kingdom", "cloak") == "infogot";
            bool cloakGiven = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("onki", "eka_2") == "gave_cloak";

            if(infoGot && !cloakGiven)
            {
                var vendor = GetComponent<Vendor>();

                vendor.ForceSpecificFirstItem("objective_red_cloak");

                var itemVendor = GetComponent<ItemsVendor>();
                itemVendor.UpdateItemPreviews();

            }
            else
            {
                // Polling continues by starting a fresh coroutine each second until the condition
                // holds.
                StartCoroutine(FlagChecker());
            }
        }
    }
}
