/*
 * Moves the entity onto its current target during the ambush. When the "disappear" animation
 * reports Complete, a PositionChanged event with the target's position is posted to the source
 * entity and the animation switches to "ambush", so it reappears there.
 */
using UnityEngine;
using dorvino.code.game.components;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.combat.moves
{
    public class CM_NightingaleAmbush : CombatMoveScript
    {
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (animationName == "disappear" && eventName == "Complete")
            {
                sourceEntity.PostSelfEvent(DorvinoEvents.PositionChanged, new MovementChangedEventArgs{ Position = state.CurrentTarget.transform.position });                
                ChangeEntityAnimation("ambush");
            }
        }
    }
}
