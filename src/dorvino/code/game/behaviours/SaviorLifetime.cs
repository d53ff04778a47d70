/*
 * Limits how long a helper character stays. After Lifetime seconds of game time, or when a
 * PlayerDied event arrives, it stops its behaviour tree and pathfinding and plays the end combat
 * move. When that move's animation completes, it recycles itself. Start gathers the references,
 * and Update polls the player-death callback from the event bus every frame.
 */
using NodeCanvas.BehaviourTrees;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class SaviorLifetime : DorvinoBehaviour
    {
        /// <summary>
        /// Name passed with each poll of the persistent PlayerDied event; every instance uses the
        /// same string.
        /// </summary>
        private const string UniqueName = "savior_lifetime";
        public string EndAnimation;
        public string EndCombatMoveID;
        public float Lifetime = 15f;
        private float timelapse;
        private bool runningAway;
        private CombatMoves combatMoves;
        private BehaviourTreeOwner behaviourTree;
        private CharacterStats charStats;
        private PathfinderBehaviour pathFinder;
        private DorvinoBusSystem.FrameEventCallback OnPlayerDeath_cb;

        private void Start()
        {
            behaviourTree = GetComponent<BehaviourTreeOwner>();
            combatMoves = entity.GetComponent<CombatMoves>();
            charStats = GetComponent<CharacterStats>();
            pathFinder = GetComponent<PathfinderBehaviour>();
            OnPlayerDeath_cb = new DorvinoBusSystem.FrameEventCallback(OnPlayerDeath);
        }

        private void Update()
        {
            if (Globals.Instance)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PlayerDied, UniqueName, OnPlayerDeath_cb);
            }
            timelapse += DorvinoTime.GetElapsedGameTime(entity);
            // Running away waits until no combat move is active and does not start at zero
            // willpower; runningAway keeps it from starting twice. With Lifetime 15 and a move
            // still running at 15.2 seconds, RunAway happens on the first frame after that move
            // ends.
            if (timelapse >= Lifetime && charStats.CurrentWillpower > 0f && !runningAway && !combatMoves.HasActiveMove())
            {
                RunAway();
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId != DorvinoEvents.AnimationEvent) return;

            var args = eventArgs as AnimationEventArgs;
            if (runningAway && args.AnimationName == EndAnimation && args.AnimationEvent == "Complete")
            {
                // Recycling happens only after RunAway has started, so the end animation
                // completing at any other time leaves the object alive.
                gameObject.Recycle();
            }
        }

        private void RunAway()
        {
            runningAway = true;
            if (behaviourTree) behaviourTree.enabled = false;
            if (pathFinder) pathFinder.enabled = false;
            if (combatMoves) combatMoves.ExecuteCombatMove(EndCombatMoveID, EndAnimation, 0);
        }

        /// <summary>
        /// Makes the lifetime check pass on the next Update; the willpower and active-move
        /// conditions still apply.
        /// </summary>
        public void End()
        {
            timelapse = Lifetime;
        }

        /// <summary>
        /// Player death calls RunAway directly, bypassing the timer, willpower and active-move
        /// checks.
        /// </summary>
        private void OnPlayerDeath(DorvinoEventArgs args)
        {
            RunAway();
        }
    }
}
