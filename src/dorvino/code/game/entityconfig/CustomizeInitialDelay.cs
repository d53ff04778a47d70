/*
 * Writes InitialDelay into the given object's NodeCanvas blackboard under the key "initial_delay".
 * Objects without a Blackboard component are left unchanged.
 */
using NodeCanvas.Framework;
using UnityEngine;

namespace dorvino.code.game.entityconfig
{
    public class CustomizeInitialDelay : CustomizeEntity
    {
        public float InitialDelay;

        public override void Customize(GameObject obj)
        {
            base.Customize(obj);
            var blackboard = obj.GetComponent<Blackboard>();
            if (blackboard)
            {
                blackboard.SetValue("initial_delay", InitialDelay);
            }
        }
    }
}
