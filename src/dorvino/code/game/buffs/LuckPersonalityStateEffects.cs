/*
 * On apply, grants one personality buff chosen by the current player's top reputation id. It goes
 * through the target's BuffHolder, tagged with a source id unique to this instance. Ids other than
 * the four named ones fall to the neutral buff, and a slot left empty grants nothing. On removal,
 * every buff added under that source id is removed.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.gameplay;
    using dorvino.code.game.user_data.states;
    using dorvino.code.game.utils;

    [AddComponentMenu("Dorvino/Buffs/Buff - Luck Personality State Effects")]
    class LuckPersonalityStateEffects : BuffEffect
    {
        string sourceId;
        public Buff aggressiveBuff;
        public Buff selfishBuff;
        public Buff righteousBuff;
        public Buff foolishBuff;
        public Buff neutralBuff;
        BuffHolder buffHolder;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            // Built from the instance id, so RemoveBuffsFromSource removes only the buffs this
            // instance granted, even if several copies are active.
            sourceId = "LuckPersonalityStateEffects" + GetInstanceID();
            base.OnApply(buffTarget, buffDuration);
            PlayerReference playerReference = buffTarget.GetComponent<PlayerReference>();
            buffHolder = buffTarget.GetComponent<BuffHolder>();
            // Without a BuffHolder no buff is granted, and OnRemoved skips removal because
            // buffHolder stays null.
            if (buffHolder == null)
            {
                return;
            }

            // The reputation comes from the current game's player state, not from buffTarget.
            PlayerState player = DorvinoGame.CurrentGame.Player;

            string topReputation = player.Reputation.GetTopReputationId();

            switch (topReputation)
            {
                case "aggressive":
                    GivePersonalityBuff(aggressiveBuff);
                    break;
                case "selfish":
                    GivePersonalityBuff(selfishBuff);
                    break;
                case "righteous":
                    GivePersonalityBuff(righteousBuff);
                    break;
                case "foolish":
                    GivePersonalityBuff(foolishBuff);
                    break;
                default:
                    GivePersonalityBuff(neutralBuff);
                    break;
            }
        }

        void GivePersonalityBuff(Buff buff)
        {
            if (buff == null)
            {
                return;
            }

            buffHolder.AddBuff(buff, sourceId, 0);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            if (buffHolder)
            {
                buffHolder.RemoveBuffsFromSource(sourceId);
            }

            base.OnRemoved(buffTarget);
        }
    }
}
