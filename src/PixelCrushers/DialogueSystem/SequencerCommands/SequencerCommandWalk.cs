/*
 * Walks the first subject toward a scene object found by the name in the second parameter, keeping
 * the continue control disabled until arrival and then advancing the conversation. OnStart
 * resolves both ends and ends at once if either is missing. Otherwise a coroutine steers the
 * entity frame by frame through its movement input, with collider, pathfinder and auto-avoidance
 * switched off for the walk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours.dialogue;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{

    public class SequencerCommandWalk : SequencerCommandDorvinoBase
    {

        private Entity subjectEntity;
        private Transform targetTransform;

        public SequencerCommandWalk()
        {
        }

        protected override void OnStart()
        {
            SetContinueBehaviour(true, true);

            subjectEntity = GetSubject(0).GetComponent<Entity>();

            if (subjectEntity == null)
            {
                EndCommand();
                return;
            }

            string targetEnityName = GetParameter(1);
            // GameObject.Find searches active objects only, so an inactive or misnamed target ends
            // the command immediately.
            GameObject targetObj = GameObject.Find(targetEnityName);

            if (targetObj == null)
            {
                EndCommand();
                return;
            }

            targetTransform = targetObj.transform;
            StartCoroutine(ForceMoveEntity());

        }

        private IEnumerator ForceMoveEntity()
        {

            // disable collider
            Collider2D collider = subjectEntity.GetComponentInChildren<Collider2D>();
            if (collider)
            {
                collider.enabled = false;
            }

            // disable pathfinder
            PathfinderBehaviour pathfinder = subjectEntity.GetComponentInChildren<PathfinderBehaviour>();
            if (pathfinder)
            {
                pathfinder.enabled = false;
            }

            MovementData data = subjectEntity.GetComponentInChildren<MovementData>();
            MoveBehaviour move = subjectEntity.GetComponentInChildren<MoveBehaviour>();
            move.AutoAvoid = false;

            // The target position is read once, so a target that moves during the walk is not
            // followed.
            Vector2 targetPos = targetTransform.position;
            Vector2 diff = targetPos - (Vector2)data.transform.position;

            // Stops within 0.2 units; walking from (0,0) to (3,4), the first frame writes
            // direction (0.6, 0.8), and the direction is recomputed every frame.
            while (diff.magnitude > 0.2f)
            {
                data.AnimationTranslationFlag = 1.0f;
                data.InputDirection = diff.normalized;
                diff = targetPos - (Vector2)data.transform.position;
                yield return null;
            }

            // AutoAvoid is set true and the collider and pathfinder are re-enabled regardless of
            // their state before the walk.
            data.InputDirection = Vector2.zero;
            move.AutoAvoid = true;

            // enable colider
            if (collider)
            {
                collider.enabled = true;
            }

            if (pathfinder)
            {
                pathfinder.enabled = true;
            }

            EndCommand();
        }
    }

}
