/*
 * Lets enemies touch world items while the effect lasts, turning Enemy–WorldItems physics
 * collisions on at apply and off at removal, and mirroring that state in the
 * enemies_can_pickup_stuff world flag.
 */
using UnityEngine;
using dorvino.code.game.combat;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class EnemiesCanEatMoney : BuffEffect
    {
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            // Enable collisions between Enemies and World Items
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("WorldItems"), false);
            // IgnoreLayerCollision is global physics state, so this affects every enemy, not just
            // buffTarget; the flag records the same state as the text true or false.
            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("enemies_can_pickup_stuff", "true");
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            // Disable collisions when the effect is gone
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("WorldItems"), true);
            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("enemies_can_pickup_stuff", "false");
        }
    }
}
