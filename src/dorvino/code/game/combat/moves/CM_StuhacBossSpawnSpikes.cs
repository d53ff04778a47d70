/*
 * Boss move that, on each "Peak" animation event, spawns a spike where the current target is
 * predicted to be and registers it with the boss. The spike is SpikeSimple or SpikeWithSurprise
 * with even odds. The boss keeps the spike through AddSpike, and the spike gets a back-reference
 * to the boss.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_StuhacBossSpawnSpikes : CombatMoveScript
    {

        public GameObject SpikeSimple;
        public GameObject SpikeWithSurprise;
        public float AnticipationTime;

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == "Peak")
			{
                GameObject spike = UnityEngine.Random.Range(0.0f, 1.0f) < 0.5 ? SpikeSimple : SpikeWithSurprise;
                GameObject spikeInstance =  spike.Spawn(GetFuturePlayerPos());
                StuhacBossSpikeBehaviour spikeBehaviour = spikeInstance.GetComponent<StuhacBossSpikeBehaviour>();
                StuhacBossBehaviour bossBehaviour = sourceEntity.GetComponent<StuhacBossBehaviour>();

                bossBehaviour.AddSpike(spikeBehaviour.gameObject);
                spikeBehaviour.ParentBoss = bossBehaviour;
			} 
		}

        private Vector2 GetFuturePlayerPos()
        {
            // With no target, the spike falls on the boss's own position.
            if (state.CurrentTarget == null)
                return sourceEntity.transform.position;
            // With facing (1,0), speed magnitude 4 and AnticipationTime 0.5, the spike lands 2
            // units ahead of the target. Speed comes from DesiredSpeed, so a target with zero
            // desired speed gets no lead. The target's z goes into the third component before
            // normalising, so the lead is purely planar only when that z is 0.
            var md = state.CurrentTarget.GetComponent<MovementData>();
            var targetFacing = new Vector3(md.Facing.x, md.Facing.y, state.CurrentTarget.position.z);
            var targetFuturePosition = state.CurrentTarget.position + targetFacing.normalized * md.DesiredSpeed.magnitude * AnticipationTime; ;
            return targetFuturePosition;
        }
    }
}
