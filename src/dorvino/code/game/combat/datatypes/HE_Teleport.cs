/*
 * Moves the hammer's thrower to the hammer's position when the hammer is called, but only if no
 * collider on CollisionLayerForTeleportPosition lies within RadiusOfCollisionCheck of that spot. A
 * blocked spot cancels the whole effect, including the bad luck payment. On success it attaches a
 * ball effect to the thrower and stretches an arc effect between the old and new positions before
 * moving the thrower.
 */
using UnityEngine;
using static UnityEngine.UI.GridLayoutGroup;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/Teleport")]

    public class HE_Teleport : HammerExtension
    {
        public GameObject teleportEntityVXF;
        public GameObject teleportArcVFX;
        public float RadiusOfCollisionCheck = 0.75f;

        public LayerMask CollisionLayerForTeleportPosition;

        /// <summary>
        /// Receives the overlap query results; only the count is read, so any single overlap is
        /// enough to block.
        /// </summary>
        protected Collider2D[] hits;

        public override void OnInit(DMG_FlyingHammer hammer)
        {
            base.OnInit(hammer);

            hits = new Collider2D[10];
        }

        public override void OnHammerCall(DMG_FlyingHammer hammer)
        {
            Vector3 targetPositionOfHammer = hammer.transform.position;

            if (!IsValidSpawnLocation(targetPositionOfHammer))
                return;

            // Paid only after the position check passes, so a blocked teleport costs nothing.
            PayBadLuckCost(hammer);

            // Teleport the entity
            Vector3 sourceEntityPosition = hammer.AttackData.SourceEntity.transform.position;
            // The same half-unit upward offset is added to both ends of the arc.
            Vector3 visualOffset = new Vector3(0, 0.5f);
            // Both effects use the thrower's position before the move, so they must come before
            // the assignment below.
            SpawnBallVFX(hammer.AttackData.SourceEntity.transform);
            SpawnLightningArcVFX(sourceEntityPosition + visualOffset, targetPositionOfHammer + visualOffset);
            hammer.AttackData.SourceEntity.transform.position = targetPositionOfHammer;
        }

        private void SpawnBallVFX(Transform source)
        {
            Vector3 spawnPos = source.position + new Vector3(0, 1f);
            var vfxInstance = ObjectPoolExtensions.Spawn(teleportEntityVXF, spawnPos);
            var isometricObject = vfxInstance.GetComponent<IsometricObject>();
            // Parented to the thrower so the ball follows it after the move.
            vfxInstance.transform.SetParent(source);
            isometricObject.Target = source;
        }

        /// <summary>
        /// The arc is spawned at the destination, turned to point back at the source, and scaled on
        /// x by half the distance. Example: source (4,0) and destination (0,0) give an angle of 0
        /// degrees and an x scale of 2.
        /// </summary>
        private void SpawnLightningArcVFX(Vector2 source, Vector2 destination)
        {
            var vfxInstance = ObjectPoolExtensions.Spawn(teleportArcVFX, destination);

            Vector2 dif = source - destination;
            float len = dif.magnitude;
            Vector2 dir = dif.normalized;
            float angle = Mathf.Atan2(dir.y, dir.x);
            angle *= Mathf.Rad2Deg;

            vfxInstance.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            vfxInstance.transform.localScale = new Vector3(len / 2f, 1f, 1f);
        }

        private bool IsValidSpawnLocation(Vector3 targetPosition)
        {
            int numResults = Physics2D.OverlapCircleNonAlloc(targetPosition, RadiusOfCollisionCheck, hits, CollisionLayerForTeleportPosition);
            // Zero overlapping colliders means the spot is free.
            if(numResults == 0)
                return true;
            return false;
        }
    }
}
