/*
 * Drops a magic bread item from the sky when the holder's willpower ratio falls below one half, at
 * most once per dip and no more often than TimeBetweenDrops. dropWasReset re-arms only after the
 * ratio climbs back above 0.5, and timePassed becomes true once the cooldown timer has run its
 * full length, restarting after each drop.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class DropItemWhenHPLow : BuffEffect
    {
        private CharacterStats stats;
        private bool timePassed;
        private float timelapse;

        public float TimeBetweenDrops = 10f;

        private string uniqueName = "DropItemWhenHPLow";
        private bool dropWasReset = true;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            stats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);

            if (eventId == BuffEvent.Update)
            {
                if (stats && stats.WillpowerRatio > 0.5f)
                {
                    dropWasReset = true;
                }

                // A ratio of exactly 0.5 neither re-arms nor triggers. Because timePassed starts
                // false, the first drop waits at least one full TimeBetweenDrops, e.g. 10 of game
                // time after apply.
                if (stats && stats.WillpowerRatio < 0.5f && dropWasReset && timePassed)
                {
                    timePassed = false;
                    dropWasReset = false;
                    Globals.Instance.GameActions.SpawnItem("magic_bread", buffTarget.transform.position, "fall_from_sky");
                }

                if (!timePassed)
                {
                    timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);

                    if (timelapse >= TimeBetweenDrops)
                    {
                        timelapse = 0f;
                        timePassed = true;
                    }
                }
            }
        }
    }
}
