/*
 * Each time the holder is hit, this rolls Chance percent. On success it spawns ItemId at the
 * holder's position using DropAnimation.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Spawn Item On Hit")]
    internal class SpawnItemOnHit : BuffEffect
    {
        public string ItemId;
        public string DropAnimation = "drop";
        /// <summary>
        /// A whole-number percentage passed to Chance100.
        /// </summary>
        public int Chance;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.WasHit)
            {
                if (MathHelpers.Chance100(Chance))
                {
                    // The item appears at the holder, not at the attacker.
                    Globals.Instance.GameActions.SpawnItem(ItemId, buffTarget.transform.position, DropAnimation);
                }
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
