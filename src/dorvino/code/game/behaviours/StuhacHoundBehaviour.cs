/*
 * When this entity is destroyed, it finds nearby colliders on CollisionLayers within a fixed
 * radius of 20 around its position. It then adds BuffToBeAdded to every entity among them that is
 * tagged "stuhac" and has a BuffHolder.
 */
namespace dorvino.code.game.behaviours
{
    using combat;
    using engine;
    using UnityEngine;
    using buffs;
    using game.combat.datatypes;

    public class StuhacHoundBehaviour : DorvinoBehaviour
    {
        public LayerMask CollisionLayers;

        public Buff BuffToBeAdded;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.Destroyed)
            {
                // The buffer holds ten results, so colliders beyond the tenth are not buffed.
                var hits = new Collider2D[10];

                var hitscount = Physics2D.OverlapCircleNonAlloc(transform.position, 20, hits, CollisionLayers);
                if (hitscount > 0)
                {
                    // The whole buffer is walked, not just hitscount entries; unused slots stay
                    // null and are skipped by the check below.
                    foreach (var hit in hits)
                    {
                        if (hit)
                        {
                            var attackedEntity = hit.GetComponent<Entity>();
                            
                            if(attackedEntity != null && attackedEntity.HasTag("stuhac"))
                            {
                                var stats = hit.GetComponent<BuffHolder>();
                                if (stats)
                                {
                                    stats.AddBuff(BuffToBeAdded);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
