/*
 * On the configured animation event, searches for a spot for a new spore pod and launches a
 * ballistic projectile there. From a random start, it turns by 360/ChecksForDirectionOnCircle
 * degrees per check and raycasts against LineOfSightLayer up to SporeRange. A hit puts the
 * candidate 80% of the way to the wall, otherwise it sits at full range. A candidate must lie
 * inside 95% of the hatching room box or the containing room, with no wall within 0.5 units and no
 * spore_pod-tagged entity within 1 unit. The first candidate that passes is used; if none passes,
 * nothing spawns.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;


public class CM_SporePodReplicate : CombatMoveScript
{
    [dorvino.code.game.Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
    public string AnimationEvent;

    public LayerMask LineOfSightLayer;
    public LayerMask EnemyLayer;
    public float SporeRange;
    /// <summary>
    /// Only wall-trimmed candidates closer than this to the source are skipped; full-range ones are
    /// not checked.
    /// </summary>
    public float MinDistanceBetweenSpawns = 2f;
    /// <summary>
    /// Directions tried per cast; 24 gives 15-degree steps.
    /// </summary>
    public int ChecksForDirectionOnCircle = 24;

    public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
    {
        if (eventName == AnimationEvent)
        {
            // The random start changes the search order from cast to cast.
            Vector2 randomDir = Random.insideUnitCircle.normalized;
            var angleToCheck = 360f / ChecksForDirectionOnCircle;
            var isCheckDone = false;
            var finalPosition = (Vector2)sourceEntity.transform.position;

            for (int i = 0; i < ChecksForDirectionOnCircle; i++)
            {
                // Rotation comes before the first test, yet after all checks each direction has
                // been tried exactly once.
                randomDir = Quaternion.Euler(0, 0, angleToCheck) * randomDir;

                var hit = Physics2D.Raycast(sourceEntity.transform.position, randomDir, SporeRange, LineOfSightLayer);
                if (hit)
                {
                    // e.g. a wall 5 units away gives a candidate 4 units out.
                    finalPosition = (Vector2)sourceEntity.transform.position + (hit.point - (Vector2)sourceEntity.transform.position) * 0.8f;

                    if (Vector2.Distance(finalPosition, sourceEntity.transform.position) < MinDistanceBetweenSpawns)
                    {
                        continue;
                    }
                }
                else
                {
                    finalPosition = sourceEntity.transform.position + (Vector3)(randomDir * SporeRange);
                }

                if (CheckIfTargetIsInRoom(finalPosition) && CheckSporePodFreeZone(finalPosition))
                {
                    isCheckDone = true;
                    break;
                }
            }

            // finalPosition may hold a rejected candidate after the loop, so spawning depends on
            // isCheckDone.
            if (isCheckDone)
            {
                var distance = Vector2.Distance(finalPosition, sourceEntity.transform.position);

                SpawnDamager(distance, randomDir.normalized);
            }
        }
    }

    private bool CheckSporePodFreeZone(Vector2 potentialPodPosition)
    {
        Collider2D[] hits = new Collider2D[10];
        // Any wall within 0.5 units rejects the spot.
        int nuOfWalls = Physics2D.OverlapCircleNonAlloc(potentialPodPosition, 0.5f, hits, LineOfSightLayer);

        if (nuOfWalls != 0)
        {
            return false;
        }

        Collider2D[] hitData = new Collider2D[10];
        // Only the first 10 overlapping enemies are examined; any one tagged spore_pod rejects the
        // spot.
        Physics2D.OverlapCircleNonAlloc(potentialPodPosition, 1f, hitData, EnemyLayer);

        foreach (var hit in hitData)
        {
            if (hit != null)
            {
                var enemy = hit.gameObject.GetComponent<Entity>();

                if (enemy.HasTag("spore_pod"))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Spawns the projectile at the source, gives it LineOfSightLayer for collisions, and stores
    /// the travel distance in the template data before copying the data and computed attack values
    /// into it.
    /// </summary>
    private void SpawnDamager(float distance, Vector2 direction)
    {
        var damager = GetComponent<Damager>();
        var combatMove = GetComponent<CombatMove>();

        var damagerPrefab = dorvino.code.game.utils.Globals.Content.Damagers.GetById(damager.DamagerName);
        var facing = sourceEntity.GetComponent<MovementData>().Facing.x >= 0;
        Vector3 offsetLocation = new Vector3(sourceEntity.transform.position.x, sourceEntity.transform.position.y, sourceEntity.transform.position.z);

        var spawnedDamager = damagerPrefab.Spawn(offsetLocation);
        var projectile = spawnedDamager.GetComponent<DMG_SporePodReplicateProjectile>();
        projectile.CollisionLayers = LineOfSightLayer;

        // Written before SetProperties so the projectile receives this distance.
        damager.DamagerData.BallisticProjectileMaxDistance = distance;

        var attackValues = CombatRules.ComputeAttackValues(sourceEntity, damager);
        projectile.SetProperties(damager.DamagerData, attackValues, default(CombatMoveInstanceData), 1f);
        projectile.Configure(sourceEntity, combatMove.Settings, direction, LineOfSightLayer, null);
    }

    private DorvinoRoom GetCurrentRoom()
    {
        var room  = sourceEntity.transform.GetComponentInParent<DorvinoRoom>();

        return room;
    }

    private HatchingRoomCombatBehaviour GetHatchingRoom()
    {
        var room = sourceEntity.transform.GetComponentInParent<HatchingRoomCombatBehaviour>();
        return room;

    }

    /// <summary>
    /// A hatching room's BoxCollider2D takes precedence over the DorvinoRoom; a hatching room
    /// without one rejects every candidate.
    /// </summary>
    private bool CheckIfTargetIsInRoom(Vector2 potentialPodPosition)
    {
        var hatchingRoom = GetHatchingRoom();

        if (hatchingRoom)
        {
            var boxCollider = hatchingRoom.GetComponent<BoxCollider2D>();

            if (!boxCollider)
            {
                return false;
            }

            // Bounds shrink to 95%, e.g. a box 20 wide centred at x 0 accepts x strictly between
            // -9.5 and 9.5.
            float minWallPositionX = hatchingRoom.transform.position.x + boxCollider.offset.x - (boxCollider.size.x * 0.95f / 2);
            float maxWallPositionX = hatchingRoom.transform.position.x + boxCollider.offset.x + (boxCollider.size.x * 0.95f / 2);
            float maxWallPositionY = hatchingRoom.transform.position.y + boxCollider.offset.y + (boxCollider.size.y * 0.95f / 2);
            float minWallPositionY = hatchingRoom.transform.position.y + boxCollider.offset.y - (boxCollider.size.y * 0.95f / 2);

            return (potentialPodPosition.x > minWallPositionX && potentialPodPosition.x < maxWallPositionX && potentialPodPosition.y < maxWallPositionY && potentialPodPosition.y > minWallPositionY);
        }

        var dorvinoRoom = GetCurrentRoom();

        if (dorvinoRoom == null)
        {
            return false;
        }

        // Treats the room transform as the centre of a Size-sized rectangle, shrunk to 95%.
        float minRoomPositionX = dorvinoRoom.transform.position.x - (dorvinoRoom.Size.x * 0.95f / 2);
        float maxRoomPositionX = dorvinoRoom.transform.position.x + (dorvinoRoom.Size.x * 0.95f / 2);
        float maxRoomPositionY = dorvinoRoom.transform.position.y + (dorvinoRoom.Size.y * 0.95f / 2);
        float minRoomPositionY = dorvinoRoom.transform.position.y - (dorvinoRoom.Size.y * 0.95f / 2);

        return (potentialPodPosition.x > minRoomPositionX && potentialPodPosition.x < maxRoomPositionX && potentialPodPosition.y < maxRoomPositionY && potentialPodPosition.y > minRoomPositionY);
    }
}
