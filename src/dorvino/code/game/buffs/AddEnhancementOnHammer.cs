/*
 * Adds an enhancement ID to the equipped hammer's forged enhancements while the buff lasts and
 * takes one copy back out on removal. Both steps read the hammer at the time they run and do
 * nothing when no hammer is equipped.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Enhancement")]
    class AddEnhancementOnHammer : BuffEffect
    {
        public string EnhancementID;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            if (DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer == null)
                return;
            DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer.Data.ForgedEnhancements.Add(EnhancementID);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            
            if (DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer == null)
                return;
            
            // Only the first matching entry is removed; the break right after Remove also stops
            // the loop before the changed list is enumerated again.
            foreach (var e in DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer.Data.ForgedEnhancements)
            {
                if (e == EnhancementID)
                {
                    DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer.Data.ForgedEnhancements.Remove(e);
                    break;
                }
            }
        }
    }
}
