/*
 * A spikes damager built on the circular damager. Configuring it starts a VFX spawner sized to the
 * full circle radius. Its collision check hits only grounded entities whose position lies at or
 * beyond the current radius.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagers
{
    [RequireComponent(typeof(SpikesVFXSpawner))]
    internal class DMG_Spikes : DMG_Circular
    {
        public override void Configure(Entity source,
            CombatMoveData combatMoveSettings,
            Vector2 direction,
            LayerMask targetMask, Transform moveTarget)
        {
            base.Configure(source, combatMoveSettings, direction, targetMask, moveTarget);

            var spikesVFX = GetComponent<SpikesVFXSpawner>();
            spikesVFX.Configure(circleRadius);
            // The spawner's Spawn runs as a coroutine on this component.
            StartCoroutine(spikesVFX.Spawn());
        }

        protected override void CheckCollisions()
        {
            var numberHits = Physics2D.OverlapCircleNonAlloc(transform.position,
                currentRadius, hits, AttackData.TargetMask);

            DorvinoDebug.DrawCircle(transform.position, currentRadius, Color.red);
            DorvinoDebug.DrawCircle(transform.position, circleRadius, Color.green);

            if (numberHits <= 0)
                return;

            for (var i = 0; i < numberHits; i++)
            {
                var hit = hits[i];
                if (hit != null && hit.transform != null)
                {
                    // Colliders whose position is already inside the current radius are skipped,
                    // e.g. with radius 1.5 a target at 1.0 is skipped, while one at 1.6 whose
                    // shape still reaches the circle is hit, so only the advancing edge hits.
                    var distance =
                        DorvinoMath.IsometricDistanceHack(hit.transform.position, transform.position);
                    if (distance < currentRadius)
                        continue;
                }

                if (IsValidColliderHit(hit, out var entity))
                {
                    var characterState = entity.GetComponent<CharacterState>();
                    // Entities without CharacterState, or currently flying, are not hit.
                    if (characterState == null || characterState.HasActiveState(LifecycleState.Flying))
                    {
                        continue;
                    }

                    GetPointOfContactAndDirection(entity, out var hitDirection, out var pointOfContact, AttackData.TargetMask);
                    OnHit(entity, hitDirection);
                }
            }
        }
    }
}
