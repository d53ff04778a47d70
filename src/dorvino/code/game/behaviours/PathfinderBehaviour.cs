using System;
using System.Linq;
using Pathfinding;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    /// <summary>
    /// Needs a Seeker for path requests, MovementData to receive the input direction, and
    /// CharacterState for the cancelling states.
    /// </summary>
    [RequireComponent(typeof(Seeker))]
    [RequireComponent(typeof(MovementData))]
    [RequireComponent(typeof(CharacterState))]
    public class PathfinderBehaviour : DorvinoBehaviour {
        //States that cancel pathfinding will not start new paths
        public LifecycleState[] StatesThatCancelPathfinding;

        //Public variables
        public float MinDistanceToTarget = 0.2f; //If the target is closer than this, we stop moving
        public float NextWaypointDistance = 0.2f; //If the target is closer than this, we move to the next waypoint
        public float RepathRate = 1.0f; //How often	to update the path (in seconds)

        //Read variables
        protected dorvino.code.game.components.MovementData movementData;
        protected CharacterState characterState;
        protected Path path;        //The path to follow
        protected bool hasTarget;    //If the target object is set
        protected GameObject pathfinderTargetObject;    //If not null, this is the object that the pathfinder is following
        protected Vector2 pathfinderTargetPosition;     //If pathfinderTargetObject is null, this is the position that the pathfinder is following
        //Private variables
        private int currentWaypoint;                //The current waypoint
        private bool waitingForPath;                //True if we are waiting for a path
        private Seeker seeker;                      //The Seeker component
        private float timeToRepath;              //The time to repath


        /// <summary>
        /// The path callback is subscribed here, so GetReferences must run once per instance or
        /// OnPathComplete is called several times per path.
        /// </summary>
        public override void GetReferences() {
            base.GetReferences();
            //Get references
            seeker = GetComponent<Seeker>();
            characterState = GetComponent<CharacterState>();
            movementData = GetComponent<dorvino.code.game.components.MovementData>();

            //Set callback
            seeker.pathCallback += OnPathComplete;

            hasTarget = false;
        }


        //------------------------------PATHFINDING LOGIC------------------------------

        protected bool CanUpdatePath() {
            // Any one active cancelling state blocks both following and new path requests, so the
            // character stays where it is instead of drifting.
            foreach (LifecycleState state in StatesThatCancelPathfinding) {
                if (IsStateActive(characterState, state))
                    return false;
            }
            // A zero gameplay time scale counts as paused; no path is requested or followed while
            // it lasts.
            if (DorvinoTime.CurrentGameplayTimeScale == 0)
                return false;
            return enabled;
        }

        /// <summary>
        /// Re-reads the target object's position every frame but asks for a new path only every
        /// RepathRate seconds, so a moving target is tracked with a delay of up to one RepathRate.
        /// </summary>
        public void UpdateTargetAndPath() {
            //If there is no target, just return
            if (hasTarget == false)
                return;

            //If there is a target object, follow its position
            if (pathfinderTargetObject != null) {
                pathfinderTargetPosition = pathfinderTargetObject.transform.position;
            }

            timeToRepath -= Time.deltaTime;
            if (timeToRepath <= 0) {
                // The countdown is reset even when CreateNewPath skips the request because the
                // seeker is busy, so the next try waits a full RepathRate.
                CreateNewPath(pathfinderTargetPosition);
                timeToRepath = RepathRate;
            }

        }


        /// <summary>
        /// Arrival is measured against the last waypoint of the current path, not the live target,
        /// so a target that moved since the last repath is only caught up with on the next path.
        /// </summary>
        public override void OnUpdate() {
            base.OnUpdate();
            if (CanUpdatePath() == false) {
                movementData.InputDirection = Vector2.zero;
                return;
            }
            UpdateTargetAndPath();
            //If there is a path, follow it
            if (path != null && currentWaypoint	< path.vectorPath.Count) {
                //Get the current waypoint
                Vector3 waypoint = path.vectorPath[currentWaypoint];
                // The direction includes z, while the distance test below uses Vector2 and ignores
                // it.
                Vector3 dir	= waypoint - gameObject.transform.position;

                //If we are not close to the target
                if ((path.vectorPath[path.vectorPath.Count - 1] - gameObject.transform.position).magnitude > MinDistanceToTarget) {
                    float distanceToWaypoint = Vector2.Distance(gameObject.transform.position, waypoint);

                    //If we are close to the waypoint
                    if (distanceToWaypoint	< NextWaypointDistance)	{
                        // On the frame a waypoint is reached no input direction is written, so the
                        // previous direction carries over for that frame.
                        currentWaypoint++;

                        //But path might have the same waypoint as few in row
                        while (currentWaypoint < path.vectorPath.Count && Vector3.Distance(waypoint, path.vectorPath[currentWaypoint]) < float.Epsilon)
                            currentWaypoint++;
                    }
                    else {
                        movementData.InputDirection = dir.normalized;
                    }
                }
                //We are close to the target
                else {
                    // Stopping here fires ReachedTarget every frame while inside
                    // MinDistanceToTarget, not once.
                    movementData.InputDirection = Vector2.zero;
                    ReachedTarget();
                }

            } else {
                // No path, or every waypoint used up, means no movement input this frame.
                movementData.InputDirection = Vector2.zero;
            }

            DrawPath();
        }

        private void DrawPath() {
            //Draw path
            if (path != null) {
                // Debug.DrawLine only shows in the Scene view or with gizmos on; it has no effect
                // on gameplay.
                for (int i = 0; i < path.vectorPath.Count - 1; i++) {
                    Vector3 curWaypoint = path.vectorPath[i];
                    Vector3 nextWaypoint = path.vectorPath[i + 1];
                    Debug.DrawLine(curWaypoint, nextWaypoint, Color.red);
                }
            }
        }


        //--------------------------------Helpers--------------------------------

        protected void ReachedTarget() {
            movementData.InputDirection = Vector2.zero;
            // Announces arrival to the entity's own listeners; this runs every frame the character
            // stays within range.
            entity.PostSelfEvent(DorvinoEvents.ReachedTarget, null);
        }

        void OnPathComplete(Path path) {
            // Results that arrive after DestroyCurrentPath cleared waitingForPath are thrown away,
            // so a cancelled request cannot bring the old path back.
            if (!waitingForPath) return;
            // A failed path keeps the previous path and waypoint index.
            if (!path.error) {
                this.path = path;
                //Reset the waypoint counter
                currentWaypoint = 0;
            }
        }
        protected bool IsStateActive(CharacterState character, LifecycleState state) {
            return character.HasActiveState(state);
        }

        /// <summary>
        /// Setting the same object again keeps the repath timer, so assigning every frame does not
        /// cause a new path request every frame. Null clears hasTarget.
        /// </summary>
        public virtual GameObject PathfindingObjectTarget {
            set {
                //Don't do anything unless the target is different
                if (value != pathfinderTargetObject) {
                    pathfinderTargetObject = value;
                    if (value != null)
                        pathfinderTargetPosition = value.transform.position;
                    // Forces a path request on the next update rather than waiting out the current
                    // countdown.
                    timeToRepath = 0;
                }
                hasTarget = (pathfinderTargetObject != null);
            }
        }
        public virtual Vector2 PathfindingTarget {
            get {
                return pathfinderTargetPosition;
            }
            set {
                //A zero target means there is no target
                if (value == Vector2.zero) {
                    hasTarget = false;
                    return;
                }

                pathfinderTargetPosition = value;
                // A fixed position replaces any followed object, so later object moves no longer
                // change the target.
                pathfinderTargetObject = null;
                hasTarget = true;
            }
        }

        void CreateNewPath(Vector2 target) {
            if (!CanUpdatePath())
                return;
            // Only one request at a time; while the seeker is busy this call is dropped, not
            // queued.
            if (seeker.IsDone()){
                waitingForPath = true;
                seeker.StartPath(transform.position, target);
            }
        }


        /// <summary>
        /// Also clears waitingForPath, so a request still in flight is dropped when it returns.
        /// </summary>
        public virtual void DestroyCurrentPath() {
            path = null;
            waitingForPath = false;
            movementData.StopMovement();
        }
    }
}
