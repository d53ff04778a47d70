/*
 * A hammer extension that makes the hammer bounce back off the first entity it hits and then fly
 * back to that entity, repeating until the bounce limit is passed or the target dies. All bounce
 * state is kept in the hammer's HammerExtensionsData. OnHammerHit starts a bounce, or continues
 * one, by pushing the hammer away from the target. OnHammerStopped aims the hammer back at the
 * target, and OnHammerCall drops the bounce. CarryOnFromTarget hands control back to the hammer's
 * own flight whenever the bounce ends.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.damagers;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/BounceOnTarget")]
    public class HE_BounceOnTarget : HammerExtension
    {
        public float BaseSpeed;
        public AnimationCurve BounceAwaySpeed;
        public AnimationCurve BounceReturnSpeed;
        public int MaxBounceCount;

        public override void OnHammerHit(DMG_FlyingHammer hammer, Entity other, Vector2 direction)
        {
            HammerExtensionsData data = hammer.ExtensionsData;
            // The bounce direction defaults to the reverse of the hit direction. When a source
            // entity exists, it points from the hammer toward that source instead, so the hammer
            // bounces back toward its thrower.
            Vector2 bounceAwayDirection = -direction;
            if (hammer.AttackData.SourceEntity != null)
            {
                bounceAwayDirection = -(hammer.transform.position - hammer.AttackData.SourceEntity.transform.position).normalized;
            }

            // A repeat hit on the current bounce target counts as a bounce and costs bad luck.
            if (data.BounceIsActive && data.BounceTarget == other)
            {
                data.BounceCount++;
                PayBadLuckCost(hammer);
                // Passing the bounce limit, or losing the target, resets the bounce data and lets
                // the hammer carry on its normal flight.
                if (data.BounceCount > MaxBounceCount || IsTargetNullOrDead(hammer))
                {
                    ClearBounceData(hammer);
                    hammer.CarryOnFromTarget();
                    return;
                }

                hammer.State.SetObjective(bounceAwayDirection, BaseSpeed, BounceAwaySpeed, HammerObjectivesPriority);
                data.BounceCount++;
            }

            // Only a hit made while no target is set starts a bounce. While a bounce is running,
            // hits on other entities change nothing here.
            if (data.BounceTarget == null)
            {
                SetBounceData(hammer, other);
                // A target without a CharacterState cannot be checked for death, so the bounce is
                // dropped at once.
                if (data.BounceTargetState == null)
                {
                    ClearBounceData(hammer);
                    hammer.CarryOnFromTarget();
                    return;
                }
                
                hammer.State.SetObjective(bounceAwayDirection, BaseSpeed, BounceAwaySpeed, HammerObjectivesPriority);
                data.BounceCount++;
            }
        }

        public override void OnHammerCall(DMG_FlyingHammer hammer)
        {
            ClearBounceData(hammer);
        }

        public override void OnHammerStopped(DMG_FlyingHammer hammer)
        {
            HammerExtensionsData data = hammer.ExtensionsData;
            // If the target died or vanished while the hammer was bouncing away, the hammer
            // resumes normal flight instead of returning.
            if (IsTargetNullOrDead(hammer))
            {
                ClearBounceData(hammer);
                hammer.CarryOnFromTarget();
                return;
            }
            
            // The target is removed from CollisionHitMemory before the hammer is aimed back at it,
            // so the next contact is not treated as already remembered.
            hammer.CollisionHitMemory.Remove(data.BounceTarget);
            hammer.State.SetObjective(data.BounceTarget.transform, BaseSpeed, BounceReturnSpeed, HammerObjectivesPriority);
        }

        private bool IsTargetNullOrDead(DMG_FlyingHammer hammer)
        {
            HammerExtensionsData data = hammer.ExtensionsData;
            // The target counts as gone when its reference is null, when it has no CharacterState,
            // or when that state reports LifecycleState.Dead.
            return data.BounceTarget == null ||
                   data.BounceTargetState == null ||
                   data.BounceTargetState.HasActiveState(LifecycleState.Dead);
        }

        private void ClearBounceData(DMG_FlyingHammer hammer)
        {
            hammer.ExtensionsData.BounceIsActive = false;
            hammer.ExtensionsData.BounceTarget = null;
            hammer.ExtensionsData.BounceTargetState = null;
            hammer.ExtensionsData.BounceCount = 0;
        }

        private void SetBounceData(DMG_FlyingHammer hammer, Entity target)
        {
            hammer.ExtensionsData.BounceIsActive = true;
            hammer.ExtensionsData.BounceTarget = target;
            // The CharacterState found here may be null; OnHammerHit checks it right after this
            // call.
            hammer.ExtensionsData.BounceTargetState = target.GetComponent<CharacterState>();
            hammer.ExtensionsData.BounceCount = 0;
        }
    }
}
