/*
 * On each "Peak" animation event, spawns SpikeGO where the current target is predicted to be after
 * AnticipationTime, using the target's facing and DesiredSpeed. The spike is not registered with
 * any behaviour.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_StuhacWindcallerSpawnSpike : CombatMoveScript
    {

        public GameObject SpikeGO;
        public float AnticipationTime;

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == "Peak")
			{				
                SpikeGO.Spawn(GetFuturePlayerPos());
			} 
		}

        private Vector2 GetFuturePlayerPos()
        {
            // With no target, the spike spawns at the caster.
            if (state.CurrentTarget == null)
                return sourceEntity.transform.position;
            var md = state.CurrentTarget.GetComponent<MovementData>();
            var targetFacing = new Vector3(md.Facing.x, md.Facing.y, state.CurrentTarget.position.z);
            // Facing (0,1), speed 3 and AnticipationTime 1 put the spike 3 units above the target.
            var targetFuturePosition = state.CurrentTarget.position + targetFacing.normalized * md.DesiredSpeed.magnitude * AnticipationTime;;
            return targetFuturePosition;
        }
    }
}
