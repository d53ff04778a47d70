/*
 * Graph action that finds a collision-checked point around a chosen center and writes it to
 * Result. The center is the agent, a blackboard Transform, or the agent's position recorded at
 * initialization. The search is delegated to DorvinoPhysics.GetValidTargetPointInArea with
 * MinDistance, MaxDistance and CollisionLayer, and the action fails when that search reports no
 * valid point.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Category("Dorvino")]
    [Icon("dorvino")]
    [Name("Generate Position Around")]
    public class GenerateRandomPosition : ActionTask<Transform> 
    {
        public RandomPositionCenterType CenterType;
        public float MinDistance;
        public float MaxDistance;
        public BBParameter<Transform> CenterTransform;
        [RequiredField]
        public BBParameter<LayerMask> CollisionLayer;
        [BlackboardOnly]
        public BBParameter<Vector2> Result;
        Vector2 _spawnPoint;
        protected override string info => "Generate Position Around " + CenterType;

        protected override string OnInit()
        {
            // The spawn point is captured once, when the task initializes, and only if CenterType
            // is SpawnPoint at that moment; later executions reuse it even after the agent has
            // moved.
            if (CenterType == RandomPositionCenterType.SpawnPoint)
            {
                _spawnPoint = agent.transform.position;
            }
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();
            Vector2 middlePosition;
            switch (CenterType)
            {
                case RandomPositionCenterType.Self:
                    middlePosition = agent.transform.position;
                    break;
                case RandomPositionCenterType.Transform:
                    // A null parameter or an empty value falls back to the agent's own position
                    // instead of failing.
                    middlePosition = CenterTransform != null
                                     && CenterTransform.value != null
                        ? CenterTransform.value.position
                        : agent.transform.position;
                    break;
                case RandomPositionCenterType.SpawnPoint:
                    middlePosition = _spawnPoint;
                    break;
                default:
                    middlePosition = agent.transform.position;
                    break;
            }
            Vector2 validPosition;
            if (DorvinoPhysics.GetValidTargetPointInArea(middlePosition, MinDistance, MaxDistance, 0.5f, CollisionLayer.value.value, out validPosition))
            {
                Result.value = validPosition;
                // EndAction with no argument ends the action with success.
                EndAction();
            }
            else
            {
                EndAction(false);
            }
        }

        public enum RandomPositionCenterType {
            Self, // self
            Transform, // a transform defined in NC
            SpawnPoint // Spawn point
        }
    }
}
