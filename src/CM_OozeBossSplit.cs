/*
 * Posts one SpawnDamager event for each available limb of the ooze boss when the configured
 * animation event fires, aiming each one at a free spot in the boss's room. For each limb,
 * GetCurrentRoom walks up the transform parents to find the enclosing room. The room centre is the
 * default aim, or with no room a point one unit from the boss in a random direction. Up to five
 * random candidates near that point are then tested for overlap against SpawnPointLayer. A free
 * candidate sets both the aim direction and the Damager's ballistic range, which is its distance
 * from the boss.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.map_generation;
using static dorvino.code.game.Strings;
using dorvino.code.game.utils;

public class CM_OozeBossSplit : CombatMoveScript
{
    [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
    public string AnimationEvent;

    public LayerMask SpawnPointLayer;
    
    public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
    {
        if (eventName == AnimationEvent)
        {
            OozeBossBehaviour oozeBoss = sourceEntity.GetComponent<OozeBossBehaviour>();
            int spawnCount = oozeBoss.NoOfAvailableLimbs();

            Vector2 targetDir = Vector2.one;

            for (int i = 0; i < spawnCount; i++)
            {
                int maxRounds = 5;
                var room = GetCurrentRoom();
                Damager damager = GetComponent<Damager>();
                // Candidates spread by the smaller room side on either side of the centre: a 6×4
                // room gives ±4 on both axes, and with no room the spread is ±2.
                Vector2 spawnPoint = room != null ? (Vector2)room.transform.position : (Vector2)sourceEntity.transform.position + DorvinoMath.RandomOnUnitCircle2(1f);

                targetDir = spawnPoint - (Vector2)sourceEntity.transform.position;
                float roomSize = room == null ? 2 : Mathf.Min(room.Size.x, room.Size.y);

                // The loop does not stop at the first free candidate, so each free one overwrites
                // the direction and the range, and the last free one of the five is used. If none
                // is free, the aim stays on the default point.
                for (int rounds = 0; rounds < maxRounds; rounds++)
                {
                    Vector2 randSpawnPoint = new Vector2(spawnPoint.x + Random.Range(-roomSize, roomSize),
                    spawnPoint.y + Random.Range(-roomSize, roomSize));

                    Collider2D[] spawnPointColliders = new Collider2D[10];
                    // A candidate counts as free only when no collider on SpawnPointLayer lies
                    // within a radius of 1; the buffer holds up to 10 results, but only a count of
                    // zero matters here.
                    int hitInts = Physics2D.OverlapCircleNonAlloc(randSpawnPoint, 1f, spawnPointColliders, SpawnPointLayer);
                    
                    if (hitInts == 0)
                    {
                        targetDir = randSpawnPoint - (Vector2)sourceEntity.transform.position;
                        damager.DamagerData.BallisticProjectileMaxDistance = Vector2.Distance(randSpawnPoint, (Vector2)sourceEntity.transform.position);
                    }
                    
                }

                entity.PostSelfEvent(DorvinoEvents.SpawnDamager, new SpawnDamagerEventArgs
                {
                    AttackDirection = targetDir.normalized,
                });
            }
        }
    }

    private DorvinoRoom GetCurrentRoom()
    {
        Transform parentTransform = transform.parent;

        while (parentTransform != null)
        {
            DorvinoRoom currentDorvinoRoom = parentTransform.GetComponent<DorvinoRoom>();

            if (currentDorvinoRoom)
            {
                return currentDorvinoRoom;
            }

            parentTransform = parentTransform.parent;
        }

        return null; ;
    }
}
