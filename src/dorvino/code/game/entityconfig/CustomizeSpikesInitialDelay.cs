/*
 * Configures a SpikesOnOffBehavior on the given object: InitialDelay becomes its TimeBeforeStart,
 * and Cooldown becomes its TimeBettwenOnOff. Objects without that behaviour are left unchanged.
 */
using UnityEngine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.entityconfig
{
    public class CustomizeSpikesInitialDelay : CustomizeEntity
    {
        public float InitialDelay;
        public float Cooldown;

        public override void Customize(GameObject obj)
        {
            base.Customize(obj);
            SpikesOnOffBehavior behaviour = obj.GetComponent<SpikesOnOffBehavior>();

            if (behaviour != null)
            {
                behaviour.TimeBeforeStart = InitialDelay;
                behaviour.TimeBettwenOnOff = Cooldown;
            }
        }
    }
}
