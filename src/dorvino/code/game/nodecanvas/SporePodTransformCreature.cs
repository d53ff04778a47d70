/*
 * Action task for an agent on the Enemy layer that collects entities within RadiusToCheck on
 * EnemyLayer. It keeps only those tagged wolf, bear or boar that are in line of sight. For each
 * such creature it starts the SporePodConvertToCorrupted combat move aimed at it. Agents off the
 * Enemy layer fail at once; otherwise the task succeeds after the scan, even when nothing
 * qualified.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.moves;
using dorvino.code.game.utils;

using UnityEngine;


namespace dorvino.code.game.nodecanvas
{

	[Category("Dorvino")]
    [Name("Spore Transform Creature")]
	[Icon("dorvino")]
    public class SporePodTransformCreature : ActionTask
    {
        [RequiredField]
        public float RadiusToCheck = 3.0f;
        public LayerMask EnemyLayer;
        public LayerMask LineOfSightLayer;
        public BBParameter<LayerMask> TargetLayer;

        /// <summary>
        /// A result buffer created once in OnInit and reused; it is cleared before each query so
        /// entities from an earlier run do not remain.
        /// </summary>
        private List<Entity> checkCloseSpore;

        protected override string OnInit()
        {
            if (checkCloseSpore == null)
            {
                checkCloseSpore = new List<Entity>();
            }
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            if (agent.gameObject == null || agent.gameObject.layer != LayerMask.NameToLayer("Enemy"))
            {
                EndAction(false);
                return;
            }

            checkCloseSpore.Clear();

            DorvinoPhysics.GetEntitiesInRange(agent.transform.position, RadiusToCheck, EnemyLayer, checkCloseSpore);

            foreach (var entity in checkCloseSpore)
            {

                // An entity needs at least one of the three tags to be converted; any other entity
                // is skipped.
                if (!entity.HasTag("wolf") && !entity.HasTag("bear") && !entity.HasTag("boar"))
                {
                    continue;
                }

                var hasLineOfSight = DorvinoPhysics.HasLineOfSight(agent.transform.position, entity.transform.position, LineOfSightLayer);
                if (!hasLineOfSight)
                {
                    continue;
                }



                var combatMoves = agent.gameObject.GetComponent<CombatMoves>();
                combatMoves.ExecuteCombatMove("SporePodConvertToCorrupted", "attack", TargetLayer.value, agent.transform.transform);
                var activeMove = combatMoves.ActiveCombatMove;
                // The creature is set as the target only when the move that became active is the
                // conversion move; otherwise that candidate gets no target.
                if (activeMove && activeMove.Settings.Name == "SporePodConvertToCorrupted")
                {
                    var sporeMove = activeMove.GetComponent<CM_SporePodConvert>();
                    sporeMove.TargetCreature = entity.gameObject;
                }
            }
            EndAction(true);
        }
    }

}
