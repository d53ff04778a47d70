/*
 * Makes each start of one chosen combat move hurt its user: pure damage of Damage is dealt to the
 * buffed entity. The class subscribes to the entity's own events in OnApply and unsubscribes the
 * same method in OnRemoved.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.moves;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.buffs {
    class SelfHarmOnCM : BuffEffect {
        public float Damage = 1f;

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

            if (eventId == DorvinoEvents.CombatMoveStarted) {
                CombatMoveEventArgs args = eventArgs as CombatMoveEventArgs;
                // Only an exact name match with TargetCombatMove triggers damage.
                // CombatMoveStarted is expected to carry CombatMoveEventArgs.
                if (args.Settings.Name == TargetCombatMove) {
                    // buffTarget is passed for both entity arguments, and the GameObject's name is
                    // passed as the final argument.
                    CombatRules.DealPureDamage(
                        buffTarget,
                        buffTarget,
                        Damage,
                        new Vector2(),
                        new Vector2(),
                        false,
						null,
						false,
                        true,
                        gameObject.name);
                }
            }
        }
    }
}
