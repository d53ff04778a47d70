/*
 * Runs a friendly, temporary Leshy hand that periodically teleports and leaves for good after a
 * set lifetime or when the player dies. Time is counted in the entity's game time in Unity's
 * Update. Leaving means a "Disappear" combat move; when that move ends while leaving, the hand
 * posts its pathfinder collider bounds so the pathfinding grid can update for that area, and then
 * recycles its GameObject. Player deaths come from polling the global PlayerDied event under this
 * instance's own key.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class LeshyHandFriendly : DorvinoBehaviour
    {
        public Collider2D PathfinderCollider;
        public LayerMask TeleportationTargetLayer;
        public GameObject HitTarget;

        public float Lifetime = 15;
        public float TimeUntilRespawnOnZaldezo = 15;

        /// <summary>
        /// Start replaces the default with the instance ID, giving each hand its own key when
        /// polling PlayerDied.
        /// </summary>
        private string UniqueName = "LeshyHandFriendly";
        private DorvinoBusSystem.FrameEventCallback OnPlayerDeath_cb;

        float timelapse;
        /// <summary>
        /// Set by RunAway and never cleared. It blocks a second lifetime-triggered RunAway, and
        /// only while it is set does a finished Disappear recycle the hand.
        /// </summary>
        bool runningAway = false;
        private CombatMoves combatMoves;

    
        void Start()
        {
            UniqueName = GetInstanceID().ToString();
            // Reads entity in Start, so the base behaviour must have set entity by then.
            combatMoves = entity.GetComponent<CombatMoves>();

            OnPlayerDeath_cb = OnPlayerDeath;
        }

        private void Update()
        {
            // Polling is skipped when no Globals instance exists.
            if (Globals.Instance)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PlayerDied, UniqueName, OnPlayerDeath_cb);
            }

            timelapse += DorvinoTime.GetElapsedGameTime(entity);

            // Waits for any active move to finish, so the hand never starts leaving in the middle
            // of a move.
            if (timelapse >= Lifetime && !runningAway && !combatMoves.HasActiveMove())
            {
                RunAway();
            }

            if (!entity.IsDead && combatMoves.ActiveCombatMove == null)
            {
                timelapse += DorvinoTime.GetElapsedGameTime(entity);
                if (timelapse >= TimeUntilRespawnOnZaldezo)
                {
                    // Teleports with a null target, unlike the enemy hands, which pass the
                    // transform they track.
                    combatMoves.ExecuteCombatMove("LeshyHandTeleport", "disappear", TeleportationTargetLayer.value, null, true);
                }
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.CombatMoveEnded:
                    {
                        CombatMoveEndedEventArgs args = eventArgs as CombatMoveEndedEventArgs;
                        if (runningAway && args.Name == "Disappear")
                        {
                            ObstacleColliderBoundsEventArgs eventArg = new ObstacleColliderBoundsEventArgs();
                            // Posting the bounds before recycling lets the pathfinding grid update
                            // the area the hand occupied.
                            eventArg.ColliderBounds = PathfinderCollider.bounds;

                            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject, eventArg);
                            gameObject.Recycle();
                        }
                    }
                    break;
            }
        }

        private void OnPlayerDeath(DorvinoEventArgs args)
        {
            RunAway();
        }

        private void RunAway()
        {
            runningAway = true;
            if (combatMoves)
            {
                // The null check covers the case where no CombatMoves component was found; with
                // none, the hand never starts the Disappear move and is not recycled.
                combatMoves.ExecuteCombatMove("Disappear", "disappear");
            }
        }
    }
}
