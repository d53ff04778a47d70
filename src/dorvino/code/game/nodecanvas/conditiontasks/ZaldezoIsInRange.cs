/*
 * Condition that passes when any entity tagged "zaldezo" lies within Range of the agent, measured
 * with DorvinoMath.IsometricDistanceHack on 2D positions.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas.conditiontasks
{
    [Category("Dorvino")]
    [Icon("Dorvino")]
    [Name("Zaldezo is in range")]
    public class ZaldezoIsInRange : ConditionTask
    {
        IEnumerable<Entity> players;
        public BBParameter<float> Range;

        protected override string OnInit()
        {
            // Queried once in OnInit and iterated on each check.
            players = Globals.Instance.EntityStore.GetEntitiesWithTag("zaldezo");
            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            foreach (Entity player in players)
            {
                float distanceToMe = DorvinoMath.IsometricDistanceHack((Vector2)player.transform.position, (Vector2)agent.transform.position);

                // Strict comparison: an entity at exactly Range does not count.
                if (distanceToMe < Range.value)
                {
                    return true;
                }
            }

            // Also reached when no tagged entity exists.
            return false;
        }
    }
}
