/*
 * Dash move that picks a heading relative to the current target and turns it in 45° steps until
 * DorvinoPhysics.FreeLaneToTarget reports a clear lane. The entity then faces along that heading
 * for the rest of the move. OnCombatMoveStart computes the heading and caches MovementData and
 * AnimationPlayback. OnCombatMoveEnd uses those cached components, so it must come after a start.
 */
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

/// <summary>
/// Only equality with DashDirectionBackward is tested in this file; the numeric values -1 and 1 are
/// never read.
/// </summary>
public enum DashDirection
{
  DashDirectionBackward = -1,
  DashDirectionForward = 1
}

public class CM_StrigaDash : CombatMoveScript
{
  [Tooltip("")]
  public DashDirection DashDirection;
  [Tooltip("")]
  public LayerMask Layer;
  [Tooltip("")]
  public float LaneWidth;
  [Tooltip("")]
  public float LaneLength;
  private Vector3 initialLookAt;
  private MovementData md;
  private SkeletonAnimation sa;
  private dorvino.code.game.behaviours.AnimationPlayback ap;
  private Vector2 dashDirection;

  public override void OnCombatMoveStart()
  {
    initialLookAt = sourceEntity.transform.localScale;
    // Backward points from the target to the entity. Forward points from the entity to the target.
    if (this.DashDirection == DashDirection.DashDirectionBackward)
      dashDirection = (sourceEntity.transform.position - state.CurrentTarget.position).normalized;
    else
      dashDirection = (state.CurrentTarget.position - sourceEntity.transform.position).normalized;
    float angle = 45f;
    // Tries up to eight headings, each 45° counter-clockwise from the last. If none is free, the
    // eighth rotation completes a full turn and leaves the original heading.
    for (int index = 0; index < 8; ++index)
    {
      if (DorvinoPhysics.FreeLaneToTarget((Vector2) sourceEntity.transform.position, (Vector2) sourceEntity.transform.position + dashDirection * LaneLength, Layer, LaneWidth, LaneLength, new Transform[0]))
        break;
      dashDirection = (Vector2) (Quaternion.Euler(0.0f, 0.0f, angle) * (Vector3) dashDirection);
    }
    md = sourceEntity.GetComponent<MovementData>();
    sa = sourceEntity.GetComponent<SkeletonAnimation>();
    ap = sourceEntity.GetComponent<dorvino.code.game.behaviours.AnimationPlayback>();
    // Face updates are switched off so the facing set below is kept until OnCombatMoveEnd turns
    // them back on.
    ap.AllowFaceUpdate = false;
    md.Facing = dashDirection;
    // Mirroring follows the target's side, not the dash heading. The skeleton is flipped when the
    // entity stands to the right of the target.
    sa.skeleton.FlipX = sourceEntity.transform.position.x > state.CurrentTarget.transform.position.x;
  }

  public override void OnCombatMoveEnd()
  {
    Vector2 facing;
    // A backward dash ends facing opposite its heading, back toward where the target was. A
    // forward dash keeps facing along the heading.
    if (this.DashDirection != DashDirection.DashDirectionBackward)
      facing = dashDirection;
    else
      facing = -dashDirection;
    md.Facing = facing;
    ap.AllowFaceUpdate = true;
  }
}
