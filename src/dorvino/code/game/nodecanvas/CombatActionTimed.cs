/*
 * Graph action that chases GOTarget and attacks once it is in range, within a time limit of
 * MaxAttackDuration. All the work happens in OnUpdate: each frame it checks the time limit first,
 * then either fires the combat move and succeeds or keeps pointing the pathfinder at the target.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.nodecanvas
{
    [Icon("dorvino")]
    [Name("Combat Action Timed")]
    [Category("Dorvino")]
    public class CombatActionTimed : ActionTask
    {
        /// <summary>
        /// The editor offers the move name from the values listed under Strings.CombatMoveNames.
        /// </summary>
        [ParadoxNotion.Design.PopupField("dorvino.code.game.Strings+CombatMoveNames.Values")] [RequiredField]
        public string CombatMoveName;

        [RequiredField] public LayerMask TargetMask;

        [RequiredField] public string CombatMoveAnimation;

        [BlackboardOnly] public BBParameter<float> AttackRange;

        [RequiredField] public float MaxAttackDuration;

        [BlackboardOnly] public BBParameter<GameObject> GOTarget;
        private CombatMoves combatMoves;
        private PathfinderBehaviour pathfinder;
        protected override string OnInit()
        {
            combatMoves = agent.GetComponent<CombatMoves>();
            pathfinder = agent.GetComponent<PathfinderBehaviour>();
            return base.OnInit();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Running out of time also counts as success, even if no attack was made.
            if (elapsedTime > MaxAttackDuration)
            {
                EndAction(true);
                return;
            }
            
            float distance = Vector2.Distance(agent.transform.position, GOTarget.value.transform.position);
            // The target must be strictly closer than AttackRange: with a range of 2, a distance
            // of 1.5 attacks while 2.0 keeps chasing.
            if (distance < AttackRange.value)
            {
                combatMoves.ExecuteCombatMove(CombatMoveName, CombatMoveAnimation, TargetMask.value, GOTarget.value.transform); 
                EndAction(true);
            }
            else
            {
                pathfinder.PathfindingObjectTarget = GOTarget.value;
            }
        }
    }
}
