/*
 * When the configured animation event fires, gives the caster a copy of BuffToApply. Its lifetime
 * grows with the player's aggressive reputation and by a fixed amount when the booze-effect perk
 * is owned, clamped between BaseLifetime and MaxLifetime. Other events are ignored.
 */
using UnityEngine;
using dorvino.code.game.buffs;
using static dorvino.code.game.Strings;
using dorvino.code.game.utils;
using dorvino.code.game.user_data.data;

public class CM_ApplyAggressiveBuff : dorvino.code.game.combat.datatypes.CombatMoveScript
{
    public Buff BuffToApply;
    [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
    public string AnimationEvent;

    // Times
    public float BaseLifetime = 5;
    public float IncrementPerAggressive = 1;
    public float MaxLifetime = 15;

    public bool ApplyBoozeEffect = false;
    public float BoozeAdditionalDuration = 5;

    public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
    {
        if (eventName == AnimationEvent)
        {
            ReputationEntry reputation = DorvinoGame.CurrentGame.Player.Reputation.GetReputationData("aggressive");
            float extraTime = reputation.Value * IncrementPerAggressive;

            float boozeExtraTime = DorvinoGame.CurrentGame.Player.Charms.HasPerk("personality_neutral_booze_effect_longer") ? BoozeAdditionalDuration : 0;
            // Example with the defaults: reputation 4 and no perk gives 5 + 4 + 0 = 9 seconds,
            // while reputation 20 gives 25, clamped to 15. The lower bound keeps a negative
            // reputation from dropping the lifetime below BaseLifetime.
            float finalTime = Mathf.Clamp(BaseLifetime + extraTime + boozeExtraTime, BaseLifetime, MaxLifetime);

            var buffHolder = sourceEntity.GetComponent<BuffHolder>();
            buffHolder.AddAndCustomizeBuff((BuffToApply), (buff) =>
            {
                var aggressiveBuffData = buff.GetComponent<Buff>();
                buff.Lifetime = finalTime;

            });
        }
    }


}
