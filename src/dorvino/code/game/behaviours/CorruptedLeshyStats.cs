/*
 * Overrides willpower changes for the corrupted Leshy so that damage cannot skip its fight stages.
 * Before the fight and during stage 2, a hit that would drop willpower below that stage's fraction
 * of MaxWillpower stops exactly at the threshold. It then advances the fight through the
 * CorruptedLeshyBehaviour fetched in GetReferences. Losses are also softened when playerRef is
 * set.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    public class CorruptedLeshyStats : CharacterStats
    {
        private CorruptedLeshyBehaviour CorruptedLeshyBehaviour;

        public CorruptedLeshyStats():base()
        {

        }

        public override void GetReferences()
        {
            base.GetReferences();

            this.CorruptedLeshyBehaviour = GetComponent<CorruptedLeshyBehaviour>();
        }

        protected override float ChangeWillpower(float delta, bool isLethal = true, Entity attacker = null, bool godMode = false)
        {
            var previousWillpower = CurrentWillpower;

            // Applies only to losses while playerRef is set. Below 10% willpower, a loss is cut to
            // 30%. From 15% upward, a loss that would reach zero is trimmed to leave 1 point.
            // Example: at 30 of 100, a hit of 50 becomes a loss of 29.
            if (playerRef != null && delta < 0) {
                if (WillpowerRatio < 0.1f)
                {
                    delta *= 0.3f;
                }

                if (WillpowerRatio >= 0.15f && delta <= -CurrentWillpower)
                {
                    delta = -CurrentWillpower + 1;
                }
            }

            var willpowerAfterChange = CurrentWillpower + delta;

            if (this.CorruptedLeshyBehaviour.CurentLeshyStage == LeshyFightStage.NotInFight)
            {
                // Example: MaxWillpower 100 and HPTriggerForStage2 0.5 give a threshold of 50. At
                // 60 willpower, a loss of 20 would reach 40, so willpower is pinned at 50,
                // GoToLvl2 runs, and the method returns -10.
                var willpowerTrigger = this[Stat.MaxWillpower] * this.CorruptedLeshyBehaviour.HPTriggerForStage2;
                
                if (willpowerAfterChange < willpowerTrigger)
                {
                    CurrentWillpower = willpowerTrigger;
                    this.CorruptedLeshyBehaviour.GoToLvl2();
                }
                else
                {
                    CurrentWillpower += delta;
                }
            } else if (this.CorruptedLeshyBehaviour.CurentLeshyStage == LeshyFightStage.LeshyFightStage2)
            {
                var willpowerTrigger = this[Stat.MaxWillpower] * this.CorruptedLeshyBehaviour.HPTriggerForStage3;
                
                if (willpowerAfterChange < willpowerTrigger)
                {
                    CurrentWillpower = willpowerTrigger;
                    this.CorruptedLeshyBehaviour.GoToLvl3();
                }
                else
                {
                    CurrentWillpower += delta;
                }
            } else
            {
                CurrentWillpower += delta;
            }

            // Keeps willpower within 0 to MaxWillpower, whichever branch ran, before the death
            // check.
            CurrentWillpower = Mathf.Clamp(CurrentWillpower, 0, this[Stat.MaxWillpower]);

            if (CurrentWillpower <= 0)
            {
                if (godMode)
                {
                    CurrentWillpower = 1;
                }
                else
                {
                    KillMe(attacker);
                }
            }

            // Returns the change actually applied, which can differ from the requested delta
            // because of trimming, stage pinning and clamping.
            return CurrentWillpower - previousWillpower;
        }
    }
}
