/*
 * Adds gold-scaled pure damage to each primary-weapon hit. The extra damage is Multiplier times
 * the square root of the player's coin count. It may post HasKilledEnemy and can cost gold in
 * proportion to the damage.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class AddGoldToDamage : BuffEffect
    {
        public float Multiplier = 1f;
        public float LostGoldMultiplier;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResult = null)
        {
            if (eventId == BuffEvent.HasHitOther)
            {
                if (hitResult.WeaponType == WeaponType.Primary)
                {
                    // The square root keeps growth slow: 100 coins with Multiplier 2 gives 2 * 10
                    // = 20 damage.
                    var damageToApply = Multiplier * Mathf.Pow(DorvinoGame.CurrentGame.Player.NrOfCoins, 0.5f);
                    var st = other.GetComponent<CharacterStats>();

                    if (st == null)
                    {
                        return;
                    }
                    // Checked before the damage lands, so a target whose willpower is at or below
                    // the extra damage counts as a kill.
                    var lowHealth = st.CurrentWillpower <= damageToApply;
                    
                    CombatRules.DealPureDamage(other, damageToApply, debugInfo: Id);
                    if (lowHealth)
                    {
                        buffTarget.PostSelfEvent(DorvinoEvents.HasKilledEnemy, hitResult);
                    }

                    if (LostGoldMultiplier > 0f)
                    {
                        // The cost rounds up: 20 damage with LostGoldMultiplier 0.25 gives
                        // CeilToInt(5) = 5 coins lost, and 10 damage gives CeilToInt(2.5) = 3.
                        Globals.Instance.GameActions.ChangeGold(buffTarget, -Mathf.CeilToInt(damageToApply * LostGoldMultiplier));
                    }
                }
            }
            
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
