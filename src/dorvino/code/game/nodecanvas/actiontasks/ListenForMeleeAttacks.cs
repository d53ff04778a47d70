/*
 * Reacts to melee hits on the agent and keeps Attacker pointed at a nearby melee attacker. The
 * handler is registered once in OnInit, and OnExecute fails at once. A Hit event either replaces
 * the stored attacker and succeeds, or fails.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas.actiontasks {
    [Icon("dorvino")]
    [Category("Dorvino")]
    [Name("Listen For Attacks Melee")]
    public class ListenForMeleeAttacks : ActionTask<Entity>
    {
        protected override string info => "Listen for melee attacks, and save attacker to " + Attacker;
        public BBParameter<GameObject> Attacker;
        /// <summary>
        /// Example: a stored attacker 3 units away with this value at 2 is replaced by the next
        /// melee attacker. One 1.5 units away is kept.
        /// </summary>
        public float MaxDistanceToCurrentTarget = 2.0f;

        protected override string OnInit()
        {
            
            agent.RegisterForEvents(OnSelfEvent);
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();
            EndAction(false);
        }
    
        protected void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            
            if (eventId == DorvinoEvents.Hit)
            {

                HitResultsEventArgs args = eventArgs as HitResultsEventArgs;
                // A melee hit stores the attacker when none is stored yet, or when the stored one
                // is farther away than MaxDistanceToCurrentTarget.
                if (args.IsMelee && (!Attacker.value || (Vector2.Distance(agent.transform.position, Attacker.value.transform.position) > MaxDistanceToCurrentTarget)))
                {
                    // A melee hit without an attacker clears the stored value and still succeeds.
                    Attacker.value = (args.Attacker == null) ? null : args.Attacker.gameObject;
                    EndAction(true);
                    return;
                }
                // Non-melee hits, and melee hits while a close attacker is already stored, end the
                // task with failure.
                EndAction(false);


            }
            
           
        }
    }
}
