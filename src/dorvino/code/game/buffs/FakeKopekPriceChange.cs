/*
 * Makes the first two purchases after applying cost different amounts: the first at
 * FirstItemMultiplier, the second at SecondItemMultiplier, then normal prices. Progress lives in
 * two world flags that move from not_used to used, and each step swaps one BuyPriceMultiplier stat
 * mod for the next. CheckPriceState runs once on apply and again for every ItemBought event
 * drained on Update, and it always ends by posting PricesChanged.
 */
using UnityEngine;
using dorvino.code.game.combat;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.game.user_data;
using dorvino.code.engine.systems;

namespace dorvino.code.game.buffs
{
    internal class FakeKopekPriceChange : BuffEffect
    {
        public float FirstItemMultiplier = 0.5f;
        public float SecondItemMultiplier = 2.0f;

        public float FirstItemBonus;
        public float SecondItemBonus;

        CharacterStats stats;

        const string UniqueId = "FakeKopekPriceChange";

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            if (stats == null)
            {
                stats = buffTarget.GetComponent<CharacterStats>();
            }

            CheckPriceState();
        }

        public override void OnRemoved(Entity buffTarget)
        {
            // Both RuntimeUniqueId-prefixed keys are removed whether or not they were added, so
            // removal cleans up at any stage.
            buffTarget.GetComponent<CharacterStats>().RemoveStatMod(RuntimeUniqueId + "first_kopek");
            buffTarget.GetComponent<CharacterStats>().RemoveStatMod(RuntimeUniqueId + "second_kopek");
            base.OnRemoved(buffTarget);
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, null);

            if (eventId == BuffEvent.Update)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ItemBought, UniqueId, OnItemBought);
            }
        }

        private void OnItemBought(DorvinoEventArgs eventArgs)
        {
            CheckPriceState();
        }

        private void CheckPriceState()
        {
            // Removals come before additions so that a mod added in this same call is not stripped
            // at once. Trace: apply adds the first mod; the first purchase removes it and adds the
            // second; the second purchase removes that one and adds nothing.
            if (DorvinoGame.CurrentGame.WorldFlags.FlagHasState("fake_kopek_first_item_used", "used"))
            {
                stats.RemoveStatMod(RuntimeUniqueId + "first_kopek");
            }

            if (DorvinoGame.CurrentGame.WorldFlags.FlagHasState("fake_kopek_second_item_used", "used"))
            {
                stats.RemoveStatMod(RuntimeUniqueId + "second_kopek");
            }

            // If neither flag reads not_used, no mod is added.
            if (DorvinoGame.CurrentGame.WorldFlags.FlagHasState("fake_kopek_first_item_used", "not_used"))
            {
                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("fake_kopek_first_item_used", "used");
                stats.AddStatMod((RuntimeUniqueId + "first_kopek"), Stat.BuyPriceMultiplier, FirstItemMultiplier, FirstItemBonus);
            }
            else if (DorvinoGame.CurrentGame.WorldFlags.FlagHasState("fake_kopek_second_item_used", "not_used"))
            {
                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("fake_kopek_second_item_used", "used");
                stats.AddStatMod((RuntimeUniqueId + "second_kopek"), Stat.BuyPriceMultiplier, SecondItemMultiplier, SecondItemBonus);
            }

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.PricesChanged);
        }
    }
}
