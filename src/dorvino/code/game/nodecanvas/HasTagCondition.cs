/*
 * Condition that passes when the agent's Entity carries the configured tag.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas
{
    [Name("Has Tag")]
    [Icon("dorvino")]
    [Category("Dorvino")]
    public class HasTagCondition : ConditionTask
    {

        [RequiredField]
        public BBParameter<string> tag;

        protected override bool OnCheck()
        {
            Entity entity = agent.GetComponent<Entity>();
            // Expects the agent to have an Entity component. The single tag is wrapped in an array
            // so that HasAllTags checks only that one tag.
            return entity.HasAllTags(new string[] { tag.value });
        }
    }
}
