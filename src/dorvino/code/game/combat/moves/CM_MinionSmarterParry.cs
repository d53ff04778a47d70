/*
 * Keeps a minion in a parry loop while damagers fired by the player stay near. When the start
 * animation completes, the loop plays with a 0.4 second timer. Each OnUpdate during the loop
 * counts the timer down and scans a circle of ParryDistance on the Damager layer for an AttackData
 * whose source is tagged zaldezo. A sighting resets the timer to 0.4 and turns the minion toward
 * the damager. When the timer runs out, the end animation plays.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    internal class CM_MinionSmarterParry : CombatMoveScript
    {
        public float ParryDistance = 2f;

        /// <summary>
        /// Animation names set per minion; the loop is detected by comparing the current animation
        /// name with AnimParryLoop.
        /// </summary>
        public string AnimParryStart, AnimParryLoop, AnimParryEnd; 

        /// <summary>
        /// Seconds left before the loop ends; refilled to 0.4 when the loop starts and on each
        /// sighting.
        /// </summary>
        private float delay;
        
        private Collider2D[] hits;


        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            // Buffer for OverlapCircleNonAlloc, allocated at each move start; at most 10 colliders
            // are seen per scan.
            hits = new Collider2D[10];
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent (animationName, eventName, floatParam, intParam, stringParam);

            if(animationName == AnimParryStart && eventName == Strings.AnimationEvents.Complete)
            {
                StartLoop();
            }
        }

        private void StartLoop()
        {
            ChangeEntityAnimation(AnimParryLoop, true);
            delay = 0.4f;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // All parry logic runs only while the loop animation is current, leaving the start and
            // end animations untouched.
            if (state.CurrentAnimationName != AnimParryLoop) return;
            
            if (delay > 0f)
            {
                // The timer drops before the scan, so a sighting in the same frame still restores
                // the full 0.4. Example: with 0.1 left and a 0.2 second frame it falls to -0.1;
                // without a sighting, EndLoop runs on the next update.
                delay -= DorvinoTime.GetElapsedGameTime(sourceEntity);
                
                int n = Physics2D.OverlapCircleNonAlloc(sourceEntity.transform.position, ParryDistance, hits, 1 << LayerMask.NameToLayer(Strings.LayerMasks.Damager));

                bool possibleDamagerWasSeen = false;
                Transform possibleDamagerTransform = null;
                
                for (int i = 0; i < n; i++)
                {
                    var hit = hits[i];
                    if (hit == null || hit.transform == null) continue;
                    
                    AttackData possibleDamager = hit.GetComponent<AttackData>();
                    if (possibleDamager == null) continue;

                    // Only the first damager fired by zaldezo is used; damagers from other sources
                    // are skipped.
                    var firedByZaldezo = possibleDamager.SourceEntity.HasTag("zaldezo");
                    if (!firedByZaldezo) continue;
                    
                    possibleDamagerWasSeen = true;
                    possibleDamagerTransform = hit.transform;
                    break;
                }

                if (possibleDamagerWasSeen)
                {
                    delay = 0.4f; // reset parry timer
                    TryToFaceDamager(possibleDamagerTransform);
                }
            }
            else
            {
                EndLoop();
            }
        }

        private void TryToFaceDamager(Transform damager)
        {
            var dirToDamager = damager.position - sourceEntity.transform.position;
            // Turning is done by writing the normalised direction to the damager as the input
            // direction.
            movementData.InputDirection = dirToDamager.normalized;
        }

        private void EndLoop()
        {
            // Called when the timer has run out with no new sighting.
            ChangeEntityAnimation(AnimParryEnd);
        }
    }
}
