/*
 * Posts a persistent BloodSpillIntensity event carrying +BloodSpillBonus when applied and another
 * carrying -BloodSpillBonus when removed.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.engine.systems;
    using dorvino.code.game.utils;

    [AddComponentMenu("Dorvino/Buffs/Buff - Increase crit rate and blood level")]
    class IncreaseBloodLevel : BuffEffect
    {
        public int BloodSpillBonus = 2;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            BloodSpillIntensityEventArgs eventArgs = new BloodSpillIntensityEventArgs();
            eventArgs.BloodSpillIntensity = BloodSpillBonus;
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.BloodSpillIntensity, eventArgs);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);

            BloodSpillIntensityEventArgs eventArgs = new BloodSpillIntensityEventArgs();
            // Same magnitude with the sign flipped. With the default of 2 the pair posts +2 and
            // then -2, so the two cancel for a listener that adds them up.
            eventArgs.BloodSpillIntensity = -BloodSpillBonus;
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.BloodSpillIntensity, eventArgs);
        }
    }
}
