/*
 * Drives a Leshy hand that either chases its target with timed teleports or, on request,
 * disappears for good and reports it. In the smash mode it teleports like the simpler hand: it
 * must be alive, targeted and idle, the counter or distance must pass its threshold, and the
 * target must be in range. Setting TriggerDisappear makes the next idle frame run a "Disappear"
 * move. When that move ends, the hand shuts down and posts LeshyArmDissapeared globally, and a
 * completed "sweep" animation posts the same event. When destroyed, the hand revives after two
 * seconds unless a LeshyWasKilled event has been seen. Each update also polls that global event
 * under this instance's own key.
 */
using NodeCanvas.BehaviourTrees;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

public class LeshyHand_L3_Behaviour : DorvinoBehaviour
{
    public Collider2D CollisionDetector;
    [Header("Pathfinder collider")]
    public Collider2D PathfinderCollider;
    public GameObject HitTarget;
    public BehaviourTreeOwner BehaviourTree;
    public bool isLeftHand;
    public LayerMask TeleportationTargetLayer;
    public CombatMoves LeshyCombatMvoes;

    [HideInInspector]
    public LeshyHandMode LeshyHandMode = LeshyHandMode.LeshyHandModeSmash;
    [HideInInspector]
    public Transform Target;
    [HideInInspector]
    public bool TriggerDisappear;

    public float TimeUntilRespawnOnZaldezo = 10;
    public float MinDistanceToTarget = 10;
    public float TargetTrackingRange = 12;

    private float timelapse;
    private CombatMoves combatMoves;
    private CharacterState charState;
    /// <summary>
    /// Set by OnLeshyKilled and never cleared, so once the main Leshy has died, no later
    /// destruction of this hand leads to a revive.
    /// </summary>
    private bool leshyWasKilled;

    /// <summary>
    /// Passed as the listener key to ProcessPersistentEvents; Start replaces the default with the
    /// entity ID so each hand has its own key.
    /// </summary>
    private string UniqueName = "LeshyHand_L3_Behaviour";

    private void Start()
    {
        UniqueName = EntityId.ToString();
    }
    public override void GetReferences()
    {
        base.GetReferences();
        combatMoves = GetComponent<CombatMoves>();
        charState = GetComponent<CharacterState>();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if(LeshyHandMode== LeshyHandMode.LeshyHandModeDoNotUse)
        {
            return;
        }

        if (!entity.IsDead && Target && this.LeshyHandMode == LeshyHandMode.LeshyHandModeSmash && combatMoves.ActiveCombatMove == null)
        {
            timelapse += DorvinoTime.GetElapsedGameTime(entity);
            float distance = Vector2.Distance(Target.transform.position, transform.position);
            // Same rule as the simpler hand: with the defaults 10, 10 and 12, a target 11 units
            // away triggers at once, one 5 units away after 10 seconds, and one 13 units away
            // never.
            if (timelapse >= TimeUntilRespawnOnZaldezo || distance >= MinDistanceToTarget)
            {
                if (distance <= TargetTrackingRange)
                {
                    BehaviourTree.enabled = false;
                    combatMoves.ExecuteCombatMove("LeshyHandTeleport", "disappear", TeleportationTargetLayer.value, Target, true);
                }
            }
        }
        // Checked after the teleport block, so a disappear request waits for any running move,
        // including a teleport, to end first.
        if (!entity.IsDead && combatMoves && combatMoves.ActiveCombatMove == null && TriggerDisappear)
        {
            TriggerDisappear = false;
            // Target is cleared before the call, so the Disappear move is given a null target and
            // OnUpdate stops teleporting afterwards.
            Target = null;
            BehaviourTree.enabled = false;
            combatMoves.ExecuteCombatMove("Disappear", "disappear", TeleportationTargetLayer.value, Target, true);
        }

        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LeshyWasKilled, UniqueName, OnLeshyKilled);
    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);
        switch (eventId)
        {
            case DorvinoEvents.AnimationEvent: AnimationEventHandler(eventArgs); break;
            case DorvinoEvents.CombatMoveEnded: CombatMoveEndedEventHandler(eventArgs); break;
            case DorvinoEvents.Destroyed: EntityKilledEventHandler(eventArgs); break;
        }
    }
    /// <summary>
    /// Unlike the simpler hand, this leaves the behaviour tree and target as they are and schedules
    /// a revive instead.
    /// </summary>
    private void EntityKilledEventHandler(DorvinoEventArgs eventArgs)
    {

        PathfinderCollider.enabled = false;
        UpdatepathfindingGridForLeshyHand();

        timelapse = 0;

        StartCoroutine(ReviveRoutine());
    }

    private IEnumerator ReviveRoutine()
    {
        yield return new WaitForSeconds(2f);
        // The two-second wait gives OnLeshyKilled a chance to set leshyWasKilled before the revive
        // is decided.
        if (charState)
        {
            if (!leshyWasKilled)
            {
                charState.ReviveNonZaldezoEntity("spawn");
            }
        }
    }

    private void CombatMoveEndedEventHandler(DorvinoEventArgs eventArgs)
    {
        CombatMoveEndedEventArgs args = eventArgs as CombatMoveEndedEventArgs;

        if (args != null && args.Name == "LeshyHandTeleport")
        {
            PathfinderCollider.enabled = true;
            BehaviourTree.enabled = true;
            UpdatepathfindingGridForLeshyHand();

            timelapse = 0;
        }

        // Disappear ends with the hand fully inert: no collision, no pathing and no tree. Only a
        // new spawn animation turns these back on.
        if (args != null && args.Name == "Disappear")
        {
            CollisionDetector.enabled = false;
            PathfinderCollider.enabled = false;
            BehaviourTree.enabled = false;
            UpdatepathfindingGridForLeshyHand();

            timelapse = 0;

            ArmDissapearedEventArgs eventArg = new ArmDissapearedEventArgs();
            eventArg.Entity = entity;

            // The event carries this entity so a global listener can tell which arm has gone.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.LeshyArmDissapeared, eventArg);
        }
    }
    private void AnimationEventHandler(DorvinoEventArgs eventArgs)
    {
        AnimationEventArgs animationArgs = eventArgs as AnimationEventArgs;

        if (animationArgs.AnimationName == "spawn" && animationArgs.AnimationEvent == "Complete")
        {
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs() { AnimationName = "idle", Loop = true, DoNothingIfSameAnimation = true });

            // Re-enables the collision detector too, because a Disappear may have switched it off
            // before a revive.
            CollisionDetector.enabled = true;
            BehaviourTree.enabled = true;
            PathfinderCollider.enabled = true;

            UpdatepathfindingGridForLeshyHand();

            timelapse = 0;
        }

        // A finished sweep ends the hand through CharacterState.OnDeath and reports the arm as
        // gone, just like the end of Disappear.
        if (animationArgs.AnimationName == "sweep" && animationArgs.AnimationEvent == "Complete")
        {
            CharacterState state = GetComponent<CharacterState>();
            state.OnDeath(false, true);

            ArmDissapearedEventArgs eventArg = new ArmDissapearedEventArgs();
            eventArg.Entity = entity;

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.LeshyArmDissapeared, eventArg);
        }
    }
    public void UpdatepathfindingGridForLeshyHand()
    {}

    private void OnLeshyKilled(DorvinoEventArgs eventArgs)
    {
        leshyWasKilled = true;
    }
}
