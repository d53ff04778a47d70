/*
 * Retunes one combat move each time it starts on the buffed entity. The move's animation speed
 * curve and input scale are replaced, the damager's sweep duration is set, and the whirlwind
 * component's interval between damagers is set. OnApply caches the entity's ZaldezoCombatMoves and
 * subscribes OnEntityEvents to the entity's events, and OnRemoved unsubscribes it. The handler
 * does all the writing, so nothing changes until a matching CombatMoveStarted event arrives.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.combat;
    using dorvino.code.game.combat.datatypes;
    using dorvino.code.game.combat.moves;

    /// <summary>
    /// Modifies the animation speed curve and the damager timing of the sickle whirlwind combat move
    /// </summary>
    internal class ImproveSickleWhirlwindMovement : BuffEffect
    {
        /// <summary>
        /// Move name compared with the Settings.Name of each started move; the attribute draws its
        /// choices from the combat move name list.
        /// </summary>
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        public AnimationCurve NewAnimationCurve;
        /// <summary>
        /// Written to Speed.InputScale of the active move, next to the replacement curve.
        /// </summary>
        public float NewSpeedScale = 2f;
        /// <summary>
        /// Written to TimeBetweenDamagers on the move's CM_ZaldezoScytheWhirlwind component.
        /// </summary>
        public float NewDamagerInterval = 0.3f;
        /// <summary>
        /// Written to the damager's ArcTotalSweepDuration.
        /// </summary>
        public float NewDamagerSpeed = 0.3f;

        private Entity buffTarget;
        private ZaldezoCombatMoves zaldezoCM;

        /// <summary>
        /// Only the target and its ZaldezoCombatMoves are cached here. The changes are made later by
        /// the event handler, each time the target move becomes active.
        /// </summary>
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;
            this.zaldezoCM = buffTarget.GetComponent<ZaldezoCombatMoves>();

            buffTarget.RegisterForEvents(OnEntityEvents);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.CombatMoveStarted)
            {

                CombatMoveEventArgs combatMoveEventArgs = eventArgs as CombatMoveEventArgs;
                // The name check uses the event's settings, but the writes below go to
                // zaldezoCM.ActiveCombatMove. They rely on the move that just started being the
                // active one when the event is handled.
                if (combatMoveEventArgs.Settings.Name == TargetCombatMove)
                {
                    zaldezoCM.ActiveCombatMove.Settings.Speed.Curve = NewAnimationCurve;
                    zaldezoCM.ActiveCombatMove.Settings.Speed.InputScale = NewSpeedScale;

                    Damager damager = zaldezoCM.ActiveCombatMove.gameObject.GetComponent<Damager>();
                    damager.DamagerData.ArcTotalSweepDuration = NewDamagerSpeed;

                    CM_ZaldezoScytheWhirlwind whirlwind = zaldezoCM.ActiveCombatMove.gameObject.GetComponent<CM_ZaldezoScytheWhirlwind>();
                    whirlwind.TimeBetweenDamagers = NewDamagerInterval;
                }
            }
        }
    }
}
