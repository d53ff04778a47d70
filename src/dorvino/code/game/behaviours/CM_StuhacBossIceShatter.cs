/*
 * Boss move that shatters one of the boss's spikes. At start it asks StuhacBossBehaviour for a
 * spike and marks it with TargetVFX. On a "Peak" event from any animation, it spawns the front and
 * ground effects at the spike, kills the spike, and spawns a "Circular" damager there that hits
 * TargetLayer. The spike reference is kept from start to Peak, and nothing happens at Peak if the
 * spike is gone by then.
 */
using UnityEngine;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class CM_StuhacBossIceShatter : CombatMoveScript
    {
        public GameObject TargetVFX;
        public GameObject GroundVFX;
        public GameObject FrontVFX;
        public LayerMask TargetLayer;

        private StuhacBossBehaviour stuhacBossBehaviour;
        private CharacterStats spike;
        private SkeletonAnimation spikeAnimation;

	    public override void OnCombatMoveStart()
	    {           
            base.OnCombatMoveStart();

            stuhacBossBehaviour = sourceEntity.GetComponent<StuhacBossBehaviour>();
            // TargetVFX.Spawn reads the spike's position right away, so a spike must exist when
            // the move starts.
            spike = stuhacBossBehaviour.GetSpike();

            TargetVFX.Spawn(spike.transform.position);
        }

        override public void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (eventName == "Peak")
            {
                // Unity's overloaded bool check, which is false once the spike object has been
                // destroyed.
                if(spike)
                {
                    FrontVFX.Spawn(spike.transform.position);
                    GroundVFX.Spawn(spike.transform.position);
                    spike.GetComponent<CharacterStats>().ForceKillEnemy();

                    SpawnDamager();
                }
            }
        }

        /// <summary>
        /// The damager prefab is looked up by id in the content library. It gets its damage data
        /// from the Damager component on this move's object and its attack values from CombatRules,
        /// computed from the boss.
        /// </summary>
        private void SpawnDamager() {
            DamagerID damagerID = Globals.Content.Damagers.GetById("Circular");
            DamagerID damagerInstance = damagerID.Spawn(spike.transform.position);
            DamagerAttackScript damagerAttackScript = damagerInstance.GetComponent<DamagerAttackScript>();
            Damager damager = GetComponent<Damager>();

            AttackValues attackValues = CombatRules.ComputeAttackValues(sourceEntity, damager);
            damagerAttackScript.SetProperties(damager.DamagerData, attackValues, default(CombatMoveInstanceData), 1f);
            damagerAttackScript.Configure(entity, new CombatMoveData { }, Vector2.zero, TargetLayer);
        }
	}
}
