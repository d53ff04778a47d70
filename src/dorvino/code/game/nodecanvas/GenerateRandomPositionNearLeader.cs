/*
 * Graph action that stores into RandomPos a random point near a leader Transform, which is looked
 * up by the blackboard name in LeaderName; a missing leader fails the action.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas
{
    [Icon("dorvino")]
    [Name("Generate a random position around leader")]
    [Category("Dorvino")]
    public class GenerateRandomPositionNearLeader : ActionTask
    {
        [BlackboardOnly] public BBParameter<Vector2> RandomPos;
        [RequiredField] public string LeaderName;

        protected override void OnExecute()
        {
            base.OnExecute();
            var leader = blackboard.GetValue<Transform>(LeaderName);
            if (leader == null)
            {
                EndAction(false);
                return;
            }
            // Two independent unit-circle samples: the first is doubled and the second subtracted,
            // so the point lies at most 3 units from the leader.
            Vector2 spawnPositionMin = (Vector2)leader.position  + (Random.insideUnitCircle * 2) - Random.insideUnitCircle;
            RandomPos.value = spawnPositionMin;
            EndAction(true);
        }
    }
}
