/*
 * Spatial queries for 2D gameplay built on Unity's Physics2D: picking a random free spot, overlap
 * tests, lane and line-of-sight ray casts, contact points, and searches for nearby targets. All
 * methods are static and share two fixed buffers, hits with 3 slots for ray casts and colliders
 * with 20 slots for overlaps. Each query therefore overwrites the previous query's results, and
 * only that many hits are ever seen. GetClosestVisibleTarget and GetClosestEnemy build on
 * GetAllEnemies, which fills and orders colliders, and GetClosestVisibleTarget then calls
 * HasLineOfSight for each candidate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.engine;

namespace dorvino.code.game.utils
{
    public static class DorvinoPhysics
    {
        /// <summary>
        /// RaycastNonAlloc stops filling at three entries, so a fourth or later hit along a ray is
        /// never seen.
        /// </summary>
        static RaycastHit2D[] hits = new RaycastHit2D[3];
        /// <summary>
        /// This is also the array GetAllEnemies returns, so a caller holding it sees it change on
        /// the next overlap query.
        /// </summary>
        static Collider2D[] colliders = new Collider2D[20];
        
        /// <summary>Polls a fixed number of random points around the given position,
        /// sees if there's a free spot, and then outputs it. Returns false if it fails to find a target position. </summary>
        /// <returns>True if a valid location was found, false if otherwise. </returns>
        public static bool GetValidTargetPointInArea(Vector2 center, float minRadius, float maxRadius,
            float checkRadius, int forbiddenCollisionsLayerMask, out Vector2 destination)
        {
            // Each attempt picks a random direction and distance; after 15 blocked attempts the
            // method gives up.
            const int MaxAttempts = 15;
            for (int i = 0; i < MaxAttempts; i++)
            {
                // Normalizing keeps only the direction, so the distance comes solely from the
                // Range call below.
                Vector2 randomPos = Random.insideUnitCircle.normalized;
                // Example: min 2, max 5 and a roll of 3.5 give an offset 3.5 units from center in
                // that direction.
                var halfwayPoint = randomPos * Random.Range(minRadius, maxRadius);
                
                Vector2 targetPos = center + halfwayPoint;
                // A spot is free when no collider on the forbidden layers overlaps a circle of
                // checkRadius around it.
                var collides = Physics2D.OverlapCircle(targetPos, checkRadius, forbiddenCollisionsLayerMask);
                if (collides == null)
                {
                    destination = targetPos;
                    return true;
                }
            }

            // On failure destination is still assigned the zero vector, so callers must check the
            // return value.
            destination = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Built on the first CheckPointIsWalkable call and cached for later calls.
        /// </summary>
        static int walkableLayerMask = 0;
        static bool walkableLayerMaskCreated = false;
        public static bool CheckPointIsWalkable(Vector2 position)
        {
            if (!walkableLayerMaskCreated)
            {
                List<string> maskNames = new List<string>
                {
                    "Default",
                    "EnvironmentBox",
                    "EnvironmentGap",
                    "Hitable_Environment",
                };
                walkableLayerMask = 0;
                foreach (var layerName in maskNames)
                {
                    walkableLayerMask |= (1 << LayerMask.NameToLayer(layerName));
                }

                walkableLayerMaskCreated = true;
            }

            const float CircleRadius = 0.2f;
            // Returns true only when no collider on those four layers touches a 0.2-unit circle at
            // the position.
            var hitCollidersCount = Physics2D.OverlapCircleNonAlloc(position, CircleRadius, colliders, walkableLayerMask);
            return hitCollidersCount == 0;
        }

        public static bool CheckAreaAroundPointIsFree(Transform target, LayerMask layer, float Radius)
        {
            var hitCollidersCount = Physics2D.OverlapCircleNonAlloc(target.transform.position, Radius, colliders, layer);
            DorvinoDebug.DrawCircle(target.transform.position, Radius, Color.red);

            // The target's own collider is not an obstacle, but only when it is the sole hit.
            return ((hitCollidersCount == 0) || (hitCollidersCount == 1 && colliders[0].transform == target));
        }
        
        public static bool FreeLaneToTarget(Transform entity, Transform target, LayerMask layer, float LaneWidth, float LaneLength)
        {
            // Passes entity and target as exceptions so their own colliders don't block the lane.
            return FreeLaneToTarget(entity.transform.position, target.transform.position, layer, LaneWidth, LaneLength, entity, target);
        }
        
        public static bool FreeLaneToTarget(Vector2 startPosition, Vector2 targetPosition, LayerMask layer, float LaneWidth, float LaneLength, params Transform[] except)
        {                
            // Example: width 3 gives step 1 and start -1, so the three rays sit at side offsets
            // -1, 0 and 1.
            var step = LaneWidth / 3.0f;
            var start = -((LaneWidth - step) / 2.0f);
            var dir = (targetPosition - startPosition).normalized;
            
            for (int i = 0; i < 3; i++)
            {
                float isometricRadius = DorvinoMath.GetIsometricRadius(LaneLength, dir);

                var rposx = start;
                var rposy = 0.0f;
                
                //idea for finding point relative to rotation from:
                //https://answers.unity.com/questions/532297/rotate-a-vector-around-a-certain-point.html
                var signValue = (dir.x < 0.0f) ? 1.0f : -1.0f;
                // Vector3.Angle is unsigned, so the sign is taken from dir.x.
                var radian = Vector3.Angle(Vector3.up, dir) * Mathf.Deg2Rad * signValue;
                var cos = Mathf.Cos(radian);
                var sin = Mathf.Sin(radian);

                // Rotates the side offset so it stays perpendicular to dir. Example: dir right
                // gives radian -π/2, cos 0, sin -1, so offset -1 moves the ray start up by 1.
                var height = (rposx * cos) - (rposy * sin);
                var width = (rposy * cos) + (rposx * sin);

                var temp = new Vector2(startPosition.x + height, startPosition.y + width);
                Debug.DrawRay(temp, dir * isometricRadius, Color.red, 0.03f);
                var hitCount = Physics2D.RaycastNonAlloc(temp, dir, hits, isometricRadius, layer);
                
                // The early return below skips any remaining rays.
                start += step;

                for (int j = 0; j < hitCount; j++)
                {
                    if (hits[j].collider != null && !except.Contains(hits[j].transform))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        
        public static bool LineOfSight(Transform entity, Transform target, LayerMask layer)
        {
            var start = entity.position;
            var end = target.position;
            var dir = (end - start).normalized;
            var dist = (end - start).magnitude;

            // The loop below walks all three slots, not just hitCount, so stale hits from an
            // earlier cast would otherwise be subtracted.
            System.Array.Clear(hits, 0, hits.Length);
            var hitCount = Physics2D.RaycastNonAlloc(start, dir, hits, dist, layer);

            // hits on the entity itself or on the target don't block the sight
            foreach (var hit in hits)
            {
                if (hit.transform == null)
                {
                    continue;
                }

                if (hit.transform == entity || hit.transform == target)
                {
                    hitCount--;
                }
            }

            // Example: a ray hitting the entity, a wall and the target gives 3 minus 2, leaving 1,
            // so sight is blocked.
            return hitCount == 0;
        }

        public static bool HasLineOfSight(Vector2 start, Vector2 end, int collisionLayerMask)
        {
            // calculate the ray for ray casting
            var dir = (end - start).normalized;
            var dist = (end - start).magnitude;

            // perform the ray cast against gameObjects that are using selected layer masks
            System.Array.Clear(hits, 0, hits.Length);
            // Unlike LineOfSight, nothing is excluded, so a collider at start or end also blocks.
            var hitCount = Physics2D.RaycastNonAlloc(start, dir, hits, dist, collisionLayerMask);

            // nothing in between means the end is visible
            if (hitCount == 0)
            {
                Debug.DrawLine(start, end, Color.green);
                return true;
            }

            Debug.DrawLine(start, end, Color.red);
            return false;
        }
        
        public static void GetPointOfContact(Vector3 sourcePos, Entity entityHit, LayerMask targetLayer, out Vector2 dir, out Vector2 pointOfContact)
        {
            dir = (entityHit.transform.position - sourcePos);
            dir = dir.normalized;
            // The contact is wherever a 10-unit ray first hits targetLayer, which need not be
            // entityHit.
            var hit = Physics2D.Raycast(sourcePos, dir, 10f, targetLayer);
            pointOfContact  = hit.point;
            var size = entityHit.EntitySize;
            // Example: hit (2, 3), dir (1, 0) and OffsetFromOrigin 0.5 give (2.05, 3.5) after both
            // adjustments.
            pointOfContact = pointOfContact + (dir* size.OffsetFromOrigin * 0.1f);
            pointOfContact.y = pointOfContact.y + size.OffsetFromOrigin;
        }

        
        public static GameObject GetClosestVisibleTarget(Transform agentTransform, float radius, int entityLayerMask, int environmentLayerMask)
        {
            // Fills colliders ordered by SortByDistance, with the agent removed when it sat in
            // slot 0.
            GetAllEnemies(agentTransform, radius, entityLayerMask, out var collidersCount);

            if (collidersCount == 0)
            {
                return null;
            }
            
            // Returns the first collider in buffer order that passes every check.
            for (int i = 0; i < collidersCount; i++)
            {
                var collider = colliders[i];
                if (collider == null)
                {
                    continue;
                }
                

                var entity = collider.GetComponent<Entity>();
                
                //perhaps shadow and invisibility should be handled differently?
                var characterStats = collider.GetComponent<CharacterStats>();
                // Colliders without CharacterStats pass this check.
                if (characterStats && (characterStats.IsInvisible || characterStats.IsUnderground))
                {
                    continue;
                }

                if (!entity)
                {
                    continue;
                }
                
                //might be hero who died etc... anyways its not valid agro target
                //it might block us from going through, yes, but it is not enemy...
                if (entity.IsDead)
                {
                    continue;
                }

                //raycast is visible
                if (DorvinoPhysics.HasLineOfSight(agentTransform.position, collider.transform.position, environmentLayerMask))
                {
                    // Sight is tested only against environmentLayerMask, so entities in between
                    // never hide a target.
                    return collider.gameObject;
                }
            }

            return null;
        }
        
        public static Collider2D GetClosestEnemy(Transform entity, float radius, int layer)
        {
            GetAllEnemies(entity, radius, layer, out var collidersCount);

            if (collidersCount == 0)
            {
                return null;
            }

            return colliders[0];
        }

        public static void GetEntitiesInRange(Vector2 center, float radius, int entityLayerMask, List<Entity> results)
        {
            System.Array.Clear(colliders, 0, colliders.Length);
            // count is at most 20; results is appended to and not cleared, so earlier contents
            // stay.
            var count = Physics2D.OverlapCircleNonAlloc(center, radius, colliders, entityLayerMask);

            if (count > 1)
            {
                colliders.SortByDistance(0, count - 1, center);
            }

            for (int i = 0; i < count; i++)
            {
                var entity =colliders[i].GetComponent<Entity>();
                // Colliders without an Entity are dropped, so results can gain fewer than count
                // items.
                if (entity)
                {
                    results.Add(entity);
                }
            }
        }
        
        public static Collider2D[] GetAllEnemies(Transform agentTransform, float radius, int layer, out int count)
        {
            System.Array.Clear(colliders, 0, colliders.Length);
            count = Physics2D.OverlapCircleNonAlloc(agentTransform.position, radius, colliders, layer);

            if (count > 1)
            {
                colliders.SortByDistance(0, count - 1, agentTransform.position);
            }
            
            //self filtering entity should filter itself, but whatever
            if (count > 0 && colliders[0].transform == agentTransform)
            {
                // Shifts every slot left and nulls the last; an agent found at a later slot stays
                // in the list.
                for (int i = 0; i < colliders.Length-1; i++)
                {
                    colliders[i] = colliders[i+1];
                }
                colliders[colliders.Length - 1] = null;
                count--;
            }

            return colliders;
        }
    }
}
