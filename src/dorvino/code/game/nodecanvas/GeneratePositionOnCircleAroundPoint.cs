/*
 * Graph action that writes into RandomPos a random point lying exactly Radius away from a leader
 * GameObject. The leader is read from the blackboard variable named by LeaderName, and a missing
 * leader fails the action.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using System;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Icon("dorvino")]
    [Name("Generate a random position around point")]
    [Category("Dorvino")]
    public class GeneratePositionOnCircleAroundPoint : ActionTask
    {
        [BlackboardOnly] public BBParameter<Vector2> RandomPos;
        [RequiredField] public string LeaderName;
        public float Radius;

        protected override void OnExecute()
        {
            base.OnExecute();

            var leader = blackboard.GetValue<GameObject>(LeaderName);
            if (leader == null)
            {
                EndAction(false);
                return;
            }

            double alpha = UnityEngine.Random.Range(0f, 1f) * Math.PI * 2f; // Angle from 0 to 2 * Pi
            // An angle of Pi/2 gives an offset of (0, Radius), straight above the leader in x and
            // y.
            float x = (float)Math.Cos(alpha) * Radius;
            float y = (float)Math.Sin(alpha) * Radius;
            RandomPos.value = new Vector2(leader.transform.position.x + x, leader.transform.position.y + y);
            EndAction(true);
        }
    }
}
