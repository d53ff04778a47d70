/*
 * Per-move runtime state shared between CombatMove and its scripts. Reset restores the enabled
 * colliders and hurtbox and clears the target, animation name, recovery flag and target mode.
 */
using UnityEngine;

namespace dorvino.code.game.combat.datatypes
{
    [System.Serializable]
    public class CombatMoveState
    {
        public Transform CurrentTarget { get; private set; }

        public bool HurtboxEnabled;
        public bool CollidersEnabled;

        public bool PassedRecoveryStart;
        public string CurrentAnimationName;

        public bool IsInTargetMode;

        public void Reset()
        {
            HurtboxEnabled = true;
            PassedRecoveryStart = false;
            CollidersEnabled = true;
            CurrentAnimationName = null;
            CurrentTarget = null;
            IsInTargetMode = false;
        }

        public void SetNewTarget(Transform target)
        {
            CurrentTarget = target;
        }
    }
}
