/*
 * A hammer extension that records each entity the hammer hits. When the hammer is called, it adds
 * BuffToApply to every recorded entity that still exists and has a BuffHolder. The record lives in
 * the hammer's HammerExtensionsData, so it belongs to each hammer and not to this shared asset.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.damagers;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/FlyToNearestOnCall")]
    public class HE_ApplyBuffOnCall : HammerExtension
    {
        public Buff BuffToApply;
        
        private RaycastHit2D[] hits;
        
        public override void OnHammerHit(DMG_FlyingHammer hammer, Entity other, Vector2 direction)
        {
            base.OnHammerHit(hammer, other, direction);
            HammerExtensionsData extensionsData = hammer.ExtensionsData;
            extensionsData.HitEnemiesMemory.Add(other);
        }

        public override void OnHammerCall(DMG_FlyingHammer hammer)
        {
            // The bad-luck cost is paid on every call, even when no entity has been recorded.
            PayBadLuckCost(hammer);
            HammerExtensionsData extensionsData = hammer.ExtensionsData;
            foreach (Entity hitEnemy in extensionsData.HitEnemiesMemory)
            {
                // Destroyed Unity objects compare equal to null, so recorded entities destroyed
                // since the hit are skipped.
                if (hitEnemy == null)
                {
                    continue;
                }

                // Entities that cannot hold buffs are passed over without error.
                BuffHolder buffHolder = hitEnemy.GetComponent<BuffHolder>();
                if (buffHolder == null)
                {
                    continue;
                }
                
                buffHolder.AddBuff(BuffToApply);
            }
        }
    }
}
