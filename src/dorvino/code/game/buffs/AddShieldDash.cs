using UnityEngine;

using dorvino.code.engine;

namespace dorvino.code.game.buffs
{
    ///<summary>
    /// This buffs adds shield dash.
    /// Logic: post event to enable shield dash; OnRemove post event to disable shield dash.
    ///</summary>
    
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Shield Dash")]
    class AddShieldDash : BuffEffect
    {
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            // This buff keeps no state. Shield dash is turned on and off only through these paired
            // self events.
            buffTarget.PostSelfEvent(
               DorvinoEvents.AddShieldDash,
               new AddShieldDashEventArgs
               {
                   ShieldDashEnabled = true
               }
           );

        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);

            // Posted after the base removal, so listeners switch shield dash back off.
            buffTarget.PostSelfEvent(
              DorvinoEvents.AddShieldDash,
              new AddShieldDashEventArgs
              {
                  ShieldDashEnabled = false
              }
          );
        }
    }
}
