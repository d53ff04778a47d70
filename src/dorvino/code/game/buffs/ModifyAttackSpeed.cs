/*
 * While the chosen combat move runs, sets the target's AnimationPlayback.baseTimeScale to
 * AttackSpeedMultiplier, and sets it back to 1 when that move ends. Start and end arrive as
 * CombatMoveStarted and CombatMoveEnded events on the buffed entity, handled by OnEntityEvents.
 * targetMoveActive records that the scale is currently changed, so removing the buff mid-move
 * still restores it.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.behaviours;
    using dorvino.code.game.combat;
    using dorvino.code.game.combat.datatypes;
    using dorvino.code.game.combat.moves;

    /// <summary>
    /// Modifies the animation playback speed while the target combat move is active
    /// </summary>
    [AddComponentMenu("Dorvino/Buffs/Buff - Modify CM Damage")]
    class ModifyAttackSpeed : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        /// <summary>
        /// Assigned to baseTimeScale outright, not multiplied into it, for as long as the move
        /// runs.
        /// </summary>
        public float AttackSpeedMultiplier = 1f;
        private Entity buffTarget;
        private AnimationPlayback animPlayback;
        private bool targetMoveActive;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;

            buffTarget.RegisterForEvents(OnEntityEvents);

            animPlayback = buffTarget.GetComponent<AnimationPlayback>();
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
            if (targetMoveActive)
            {
                // Restores 1 rather than a saved earlier value, matching what the move-ended
                // branch writes.
                this.animPlayback.baseTimeScale = 1;
                targetMoveActive = false;
            }
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.CombatMoveStarted)
            {
                var castEventArgs = eventArgs as CombatMoveEventArgs;
                if (castEventArgs.Settings.Name == TargetCombatMove)
                {
                    this.animPlayback.baseTimeScale = AttackSpeedMultiplier;
                    targetMoveActive = true;
                }
            }
            if (eventId == DorvinoEvents.CombatMoveEnded)
            {
                // Ended events carry the move name directly, unlike the started event, which
                // carries it in Settings.
                var castEventArgs = eventArgs as CombatMoveEndedEventArgs;
                if (castEventArgs.Name == TargetCombatMove)
                {
                    this.animPlayback.baseTimeScale = 1;
                    targetMoveActive = false;
                }
            }
        }
    }
}
