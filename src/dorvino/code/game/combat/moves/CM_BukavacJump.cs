/*
 * Leap attack driven by three events of the jump animation: Jump disables the entity's colliders,
 * IsInAir moves the entity to a landing point near where the target is predicted to be, and Land
 * restores the colliders. The landing point is the prediction plus a random offset. It falls back
 * to the target's current position when that point lies outside the room or overlaps something on
 * CollisionLayer. The room is looked up once when the move starts, and that result is used for
 * every later bounds check.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.map_generation;

namespace dorvino.code.game.combat.moves {
    class CM_BukavacJump : CombatMoveScript {
        
        public float AnticipationTime;
        public float RandomOffsetInsideCircle = 2f;
        public LayerMask CollisionLayer;
        DorvinoRoom currentRoom;

        public override void OnCombatMoveStart() {
            base.OnCombatMoveStart();
            currentRoom = GetCurrentRoom();
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam) {
            // Events from any animation other than jump are ignored.
            if (animationName == "jump" && eventName != null) {
                switch (eventName) {
                    case "Jump":
                        sourceEntity.PostSelfEvent(DorvinoEvents.CollidersChanged, new CollidersChangedEventArgs() {
                            Enabled = false
                        });
                        break;
                    case "IsInAir":
                        var futurePlayerPos = state.CurrentTarget == null ? (Vector2)sourceEntity.transform.position : GetFuturePlayerPos();
                        var randomOffsetPos = futurePlayerPos + Random.insideUnitCircle * RandomOffsetInsideCircle;
                        
                        // If the scattered point is outside the room's inner area or blocked, the
                        // target's current position is used without further checks, or the
                        // entity's own position when there is no target.
                        if (!PositionIsInRoom(randomOffsetPos) || !PositionIsFree(randomOffsetPos)) {
                            randomOffsetPos = state.CurrentTarget != null ? (Vector2)state.CurrentTarget.transform.position : (Vector2)sourceEntity.transform.position;
                        }
                        sourceEntity.PostSelfEvent(DorvinoEvents.PositionChanged, new MovementChangedEventArgs() { Position = randomOffsetPos });
                        break;
                    case "Land":
                        sourceEntity.PostSelfEvent(DorvinoEvents.CollidersChanged, new CollidersChangedEventArgs() {
                            Enabled = true
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// Projects the target forward along its facing at its desired speed for AnticipationTime
        /// seconds; for example facing (1, 0), a speed magnitude of 4 and AnticipationTime 0.5 give
        /// a point 2 units ahead. Assumes the target has a MovementData.
        /// </summary>
        Vector2 GetFuturePlayerPos() {
            if (state.CurrentTarget == null) {
                return sourceEntity.transform.position;
            }
            var movementData = state.CurrentTarget.GetComponent<MovementData>();
            var direction = new Vector3(movementData.Facing.x, movementData.Facing.y, state.CurrentTarget.position.z);
            Vector3 result = state.CurrentTarget.position +
                             direction.normalized * movementData.DesiredSpeed.magnitude * AnticipationTime;

            return result;
        }

        /// <summary>
        /// Checks against the central 95% of the room with strict bounds: a room at x 10 with
        /// Size.x 20 accepts x strictly between 0.5 and 19.5. Without a room every point is
        /// rejected, so the jump always takes the fallback.
        /// </summary>
        bool PositionIsInRoom(Vector2 PositionToCheck) {
            if (currentRoom) {
                float leftBound = currentRoom.transform.position.x - currentRoom.Size.x * 0.95f/2;
                float rightBound = currentRoom.transform.position.x + currentRoom.Size.x * 0.95f/2;
                float topBound = currentRoom.transform.position.y + currentRoom.Size.y * 0.95f/2;
                float bottomBound = currentRoom.transform.position.y - currentRoom.Size.y * 0.95f/2;

                return PositionToCheck.x > leftBound && PositionToCheck.x < rightBound && PositionToCheck.y < topBound &&
                       PositionToCheck.y > bottomBound;
            }

            return false;
        }

        bool PositionIsFree(Vector2 targetPos) {
            // Only the hit count matters; a 0.5 radius circle that touches no collider on
            // CollisionLayer counts as free.
            var collisions = new Collider2D[10];
            var collidersN = Physics2D.OverlapCircleNonAlloc(targetPos, 0.5f, collisions, CollisionLayer);
            return collidersN == 0;
        }

        DorvinoRoom GetCurrentRoom() {
            // GetComponentInParent checks the entity's own transform before its ancestors.
            var room = sourceEntity.transform.GetComponentInParent<DorvinoRoom>();
            return room;
        }
    }
}
