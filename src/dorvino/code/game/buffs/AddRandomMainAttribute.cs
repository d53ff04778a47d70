using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
namespace dorvino.code.game.buffs
{
    ///<summary>
    /// This buffs adds adds a random stat on aplly.
    /// Mainly used for shrines
    /// Logic: getcomp dorvino player, add state to a new random stat with a bonus modifier
    ///</summary>

    [AddComponentMenu("Dorvino/Buffs/Buff - Add Random Stats")]
    class AddRandomMainAttribute : BuffEffect
    {
        public int MultiplierToBeAdded;
        public int BonusToBeAdded;


        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            // The integer overload of Range excludes the upper bound, so only stats 0, 1 and 2 can
            // be picked.
            int statToAdd = UnityEngine.Random.Range(0, 3);

            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();

            if (stats)
            {
                // The mod is keyed by RuntimeUniqueId, so OnRemoved can take it back without
                // knowing which stat was picked.
                stats.AddStatMod(RuntimeUniqueId, (Stat)statToAdd, MultiplierToBeAdded, BonusToBeAdded);
            }


        }

        public override void OnRemoved(Entity buffTarget)
        {
            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
            stats.RemoveStatMod(RuntimeUniqueId);
            base.OnRemoved(buffTarget);
        }
    }
}
