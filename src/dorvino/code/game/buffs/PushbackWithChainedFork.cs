/*
 * Gives the grappling-hook combat move named TargetCombatMove a pushback while the buff is on.
 * OnApply subscribes to the target's entity events and caches its CombatMoves, and OnRemoved
 * unsubscribes. When a matching move starts, the handler flags the CM_GrapplingHook on the active
 * move to push back and sets its distance.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add pushback to chainfork")]
    class PushbackWithChainedFork : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        public float PushbackDistance = 3;

        private CombatMoves cm;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.RegisterForEvents(OnEntityEvents);

            cm = buffTarget.GetComponent<CombatMoves>();
        }
        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            // Must match the RegisterForEvents call in OnApply, or the handler keeps running after
            // the buff ends.
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }
        void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            // The CombatMoveStarted event is read the same way as in the other magic-use
            // buffs.
            if (eventId == DorvinoEvents.CombatMoveStarted)
            {
                var args = (eventArgs as CombatMoveEventArgs);
                if (args.Settings.Name == TargetCombatMove && cm)
                {
                    // Requires that the active combat move is already the one that just started
                    // and carries a CM_GrapplingHook component. Otherwise fork is null and the
                    // assignments below would fail.
                    var fork = cm.ActiveCombatMove.GetComponent<CM_GrapplingHook>();
                    fork.ShouldDoPushback = true;
                    fork.PushbackDistance = PushbackDistance;
                }
            }
        }
    }
}
