/*
 * Combat action that runs the base combat execution and then, if the now active combat move has a
 * CM_SpiderMotherEvade component, copies UseDashLocationAsTarget onto it.
 */
using dorvino.code.game.combat.moves;
using dorvino.code.game.nodecanvas;
using ParadoxNotion.Design;
using UnityEngine;


[Category("Dorvino")]
[Icon("dorvino")]
[Name("Spider Mother Evade")]
public class SpiderMotherEvade : CombatAction 
{
	public bool UseDashLocationAsTarget;

    protected override void OnExecute()
    {
        base.OnExecute();

        var evadeMove = combatMoves.ActiveCombatMove.GetComponent<CM_SpiderMotherEvade>();

        if(evadeMove)
        {
            evadeMove.UseDashLocation = UseDashLocationAsTarget;
        }
    }
}
