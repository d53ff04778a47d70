/*
 * Adds growing pure damage to consecutive melee hits. Each melee HasHitOther event raises the
 * combo count and deals count × ExtraDamagePerHit as extra damage; reaching MaxComboCounts starts
 * the count over, and Update events clear it once enough game time has built up.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class ExtraDamageOnComboHit : BuffEffect
    {
        public float ForgetComboTime = 3f;
        public float MaxComboCounts = 3f;
        public float ExtraDamagePerHit = 3f;
        private int comboHitCounts = 0;
        private float timelapse = 0f;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.HasHitOther)
            {
                if (other != null)
                {
                    if (hitResults != null && hitResults.IsMelee)
                    {
                        comboHitCounts += 1;
                        // With the defaults the extra damage runs 3, 6, 9, then the count returns
                        // to 0 and the next hit deals 3 again.
                        var extraDamage = comboHitCounts * ExtraDamagePerHit;
                        CombatRules.DealPureDamage(buffTarget, other, extraDamage, default, default, false, debugInfo: gameObject.name);

                        if (comboHitCounts >= MaxComboCounts)
                        {
                            comboHitCounts = 0;
                        }
                    }
                }
            }

            if(eventId == BuffEvent.Update && comboHitCounts > 0)
            {
                // The timer advances only while a count is held and hits do not reset it, so
                // ForgetComboTime bounds accumulated time rather than the gap since the last hit.
                timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);

                if(timelapse >= ForgetComboTime)
                {
                    comboHitCounts = 0;
                    timelapse = 0f;
                }
            }
        }
    }
}
