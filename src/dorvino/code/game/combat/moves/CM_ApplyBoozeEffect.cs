/*
 * On the configured animation event, adds BuffToApply to the caster. The lifetime is BaseLifetime,
 * or BaseLifetime plus BoozeEffect when the player has the booze-effect perk, which is 10 or 15
 * seconds with the defaults.
 */
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using static dorvino.code.game.Strings;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_ApplyBoozeEffect : CombatMoveScript
    {
        public Buff BuffToApply;
        // Times
        public float BaseLifetime = 10;
        public float BoozeEffect = 5;

        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimantionEvent;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (eventName == AnimantionEvent)
            {
                // The perk is checked when the event fires, not when the move starts.
                float finalTime = DorvinoGame.CurrentGame.Player.Charms.HasPerk("personality_neutral_booze_effect_longer") ? BaseLifetime + BoozeEffect : BaseLifetime;

                var buffHolder = sourceEntity.GetComponent<BuffHolder>();
                buffHolder.AddAndCustomizeBuff(BuffToApply, (buff) =>
                {
                    var buff1 = buff.GetComponent<Buff>();
                    buff.Lifetime = finalTime;

                });
            }
        }

    }
}
