/*
 * Drives an enemy Leshy hand that teleports toward its target when it has waited long enough or
 * drifted too far. The check runs only while the hand is alive, has a target and has no combat
 * move running, and time is counted with the entity's game time. Starting the teleport turns the
 * behaviour tree off, and the CombatMoveEnded event for "LeshyHandTeleport" turns it back on and
 * restarts the count. Destruction switches off the tree and pathfinder collider and drops the
 * target. When the "spawn" animation completes, both come back on and the hand goes idle.
 */
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

public class LeshyHand_L2_Behaviour : DorvinoBehaviour
{
    public Collider2D CollisionDetector;
    [Header("Pathfinder collider")]
    public Collider2D PathfinderCollider;
    public BehaviourTreeOwner BehaviourTree;

    public float TimeUntilRespawnOnZaldezo = 10;
    public float MinDistanceToTarget = 10;
    public float TargetTrackingRange = 12;
    public GameObject HitTarget;

    public bool isLeftHand;
    public LayerMask TeleportationTargetLayer;

    [HideInInspector]
    public Transform Target;

    /// <summary>
    /// Set in GetReferences; OnUpdate reads ActiveCombatMove from it every frame, so GetReferences
    /// must have run before the first update.
    /// </summary>
    private CombatMoves combatMoves;
    /// <summary>
    /// Game time counted since the last spawn, teleport end or destruction; it only grows while the
    /// hand is alive, targeted and idle.
    /// </summary>
    private float timelapse;

    public override void GetReferences()
    {
        base.GetReferences();
        combatMoves = GetComponent<CombatMoves>();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!entity.IsDead && Target && combatMoves.ActiveCombatMove == null)
        {
            timelapse += DorvinoTime.GetElapsedGameTime(entity);
            float distance = Vector2.Distance(Target.transform.position, transform.position);
            // Teleport when the wait has run out or the target is far, but only inside tracking
            // range. With the defaults 10, 10 and 12, a target 11 units away triggers at once, a
            // target 5 units away only after 10 seconds of counted time, and a target 13 units
            // away never.
            if (timelapse >= TimeUntilRespawnOnZaldezo || distance >= MinDistanceToTarget)
            {
                if (distance <= TargetTrackingRange)
                {
                    // The tree is paused so it does not drive the hand while the teleport plays;
                    // CombatMoveEndedEventHandler re-enables it.
                    BehaviourTree.enabled = false;
                    combatMoves.ExecuteCombatMove("LeshyHandTeleport", "disappear", TeleportationTargetLayer.value, Target, true);
                }
            }
        }
    }
    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);
        switch (eventId)
        {
            case DorvinoEvents.AnimationEvent: AnimationEventHandler(eventArgs); break;
            case DorvinoEvents.Destroyed: EntityKilledEventHandler(eventArgs); break;
            case DorvinoEvents.CombatMoveEnded: CombatMoveEndedEventHandler(eventArgs); break;
        }
    }
    private void EntityKilledEventHandler(DorvinoEventArgs eventArgs)
    {

        BehaviourTree.enabled = false;
        PathfinderCollider.enabled = false;
        UpdatepathfindingGridForLeshyHand();

        timelapse = 0;
        // With no target the OnUpdate condition fails, so no teleport starts until Target is
        // assigned again.
        Target = null;
    }
    private void CombatMoveEndedEventHandler(DorvinoEventArgs eventArgs)
    {
        CombatMoveEndedEventArgs args = eventArgs as CombatMoveEndedEventArgs;

        // The args cast yields null for other event types, and moves with any other name leave the
        // tree and collider as they are.
        if (args != null && args.Name == "LeshyHandTeleport")
        {
            BehaviourTree.enabled = true;
            PathfinderCollider.enabled = true;
            UpdatepathfindingGridForLeshyHand();

            timelapse = 0;
        }
    }
    private void AnimationEventHandler(DorvinoEventArgs eventArgs)
    {
        AnimationEventArgs animationArgs = eventArgs as AnimationEventArgs;
        // The cast result is used without a null check, so every AnimationEvent is expected to
        // carry AnimationEventArgs.
        if (animationArgs.AnimationName == "spawn" && animationArgs.AnimationEvent == "Complete")
        {
            // Posting to itself lets the entity's own animation handling switch to a looping idle;
            // DoNothingIfSameAnimation avoids restarting idle if it is already playing.
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs() { AnimationName = "idle", Loop = true, DoNothingIfSameAnimation = true });

            BehaviourTree.enabled = true;
            PathfinderCollider.enabled = true;

            UpdatepathfindingGridForLeshyHand();

            timelapse = 0;
        }
    }
    public void UpdatepathfindingGridForLeshyHand()
    {}
}
