/*
 * Summons a helper on a configured animation event. It first ends any SaviorLifetime found on
 * Player-layer objects within 20 units and awards an achievement. It then picks a free spawn point
 * next to the caster, spawns the DirectLink prefab there and makes it run the named combat move
 * against the Enemy layer. Spawn points are searched in a compass pattern at distance 1, then at
 * distance 2, then through DorvinoPhysics, and finally default to the caster's own position.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves {
    public class CM_CallSavior : CombatMoveScript {
        /// <summary>
        /// Radius around the caster in which earlier saviors are found and ended, so a new call
        /// replaces those nearby.
        /// </summary>
        private const float OtherSaviorSearchRadius = 20f;
        
        public GameObject DirectLink;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;

        [Header("Savior Combat Move")]
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string CombatMoveName;
        public string CMAnimationName;

        public LayerMask SpanwPositionCollisionLayer;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam) {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (eventName != AnimationEvent) {
                return;
            }

            SpawnSavior();
        }

        
        
        Vector3 GetAvailablePosition() {
            // All eight directions are tried at one distance before the next distance, so a free
            // point at distance 1 always wins over one at distance 2.
            if (CompasPositionAvailable(1f, out var PosOut)) return PosOut;
            if (CompasPositionAvailable(2f, out PosOut)) return PosOut;

            var posOut = new Vector2();
            // When no compass point is free, DorvinoPhysics is asked for a point using the same
            // 0.5 radius and layer; if that also fails, the savior appears on the caster.
            if (DorvinoPhysics.GetValidTargetPointInArea(sourceEntity.transform.position, 1f, 2f, 0.5f, SpanwPositionCollisionLayer, out posOut)) return posOut;
            return sourceEntity.transform.position;
        }
        /// <summary>
        /// Tests up, down, left and right, then up-right, down-right, up-left and down-left, and
        /// returns the first point whose 0.5 radius circle hits nothing on
        /// SpanwPositionCollisionLayer.
        /// </summary>
        bool CompasPositionAvailable(float DistanceFromSource, out Vector2 destination) {
            var collisions = Physics2D.OverlapCircleAll(sourceEntity.transform.position + Vector3.up * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (collisions.Length == 0) {
                destination = sourceEntity.transform.position + Vector3.up * DistanceFromSource;
                return true;
            }
            collisions = Physics2D.OverlapCircleAll(sourceEntity.transform.position + Vector3.down * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (collisions.Length == 0) {
                destination = sourceEntity.transform.position + Vector3.down * DistanceFromSource;
                return true;
            }
            collisions = Physics2D.OverlapCircleAll(sourceEntity.transform.position + Vector3.left * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (collisions.Length == 0) {
                destination = sourceEntity.transform.position + Vector3.left * DistanceFromSource;
                return true;
            }
            collisions = Physics2D.OverlapCircleAll(sourceEntity.transform.position + Vector3.right * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (collisions.Length == 0) {
                destination = sourceEntity.transform.position + Vector3.right * DistanceFromSource;
                return true;
            }

            // Diagonals are normalized so they sit at the same distance as the straight
            // directions: at distance 2, up-right is an offset of about (1.41, 1.41).
            Vector3 directionUpRight = new Vector3(1, 1, 0).normalized;
            collisions = Physics2D.OverlapCircleAll(sourceEntity.transform.position + directionUpRight * DistanceFromSource,
                0.5f, SpanwPositionCollisionLayer);
            if (collisions.Length == 0) {
                destination = sourceEntity.transform.position + directionUpRight * DistanceFromSource;
                return true;
            }
            Vector3 directionDownRight = new Vector3(1, -1, 0).normalized;
            collisions = Physics2D.OverlapCircleAll(sourceEntity.transform.position + directionDownRight * DistanceFromSource,
                0.5f, SpanwPositionCollisionLayer);
            if (collisions.Length == 0) {
                destination = sourceEntity.transform.position + directionDownRight * DistanceFromSource;
                return true;
            }
            Vector3 directionUpLeft = new Vector3(-1, 1, 0).normalized;
            collisions = Physics2D.OverlapCircleAll(sourceEntity.transform.position + directionUpLeft * DistanceFromSource,
                0.5f, SpanwPositionCollisionLayer);
            if (collisions.Length == 0) {
                destination = sourceEntity.transform.position + directionUpLeft * DistanceFromSource;
                return true;
            }
            
            Vector3 directionDownLeft = new Vector3(-1, -1, 0).normalized;
            collisions = Physics2D.OverlapCircleAll(sourceEntity.transform.position + directionDownLeft * DistanceFromSource,
                0.5f, SpanwPositionCollisionLayer);
            if (collisions.Length == 0) {
                destination = sourceEntity.transform.position + directionDownLeft * DistanceFromSource;
                return true;
            }

            // Zero only fills the out parameter; GetAvailablePosition uses the destination only
            // when true is returned.
            destination = Vector3.zero;
            return false;
        }

        void SpawnSavior() {
            // Only objects on the Player layer are scanned, and of those only the ones with
            // SaviorLifetime are ended; enemyNr bounds how many entries of the returned array are
            // valid.
            var enemies = DorvinoPhysics.GetAllEnemies(sourceEntity.transform, OtherSaviorSearchRadius, 1 << LayerMask.NameToLayer("Player"), out var enemyNr);
            for (int i = 0; i < enemyNr; i++) {
                var savior = enemies[i].GetComponent<SaviorLifetime>();
                if (savior) {
                    savior.End();
                }
            }

            // Awarded each time a savior is spawned.
            DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.boss_helper");

            var spawnPos = GetAvailablePosition();
            var instance = DirectLink.Spawn(spawnPos);
            var cMoves = instance.GetComponent<CombatMoves>();
            // Assumes the prefab has CombatMoves; the spawned savior runs CombatMoveName with
            // CMAnimationName against the Enemy layer, and it is given this component's transform
            // along with a true flag.
            cMoves.ExecuteCombatMove(CombatMoveName, CMAnimationName, 1 << LayerMask.NameToLayer("Enemy"), this.transform, true);
        }
    }
}
