/*
 * Runs at most one combat move at a time for an entity and tracks per-move cooldowns by name.
 * ExecuteCombatMove looks the move up by id, refuses it while another move runs (unless forced) or
 * while its cooldown is pending, then spawns it and sets it up with this entity's movement data.
 * It can also start the move's cooldown right away. Each update ticks every cooldown and drains
 * TriggerCooldown bus events. Self events reach the active move, Destroyed flushes buffered moves
 * and cancels the active one, and subclasses fill in the request, recovery and flush hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine.systems;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat
{
    [RequireComponent(typeof(MovementData))]
    [RequireComponent(typeof(AnimationPlayback))]
    public class CombatMoves : DorvinoBehaviour
    {
        /// <summary>
        /// Null while idle, which is what HasActiveMove tests.
        /// </summary>
        public CombatMove ActiveCombatMove;

        /// <summary>
        /// Keyed by the move's Settings.Name; entries are never removed, only reset by AddCooldown.
        /// </summary>
        public Dictionary<string, MoveCooldown> Cooldowns;

        public string DodgeAnimantion = "dodge";

        protected AnimationPlayback animationPlayback;
        protected MovementData movementData;

        private DorvinoBusSystem.FrameEventCallback OnTriggerCooldown_cb;

        public override void GetReferences()
        {
            base.GetReferences();

            OnTriggerCooldown_cb = OnTriggerCooldown;

            animationPlayback = GetComponent<AnimationPlayback>();
            movementData = GetComponent<MovementData>();
            ActiveCombatMove = null;

            Cooldowns = new Dictionary<string, MoveCooldown>();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            UpdateCooldowns();
            // Cooldown triggers from the bus are consumed under the name "combat_moves".
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.TriggerCooldown, "combat_moves", OnTriggerCooldown_cb);
        }

        private void OnTriggerCooldown(DorvinoEventArgs eventArgs)
        {
            CombatMoveEventArgs combatMoveEvent = eventArgs as CombatMoveEventArgs;
            // The arguments must be CombatMoveEventArgs; the named move's cooldown restarts with
            // its configured length.
            AddCooldown(combatMoveEvent.Settings.Name, combatMoveEvent.Settings.Cooldown);
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.CombatMoveRequested:
                    OnCombatMoveRequested(eventArgs);
                    break;
                case DorvinoEvents.AnimationReachedRecoveryStart:
                    OnRecoveryStart(eventArgs);
                    break;
                case DorvinoEvents.AnimationEvent:
                    OnAnimationEvent(eventArgs);
                    break;
                default:
                    // Every event id not handled above falls through here, including Destroyed.
                    OnSourceEntityEvent(eventId, eventArgs);
                    break;
            }
        }

        private void OnSourceEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            // Destroyed is handled before the active-move check, so buffered moves are flushed
            // even when no move is running.
            if (eventId == DorvinoEvents.Destroyed)
            {
                FlushBufferedMoves();
                ForceCancelActiveMove(false);
                return;
            }

            if (!HasActiveMove())
            {
                return;
            }

            ActiveCombatMove.OnSourceEntityEvent(eventId, eventArgs);
        }

        private void OnAnimationEvent(DorvinoEventArgs eventArgs)
        {
            AnimationEventArgs args = eventArgs as AnimationEventArgs;

            if (!HasActiveMove())
            {
                return;
            }

            ActiveCombatMove.OnSourceAnimationEvent(args.AnimationName, args.AnimationEvent, args.FloatParam,
                args.IntParam, args.StringParam, args.AnimationRawName);
        }

        private void UpdateCooldowns()
        {
            foreach (var cooldown in Cooldowns)
            {
                // Each cooldown is updated with this entity.
                cooldown.Value.Update(entity);
            }
        }

        protected virtual void OnRecoveryStart(DorvinoEventArgs eventArgs)
        {
        }

        protected virtual void OnCombatMoveRequested(DorvinoEventArgs eventArgs)
        {
        }

        public void ExecuteCombatMove(string combatMoveName, string startingAnimation, LayerMask targetMask = default, Transform targetTransform = null, bool force = false, bool animationOverridesDeathAnim = false)
        {
            // A forced request ends the current move without playing idle; an unforced one is
            // ignored while any move runs.
            if (force && HasActiveMove())
            {
                ActiveCombatMove.EndCombatMove(false);
            }
            else if (HasActiveMove())
            {
                return;
            }

            CombatMove combatMove = Globals.Content.CombatMoves.GetById(combatMoveName);

            DorvinoDebug.Assert(combatMove != null, "Move Prefab not found in Combat Moves Holder");

            // This check comes after a forced end, so forcing a move that is still cooling down
            // cancels the current move and starts nothing.
            if (IsCombatMoveInCooldown(combatMoveName))
            {
                return;
            }

            ActiveCombatMove = combatMove.Spawn();

            if (targetTransform != null)
            {
                // Sets the input direction to the unit vector toward the target before Setup; a
                // target offset of (3, 4) gives (0.6, 0.8).
                movementData.InputDirection = (targetTransform.position - transform.position).normalized;
            }

            ActiveCombatMove.Setup(entity, movementData, startingAnimation, false, targetMask, targetTransform, null, null, animationOverridesDeathAnim);

            // Otherwise the cooldown starts only when a TriggerCooldown event arrives for this
            // move.
            if (ActiveCombatMove.Settings.ApplyCooldownOnStart)
            {
                AddCooldown(combatMove.Settings.Name, combatMove.Settings.Cooldown);
            }
        }

        public bool HasActiveMove()
        {
            return ActiveCombatMove != null;
        }

        public void ForceCancelActiveMove(bool playIdle = false)
        {
            if (!HasActiveMove())
            {
                return;
            }

            ActiveCombatMove.EndCombatMove(playIdle);
        }

        public virtual void FlushBufferedMoves()
        {
        }

        public bool HasActiveMove(string name)
        {
            return HasActiveMove() && ActiveCombatMove.Settings.Name == name;
        }

        public string CurrentCombatMoveName
        {
            get { return ActiveCombatMove == null ? null : ActiveCombatMove.Settings.Name; }
        }

        public float CurrentCombatMoveDuration
        {
            // Reports the move's Cooldown setting as its duration, and -1 when no move is active.
            get { return ActiveCombatMove == null ? -1f : ActiveCombatMove.Settings.Cooldown; }
        }

        public bool IsCombatMoveInCooldown(string combatMove)
        {
            // A name never added is not in cooldown, and neither is an entry whose TimeLeft has
            // reached zero.
            return Cooldowns.ContainsKey(combatMove) && Cooldowns[combatMove].TimeLeft > 0f;
        }

        protected void AddCooldown(string moveName, float cooldown)
        {
            if (!Cooldowns.ContainsKey(moveName))
            {
                Cooldowns.Add(moveName, new MoveCooldown());
            }

            // Adding a move that is already cooling restarts its timer with the new length.
            Cooldowns[moveName].Reset(cooldown);
        }
    }
}
