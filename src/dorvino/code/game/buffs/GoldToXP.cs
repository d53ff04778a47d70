/*
 * A buff effect whose OnApply only defers to the base class and whose OnBuffEvent does nothing.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours;
using DG.Tweening;
using dorvino.code.game.combat;
using NodeCanvas.Framework;
using Object = UnityEngine.Object;

namespace dorvino.code.game.buffs 
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Gold To XP")]
    class GoldToXP : BuffEffect
    {
        private CharacterStats stats;
        private int initialCoinsNo;
        public float XPMultiplier = 1f;
        
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
        }

        /// <summary>
        /// This override does not call base.OnBuffEvent, so the base handling of buff events never
        /// runs for this effect.
        /// </summary>
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResults = null)
        {
            
        }
    }
}
