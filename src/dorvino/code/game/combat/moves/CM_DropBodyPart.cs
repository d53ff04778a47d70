/*
 * On the configured animation event, drops a body-part pickup at the caster along its facing and
 * reports the loss through a BodyPartsChanged self event.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves {
    public class CM_DropBodyPart : CombatMoveScript {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam) {
            if (eventName == AnimationEvent) {
                Globals.Instance.GameActions.SpawnItem("item_body_part_pickup", sourceEntity.transform.position, movementData.Facing, "drop");

                // The delta is relative, so each event removes exactly one body part.
                sourceEntity.PostSelfEvent(DorvinoEvents.BodyPartsChanged, new BodyPartsChangedEventArgs() {
                    BodyPartsDelta = -1
                });
            }
        }
    }
}
