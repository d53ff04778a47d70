/*
 * Awards extra XP on each kill. The amount is either the flat FixedIncrement or, when
 * UseFixedIncrement is off, XPMultiplier times how much the victim's Weight stat exceeds the
 * killer's.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.gameplay;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - XP bonus when killing heavies")]
    class XPOnHeavyKill : BuffEffect
    {
        public bool UseFixedIncrement = true;
        public float FixedIncrement = 10f;
        public float XPMultiplier = 1f;

        CharacterStats state;
        CharacterStats enemyState;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch(eventId)
            {
                case BuffEvent.HasKilledOther:
                    // The killer's stats are looked up on the first kill and cached.
                    if (state == null)
                    {
                        state = buffTarget.GetComponent<CharacterStats>();
                    }

                    if (UseFixedIncrement)
                    {
                        state.AddXP(FixedIncrement);
                    }
                    else
                    {
                        enemyState = other.GetComponent<CharacterStats>();
                        // For example, victim weight 80, killer weight 50 and multiplier 1.5 give
                        // 45 XP. A victim no heavier than the killer gives nothing.
                        float deltaWeight = enemyState[Stat.Weight] - state[Stat.Weight];

                        if (deltaWeight > 0)
                        {
                            state.AddXP(deltaWeight*XPMultiplier);
                        }
                    }
                    break;

            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
