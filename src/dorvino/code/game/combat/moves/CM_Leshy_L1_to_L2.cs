/*
 * Stage transition for the corrupted Leshy. On the configured animation event it shakes the camera
 * hard, finds hatching pods near the caster, points each one at the caster's
 * CorruptedLeshyBehaviour and force-kills it. At most MaxEnemyCount pods are handled per event.
 */
using Rewired;
using static dorvino.code.game.Strings;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_Leshy_L1_to_L2 : CombatMoveScript
    {
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        public LayerMask EnemyCollisionLayer;
        /// <summary>
        /// Allocated once with 10 slots in GetReferences, so a single scan sees at most 10
        /// colliders.
        /// </summary>
        protected Collider2D[] hits;

        public float HathingPodSearchRadius = 5;

        public int MaxEnemyCount = 3;

        public override void GetReferences()
        {
            base.GetReferences();
            hits = new Collider2D[10];
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            // The event name alone triggers the effect, whichever animation sends it.
            if(eventName == AnimationEvent)
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShakeCameraCustom, new CameraShakeEventArgs { Type = ShakeType.Large });

                // Only the first count slots are scanned; slots from earlier casts are not
                // cleared, so anything past count is ignored.
                var count = Physics2D.OverlapCircleNonAlloc(sourceEntity.transform.position, HathingPodSearchRadius, hits, EnemyCollisionLayer);

                int maxHathingPods = 0;
                for (int i = 0; i < count; i++)
                {
                    var hit = hits[i];
                    if(hit == null)
                    {
                        continue;
                    }

                    // Dead entities and entities without the leshy_hatching_pod tag are passed
                    // over and do not count towards the cap.
                    var entity = hit.GetComponent<Entity>();
                    if (!entity.IsDead && entity.HasTag("leshy_hatching_pod"))
                    {
                        var pod = entity.GetComponent<HatchingPodBehaviour>();
                        // LeshyTarget is assigned before the forced kill, so anything the kill
                        // sets off on the pod can already see it.
                        pod.LeshyTarget = sourceEntity.GetComponent<CorruptedLeshyBehaviour>();
                        var stats = entity.GetComponent<CharacterStats>();
                        stats.ForceKillEnemy();

                        maxHathingPods++;
                        // Stops as soon as the cap is reached: MaxEnemyCount 3 with 5 pods in
                        // range kills the first 3 in scan order and leaves the other 2.
                        if(MaxEnemyCount <= maxHathingPods)
                        {
                            return;
                        }
                    }
                }
            }
        }
    }
}
