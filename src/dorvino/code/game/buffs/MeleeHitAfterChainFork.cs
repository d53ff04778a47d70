/*
 * Remembers the entity last caught by the hook. When the hook-throw-end animation reaches its
 * InputBuffering event, it asks for the ZaldezoMeleeInstant3 move with the equipped hammer, if
 * that entity is tagged enemy and heavier than the buffed entity. Both steps run in
 * OnEntityEvents, which is subscribed in OnApply and unsubscribed in OnRemoved.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.behaviours;
    using dorvino.code.game.utils;

    internal class MeleeHitAfterChainFork : BuffEffect
    {
        private Entity hookTarget;
        private Entity buffTarget;
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            this.buffTarget = buffTarget;
            base.OnApply(buffTarget, buffDuration);
            buffTarget.RegisterForEvents(OnEntityEvents);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
			if (eventId == DorvinoEvents.HookHit) {

                HookHitEventArgs  hookHitEventArgs = eventArgs as HookHitEventArgs;
                // Replaced on each HookHit; the animation branch reads whatever entity was stored
                // last.
                hookTarget = hookHitEventArgs.Target;
            }
            // The check on hookTarget uses Unity's object truthiness, so an unset or destroyed
            // target skips the branch.
            if (eventId == DorvinoEvents.AnimationEvent && hookTarget
                && hookTarget.HasTag("enemy"))
            {

                AnimationEventArgs animationEventArgs = eventArgs as AnimationEventArgs;
                if (animationEventArgs.AnimationName == "hook_throw_end" && animationEventArgs.AnimationEvent == "InputBuffering")
                {
                    CharacterStats enemyStats = hookTarget.GetComponent<CharacterStats>();
                    CharacterStats playerStats = buffTarget.GetComponent<CharacterStats>();

                    // Strictly heavier: enemy weight 3 against player weight 2 triggers the move,
                    // and equal weights do not.
                    if (enemyStats[Stat.Weight] > playerStats[Stat.Weight])
                    {
                        // ForceCancelCurrentMove is false, so the request does not ask to cut the
                        // current move short.
                        buffTarget.PostSelfEvent(DorvinoEvents.CombatMoveRequested, new ZaldezoCombatMoveChangingEventArgs()
                        {
                            CombatMoveName = "ZaldezoMeleeInstant3",
                            CombatMoveAction = "Melee",
                            ForceCancelCurrentMove = false,
                            CurrentMoveWeapon = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer,
                        });
                    }

                }
            }
        }
    }

}
