/*
 * When the configured animation event fires, fires two damagers from the source, each aimed at a
 * randomly chosen clear spot. Each shot looks for the DorvinoRoom above this component and tries
 * five random points in a square around the room centre, or around a point near the source when
 * there is no room. Each sample with no SpawnPointLayer collider within 1 unit redirects the shot
 * and sets the ballistic distance, so the last clear sample wins.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings.AnimationEvents;
using static dorvino.code.game.Strings;

public class CM_SplitLesserOoze : CombatMoveScript
{
    [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
    public string AnimationEvent;
    public LayerMask SpawnPointLayer;

    public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
    {
        if (eventName == AnimationEvent)
        {
            Vector2 dir = Vector2.one;

            for (int i = 0; i < 2; i++)
            {
                int maxCircleChecks = 5;
                var room = GetCurrentRoom();
                var attack = this.GetComponent<Damager>();
                // Without a room, the centre is a random point one unit from the source.
                Vector2 centerPos = room != null ? room.transform.position : sourceEntity.transform.position + (Vector3)DorvinoMath.RandomOnUnitCircle2(1f);
                // Default aim toward the centre, kept if all five samples are blocked.
                dir = centerPos - (Vector2)sourceEntity.transform.position;

                // Half-width of the sampling square: the smaller room dimension, or 2 without a
                // room.
                var minSize = room != null ? Mathf.Min(room.Size.x, room.Size.y) : 2;

                for (int j = 0; j < maxCircleChecks; j++)
                {
                    var randSpawnPos = new Vector2(centerPos.x + Random.Range(-minSize, minSize), centerPos.y + Random.Range(-minSize, minSize));
                    var hits = new Collider2D[10];
                    var nuOfCollider = Physics2D.OverlapCircleNonAlloc(randSpawnPos, 1f, hits, SpawnPointLayer);

                    // No break, so later clear samples overwrite earlier ones.
                    if (nuOfCollider == 0)
                    {
                        dir = randSpawnPos - (Vector2)sourceEntity.transform.position;
                        
                        attack.DamagerData.BallisticProjectileMaxDistance = Vector2.Distance(randSpawnPos, sourceEntity.transform.position);
                    }
                }

                entity.PostSelfEvent(DorvinoEvents.SpawnDamager, new SpawnDamagerEventArgs() { AttackDirection = dir.normalized });
            }
        }
    }

    /// <summary>
    /// Climbs from this component's parent and returns the nearest DorvinoRoom ancestor, or null.
    /// </summary>
    private DorvinoRoom GetCurrentRoom()
    {
        Transform parent = this.transform.parent;

        while (parent != null)
        {
            var room = parent.GetComponent<DorvinoRoom>();
            
            if (room)
            {
                return room;
            }

            parent = parent.parent;
        }

        return null;
    }
}
