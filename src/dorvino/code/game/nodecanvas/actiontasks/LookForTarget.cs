/*
 * Searches within SearchRadius for the closest target on TargetLayer that is visible past
 * EnvironmentLayer, and stores it in Target. A target that would end up flagged for the
 * fly-repellent rule, or that has no Entity, is rejected. When the target is behind the searching
 * entity and that entity is not a boss, a coroutine delays the report. The delay lasts up to
 * DelayForSpottingBehind of game time, or until the target is no longer behind or the agent is
 * hit. The Hit handler, registered in OnInit, shares wasHit with that coroutine.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using System.Collections;
using dorvino.code.game.utils;
using dorvino.code.engine;
namespace dorvino.code.game.nodecanvas.actiontasks{
    [Icon("dorvino")]
    [Name("Look for Target")]
    [Category("Dorvino")]
    public class LookForTarget : ActionTask<Entity>
    {
        [RequiredField]
        public BBParameter<float> SearchRadius;

        [RequiredField]
        public BBParameter<LayerMask> TargetLayer;

        [RequiredField]
        public BBParameter<LayerMask> EnvironmentLayer;

        public BBParameter<GameObject> Target;
        public BBParameter<float> DelayForSpottingBehind;

        /// <summary>
        /// Set by any hit that has an attacker and cleared after each delayed report. A hit while
        /// no delay is running stays recorded, so the next delay ends on its first check.
        /// </summary>
        private bool wasHit = false;

        protected override string info => "Look in range " + SearchRadius + " for target " + TargetLayer + " and save it to:" + Target;

        protected override string OnInit()
        {
            agent.RegisterForEvents(OnSelfEvent);
            return base.OnInit();
        }
       protected override void OnExecute()
        {
            base.OnExecute();
            // The layer masks are passed as plain int bitmasks.
            var target = DorvinoPhysics.GetClosestVisibleTarget(agent.transform, SearchRadius.value, (int)TargetLayer.value, (int)EnvironmentLayer.value);
            
            if(target != null)
            {
                Entity targetEntity = target.GetComponent<Entity>();
                Entity sourceEntity = agent.GetComponent<Entity>();
                // A missing Entity on either side, or a "fly" searcher facing a "fly_repellent"
                // target, clears Target and fails.
                if(targetEntity == null || sourceEntity == null || (targetEntity.HasTag("fly_repellent") && sourceEntity.HasTag("fly")))
                {
                    Target.value = null;
                    EndAction(false);
                }
                else if(targetEntity.IsBehind(sourceEntity) && !sourceEntity.HasTag("boss"))
                {
                    // The task keeps running during the delay; the coroutine ends it.
                    StartCoroutine(DelayAndThenReport(DelayForSpottingBehind.value, target, sourceEntity));
                }
                else
                {
                    Target.value = target;
                    EndAction(true);
                }
            }
            else
            {
                Target.value = null;
                EndAction(false);
            }
        }

        IEnumerator DelayAndThenReport(float delay, GameObject target, Entity sourceEntity)
        {
            float t = 0f;
            Entity targetEntity = target.GetComponent<Entity>();
            // The wait stops early when either entity is destroyed, the target is no longer
            // behind, or the agent is hit.
            while (targetEntity != null && sourceEntity != null && targetEntity.IsBehind(sourceEntity) && t < delay && wasHit == false)
            {
                // Elapsed time is read from the target's clock, not the searcher's.
                t+= DorvinoTime.GetElapsedGameTime(targetEntity);
                yield return null;
            }
            wasHit = false;
            Target.value = target;
            // Unity's null check makes this false for a target destroyed during the wait, though
            // the reference has already been stored.
            EndAction(target != null);
        }

        protected void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {

            if (eventId == DorvinoEvents.Hit)
            {

                HitResultsEventArgs args = eventArgs as HitResultsEventArgs;
                if(args.Attacker != null)
                {
                    // Hits without an attacker do not shorten the delay.
                    wasHit = true;
                }
            }

        }

        public override void OnDrawGizmosSelected()
        {
            if (agent != null)
            {
                // Shows the search radius in the editor when the task is selected.
                Gizmos.DrawWireSphere(agent.transform.position, SearchRadius.value);
            }
        }
     }
}
