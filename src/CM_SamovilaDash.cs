/*
 * Picks a dash direction that starts pointing away from the current target, turned by
 * StartingAngleOffset degrees, and checks a lane of LaneWidth by LaneLength along it. If that lane
 * is not free, it turns 45 degrees and tries again. When the move starts, face updates are
 * switched off, Facing is set to the dash direction and the skeleton is flipped by which side of
 * the target the entity is on. When the move ends, Facing is set to the reverse of the dash
 * direction and face updates are switched back on.
 */
using UnityEngine;
using dorvino.code.game.behaviours;

public class CM_SamovilaDash : dorvino.code.game.combat.datatypes.CombatMoveScript
{
    public float StartingAngleOffset;

    public LayerMask Layer;

    public float LaneWidth;
    public float LaneLength;

    private Vector3 initialLookAt;

    private dorvino.code.game.components.MovementData md;

    Spine.Unity.SkeletonAnimation sa;

    AnimationPlayback ap;

    Vector2 dashDirection;
    public override void OnCombatMoveStart()
    {

        initialLookAt = sourceEntity.transform.localScale;
        // Subtracting the target position from this entity's position gives a vector from the
        // target towards the entity, so the dash begins pointing away from the target.
        dashDirection = (sourceEntity.transform.position - state.CurrentTarget.position).normalized;
         
        // Atan2 is given (y, x), so the angle is measured from the +X axis.
        float angle = Mathf.Atan2(dashDirection.y, dashDirection.x) * Mathf.Rad2Deg;

        // The offset is added in degrees, then converted to radians for Cos and Sin.
        Vector3 eulerRotation = new Vector3(Mathf.Cos((angle + StartingAngleOffset) * Mathf.Deg2Rad), Mathf.Sin((angle + StartingAngleOffset) * Mathf.Deg2Rad), 0);

        dashDirection = eulerRotation.normalized;

        float rotationAngle = 45;

        // Each miss turns the direction 45 degrees counterclockwise. If all eight lanes are
        // blocked, the eight turns add up to 360 degrees, so the dash uses the first direction
        // tested.
        for (int i = 0; i < 8; i++)
        {
            bool foundFreeLane = dorvino.code.game.utils.DorvinoPhysics.FreeLaneToTarget(sourceEntity.transform.position, (Vector2)
                sourceEntity.transform.position + dashDirection * LaneLength, Layer, LaneWidth, LaneLength);

            if (foundFreeLane)
                break;

            dashDirection = Quaternion.Euler(0,0, rotationAngle) * dashDirection;
        }

        md = sourceEntity.GetComponent<dorvino.code.game.components.MovementData>();
        sa = sourceEntity.GetComponent<Spine.Unity.SkeletonAnimation>();
        ap = sourceEntity.GetComponent<AnimationPlayback>();

        // Face updates stay off until OnCombatMoveEnd so that the Facing set below holds for the
        // whole dash. OnCombatMoveEnd uses the components cached here, so the start must run
        // first.
        ap.AllowFaceUpdate = false;

        md.Facing = dashDirection;
        // FlipX is true when this entity is to the right of its target, for example at x 5 against
        // a target at x 2.
        sa.skeleton.FlipX = sourceEntity.transform.position.x > state.CurrentTarget.position.x;
    }

    public override void OnCombatMoveEnd()
    {
        md.Facing = dashDirection * -1;
        ap.AllowFaceUpdate = true;
    }
}
