/*
 * Moves the Spikes object around PatrolWaypoints in a closed loop. Each Update first checks
 * whether Spikes is within minDistanceToWaypoint of the current waypoint and, if so, advances the
 * index. It then steps toward whichever waypoint is current and draws the loop for debugging.
 */
using PixelCrushers.DialogueSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    public class PatrolBehavior : DorvinoBehaviour {
        #region Variable declaration
        public GameObject Spikes;
        public List<GameObject> PatrolWaypoints;
        public float Speed = 1.0f;
        /// <summary>
        /// Compared against DorvinoMath.IsometricDistanceHack, not plain Euclidean distance.
        /// </summary>
        private float minDistanceToWaypoint = 0.1f;

        int currentWapointIndex = 0;

        #endregion

        void Update() {
            if (HasReachedWaypoint()) {
                UpdateCurrentWaypoint();
            }
            MoveTowardsWaypoint();
            DrawPath();
        }

        void UpdateCurrentWaypoint() {
            currentWapointIndex++;
            // Wraps to the first waypoint, so with three waypoints the index goes 0, 1, 2, 0.
            if (currentWapointIndex >= PatrolWaypoints.Count)
                currentWapointIndex = 0;
        }

        bool HasReachedWaypoint() {
            float distanceToWaypoint = DorvinoMath.IsometricDistanceHack(Spikes.transform.position, PatrolWaypoints[currentWapointIndex].transform.position);
            //If we are close to the waypoint
            return (distanceToWaypoint < minDistanceToWaypoint);
        }

        void MoveTowardsWaypoint() {
            // Step length for this frame: with Speed 1 and 0.02 seconds of game time, Spikes moves
            // at most 0.02 units, and MoveTowards never overshoots the waypoint.
            float elapsedTime = DorvinoTime.GetElapsedGameTime(entity) * Speed;
            Spikes.transform.position = Vector3.MoveTowards(Spikes.transform.position, PatrolWaypoints[currentWapointIndex].transform.position, elapsedTime);
        }

        void DrawPath() {
            for (int i = 0; i < PatrolWaypoints.Count; i++) {
                DorvinoDebug.DrawCircle(PatrolWaypoints[i].transform.position, 0.1f, Color.red);

                // The last waypoint is joined back to the first, which draws the same loop the
                // index follows.
                if (i == PatrolWaypoints.Count - 1) {
                    Debug.DrawLine(PatrolWaypoints[i].transform.position, PatrolWaypoints[0].transform.position);
                }
                else {
                    {
                        Debug.DrawLine(PatrolWaypoints[i].transform.position, PatrolWaypoints[i + 1].transform.position);
                    }
                }
            }
        }
    }
}
