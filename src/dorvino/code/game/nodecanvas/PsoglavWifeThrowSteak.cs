/*
 * Makes the Psoglav wife throw a steak at her lowest-health minion and tell the throw move which
 * minion it targets. The task fails when there is no such minion, or when either the minion or the
 * wife is not on the "Enemy" layer. Otherwise it starts the move and succeeds at once, without
 * waiting for the throw to finish.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.utils;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;

namespace dorvino.code.game.nodecanvas{
    [Icon("dorvino")]
    [Name("Psoglav Wife Throw Steak")]
    [Category("Dorvino")]
    public class PsoglavWifeThrowSteak : ActionTask
    {
        public BBParameter<LayerMask> TargetLayer;
        public BBParameter<float> SearchRange = 6;

        private CombatMoves combatMoves;
        private Collider2D[] hits;
        private PsoglavWifeBehaviour psoglavWifeBehaviour;

        protected override string OnInit()
        {
            combatMoves = agent.gameObject.GetComponent<CombatMoves>();
            hits = new Collider2D[10];
            psoglavWifeBehaviour = agent.gameObject.GetComponent<PsoglavWifeBehaviour>();
            return base.OnInit();
        }

        protected override void OnExecute()
        {
           

            // The minion is chosen by the behaviour component; a null result ends the task with
            // failure.
            CharacterStats minionToHeal = psoglavWifeBehaviour.GetLowestHPMinion();
            // Both objects must be on the "Enemy" layer; a minion on another layer is never
            // healed.
            if(minionToHeal == null || minionToHeal.gameObject.layer != LayerMask.NameToLayer("Enemy") || agent.gameObject.layer != LayerMask.NameToLayer("Enemy"))
            {
                EndAction(false);
                return;
            }

            CombatMoves combatMoves = agent.gameObject.GetComponent<CombatMoves>();
            // The minion's transform is passed as the target, so the move is aimed at it.
            combatMoves.ExecuteCombatMove("PsoglavWifeThrowSteak", "throw_steak", TargetLayer.value, minionToHeal.transform);

             CombatMove combatMove = combatMoves.ActiveCombatMove;
             // The settings-name check confirms that the active move is the throw just started
             // before its component is used.
             if (combatMove && combatMove.Settings.Name == "PsoglavWifeThrowSteak" )
             {
                     CM_PsoglavWifeThrowSteak psoglavMove = combatMove.GetComponent<CM_PsoglavWifeThrowSteak>();
                    psoglavMove.TargetPsoglav = minionToHeal.gameObject;
             }
            // Succeeds even when the move did not become active and no minion was assigned.
            EndAction(true);
        }
    }
}
