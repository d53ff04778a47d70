/*
 * Refunds stamina whenever the buffed entity starts one chosen combat move. OnApply caches the
 * target's CharacterStats and subscribes OnEntityEvents to the entity's own events. OnRemoved
 * unsubscribes the same method, so the two calls must stay paired.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.buffs {
    class ReduceCMCost : BuffEffect {
        /// <summary>
        /// Flat amount of stamina given back on each matching move start. The move's own cost is
        /// left unchanged.
        /// </summary>
        public float StaminaCostReduction = 5;
        [DorvinoProperty( "dorvino.code.game.Strings+CombatMoveNames.Values" )]
        public string TargetCombatMove;

        Entity buffTarget;
        CharacterStats charStats;

        public override void OnApply( Entity buffTarget, float buffDuration ) {
            base.OnApply( buffTarget, buffDuration );

            this.buffTarget = buffTarget;
            charStats = buffTarget.GetComponent<CharacterStats>();
            buffTarget.RegisterForEvents( OnEntityEvents );
        }

        public override void OnRemoved( Entity buffTarget ) {
            base.OnRemoved( buffTarget );

            buffTarget.UnregisterFromEvents( OnEntityEvents );
        }

        void OnEntityEvents( uint eventId, DorvinoEventArgs eventArgs ) {

            if(eventId == DorvinoEvents.CombatMoveStarted) {
                CombatMoveEventArgs args = eventArgs as CombatMoveEventArgs;
                // The match is an exact string comparison against TargetCombatMove.
                // CombatMoveStarted is expected to carry CombatMoveEventArgs, since the cast
                // result is used directly.
                if(args.Settings.Name == TargetCombatMove) {
                    charStats.RecoverStamina( StaminaCostReduction );
                }
            }
        }

    }
}
