/*
 * Makes the source entity leap away from its current target, or in a random direction without one,
 * optionally back to where a dash began. The first "Translation" event of a move stops movement,
 * picks the retreat point, trims it with a stepped collision probe against Layer, and scales
 * animation speed and air time. jumpCalculated stops later events from recalculating until the
 * next move start. Every Translation event sets isJumping from intParam and disables colliders
 * while airborne; updates interpolate toward the trimmed point, and cancel or end re-enable
 * colliders and movement and reset the time scale to 1.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

public class CM_SpiderMotherEvade : CombatMoveScript
{
    [Header("Talk To Morgan before editing")]
    public float DashInAirTime = 0.7f;

    [Header("Editable Dash")]
    public float DashDistance = 5;
    public float DashSpeedMultiplier = 1;
    /// <summary>
    /// When set, the leap heads back to SpiderMotherBehaviour.DashStartLocation if one is recorded
    /// within DashDistance.
    /// </summary>
    public bool UseDashLocation;
    /// <summary>
    /// Layers that block the landing probe.
    /// </summary>
    public LayerMask Layer;

    private MovementData sourceMovementData;
    private MovementData targetMovementData;
    private Vector3 targetPos;
    private Spine.Unity.SkeletonAnimation anim;
    private float inAirTimelapse;
    private bool isJumping;
    private float currentDistance;
    private float baseDashInAirTime = -1f;

    private float distanceToActualPosition;

    private Vector2 initialSpiderPos;
    private Vector2 maxDistanceLandPosition;
    /// <summary>
    /// Reset at move start so the landing point is chosen once per move, even though Translation
    /// also fires to end the flight.
    /// </summary>
    private bool jumpCalculated;
    private Collider2D[] hits;

    public override void OnCombatMoveStart()
    {
        anim = sourceEntity.GetComponent<Spine.Unity.SkeletonAnimation>();
        sourceMovementData = sourceEntity.GetComponent<MovementData>();
        jumpCalculated = false;
    }

    public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
    {
        base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

        if (eventName == "Translation")
        {
            if (!jumpCalculated)
            {
                sourceMovementData.StopMovement();
                sourceEntity.MovementEnable(false);
                inAirTimelapse = 0f;
                currentDistance = 0f;
                SetRetreatPosition();
                AdjustValuesForSpeed();
                jumpCalculated = true;
            }

            isJumping = intParam == 1;
            // Colliders are switched off outright while intParam is 1, rather than made triggers
            // as in the dash.
            entity.CollidersEnable(!isJumping);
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

        // Stops on reaching the trimmed distance or when the air time runs out.
        if (currentDistance < distanceToActualPosition && inAirTimelapse < DashInAirTime)
        {
            // e.g. 0.35 s into a 0.7 s flight puts the entity halfway to the landing point.
            sourceEntity.transform.position = Vector2.Lerp(initialSpiderPos, maxDistanceLandPosition, Mathf.Clamp01(inAirTimelapse/ DashInAirTime));
            currentDistance = Vector2.Distance(initialSpiderPos, sourceEntity.transform.position);

            DorvinoDebug.DrawCircle(sourceEntity.transform.position, 0.2f, Color.blue, 5f);
        }
    }

    public override void OnCanceled()
    {
        base.OnCanceled();

        entity.CollidersEnable(true);
        // Resets to 1 rather than to a saved earlier scale.
        anim.timeScale = 1;
        sourceEntity.MovementEnable(true);
    }

    public override void OnCombatMoveEnd()
    {
        base.OnCombatMoveEnd();

        entity.CollidersEnable(true);
        anim.timeScale = 1;
        sourceEntity.MovementEnable(true);
    }

    private void AdjustValuesForSpeed()
    {
        anim.timeScale = DashSpeedMultiplier;
        // The field is set in place, always starting from the first unscaled value.
        if (baseDashInAirTime < 0f)
        {
            baseDashInAirTime = DashInAirTime;
        }
        DashInAirTime = baseDashInAirTime / DashSpeedMultiplier;
    }

    private void SetRetreatPosition()
    {
        Vector3 maxDistancePos;

        if (state.CurrentTarget)
        {
            var sourcePos = sourceEntity.transform.position;
            // diff points from target to source, so the leap goes straight away; target at (0,0),
            // source at (3,4) and DashDistance 5 give (6,8).
            var diff = sourceEntity.transform.position - state.CurrentTarget.position;

            maxDistancePos = sourcePos + diff.normalized * DashDistance;
        }
        else
        {
            // Without a target, a random point DashDistance away is used.
            maxDistancePos = sourceEntity.transform.position + (Vector3)DorvinoMath.RandomOnUnitCircle2(DashDistance);
        }

        var targetPosition = maxDistancePos;

        if (UseDashLocation)
        {
            Vector2 startLocation = sourceEntity.GetComponent<SpiderMotherBehaviour>().DashStartLocation;

            // Zero means no recorded start; a start farther than DashDistance keeps the
            // away-from-target point.
            if (startLocation != Vector2.zero && Vector2.Distance(sourceEntity.transform.position, startLocation) <= DashDistance)
            {
                targetPosition = startLocation;
            }
        }

        // A point exactly at the world origin is treated as unset and replaced by a random point
        // DashDistance away.
        if (targetPosition == Vector3.zero)
        {
            targetPosition = sourceEntity.transform.position + (Vector3)DorvinoMath.RandomOnUnitCircle2(DashDistance);
        }

        DorvinoDebug.DrawCircle(targetPosition, 0.5f, Color.yellow, 2f);

        float sphereSize = 0.5f;
        int maxColliderCount = 0;
        // The lerp fraction divides by DashDistance, so for a nearer target the steps shrink: a
        // start location 2.5 units away with DashDistance 5 is sampled every 0.05 units.
        float maxDistance = DashDistance;
        float increment = 0.1f;
        float distanceWalked = 0.2f;

        initialSpiderPos = sourceEntity.transform.position;
        var currentPos = initialSpiderPos;
        var previousPos = currentPos;

        maxDistanceLandPosition = targetPosition;

        if (hits == null)
        {
            hits = new Collider2D[10];
        }

        // Stops at the first sample whose 0.5-radius circle overlaps Layer, or when the sample
        // reaches the target point.
        while (maxColliderCount == 0 && Vector3.Distance(currentPos, maxDistanceLandPosition) > float.Epsilon)
        {
            distanceWalked += increment;
            previousPos = currentPos;
            currentPos = Vector2.Lerp(initialSpiderPos, maxDistanceLandPosition, Mathf.Clamp01(distanceWalked / maxDistance));

            maxColliderCount = Physics2D.OverlapCircleNonAlloc(currentPos, sphereSize, hits, Layer);

            if (maxColliderCount > 0)
            {
                // The last clear sample becomes the landing point; a blocked first sample gives a
                // zero-length leap.
                currentPos = previousPos; 
            }
        }

        maxDistanceLandPosition = currentPos;

        distanceToActualPosition =  Vector2.Distance(initialSpiderPos, currentPos);
        DorvinoDebug.DrawCircle(currentPos, 0.5f, Color.yellow, 5f);
    }
}
