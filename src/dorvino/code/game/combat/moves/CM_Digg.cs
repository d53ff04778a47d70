/*
 * On the configured animation event, tells the assigned TargetEntity that its treasure was dug by
 * posting a TresureDigged self event.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.moves {
    class CM_Digg : CombatMoveScript {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string TrackedAnimationEvent;
        
        /// <summary>
        /// Hidden from the inspector, so it stays null unless code assigns it, and in that case the
        /// event does nothing.
        /// </summary>
        [HideInInspector]
        public Entity TargetEntity;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam) {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (eventName != TrackedAnimationEvent) {
                return;
            }

            if (TargetEntity) {
                TargetEntity.PostSelfEvent(DorvinoEvents.TresureDigged);
            }
        }
    }
}
