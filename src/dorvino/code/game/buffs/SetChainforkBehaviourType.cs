/*
 * Changes how the grappling-hook move behaves when it starts. On each start of TargetCombatMove,
 * the active move's CM_GrapplingHook component is assigned HookBehaviourType. The subscription to
 * the entity's events happens in OnApply and is undone in OnRemoved.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.moves;
using static dorvino.code.game.Strings;
using dorvino.code.game.combat.damagers;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Set Chainfork Type")]
    class SetChainforkBehaviourType : BuffEffect {

        public HookBehaviourType HookBehaviourType;


        [DorvinoProperty( "dorvino.code.game.Strings+CombatMoveNames.Values" )]
        public string TargetCombatMove;

        Entity buffTarget;
        CombatMoves cm;


        public override void OnApply( Entity buffTarget, float buffDuration ) {
            base.OnApply( buffTarget, buffDuration );

            this.buffTarget = buffTarget;
            buffTarget.RegisterForEvents( OnEntityEvents );
            cm = buffTarget.GetComponent<CombatMoves>();

        }

        public override void OnRemoved( Entity buffTarget ) {
            base.OnRemoved( buffTarget );

            buffTarget.UnregisterFromEvents( OnEntityEvents );
        }

        void OnEntityEvents( uint eventId, DorvinoEventArgs eventArgs ) {
            if (eventId == DorvinoEvents.CombatMoveStarted) {
                CombatMoveEventArgs args = eventArgs as CombatMoveEventArgs;
                // The cm check skips targets that have no CombatMoves component.
                if (args.Settings.Name == TargetCombatMove && cm) {
                    // Relies on ActiveCombatMove already being the started move when this event
                    // fires, and on that move carrying a CM_GrapplingHook component.
                    var hook = cm.ActiveCombatMove.GetComponent<CM_GrapplingHook>();
                    hook.HookBehaviourType = HookBehaviourType;
                }
            }
        }

    }
}
