/*
 * Graph action that moves the agent to a point beside FlankingTarget and succeeds once it is
 * within one unit of that point. OnExecute picks the offset from the target once, by rotating the
 * target-to-agent direction by plus or minus FlankingAngle. Each update then adds that fixed
 * offset to the target's current position and hands the result to the pathfinder, so the point
 * follows a moving target.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.nodecanvas
{
    [Name("Flank Target")]
    [Icon("dorvino")]
    [Category("Dorvino")]
    public class GenerateFlankPosition : ActionTask
    {
        [RequiredField] public BBParameter<GameObject> FlankingTarget;
        [RequiredField] public BBParameter<float> range = 10.0f;
        [RequiredField] public BBParameter<float> FlankingAngle = 60.0f;

        PathfinderBehaviour pathfindingBehaviour;
        Vector2 offsetFromTarget;

        protected override string OnInit()
        {
            pathfindingBehaviour = agent.gameObject.GetComponent<PathfinderBehaviour>();
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            if (FlankingTarget.value == null)
            {
                EndAction(false);
                return;
            }

            GetFlankingOffset();
        }

        protected override string info => "Flank " + FlankingTarget;

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // A target that disappears mid-action fails it.
            if (FlankingTarget.value == null)
            {
                EndAction(false);
                return;
            }

            Vector2 flankingPosition = FlankingTarget.value.transform.position + (Vector3)offsetFromTarget;
            pathfindingBehaviour.PathfindingTarget = flankingPosition;
            
            float distance = Vector2.Distance(flankingPosition, agent.transform.position);
            if (distance < 1.0f)
            {
                EndAction(true);
            }
        }

        private void GetFlankingOffset()
        {
            Vector2 enemyEntityPos = new Vector2(agent.transform.position.x, agent.transform.position.y) -
                                     new Vector2(FlankingTarget.value.transform.position.x,
                                         FlankingTarget.value.transform.position.y);

            // Unit vector from the target toward the agent, scaled to range; if both share a
            // position the vector is zero and the offset collapses onto the target.
            Vector2 offsetNormalized = enemyEntityPos.normalized;
            Vector2 randomOffset = offsetNormalized * range.value;
            // Picks the side at random: the rotation is either +FlankingAngle or -FlankingAngle
            // degrees.
            float randomSign = Random.Range(0f, 1f) > 0.5f ? 1 : -1;
            float rad = (randomSign * FlankingAngle.value) * Mathf.Deg2Rad;
            
            float cosRad = Mathf.Cos(rad);
            float sinRad = Mathf.Sin(rad);

            // Standard 2D rotation. For example, an agent at (10,0) with the target at the origin,
            // range 10 and angle 60 gives (5, 8.66) or (5, -8.66).
            float x = randomOffset.x * cosRad - randomOffset.y * sinRad;
            float y = randomOffset.y * cosRad + randomOffset.x * sinRad;

            offsetFromTarget = new Vector2(x, y);
        }
    }
}
