using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using System;
using Random = System.Random;
using Rect = UnityEngine.Rect;
using dorvino.code.game.behaviours;
using dorvino.code.game.map_generation;

namespace dorvino.code.game.nodecanvas
{
    [Icon("dorvino")]
    [Name("Run away (no stuck)")]
    [Category("Dorvino")]
    public class RunAwayNoStuck : ActionTask
    {
        public BBParameter<Transform> Enemy;

        [RequiredField]
        public BBParameter<float> min_distance = 5.0f;

        public BBParameter<float> max_distance = 8.0f;



        #region Private Variables
       private PathfinderBehaviour pathfindingBehaviour;
       private Rect? roomRekt;
        #endregion


        protected override string OnInit()
        {
            pathfindingBehaviour = agent.gameObject.GetComponent<PathfinderBehaviour>();

            var room = agent.gameObject.GetComponentInParent<DorvinoRoom>();

            if (room)
            {
                roomRekt = room.GetRekt();
            }

            return base.OnInit();
        }
        #region Actions

        protected override void OnExecute()
        {
            base.OnExecute();
            GetRunAwayLocation();
            EndAction(true);
        }

        #endregion

        #region Methods
        private void GetRunAwayLocation()
        {
            Vector2 enemeyPosition = Enemy.value.position;
            
            // insideUnitCircle scaled by max_distance gives any point within that radius,
            // including points nearer than min_distance.
            Vector2 runAwayVector = UnityEngine.Random.insideUnitCircle * max_distance.value;

            // Without a room, one sample is used as is, so min_distance is not enforced. With a
            // room, the loop runs until a sample lies in the band and inside the room, or until
            // the attempts run out, after which the last sample is kept inside the room.
            const int maxAttempts = 100;
            int attempts = 0;
            if (roomRekt != null)
                while ((runAwayVector.magnitude < min_distance.value || !roomRekt.Value.Contains(enemeyPosition + runAwayVector)) && ++attempts < maxAttempts)
                {
                    runAwayVector = UnityEngine.Random.insideUnitCircle * max_distance.value;
                }

            Vector2 target = enemeyPosition + runAwayVector;
            if (roomRekt != null)
                target = Vector2.Min(Vector2.Max(target, roomRekt.Value.min), roomRekt.Value.max);

            pathfindingBehaviour.PathfindingTarget = target;
            
        }
        #endregion
    }
}
