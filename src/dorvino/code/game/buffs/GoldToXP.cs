using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.audio;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.behaviours;
using dorvino.code.game.combat.weapons;
using dorvino.code.game.components.weapons;
using DG.Tweening;
using dorvino.code.game.combat;
using dorvino.code.game.datatypes;
using dorvino.code.game.gamestate;
using dorvino.code.game.pickups.weapons;
using NodeCanvas.Framework;
using dorvino.code.game.boxes;
using dorvino.code.game.containers;
using dorvino.code.game.level.saving;
using dorvino.code.game.level.triggers;
using dorvino.code.game.localization;
using dorvino.code.game.level;
using dorvino.code.game.loot;
using dorvino.code.game.ui.worldspace;
using Object = UnityEngine.Object;

namespace dorvino.code.game.buffs 
{
    /// <summary>
    /// Neither stats, initialCoinsNo nor XPMultiplier is read here. OnBuffEvent overrides the base
    /// handler with an empty body, so the base event handling never runs for this buff.
    /// </summary>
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

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResults = null)
        {
            
        }
    }
}
