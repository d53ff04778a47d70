/*
 * When the buff holder kills an entity tagged unclean, awards extra XP at the holder's position.
 * The amount is XPMultiplier times the victim's XPValue stat.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.gameplay;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - XP bonus when killing unclean")]
    class XPOnKillingUnclean : BuffEffect
    {
        public float XPMultiplier = 0.25f;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch(eventId)
            {
                case BuffEvent.HasKilledOther:

                    // A missing victim, or one without the tag, is skipped.
                    if(other != null && other.HasTag("unclean"))
                    {
                        CharacterStats otherStats = other.GetComponent<CharacterStats>();
                        if(otherStats)
                        {
                            // For example, XPValue 40 at the default multiplier 0.25 awards 10 XP;
                            // victims without CharacterStats award nothing.
                            GameActions.AwardXP(buffTarget.transform.position, otherStats[Stat.XPValue] * XPMultiplier);
                        }
                    }
                    break;

            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
