/*
 * Applies flocking steering to every entity tagged "enemy" that is already moving. For each one it
 * looks at the other enemies within NeighbourRadius. It adds three weighted vectors to the
 * entity's DesiredSpeed: the neighbours' average DesiredSpeed for alignment, the offset to their
 * mean position for cohesion, and the negated mean offset to them for separation. Entities are
 * changed in place one at a time, so later ones read speeds already adjusted this frame. Each
 * moving enemy scans the full list three times.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.entitysystems
{
    public class FlockingSystem : DorvinoSystem
    {
        public float NeighbourRadius;
        public float AlignmentWeight;
        public float CohesionWeight;
        public float SeparationWeight;

        protected override void OnUpdate()
        {
            base.OnUpdate();

            
            var enemies = Globals.Instance.EntityStore.GetEntitiesWithTag("enemy"); 
            foreach (var entity in enemies)
            {
                var entityMD = entity.GetComponent<MovementData>();
                // Stationary enemies are not steered, but they still count as neighbours in the
                // others' sums.
                if (entityMD == null || entityMD.DesiredSpeed == Vector2.zero)
                {
                    continue;
                }
                Vector2 alignment = ComputeAlignment(entity, enemies);
                Vector2 cohesion = ComputeCohesion(entity, entityMD, enemies);
                Vector2 separation = ComputeSeparation(entity, enemies);
                // Example: alignment (1,0), cohesion (0,2) and separation (0,-2) with weights 1,
                // 0.5 and 0.5 add (1,0) to DesiredSpeed.
                entityMD.DesiredSpeed += alignment * AlignmentWeight + cohesion * CohesionWeight + separation * SeparationWeight;
            }
        }

        private Vector2 ComputeAlignment(Entity entity, IEnumerable<Entity> entities)
        {
            Vector2 avgAlignment = Vector2.zero;
            int neighbourAmount = 0;
            foreach (var otherEntity in entities)
            {
                if (entity == otherEntity)
                {
                    continue;
                }

                // The test is strict, so a neighbour exactly NeighbourRadius away is left out.
                if (DistanceBetweenEntities(entity, otherEntity) < NeighbourRadius)
                {
                    var otherEntityMD = otherEntity.GetComponent<MovementData>();
                    // Neighbours without MovementData are left out of both the sum and the count,
                    // so they do not dilute the average.
                    if (!otherEntityMD)
                    {
                        continue;
                    }

                    avgAlignment += otherEntityMD.DesiredSpeed;
                    neighbourAmount++;
                }
            }

            // With no neighbours the vector stays zero, rather than being divided by zero.
            if (neighbourAmount > 0)
            {
                avgAlignment /= neighbourAmount;
            }

            return avgAlignment;
        }

        private Vector2 ComputeCohesion(Entity entity, MovementData entityMD, IEnumerable<Entity> entities)
        {
            Vector2 centerOfFlockmates = Vector2.zero;
            int neighbourAmount = 0;
            foreach (var otherEntity in entities)
            {
                if (entity == otherEntity)
                {
                    continue;
                }

                if (DistanceBetweenEntities(entity, otherEntity) < NeighbourRadius)
                {
                    centerOfFlockmates += (Vector2) otherEntity.transform.position;
                    neighbourAmount++;
                }
            }

            if (neighbourAmount > 0)
            {
                // Example: neighbours at (2,0) and (4,0) with the entity at (1,0) give a mean of
                // (3,0) and a cohesion of (2,0).
                centerOfFlockmates /= neighbourAmount;
                // Subtracts the entity's own position from the neighbours' mean position.
                centerOfFlockmates -= (Vector2) entity.transform.position;
            }

            return centerOfFlockmates;
        }

        private Vector2 ComputeSeparation(Entity entity, IEnumerable<Entity> entities)
        {
            Vector2 force = Vector2.zero;
            int neighbourAmount = 0;
            foreach (var otherEntity in entities)
            {
                if (entity == otherEntity)
                {
                    continue;
                }

                if (DistanceBetweenEntities(entity, otherEntity) < NeighbourRadius)
                {
                    // Summed offsets point toward the neighbours. Nearer neighbours contribute
                    // shorter offsets, so they push less, not more.
                    force += (Vector2) (otherEntity.transform.position - entity.transform.position);
                    neighbourAmount++;
                }
            }

            if (neighbourAmount > 0)
            {
                force /= neighbourAmount;
                // Negating the mean offset turns it into a push away. Example: one neighbour at
                // (1,0) from an entity at (0,0) gives a force of (-1,0).
                force *= -1;
            }

            return force;
        }

        private float DistanceBetweenEntities(Entity first, Entity second)
        {
            // This is 3D distance, so a difference in z also counts toward the radius.
            return Vector3.Distance(first.transform.position, second.transform.position);
        }
    }
}
