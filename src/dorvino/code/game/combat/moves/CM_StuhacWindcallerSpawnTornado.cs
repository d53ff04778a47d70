/*
 * On each "Peak" animation event, spawns a tornado near the caster and registers it with
 * StuhacWindcallerBehaviour as a minion. The spawn spot is found by random sampling around the
 * caster.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_StuhacWindcallerSpawnTornado : CombatMoveScript
    {

        public GameObject TornadoGO;
        public LayerMask CollisionLayer;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == "Peak")
			{				
                var tornado =TornadoGO.Spawn(GetWeaponSpawnLocation());
                var StuhacWindcallerBehaviour = sourceEntity.GetComponent<StuhacWindcallerBehaviour>();
                StuhacWindcallerBehaviour.AddMinion(tornado);
			} 
		}

        /// <summary>
        /// Tries up to 10 candidates, each the caster's position plus
        /// DorvinoMath.RandomOnUnitCircle2(3). The first candidate with nothing on CollisionLayer
        /// within 0.5 units is used. If all ten overlap, the tornado spawns on the caster itself.
        /// </summary>
        private Vector2 GetWeaponSpawnLocation()
        {
            int tries = 0;
            while(tries < 10)
            {
                tries ++;
                Vector2 spawnCandidate = (Vector2)sourceEntity.transform.position + DorvinoMath.RandomOnUnitCircle2(3);
                var overlap = Physics2D.OverlapCircleAll(spawnCandidate, 0.5f, CollisionLayer);

                if (overlap.Length == 0)
                    return spawnCandidate;
            }
            return sourceEntity.transform.position;
        }
    }
}
