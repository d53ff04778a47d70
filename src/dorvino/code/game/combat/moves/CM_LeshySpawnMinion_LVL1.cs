/*
 * When an animation event named AnimationEvent fires, optionally shakes the camera. It then
 * force-kills live hatching pods within HathingPodSearchRadius, pointing each at this entity's
 * behaviour. It stops once the entity's current minion count plus the pods killed so far reaches
 * NoOfSpawns.
 */
using UnityEngine;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using Random = System.Random;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshySpawnMinion_LVL1: CombatMoveScript
    {
        protected Collider2D[] hits;
        public bool AllowScreenshake;
        public LayerMask EnemyCollisionLayer;

        public int NoOfSpawns = 1;
        public float HathingPodSearchRadius = 5.0f;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;

        private CorruptedLeshyBehaviour corruptedLeshyBehaviour;
        public CM_LeshySpawnMinion_LVL1()
        {
        }
        public override void GetReferences()
        {
            base.GetReferences();
            this.hits = new Collider2D[10];
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            
            // Only the event name is compared, so the match works for any animation.
            if (eventName == this.AnimationEvent)
            {
                if (this.AllowScreenshake)
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShakeCameraCustom, new CameraShakeEventArgs()
                    {
                        Type = ShakeType.Large
                    });

                // At most 10 colliders are examined because the buffer has 10 slots.
                int hitCount = Physics2D.OverlapCircleNonAlloc(this.sourceEntity.transform.position, this.HathingPodSearchRadius, this.hits, this.EnemyCollisionLayer.value);

                int noOfSpawns = 0;

                corruptedLeshyBehaviour = this.sourceEntity.GetComponent<CorruptedLeshyBehaviour>();

                for (int i = 0; i < hitCount; i++)
                {
                    Collider2D hit = this.hits[i];
                    if (hit != null)
                    {
                        Entity killEntity = hit.GetComponent<Entity>();

                        if (!killEntity.IsDead && killEntity.HasTag("leshy_hatching_pod"))
                        {
                            HatchingPodBehaviour hatchingPodBehaviour = killEntity.GetComponent<HatchingPodBehaviour>();
                            hatchingPodBehaviour.LeshyTarget = this.sourceEntity.GetComponent<CorruptedLeshyBehaviour>();
                            CharacterStats charStats = killEntity.GetComponent<CharacterStats>();
                            charStats.ForceKillEnemy();
                            noOfSpawns ++;

                            // The stop test runs only after a kill, so if any pod is in range at
                            // least one is killed, even when the minion count already meets
                            // NoOfSpawns. Example: with NoOfSpawns 3 and 2 existing minions, the
                            // loop ends after the first pod is killed.
                            if (corruptedLeshyBehaviour.GetMinionsCount() + noOfSpawns >= this.NoOfSpawns)
                            {
                                return;
                            }
                        }

                       
                    }
                }
            }
        }
    }
}
