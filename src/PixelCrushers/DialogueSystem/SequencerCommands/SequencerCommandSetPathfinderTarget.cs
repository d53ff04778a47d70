/*
 * Points the PathfinderBehaviour in subject 0's children at the object named by parameter 1 and
 * enables it. The command ends right away and does not wait for any movement. It also ends early
 * if the entity, the target or the pathfinder cannot be found.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Sets target on pathfinder behaviour of subject to named  object.
	/// </summary>
	public class SequencerCommandSetPathfinderTarget : SequencerCommandDorvinoBase
	{
		Entity subjectEntity;
		Transform targetTransform;
		public SequencerCommandSetPathfinderTarget()
		{	
			
		}

		protected override void OnStart()
		{
			SetContinueBehaviour(true, true);
			subjectEntity = GetSubject(0).GetComponent<Entity>();	
			if (subjectEntity == null)
			{
				EndCommand();
				return;
			}
			string targetName = GetParameter(1);
			// GameObject.Find searches active objects only and returns the first one with that
			// name.
			GameObject targetGameObject = GameObject.Find(targetName);
			if (targetGameObject == null)
			{
				EndCommand();
				return;
			}

			var pathfinder = subjectEntity.GetComponentInChildren<PathfinderBehaviour>();
			if (pathfinder == null)
			{	 
				DorvinoDebug.LogError("Trying to SetPathfinder Target on entity that doesn't have PathfinderBehaviour!!!");
				EndCommand();
				return;
			}

			pathfinder.PathfindingObjectTarget = targetGameObject;
			// The pathfinder is enabled after its target is assigned, so it starts out with the
			// new target.
			pathfinder.enabled = true;
			EndCommand();
			
		}
	}
}
