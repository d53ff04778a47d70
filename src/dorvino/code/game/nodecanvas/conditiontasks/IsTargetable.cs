/*
 * Condition that decides whether the agent may target a given GameObject. Invisible or underground
 * characters are excluded, as are objects without an Entity, dead entities, and fly-repellent
 * entities when the agent is a fly.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;

namespace dorvino.code.game.nodecanvas.conditiontasks
{

    [Name("Is Targetable")]
    [Category("Dorvino")]
    [Icon("Dorvino")]
    public class IsTargetable : ConditionTask
    {
        public BBParameter<GameObject> game_object;
        Entity agentEntity;

        protected override string OnInit()
        {

            // The agent's Entity is cached for the tag check in OnCheck.
            agentEntity = agent.gameObject.GetComponent<Entity>();
            return base.OnInit();
        }

        protected override string info
        {
            get {
                return game_object + " is Targetable";
            }
        }

        protected override bool OnCheck() {
            // A missing target fails immediately.
            if (game_object.value == null) { return false; }
            CharacterStats stats = game_object.value.GetComponent<CharacterStats>();
            // Objects without CharacterStats skip the visibility test and continue to the
            // remaining checks.
            if (stats){
                if (stats.IsInvisible || stats.IsUnderground)
                {
                    return false;
                }
            }

            Entity otherEntity = game_object.value.GetComponent<Entity>();

            if(otherEntity == null)
            {
                return false;
            }

            if(agentEntity == null)
            {
                return false;
            }

            // A target tagged fly_repellent cannot be targeted by an agent tagged fly.
            if(otherEntity.HasTag("fly_repellent") && agentEntity.HasTag("fly"))
            {
                return false;
            }

            if (otherEntity.IsDead)
            {
                return false;
            }


            // Reached only when no exclusion applied.
            return true;
        }
    }
}
