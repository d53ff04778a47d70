/*
 * Boosts one combat move while the buff lasts. On each CombatMoveStarted named TargetCombatMove,
 * it sets the active move's speed curve to NewAnimationCurve and raises its input scale by
 * SpeedScaleBonus. boostedSettings and restoreInputScale remember which settings object holds the
 * bonus and how to undo it, so OnRemoved can put the original input scale back. The curve is not
 * restored.
 */
using UnityEngine;
using dorvino.code.game.combat;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using DG.Tweening;


namespace dorvino.code.game.buffs
{
    class ImproveShovelMovement : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        public float SpeedScaleBonus = 2f;

        public AnimationCurve NewAnimationCurve;

        private Entity buffTarget;
        private ZaldezoCombatMoves zaldezoCM;
        /// <summary>
        /// Held as object only so it can be compared by reference with the active move's settings.
        /// </summary>
        private object boostedSettings;
        private System.Action restoreInputScale;
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;
            zaldezoCM = buffTarget.GetComponent<ZaldezoCombatMoves>();
            
            buffTarget.RegisterForEvents(OnEntityEvents);
        }
        
        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
            restoreInputScale?.Invoke();
            restoreInputScale = null;
            boostedSettings = null;
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.CombatMoveStarted)
            {
                CombatMoveEventArgs args = eventArgs as CombatMoveEventArgs;

                if (args.Settings.Name == TargetCombatMove)
                {
                    zaldezoCM.ActiveCombatMove.Settings.Speed.Curve = NewAnimationCurve;
                    // The bonus is added once per settings instance on top of its original input
                    // scale, which is restored when the buff is removed.
                    var settings = zaldezoCM.ActiveCombatMove.Settings;
                    // Example: an InputScale of 1 with a bonus of 2 becomes 3. If the same
                    // settings start again, they stay at 3. A different settings object first
                    // restores the old one to 1 and then receives its own bonus.
                    if (!ReferenceEquals(boostedSettings, settings))
                    {
                        restoreInputScale?.Invoke();
                        boostedSettings = settings;
                        var originalInputScale = settings.Speed.InputScale;
                        // The lambda captures this settings instance and its value before the
                        // bonus. The restore therefore still targets this instance after the
                        // active move changes.
                        restoreInputScale = () => settings.Speed.InputScale = originalInputScale;
                        settings.Speed.InputScale += SpeedScaleBonus;
                    }
                }
            }
        }
    }
}
