/*
 * Graph action that runs one named combat move with a given animation, target and layer mask, then
 * waits until the move is no longer active. Components are fetched on every execution from
 * Combatant, or from the agent when Combatant is null. Subclasses can therefore read the
 * combatMoves and entity fields only after OnExecute has run.
 */
using System;
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.components;

namespace dorvino.code.game.nodecanvas
{
    [Icon("dorvino")]
    [Name("Combat Action")]
    [Category("Dorvino")]
    public class CombatAction : ActionTask
    {
        [RequiredField] public string CombatMove;
        [RequiredField] public string Animation;

        public BBParameter<GameObject> Target;
        public BBParameter<LayerMask> TargetLayer;
        
        public BBParameter<GameObject> Combatant;

        protected CombatMoves combatMoves;
        protected Entity entity;
        private CharacterStats charStats;

        protected override string info => "CombatMove: <b>" + CombatMove + "</b> against " + Target;

        protected override void OnExecute()
        {
            GameObject combatantObj = Combatant.value ?? agent.gameObject;
            charStats = combatantObj.GetComponent<CharacterStats>();
            combatMoves = combatantObj.GetComponent<CombatMoves>();
            entity = combatantObj.GetComponent<Entity>();

            // A move in cooldown fails the action at once, without starting the move or touching
            // stats or path.
            if (combatMoves.IsCombatMoveInCooldown(CombatMove))
            {
                EndAction(false);
            }
            else
            {
                // An unset Target passes a null transform to ExecuteCombatMove.
                Transform target = null;
                if (!Target.isNull)
                {
                    target = Target.value.transform;
                }

                LayerMask targetMask = TargetLayer.value;
                combatMoves.ExecuteCombatMove(CombatMove, Animation, targetMask, target);
                charStats.PushStats();
                // Any current path is cleared once the move starts; combatants without a
                // PathfinderBehaviour skip this step.
                PathfinderBehaviour pathfinderBehaviour = combatantObj.GetComponent<PathfinderBehaviour>();
                if (pathfinderBehaviour)
                {
                    pathfinderBehaviour.DestroyCurrentPath();
                }
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Success is reported on the first update in which the move is no longer active.
            if (!combatMoves.HasActiveMove(CombatMove))
            {
                EndAction(true);
            }
        }
    }
}
