/*
 * Dash move with its own nested DashDirection enum. The heading is the entity-minus-target vector
 * scaled by the enum value, turned in 45° steps until a clear lane is found. The entity faces
 * along that heading while face updates are off. OnCombatMoveEnd reuses the components cached at
 * start.
 */
using UnityEngine;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.game.scriptableobjects;

public class CM_StuhacWindcallerDash : CombatMoveScript
{

    [Tooltip("Layers to test for collisions")]
    public LayerMask Layer;

    [Tooltip("Width of the dash")]
    public float LaneWidth;

    [Tooltip("Width of the dash")]
    public float LaneLength;

    public DashDirection direction;

    private Vector3 initialLookAt;
    private MovementData md;
    private SkeletonAnimation sa;
    private AnimationPlayback ap;
    private Vector2 dashDirection;

    /// <summary>
    /// Separate from the top-level DashDirection. Away (1) keeps the vector pointing from the
    /// target to the entity, and Towards (-1) reverses it toward the target.
    /// </summary>
    public enum DashDirection
    {
        Towards = -1,
        Away = 1
    }

    public override void OnCombatMoveStart()
    {
        initialLookAt = sourceEntity.transform.localScale;
        dashDirection =  (sourceEntity.transform.position - state.CurrentTarget.position).normalized * (int)direction;

        float angle = 45f;
        // Up to eight tries, 45° apart; after eight failures the heading is back where it started.
        for (int i = 0; i < 8; i++)
        {
            var foundLane = DorvinoPhysics.FreeLaneToTarget(sourceEntity.transform.position, sourceEntity.transform.position + (Vector3)dashDirection * LaneLength, Layer, LaneWidth, LaneLength);

            if (foundLane)
                break;
            else
            {
                dashDirection = (Vector2)(Quaternion.Euler(0, 0, angle) * (Vector3)dashDirection);
            }
        }

        md = sourceEntity.GetComponent<MovementData>();
        sa = sourceEntity.GetComponent<SkeletonAnimation>();
        ap = sourceEntity.GetComponent<AnimationPlayback>();

        ap.AllowFaceUpdate = false;
        md.Facing = dashDirection;
        // Mirroring depends only on which side of the target the entity stands on, not on the dash
        // heading.
        sa.Skeleton.FlipX = sourceEntity.transform.position.x > state.CurrentTarget.transform.position.x;
    }


    public override void OnCombatMoveEnd()
    {
        // Facing is flipped at the end for either enum value. The top-level dash flips it only
        // when dashing backward.
        md.Facing = dashDirection * -1;
        ap.AllowFaceUpdate = true;
    }
}
