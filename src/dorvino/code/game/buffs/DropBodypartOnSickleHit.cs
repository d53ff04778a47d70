/*
 * Drops a body-part pickup when the holder hits an enemy with one chosen combat move. On each
 * HasHitOther event it checks that the struck entity is tagged enemy and that the holder's active
 * combat move, read from the CombatMoves cached on apply, is named TargetCombatMove, then rolls
 * BodyPartDropChance and spawns the pickup at the struck entity.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.buffs
{
    class DropBodypartOnSickleHit : BuffEffect
    {
        [DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;

        private CombatMoves cm;

        [Range(0f, 1f)]
        public float BodyPartDropChance = 0.3f;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            cm = buffTarget.GetComponent<CombatMoves>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);

            if(eventId == BuffEvent.HasHitOther && other && other.HasTag("enemy"))
            { 
                // A holder with no active move never matches, so hits outside any move drop
                // nothing.
                if(cm && cm.ActiveCombatMove != null && cm.ActiveCombatMove.Settings.Name == TargetCombatMove)
                {
                    if (MathHelpers.Chance01(BodyPartDropChance))               
                    {
                        Vector2 spawnPos = (other != null) ? other.transform.position : buffTarget.transform.position;
                        Globals.Instance.GameActions.SpawnItem(Strings.PickUps.BodyPartPickUp_1, spawnPos, "drop");
                    }
                }
            }
        }
    }
}
