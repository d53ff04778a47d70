/*
 * Drops gold pickups when the shield is struck by melee attacks during one chosen combat move. Two
 * event paths share the enableDrop flag. The entity's own CombatMoveStarted and CombatMoveEnded
 * events open and close the window for TargetCombatMove. Meanwhile, each Update polls global
 * IvansShieldWasHit events under uniqueName, and HandleShieldHit rolls for drops while the window
 * is open.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.buffs {
    class ShieldDropGoldOnHit : BuffEffect {
        [Range(0, 100)]
        public float DropChance = 10;

        public int DropCount = 1;

        public string GoldItemPickUp = "item_coin_pickup";

        /// <summary>
        /// Stays false outside the target move, so hits at other times drop nothing.
        /// </summary>
        bool enableDrop = false;
        Entity buffTarget;

        string uniqueName = "ShieldDropGoldOnHit";

        [DorvinoProperty( "dorvino.code.game.Strings+CombatMoveNames.Values" )]
        public string TargetCombatMove;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;
            buffTarget.RegisterForEvents(OnEntityEvents);
        }

        public override void OnRemoved(Entity buffTarget) {
            base.OnRemoved(buffTarget);

            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }

        void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs) {
            if (eventId == DorvinoEvents.CombatMoveStarted) {
                CombatMoveEventArgs args = eventArgs as CombatMoveEventArgs;
                if(args.Settings.Name == TargetCombatMove) {
                    enableDrop = true;
                }
            }
            // The ended event carries CombatMoveEndedEventArgs with the move name directly, unlike
            // the started event's Settings.Name.
            if (eventId == DorvinoEvents.CombatMoveEnded) {
                CombatMoveEndedEventArgs args = eventArgs as CombatMoveEndedEventArgs;
                if (args.Name == TargetCombatMove) {
                    enableDrop = false;
                }
            }
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            if (eventId == BuffEvent.Update) {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.IvansShieldWasHit, uniqueName, HandleShieldHit);
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }

        void HandleShieldHit(DorvinoEventArgs eventArgs) {
            IvansShieldWasHitEventArgs args = eventArgs as IvansShieldWasHitEventArgs;
            // Example: DropChance 10 gives a 10 percent roll per qualifying melee hit. On success,
            // DropCount 3 spawns three GoldItemPickUp items at the target's position, each with
            // the drop argument.
            if(args.AttackData.CombatMoveSettings.MeleeAttack && enableDrop && MathHelpers.Chance100(DropChance)) {
                for(int i = 0; i < DropCount; i++) {
                    Globals.Instance.GameActions.SpawnItem(GoldItemPickUp, buffTarget.transform.position, "drop");
                }
            }
        }
    }
}
