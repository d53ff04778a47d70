/*
 * Serializable data types for setting up combat moves in the inspector. There are move
 * declarations (a base with the move name and starting animation, extended with action, previous
 * move, target mask and hammer condition), a command that pairs a declaration with a weapon, and a
 * tag-to-layer-mask mapping. It also holds the cooldown timer and the per-event VFX entries that
 * CombatMove matches against animation events.
 */
using UnityEngine;
using static dorvino.code.game.Strings;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;
using dorvino.code.game.combat.datatypes;
using dorvino.code.engine;
using dorvino.code.game.scriptableobjects.crafting;


namespace dorvino.code.game.combat.datatypes
{
    [System.Serializable]
    public class ZaldezoCombatMoveDeclaration : MinionCombatMoveDeclaration
    {
        public bool StartAnimLoop = false;

        [DorvinoProperty("dorvino.code.game.Strings+ZaldezoActionSet.Values")]
        public string ZaldezoAction;

        [DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string PreviousCombatMove;

        public LayerMask TargetMask;

        public HammerCondition HammerCondition = HammerCondition.DoesntMatter;
    }

    [System.Serializable]
    public class MinionCombatMoveDeclaration
    {
        // Animation vars
        [DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string MoveName;

        public string StartingAnimation;


    }

    [System.Serializable]
    public struct CombatMoveCommand
    {
        public ZaldezoCombatMoveDeclaration MoveDeclaration;
        public Weapon Weapon;

        /// <summary>
        /// Because CombatMoveCommand is a struct, this clears only the copy it is called on.
        /// </summary>
        public void Reset()
        {
            MoveDeclaration = null;
            Weapon = null;
        }
    }




    [System.Serializable]
    public class LayerMaskAsignation
    {
        public string SourceTag;
        public LayerMask LayerMask;
    }


    /// <summary>
    /// Reset sets both the duration and the remaining time. Each Update subtracts the source's
    /// elapsed game time, so TimeLeft can go below zero.
    /// </summary>
    [System.Serializable]
    public class MoveCooldown
    {
        float totalDuration;
        float timeLeft;

        public float TimeLeft
        {
            get { return timeLeft; }
        }

        public float TotalDuration
        {
            get { return totalDuration; }
        }


        public void Reset(float cooldown)
        {
            timeLeft = cooldown;
            totalDuration = cooldown;
        }

        public void Update(Entity sourceEntity)
        {
            timeLeft -= DorvinoTime.GetElapsedGameTime(sourceEntity);
        }
    }

    /// <summary>
    /// Matched in CombatMove.TrySpawnVFX when both AnimationEvent and Animation equal the incoming
    /// event.
    /// </summary>
    [System.Serializable]
    public class CombatMoveVFX
    {
        public string Animation;

        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;

        public GameObject Effect;

        public VFXOrientation Orientation;

        public bool ShouldMoveWithSource;
    }
}
