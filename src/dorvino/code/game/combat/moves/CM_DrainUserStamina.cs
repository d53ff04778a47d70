/*
 * Empties the caster's stamina on the configured animation event.
 */
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.moves {
    public class CM_DrainUserStamina : CombatMoveScript {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam) {
            if (eventName == AnimationEvent) {
                var stats = sourceEntity.GetComponent<CharacterStats>();
                // Passing CurrentStamina spends the whole remaining amount in one call.
                stats.UseStamina(stats.CurrentStamina);
            }
        }
    }
}
