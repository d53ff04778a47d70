/*
 * Drops gold and body parts when the holder parries using one chosen combat move. Every Update
 * event drains pending persistent ParryEffect events under the name uniqueName and passes each to
 * HandleParryEvent. That handler checks that the active move from the cached CombatMoves is named
 * TargetCombatMove, then rolls the gold and body-part drops at the parried target's position.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.buffs
{
    class DropGoldOnShieldParry : BuffEffect
    {
        [DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;

        private CombatMoves cm;

        [Range(0f, 1f)]
        public float GoldDropChance = 0.3f;

        [Range(0f, 1f)]
        public float BodyPartDropChance = 0.3f;

        private string uniqueName = "DropGoldOnShieldParry";

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            cm = buffTarget.GetComponent<CombatMoves>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);

            if(eventId == BuffEvent.Update)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ParryEffect, uniqueName, HandleParryEvent);
            }
        }

        private void HandleParryEvent(DorvinoEventArgs eventArgs)
        {
            // The move is read when the queued event is handled on Update, not at the moment the
            // parry happened.
            if (cm && cm.ActiveCombatMove != null && cm.ActiveCombatMove.Settings.Name == TargetCombatMove)
            {
                ParryEffectArgs parryEventArgs = eventArgs as ParryEffectArgs;

                // The two rolls are separate, so one parry can spawn both pickups, either one, or
                // neither.
                if (MathHelpers.Chance01(GoldDropChance))
                {
                    Globals.Instance.GameActions.SpawnItem(Strings.PickUps.GoldPickUp, parryEventArgs.Target.transform.position, "drop");
                }

                if (MathHelpers.Chance01(BodyPartDropChance))
                {
                    Globals.Instance.GameActions.SpawnItem(Strings.PickUps.BodyPartPickUp_1, parryEventArgs.Target.transform.position, "drop");
                }
            }
        }
    }
}
