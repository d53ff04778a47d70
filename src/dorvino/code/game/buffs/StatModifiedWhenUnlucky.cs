/*
 * Adds a stat modifier only while the target's CharacterStats reports IsUnlucky. Each Update
 * compares IsUnlucky with the bonusAdded flag. It adds the modifier under RuntimeUniqueId when the
 * target turns unlucky and removes it when that ends, so AddStatMod and RemoveStatMod run once per
 * change rather than every frame.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Modify Stat When Unlucky")]
    class StatModifiedWhenUnlucky : BuffEffect
    {
        public Stat AppliesTo;
        public float Multiplier = 1;
        public float Bonus = 0;
        public float TargetBadLuckRatio = .5f;

        CharacterStats stats;
        /// <summary>
        /// Records whether the modifier keyed by RuntimeUniqueId is currently on the stats, which
        /// keeps each add paired with one remove.
        /// </summary>
        bool bonusAdded = false;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch(eventId)
            {
                case BuffEvent.Update:
                    // Fetched on the first Update, since this buff does not override OnApply.
                    if (stats == null)
                    {
                        stats = buffTarget.GetComponent<CharacterStats>();
                    }

                    if ( stats.IsUnlucky && !bonusAdded)
                    {
                        bonusAdded = true;
                        stats.AddStatMod(RuntimeUniqueId, AppliesTo, Multiplier, Bonus);
                    }
                    else if (!stats.IsUnlucky && bonusAdded)
                    {
                        bonusAdded = false;
                        stats.RemoveStatMod(RuntimeUniqueId);
                    }
                    break;
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            // A modifier still in place when the buff ends goes with it.
            if (bonusAdded)
            {
                bonusAdded = false;
                stats.RemoveStatMod(RuntimeUniqueId);
            }
        }
    }
}
