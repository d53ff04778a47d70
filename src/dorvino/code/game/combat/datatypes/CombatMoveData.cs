/*
 * Per-move settings that CombatMove reads when it sets up, aims, leads, spawns damagers and ends a
 * move. MeleeAttack selects between the hit-bonus and projectile damager counts and between the
 * two spawn intervals.
 */
using System.Collections.Generic;
using UnityEngine;
using static dorvino.code.game.Strings;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [System.Serializable]
    public class CombatMoveData
    {
        [DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string Name;

        public bool FriendlyFireOn;
        public bool AffectDestructibles;
        public bool PlayIdleOnCMEnd = true;
        public bool ForceHorizontalFacing;

        public float StaminaCost = 10;

        public float LuckCost;
        public float TurnRateMultiplier = 1;
        public ScaledCurve Speed = new ScaledCurve();
        public bool LookAtEnabled;
        public bool AutoAim;
        public bool InstantTurnOnStart;
        public float InstantTurnAngle = 45;
        public float Cooldown = 5;
        public float AnticipationTime;
        public float MinAnticipationDistance = 2;
        /// <summary>
        /// When left null or empty, any animation's Complete or Interrupted event ends the move.
        /// </summary>
        public List<string> EndingAnimations;

        public float animationTimeScale = 1f;

        public bool Powershot;
        public bool IgnoreAttackSpeed;
        public bool IgnoreProjectilesCount;
        public bool HighlightTargetOnDamagerSpawned;
        
        public float SearchTargetRange = 10f;
        /// <summary>
        /// Used in CombatMove as the parry distance limit and as the distance at which the source
        /// stops translating toward its target.
        /// </summary>
        public float EffectiveActionRange = 0.5f;

        public bool MeleeAttack;

        public bool SummoningCM;
        public bool IgnoreShovelCancel;

        public bool IsMagicItem;

        public bool IgnoreShield = false;
        public float ShieldDeflectionAngles = 90;
        public bool IgnoreInvulnerability = false;

        /// <summary>
        /// When true and no target is given, CombatMove searches within SearchTargetRange.
        /// </summary>
        public bool NeedsTarget = true;

        public bool ApplyCooldownOnStart = true;

        public WeaponType WeaponType;

        public float TimeBetweenMeleeDamagerSpawns = 0.2f;
        public float TimeBetweenRangedDamagerSpawns = 0.2f;
        public WeaponUsed WeaponUsed;

        public bool NoStaggerDuringCM = true;

    }
}
