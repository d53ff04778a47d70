/*
 * On apply, reads the target's StatToBeApplied value and adds it as a flat bonus to AppliesTo. The
 * bonus goes through a stat mod keyed by RuntimeUniqueId, and removal deletes the mod by the same
 * key.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
namespace dorvino.code.game.buffs
{
    ///<summary>
    /// This buff adds the value of one stat, optionally capped, as a bonus to another stat on apply.
    ///</summary>

    [AddComponentMenu("Dorvino/Buffs/Buff - Add Stats")]
    class AddStatToStatBuff : BuffEffect
    {
        public float MaxValueToBeApplied;

        public Stat StatToBeApplied;

        public Stat AppliesTo;


        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);



            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();

            var statValue = stats[StatToBeApplied];

            // A MaxValueToBeApplied of 0 means no cap. With a stat value of 12, a cap of 8 gives a
            // bonus of 8, and a cap of 0 gives 12. The value is read once here, so later changes
            // to the source stat do not update the bonus.
            float bonusModifier = MaxValueToBeApplied != 0 ? Mathf.Min(MaxValueToBeApplied, statValue) : statValue;
            stats.AddStatMod(RuntimeUniqueId, AppliesTo, 1, bonusModifier);


        }

        public override void OnRemoved(Entity buffTarget)
        {
            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
            stats.RemoveStatMod(RuntimeUniqueId);
            base.OnRemoved(buffTarget);
        }
    }
}
