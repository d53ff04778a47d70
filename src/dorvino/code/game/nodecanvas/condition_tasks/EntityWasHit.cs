/*
 * Event condition that becomes true when the agent's Entity raises the Hit event.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas.condition_tasks
{
    [Category("Dorvino/EntityEvents")]
    [Icon("Dorvino")]
    [Name("Was Hit")]
    public class EntityWasHit : DorvinoEventTriggered
    {

        protected override string OnInit()
        {
            // Set before base.OnInit subscribes, so the first event is already compared against
            // Hit.
            eventIdToCheck = DorvinoEvents.Hit;
            return base.OnInit();
        }
    }
}
