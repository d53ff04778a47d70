/*
 * Tells a target entity that its ore was mined once this move ends; the animation event override
 * only forwards to the base class.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects.datatypes;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.combat.moves
{
    internal class CM_MineOre : CombatMoveScript
    {
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string TrackedAnimationEvent;

        /// <summary>
        /// Hidden from the inspector; when unset, ending the move posts nothing.
        /// </summary>
        [HideInInspector] public Entity TargetEntity;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            
            // OreMined is posted to the target itself with null arguments.
            if (TargetEntity) TargetEntity.PostSelfEvent(DorvinoEvents.OreMined, null);
        }
    }
}
