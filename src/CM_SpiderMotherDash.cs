/*
 * Moves the source entity in a straight dash toward its current target, driven by a "Translation"
 * animation event. At move start it caches movement data and the Spine animation, and records the
 * dash start position on the SpiderMotherBehaviour. An event with intParam 1 stops movement, finds
 * the farthest clear landing point, makes colliders triggers, scales animation speed and air time,
 * and spawns a damager that lives as long as the flight. Each update then interpolates the
 * position over DashInAirTime, and cancel or end restore colliders, time scale and movement.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

public class CM_SpiderMotherDash : CombatMoveScript
{
    /// <summary>
    /// Seconds HandleJump takes to lerp from start to landing point; AdjustValuesForSpeed rewrites
    /// it as the base value divided by DashSpeedMultiplier.
    /// </summary>
    [Header("Talk To Morgan before editing")]
    public float DashInAirTime = 0.7f;

    [Header("Editable Dash")]
    public float DashDistance = 5;
    /// <summary>
    /// Used as the Spine time scale and as a divisor of air time, e.g. 2 halves a 0.7 s flight to
    /// 0.35 s.
    /// </summary>
    public float DashSpeedMultiplier = 1;

    /// <summary>
    /// Layers the landing probe in SetTargetPosition treats as blocking.
    /// </summary>
    public LayerMask EnvironmentMask;

    private MovementData sourceMovementData;
    private MovementData targetMovementData;
    private Spine.Unity.SkeletonAnimation anim;
    private float inAirTimelapse;
    private bool isJumping;
    private float currentDistance;
    /// <summary>
    /// A value of -1 means the unscaled air time has not been captured yet.
    /// </summary>
    private float baseDashInAirTime = -1f;
    /// <summary>
    /// Spine time scale at move start, restored on cancel and end.
    /// </summary>
    private float previousTimeScale = 1f;

    /// <summary>
    /// Length from start to the collision-trimmed landing point; HandleJump stops moving once this
    /// is reached.
    /// </summary>
    private float distanceToActualPosition;

    private Vector2 initialSpiderPos;
    private Vector2 maxDistanceLandPosition;
    /// <summary>
    /// Reusable buffer for the overlap queries, created on first use with room for 10 colliders.
    /// </summary>
    private Collider2D[] hits;

    public override void OnCombatMoveStart()
    {
        sourceMovementData = sourceEntity.GetComponent<MovementData>();
        // The evade move can read this start point to retreat back to it.
        sourceEntity.GetComponent<SpiderMotherBehaviour>().DashStartLocation = sourceEntity.transform.position;
        anim = sourceEntity.GetComponent<Spine.Unity.SkeletonAnimation>();
        previousTimeScale = anim.timeScale;
    }

    public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
    {
        base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

        if (eventName == "Translation")
        {
            // Only intParam 1 starts the flight; any other value ends it, so HandleJump stops
            // moving the entity.
            isJumping = intParam == 1;

            if (isJumping)
            {
                sourceMovementData.StopMovement();
                sourceEntity.MovementEnable(false);
                inAirTimelapse = 0f;
                currentDistance = 0f;
                CalculateAttackParams();
                // Read after CalculateAttackParams, so the damager lifetime uses the
                // speed-adjusted air time.
                var damager = GetComponent<Damager>();
                damager.DamagerData.CircleLifetime = DashInAirTime;

                entity.PostSelfEvent(DorvinoEvents.SpawnDamager, null);
            }
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (isJumping)
        {
            HandleJump();
        }
    }

    private void HandleJump()
    {
        inAirTimelapse += DorvinoTime.GetElapsedGameTime(sourceEntity);

        // Motion ends when the travelled distance reaches the landing point or when the air time
        // runs out; a zero-length dash never moves.
        if (currentDistance < distanceToActualPosition && inAirTimelapse < DashInAirTime)
        {
            // Position follows elapsed time, e.g. 0.35 s into a 0.7 s flight puts the entity
            // halfway to the landing point.
            sourceEntity.transform.position = Vector2.Lerp(initialSpiderPos, maxDistanceLandPosition, Mathf.Clamp01(inAirTimelapse / DashInAirTime));
            currentDistance = Vector2.Distance(initialSpiderPos, sourceEntity.transform.position);

            DorvinoDebug.DrawCircle(sourceEntity.transform.position, 0.2f, Color.blue, 5f);
        }
    }

    private void ConfigureSpider(bool enableCollider)
    {
        // false makes the source's colliders triggers for the flight; true makes them solid again.
        sourceEntity.CollidersSetTrigger(!enableCollider);
    }

    public override void OnCanceled()
    {
        base.OnCanceled();

        ConfigureSpider(true);

        sourceEntity.MovementEnable(true);
        // anim is only assigned in OnCombatMoveStart.
        if (anim)
        {
            anim.timeScale = previousTimeScale;
        }

        var spider = sourceEntity.GetComponent<SpiderMotherBehaviour>();

        if (spider)
        {
            // Zero marks no recorded start; the evade move ignores a zero start location.
            spider.DashStartLocation = Vector2.zero;
        }
    }

    public override void OnCombatMoveEnd()
    {
        base.OnCombatMoveEnd();
        ConfigureSpider(true);
        if (anim)
        {
            anim.timeScale = previousTimeScale;
        }
        sourceEntity.MovementEnable(true);
    }

    private void CalculateAttackParams()
    {
        SetTargetPosition();
        ConfigureSpider(false);
        AdjustValuesForSpeed();
    }

    private void SetTargetPosition()
    {
        float sphereSize = 0.5f;
        // The direction is fixed at launch; the dash does not follow the target afterwards.
        var playerDir = (Vector2)(state.CurrentTarget.position - sourceEntity.transform.position);
        float increment = 0.1f;
        // The first sample lies 0.3 units along the line (0.2 plus one 0.1 step).
        float distanceWalked = 0.2f;

        initialSpiderPos = sourceEntity.transform.position;
        var currentPos = initialSpiderPos;
        var previousPos = currentPos;

        maxDistanceLandPosition = initialSpiderPos + playerDir.normalized * DashDistance;

        int maxColliderCount = 0;

        if (hits == null)
        {
            hits = new Collider2D[10];
        }

        // Steps 0.1 units toward the full-distance point, testing a 0.5-radius circle each time;
        // with DashDistance 5 about 48 steps reach the end. If the target is at the start
        // position, the end equals the start and the loop is skipped.
        while (maxColliderCount == 0 && Vector3.Distance(currentPos, maxDistanceLandPosition) > float.Epsilon)
        {
            distanceWalked += increment;
            previousPos = currentPos;
            currentPos = Vector2.Lerp(initialSpiderPos, maxDistanceLandPosition, Mathf.Clamp01(distanceWalked / DashDistance));

            maxColliderCount = Physics2D.OverlapCircleNonAlloc(currentPos, sphereSize, hits, EnvironmentMask);

            if (maxColliderCount > 0)
            {
                // Falls back to the last clear sample; a blocked first sample leaves the start
                // position, giving a zero-length dash.
                currentPos = previousPos;
            }
        }

        DorvinoDebug.DrawCircle(currentPos, 0.5f, Color.black, 5f);

        maxDistanceLandPosition = currentPos;
        distanceToActualPosition = Vector2.Distance(initialSpiderPos, currentPos);
    }

    private void AdjustValuesForSpeed()
    {
        anim.timeScale = DashSpeedMultiplier;
        // This changes the serialized field itself, always starting from the first unscaled value.
        if (baseDashInAirTime < 0f)
        {
            baseDashInAirTime = DashInAirTime;
        }
        DashInAirTime = baseDashInAirTime / DashSpeedMultiplier;
    }
}
