/*
 * When applied, hands a buff to everything with a BuffHolder inside a circle around the target,
 * once, with no later updates. Each collider on CollisionLayer within EffectRadius gets its own
 * roll. Each success adds BuffToApply and passes the holder's transform to Spawn for every VFX
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class AddBuffToEnemies : BuffEffect
    {
        public LayerMask CollisionLayer;
        public float EffectRadius = 5f;
        public Buff BuffToApply;
        [Range(0, 1)]
        public float BuffProbability = 1f;
        public List<GameObject> VFX;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            var hitColliders = Physics2D.OverlapCircleAll(buffTarget.transform.position, EffectRadius, CollisionLayer);
            if (hitColliders.Length > 0)
            {
                foreach (var col in hitColliders)
                {
                    var bh = col.GetComponent<BuffHolder>();
                    // The roll is per collider: BuffProbability 0.3 passes about 30% of the time
                    // and 0 never passes. An object with two colliders in range gets two rolls.
                    if (bh && Random.Range(0f, 1f) < BuffProbability)
                    {
                        bh.AddBuff(BuffToApply);

                        foreach (var fx in VFX)
                        {
                            fx.Spawn(bh.transform);
                        }
                    }
                }
            }
        }
    }
}
