/*
 * Marks the target with a lock-in effect for as long as the move runs, and lets a hit on the
 * caster interrupt the move. The effect is spawned as a child of the target at zero offset when
 * the move starts. It is recycled on both a normal end and a cancel. A Hit event on the source
 * entity executes its "Staggered" combat move, passing "stagger".
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.combat.moves
{
    internal class CM_Nightingale_Guided_Arrows : CombatMoveScript
    {
        public GameObject LockInVFX;

        private GameObject VFXInstance;
        
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            VFXInstance = LockInVFX.Spawn(state.CurrentTarget.transform, Vector2.zero);
        }
        
        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();

            VFXInstance.Recycle();
        }

        public override void OnCanceled()
        {
            base.OnCanceled();
            
            VFXInstance.Recycle();
        }

        public override void OnSourceEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSourceEntityEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.Hit)
            {
                CombatMoves nocnitsaCombatMoves = sourceEntity.GetComponent<CombatMoves>();
                nocnitsaCombatMoves.ExecuteCombatMove("Staggered", "stagger");
            }
        }
    }
}
