/*
 * Condition that passes when any entity tagged "zaldezo" faces toward the agent horizontally. It
 * compares the sign of that entity's facing x with the side the agent is on, and ignores vertical
 * direction and distance.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas.conditiontasks
{
    [Icon("Dorvino")]
    [Category("Dorvino")]
    [Name("Zaldezo is looking at me")]
    public class ZaldezoIsFacingMe : ConditionTask
    {
        IEnumerable<Entity> players;

        protected override string OnInit()
        {
            // Queried once in OnInit, and the result is reused on every check.
            players = Globals.Instance.EntityStore.GetEntitiesWithTag("zaldezo");
            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            foreach(Entity player in players)
            {
                // Each tagged entity must have a MovementData component.
                MovementData move = player.GetComponent<MovementData>();

                Vector2 facingDirection = move.Facing;

                // Vector from the tagged entity to the agent, reduced to 2D.
                Vector2 toEnemy = agent.transform.position - player.transform.position;

                // Mathf.Sign returns 1 for 0, so an agent directly above or below counts as being
                // on the right.
                float agentSide = Mathf.Sign(toEnemy.x);
                float facingSide = Mathf.Sign(facingDirection.x);

                // Example: an agent at x 5 and an entity at x 2 facing x 1 give the same sign, so
                // the check passes.
                if (agentSide == facingSide)
                {
                    return true;
                }
            }

            return false;
        }

    }
}
