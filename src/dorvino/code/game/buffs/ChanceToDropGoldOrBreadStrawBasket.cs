/*
 * Rewards the buff target when the player's "righteous" reputation changes. OnApply stores the
 * target and builds the callback. Each Update event drains pending ReputationChanged events from
 * the persistent-event queue under a fixed key, and the callback rolls for gold and for bread.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Drop gold on hit")]
    class ChanceToDropGoldOrBreadStrawBasket : BuffEffect {

        /// <summary>
        /// Created once in OnApply and reused on every Update call.
        /// </summary>
        DorvinoBusSystem.FrameEventCallback HandlePersonalityEvent_cb;

        /// <summary>
        /// Both chances are percentages for Chance100 and are rolled independently. With 90 and 10,
        /// one change can give gold, bread, both or nothing.
        /// </summary>
        public float ChanceToDropGold = 90f;
        public float ChanceToDropBread = 10f;
        public int GoldDrop = 10;
        string uniqueName = "ChanceToDropGoldOrBreadStrawBasket";

        Entity buffTarget;
        public override void OnApply(Entity buffTarget, float buffDuration) {
            this.buffTarget = buffTarget;
            HandlePersonalityEvent_cb = new DorvinoBusSystem.FrameEventCallback(ReputationChanged);

            base.OnApply(buffTarget, buffDuration);
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            if (eventId == BuffEvent.Update) {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ReputationChanged, uniqueName, HandlePersonalityEvent_cb);
            }
        }
        void ReputationChanged(DorvinoEventArgs eventArgs) {
            if (eventArgs is ReputationChangedEventArgs reputationChanged) {
                // Changes to any other personality are ignored.
                if (reputationChanged.PersonalityID == "righteous") {

                    var personality = DorvinoGame.CurrentGame.Player.Reputation.GetReputationData("righteous");
                    if (MathHelpers.Chance100(ChanceToDropGold)) {
                        Globals.Instance.GameActions.ChangeGold(buffTarget, GoldDrop);
                    }
                    if (MathHelpers.Chance100(ChanceToDropBread)) {
                        Globals.Instance.GameActions.AddItem(buffTarget, "magic_bread", 0);
                    }
                }
            }
        }
    }
}
