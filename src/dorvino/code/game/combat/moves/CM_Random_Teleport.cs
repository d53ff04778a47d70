/*
 * Teleports the entity to a random spot in its room. At move start, PushedBack and FocusedPushback
 * are removed from the entity's available states; they are added back when the move ends or is
 * canceled. When the "disappear" animation sends "Complete", the move looks for the nearest
 * DorvinoRoom among the entity's parents and tries ten random points around it. It takes the first
 * point that is at least MinTeleportDistance away and has no CollisionLayer collider within radius
 * 1. The move is made by posting a PositionChanged event to the entity itself and then playing
 * "appear".
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_Random_Teleport : CombatMoveScript
    {
        private const uint MovementChangedEventId = DorvinoEvents.PositionChanged;

        public LayerMask CollisionLayer;

        private CharacterState charState;

        public float MinTeleportDistance = 3f;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            charState = sourceEntity.GetComponent<CharacterState>();
            // charState is cached here for OnCombatMoveEnd and OnCanceled to use, so this start
            // must run before either of them.
            charState.RemoveFromAvailableStates(new LifecycleState[] { LifecycleState.PushedBack, LifecycleState.FocusedPushback });
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == "disappear" && eventName == "Complete")
            {
                DorvinoRoom room = GetCurrentRoom();

                if (room)
                {
                    for (int attempt = 0; attempt < 10; attempt++)
                    {
                        // Each axis is picked between zero and a third of the room's size, with a
                        // random sign. For a room of size 30 by 18, x falls in -10 to 10 and y in
                        // -6 to 6, measured from the room's transform position.
                        Vector3 offset = new Vector2(Random.Range(0f, room.Size.x / 3f) * DorvinoMath.RandomSign(), Random.Range(0f, room.Size.y / 3f) * DorvinoMath.RandomSign());
                        Vector2 destination = room.transform.position + offset;
                        Collider2D[] overlaps = Physics2D.OverlapCircleAll(destination, 1f, CollisionLayer);

                        if (Vector2.Distance(sourceEntity.transform.position, destination) >= MinTeleportDistance && overlaps.Length == 0)
                        {
                            TeleportTo(destination);
                            return;
                        }
                    }
                }

                // Reached when there is no room or all ten tries failed. The entity teleports in
                // place, so "appear" still plays.
                TeleportTo(sourceEntity.transform.position);
            }
        }

        private void TeleportTo(Vector2 position)
        {
            MovementChangedEventArgs args = new MovementChangedEventArgs();
            args.Position = position;
            // The position is not set on the transform here. The PositionChanged event posted to
            // the entity carries the new position.
            sourceEntity.PostSelfEvent(MovementChangedEventId, args);
            ChangeEntityAnimation("appear", false);
        }

        /// <summary>
        /// Walks up the parents to the nearest DorvinoRoom; null if there is none.
        /// </summary>
        private DorvinoRoom GetCurrentRoom()
        {
            for (Transform parent = sourceEntity.transform.parent; parent != null; parent = parent.parent)
            {
                DorvinoRoom room = parent.GetComponent<DorvinoRoom>();
                if (room)
                    return room;
            }

            return null;
        }

        public override void OnCombatMoveEnd()
        {
            charState.AddToAvailableStates(new LifecycleState[] { LifecycleState.PushedBack, LifecycleState.FocusedPushback });
        }

        public override void OnCanceled()
        {
            base.OnCanceled();
            // Canceling also posts a teleport to the current spot, so the entity plays "appear"
            // instead of staying in the "disappear" state.
            TeleportTo(sourceEntity.transform.position);
            charState.AddToAvailableStates(new LifecycleState[] { LifecycleState.PushedBack, LifecycleState.FocusedPushback });
        }
    }
}
