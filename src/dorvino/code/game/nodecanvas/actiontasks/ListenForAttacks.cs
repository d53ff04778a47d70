/*
 * Waits for the agent to be hit and stores the attacker on the blackboard. The handler is
 * registered once in OnInit, and OnExecute fails immediately. Success therefore comes only from a
 * Hit event handled while the task can still end.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas.actiontasks {
    [Category("Dorvino")]
    [Name("Listen For Attacks")]
    [Icon("dorvino")]
    public class ListenForAttacks : ActionTask<Entity>
    {
        protected override string info => "Listen for attacks, and save attacker to " + Attacker;
        public BBParameter<GameObject> Attacker;

        protected override string OnInit()
        {
            
            agent.RegisterForEvents(OnSelfEvent);
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();
            // Without a hit, the task returns failure at once.
            EndAction(false);
        }
    
        protected void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            
            if (eventId == DorvinoEvents.Hit)
            {

                HitResultsEventArgs args = eventArgs as HitResultsEventArgs;

                // A "fly_repellent" attacker hitting a "fly" defender is not treated as an attack,
                // and the task fails.
                if (args.Attacker && args.Attacker.HasTag("fly_repellent") && args.Defender && args.Defender.HasTag("fly"))
                {
                    EndAction(false);
                }
                else
                {
                    // A hit without an attacker still succeeds but stores null.
                    Attacker.value = (args.Attacker == null) ? null : args.Attacker.gameObject;
                    EndAction(true);
                }
                return;
                

            }
            
           
        }
    }
}
