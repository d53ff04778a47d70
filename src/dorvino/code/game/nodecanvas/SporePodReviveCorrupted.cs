/*
 * Action task that lets a spore pod on the Enemy layer revive dead corrupted creatures. The
 * SporePodBehaviour and its transform are cached in OnInit. On execute, the task starts the
 * SporePodRevive combat move for each creature in the behaviour's DeadCorruptedCreatures that is
 * non-null and in line of sight. When that move becomes active, its target creature and spawn
 * parent are set, and the creature is recorded. After the loop the recorded creature is taken out
 * of the list. The task fails only when the agent is off the Enemy layer and otherwise succeeds,
 * even if nothing was revived.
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

	[Icon("dorvino")]
    [Category("Dorvino")]
    [Name("Spore Pod Revive Corrupted")]
    public class SporePodReviveCorrupted : ActionTask
    {
        public LayerMask EnemyLayer;
        public BBParameter<LayerMask> TargetLayer;
        public float RadiusToCheck = 5.0f;
        public LayerMask LineOfSightLayer;

        private SporePodBehaviour SporePodBehaviour;
        private Transform SporePadre;

        protected override string OnInit()
        {
            SporePodBehaviour = agent.gameObject.GetComponent<SporePodBehaviour>();
            SporePadre = SporePodBehaviour.transform;
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            // The layer is found by the name Enemy, so an agent on any other layer makes the task
            // fail without touching the dead list.
            if (agent.gameObject == null || agent.gameObject.layer != LayerMask.NameToLayer("Enemy"))
            {
                EndAction(false);
                return;
            }

            Entity removeEntity = null;

            foreach (Entity DeadCreature in SporePodBehaviour.DeadCorruptedCreatures)
            {
                if (DeadCreature != null)
                {
                    // Line of sight is tested against LineOfSightLayer; creatures hidden behind it
                    // are skipped for this execute and stay in the list.
                    var hasLineOfSight = DorvinoPhysics.HasLineOfSight(agent.transform.position, DeadCreature.transform.position, LineOfSightLayer);
                    if(!hasLineOfSight)
                    {
                        continue;
                    } 
                    var combatMoves = agent.gameObject.GetComponent<CombatMoves>();
                    combatMoves.ExecuteCombatMove("SporePodRevive", "attack", TargetLayer.value, agent.transform.transform);
                    var activeMove = combatMoves.ActiveCombatMove;
                    // The target is set only when the move that became active is the revive move,
                    // so a creature is recorded only when that move started.
                    if (activeMove && activeMove.Settings.Name == "SporePodRevive")
                    {
                        var sporeMove = activeMove.GetComponent<CM_SporePodRevive>();

                        sporeMove.TargetCreature = DeadCreature.gameObject;
                        // Setting the spawn parent to the pod's own parent places the revived
                        // creature under the same parent as the pod.
                        sporeMove.SpawnParent = agent.transform.parent;

                        removeEntity = DeadCreature;
                    }
                }
            }

            if (removeEntity) 
            {
                // Removal happens after the loop, so the collection stays unchanged while it is
                // being enumerated; only the last recorded creature is removed.
                SporePodBehaviour.DeadCorruptedCreatures.Remove(removeEntity); 
            }

            EndAction(true); 
        }
    }
}
