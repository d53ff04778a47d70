/*
 * When the configured animation event fires from any animation, raises the caster's bad luck by
 * its MaxBadLuck value, provided the caster has CharacterStats.
 */
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects.datatypes;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.combat.moves
{
    public class CM_MaxBadLuck : CombatMoveScript
    {
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimantionEvent;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == AnimantionEvent)
            {

                this.SetBadLuckToMax();
            }
        }
        private void SetBadLuckToMax()
        {
            CharacterStats characterStats = sourceEntity.GetComponent<CharacterStats>();
            if(characterStats)
            {
                // The amount added is MaxBadLuck itself, passed with the source string
                // "Undefined".
                characterStats.IncreaseBadLuck(characterStats.MaxBadLuck, "Undefined");
            }
        }

    }
}
