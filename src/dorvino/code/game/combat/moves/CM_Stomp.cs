/*
 * Drives a jump-and-land stomp from animation events. "Jump" posts an event that turns off the
 * source's colliders. "IsInAir" posts a position change to where the target is expected after
 * AnticipationTime, or to this object's own position when there is no target. "Land" spawns
 * DamagerTemplate at the source aimed only at the Player layer, then turns the colliders back on.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.game.components;

namespace dorvino.code.game.combat.moves
{
    class CM_Stomp : CombatMoveScript
    {
        public DamagerAttackScript DamagerTemplate;
        public float AnticipationTime;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            switch (eventName)
            {
                case "Jump":
                    sourceEntity.PostSelfEvent((int)DorvinoEvents.CollidersChanged, new CollidersChangedEventArgs() { Enabled = false });
                    break;
                case "Land":
                    var damager = DamagerTemplate.Spawn(sourceEntity.transform.position, sourceEntity.transform.rotation);
                    // 1 shifted by the layer index masks only the Player layer; the zero direction
                    // gives no aim.
                    damager.Configure(sourceEntity, settings, Vector2.zero, 1 << LayerMask.NameToLayer("Player"), null);
                    sourceEntity.PostSelfEvent((int)DorvinoEvents.CollidersChanged, new CollidersChangedEventArgs() { Enabled = true });
                    break;
                case "IsInAir":
                    if (state.CurrentTarget != null)
                    {
                        var targetMovement = state.CurrentTarget.GetComponent<MovementData>();
                        var targetDirection = new Vector3(targetMovement.Facing.x, targetMovement.Facing.y, state.CurrentTarget.position.z);
                        // Predicted spot is the target's position plus facing times current
                        // desired speed times AnticipationTime, e.g. speed 4 and 0.5 s put it 2
                        // units ahead.
                        var destination = state.CurrentTarget.position + targetDirection.normalized * targetMovement.DesiredSpeed.magnitude * AnticipationTime;
                        sourceEntity.PostSelfEvent((int)DorvinoEvents.PositionChanged, new MovementChangedEventArgs() { Position = destination });
                    }
                    else
                    {
                        sourceEntity.PostSelfEvent((int)DorvinoEvents.PositionChanged, new MovementChangedEventArgs() { Position = gameObject.transform.position });
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
