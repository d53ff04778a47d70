/*
 * Applies a buff to nearby entities at intervals for a limited lifetime, then plays a death
 * animation. Each update adds elapsed game time to two timers. Every TimeBetweenChecks seconds, a
 * circle overlap of CheckRadius on EnemyTargetMask finds colliders whose object has both an Entity
 * and a BuffHolder, and each such holder gets the buff. Once Duration has passed, the death
 * animation is requested, and after that both proximity checks and appear-to-idle handling stop.
 * When the appear animation completes before then, idle is started on a loop.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    public class AddBuffWhenInRange : DorvinoBehaviour {
        public LayerMask EnemyTargetMask;
        public Buff Buff;
        public float CheckRadius = 0.5f;
        public float Duration = 5f;
        public float TimeBetweenChecks = 2f;

        private float timeLapse;
        private bool deathTriggered;
        private string UniqueID = "AddBuffWhenInRange";
        private float proximityCheckTimelapse;
        private Collider2D[] hits;

        protected override void OnGlobalsLoaded() {
            base.OnGlobalsLoaded();
            UniqueID = GetInstanceID().ToString();
        }

        public override void OnUpdate() {
            base.OnUpdate();

            timeLapse += DorvinoTime.GetElapsedGameTime(entity);
            proximityCheckTimelapse += DorvinoTime.GetElapsedGameTime(entity);
            DorvinoDebug.DrawCircle(transform.position, CheckRadius, Color.red);
            if (!deathTriggered && proximityCheckTimelapse >= TimeBetweenChecks) {
                // The timer is reset to zero rather than reduced, so time past the interval is
                // dropped. With an interval of 2 and a check at 2.3, the next check comes at 4.3
                // on the overall clock.
                proximityCheckTimelapse = 0f;
                CheckProximity();
            }

            if (!deathTriggered && timeLapse >= Duration) {
                // Set before posting, so the death animation is requested only once even though
                // OnUpdate keeps running.
                deathTriggered = true;

                entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs {
                    AnimationName = "death",
                    Loop = false
                });
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);

            // Once death has fired, appear-complete events are ignored, so idle cannot replace the
            // death animation.
            if (!deathTriggered && eventId == DorvinoEvents.AnimationEvent) {

                // Precondition: AnimationEvent comes with AnimationEventArgs. With any other type,
                // the as cast yields null.
                var aArgs = eventArgs as AnimationEventArgs;
                if (aArgs.AnimationName == "appear" && aArgs.AnimationEvent == "Complete") {
                    entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs {
                        AnimationName = "idle",
                        Loop = true
                    });
                }
            }
        }

        private void CheckProximity() {
            if (hits == null) {
                // Allocated once and reused. OverlapCircleNonAlloc fills at most 10 results, so
                // colliders beyond the tenth in range are not buffed on that check.
                hits = new Collider2D[10];
            }

            int hitCount = Physics2D.OverlapCircleNonAlloc(transform.position, CheckRadius, hits, EnemyTargetMask);
            if (hitCount > 0) {
                for (int i = 0; i < hitCount; i++) {
                    var item = hits[i];
                    if (item) {
                        Entity _entity = item.GetComponent<Entity>();
                        // A collider without an Entity is skipped even if it carries a BuffHolder.
                        if (_entity == null) continue;

                        BuffHolder buffHolder = item.GetComponent<BuffHolder>();
                        if (buffHolder) {
                            // Called on every check for every holder found, so an entity that
                            // stays in range gets the buff again each interval.
                            buffHolder.AddBuff(Buff, null);
                        }
                    }
                }
            }
        }
    }
}
