/*
 * Turns a FocusedPushback state on this character into a moving hazard. Each frame OnUpdate
 * compares that state with the isSliding flag, so StartMoving runs once when the state begins and
 * StopMoving runs once when it ends. StartMoving spawns a "Circular" damager as a child of this
 * transform and configures it from this entity and its own Damager, aimed at TargetMask.
 * StopMoving recycles that damager.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    [RequireComponent(typeof(Damager))]
    public class PushableEnemiesBehaviour : DorvinoBehaviour
    {
        public LayerMask TargetMask;
        
        private DamagerID dmgGO;
        
        /// <summary>
        /// Records whether the damager is out, so the pushback state is acted on only when it
        /// starts or stops and not on every frame.
        /// </summary>
        private bool isSliding;
        
        private CharacterState charState;
        private Collider2D obstacleCollider;
        

        public override void GetReferences()
        {
            base.GetReferences();
            obstacleCollider = GetComponent<Collider2D>();
            charState = GetComponent<CharacterState>();
        }

        public override void OnUpdate()
        {
            if (!isSliding && charState.HasActiveState(LifecycleState.FocusedPushback))
            {
                StartMoving();
            }
            else if (isSliding && !charState.HasActiveState(LifecycleState.FocusedPushback))
            {
                StopMoving();
            }
        }

        protected virtual void StartMoving()
        {
            isSliding = true;
            SpawnDamager();
        }
        
        protected virtual void StopMoving()
        {
            isSliding = false;
            // Guards against dmgGO never having been assigned.
            if (dmgGO)
            {
                dmgGO.Recycle<DamagerID>();
            }
        }
        
        private void SpawnDamager()
        {
            DamagerID prefab = Globals.Content.Damagers.GetById("Circular");
            // The damager is spawned at local offset zero under this transform, so its hit area
            // travels with the sliding enemy.
            this.dmgGO = prefab.Spawn<DamagerID>(this.transform, Vector2.zero);
            DamagerAttackScript attackScript = this.dmgGO.GetComponent<DamagerAttackScript>();
            Damager damager = base.GetComponent<Damager>();
            // Attack values come from this object's own Damager attackScript, which is why
            // RequireComponent adds one.
            AttackValues attackValues = CombatRules.ComputeAttackValues(this.entity, damager, null);
            // SetProperties takes the Damager's data, the computed values, default move instance
            // data and a final argument of 1. Configure then names this entity as the owner and
            // TargetMask as what can be hit.
            attackScript.SetProperties(damager.DamagerData, attackValues, default(CombatMoveInstanceData), 1f);
            attackScript.Configure(this.entity, new CombatMoveData(), Vector2.zero, this.TargetMask);
        }
    }
}
