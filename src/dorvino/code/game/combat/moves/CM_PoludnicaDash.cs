/*
 * Picks a dash direction for the Poludnica when her move is set up. A 3-unit ray cast from her
 * along the line away from the current target is tested against EnvironmentMask. If nothing is hit
 * she dashes away from the target; otherwise she dashes toward the centre of the room that
 * encloses her, with her collider disabled. End and cancel both turn that collider back on.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_PoludnicaDash : CombatMoveScript
    {
        public LayerMask EnvironmentMask;
        
        /// <summary>
        /// Set only when the away ray is blocked; Setup then disables the collider.
        /// </summary>
        bool isDashingTowardsRoomCenter = false;
        private Collider2D poludnicaCollider;
        
        public override void OnCanceled()
        {
            base.OnCanceled();

            if (poludnicaCollider)
            {
                poludnicaCollider.enabled = true;
            }
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            
            if (poludnicaCollider)
            {
                poludnicaCollider.enabled = true;
            }
        }

        public override void Setup(Entity sourceEntity, CombatMoveState state, CombatMoveData settings,
            MovementData movementData, CombatMoveInstanceData instanceData, LayerMask targetMask, float attackSpeed)
        {
            base.Setup(sourceEntity, state, settings, movementData, instanceData, targetMask, attackSpeed);

            // Written into InputDirection, and facing is recomputed so the dash moves along the
            // chosen line.
            movementData.InputDirection = GetDashDirection(movementData);
            movementData.ComputeFacing(true);

            if (isDashingTowardsRoomCenter)
            {
                poludnicaCollider = sourceEntity.GetComponent<Collider2D>();
                poludnicaCollider.enabled = false;
            }
        }

        private Vector2 GetDashDirection(MovementData movementData)
        {
            RaycastHit2D[] hitsBuffer = new RaycastHit2D[10];
            
            // Source minus target, so this points away from the target.
            Vector2 toPlayerDirection = sourceEntity.transform.position - state.CurrentTarget.transform.position;
            // Only the hit count matters: any environment hit within 3 units blocks the away dash.
            int hitsCount = Physics2D.RaycastNonAlloc(sourceEntity.transform.position, toPlayerDirection, hitsBuffer, 3f, EnvironmentMask);

            if (hitsCount == 0)
            {
                return toPlayerDirection;
            }

            isDashingTowardsRoomCenter = true;
            // GetCurrentRoom returns null if no ancestor has a DorvinoRoom, and this line then reads
            // its transform.
            return GetCurrentRoom().transform.position - sourceEntity.transform.position;
        }

        private DorvinoRoom GetCurrentRoom()
        {
            // Walks up the parents to the nearest DorvinoRoom.
            Transform currentTransform = sourceEntity.transform.parent;
            while (currentTransform != null)
            {
                DorvinoRoom room = currentTransform.GetComponent<DorvinoRoom>();
                if (room)
                {
                    return room;
                }
                currentTransform = currentTransform.parent;
            }
            return null;
        }
    }
}
