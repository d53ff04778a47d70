/*
 * Action task that waits for a duration measured in the agent entity's game time. The duration is
 * either the fixed blackboard Duration or, when IsRandom is set, a value drawn once per execute
 * between MinDuration and MaxDuration. It counts that time down in OnUpdate and succeeds once it
 * reaches zero or below.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Name("Wait+")]
    [Icon("dorvino")]
    [Category("Dorvino")]
    public class WaitPlusAction : ActionTask
    {
        public BBParameter<float> Duration;
        public bool IsRandom;
        public float MinDuration;
        public float MaxDuration;

        float waitTime;

        Entity entity;

        protected override string info 
        {
            get 
            {
                if (IsRandom)
                {
                    return string.Format("Wait between {0} and {1} seconds.", this.MinDuration, this.MaxDuration);
                }
                else 
                {
                    return string.Format("Wait for {0} seconds.", this.Duration);
                }
            }
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            // The float Random.Range includes both bounds; the value is drawn once per execute, so
            // each run of the task gets its own wait.
            this.waitTime = this.IsRandom ? UnityEngine.Random.Range(this.MinDuration, this.MaxDuration) : this.Duration.value;
            this.entity = this.agent.GetComponent<Entity>();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // A zero or negative start value ends the task on its first update; otherwise time is
            // subtracted and the end is seen on the following update.
            if (this.waitTime <= 0)
            {
                EndAction(true);
            }
            else 
            {
                this.waitTime -= DorvinoTime.GetElapsedGameTime(this.entity);
            }
        }
    }
}
