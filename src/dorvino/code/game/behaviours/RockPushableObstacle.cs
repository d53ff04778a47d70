/*
 * Adds a damage area to a pushable obstacle on top of the grid updates in
 * PushableObstacleBehaviour. StartMoving spawns a "Circular" damager as a child, configured from
 * this object's Damager and aimed at TargetMask. StopMoving recycles the damager after the grid
 * update. The base call comes first in both overrides.
 */
using UnityEngine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class RockPushableObstacle : PushableObstacleBehaviour
    {
        public LayerMask TargetMask;
        
        private DamagerID dmgGO;
        
        protected override void StartMoving()
        {
            base.StartMoving();
            SpawnDamager();
        }
        
        protected override void StopMoving()
        {
            base.StopMoving();
            // No guard is needed here: the base OnUpdate reaches StopMoving only while isSliding
            // is set, and StartMoving set dmgGO when it set that flag.
            dmgGO.Recycle<DamagerID>();
        }
        
        private void SpawnDamager()
        {
            DamagerID prefab = Globals.Content.Damagers.GetById("Circular");
            this.dmgGO = prefab.Spawn<DamagerID>(this.transform, Vector2.zero);
            DamagerAttackScript attackScript = this.dmgGO.GetComponent<DamagerAttackScript>();
            // Uses a Damager attackScript on the same object, which this class does not require.
            Damager damager = base.GetComponent<Damager>();
            AttackValues attackValues = CombatRules.ComputeAttackValues(this.entity, damager, null);
            attackScript.SetProperties(damager.DamagerData, attackValues, default(CombatMoveInstanceData), 1f);
            attackScript.Configure(this.entity, new CombatMoveData(), Vector2.zero, this.TargetMask);
        }
    }
}
