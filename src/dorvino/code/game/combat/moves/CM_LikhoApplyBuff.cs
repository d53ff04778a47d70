/*
 * Applies the configured buff to the caster itself and raises its Likho damage level whenever the
 * animation event named in AnimationEvent fires. Each matching event repeats both steps.
 */
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.buffs;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.combat.moves
{
    public class CM_LikhoApplyBuff : CombatMoveScript
    {
        
        public Buff Buff;
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent = string.Empty;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            // Only the event name is compared, so the configured event triggers this from any
            // animation.
            if (eventName == AnimationEvent)
            {
                ApplyBuff();
            }
        }
        /// <summary>
        /// Each step is skipped on its own when the caster lacks that component.
        /// </summary>
        private void ApplyBuff()
        {
            BuffHolder buffHolder = sourceEntity.GetComponent<BuffHolder>();
            if (buffHolder)
            {
                buffHolder.AddBuff(Buff);
            }

            // Increase Damagelevel
            LikhoBehaviour likhoBehaviour = sourceEntity.GetComponent<LikhoBehaviour>();
            if (likhoBehaviour)
            {
                likhoBehaviour.IncreaseDamageLevel();
            }
        }
    }
}
