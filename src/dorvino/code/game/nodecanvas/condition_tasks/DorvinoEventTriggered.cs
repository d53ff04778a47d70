/*
 * Base condition for event-driven checks. OnInit finds the agent's Entity and subscribes to its
 * events. A derived class must set eventIdToCheck before calling base.OnInit. A matching event
 * yields true through YieldReturn.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas.condition_tasks
{
    [DoNotList]
    public class DorvinoEventTriggered : ConditionTask
    {
        protected override string OnInit()
        {
            agentEntity = agent.gameObject.GetComponent<Entity>();
            agentEntity.RegisterForEvents(OnSelfEvent);
            return base.OnInit();
        }

        protected virtual void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == eventIdToCheck)
            {
                YieldReturn(true);
            }
        }

        /// <summary>
        /// Polling never succeeds, because the result comes only from the event callback.
        /// </summary>
        protected override bool OnCheck()
        {
            return false;
        }

        protected Entity agentEntity;
        /// <summary>
        /// Stays 0 unless a subclass assigns it.
        /// </summary>
        protected uint eventIdToCheck;
    }
}
