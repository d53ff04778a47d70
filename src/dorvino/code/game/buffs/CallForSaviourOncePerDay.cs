/*
 * Spawns a helper character next to the buff target when the target is hit while its willpower
 * ratio is at or below 0.3, gated by a world flag. OnApply caches CharacterStats. OnBuffEvent
 * checks the hit and the flag, switches the flag to "used" and calls SpawnSavior. SpawnSavior ends
 * any SaviorLifetime found on the Player layer within 20 units, awards an achievement, picks a
 * spot through GetAvailablePosition and starts the configured combat move on the spawned object.
 */
using dorvino.code.game.combat;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Buff on Event")]
    class CallForSaviourOncePerDay : BuffEffect {

        public GameObject Saviour;
        public LayerMask SpanwPositionCollisionLayer;
        
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        [Header("Savior Combat Move")]
        public string CombatMoveName;
        public string CMAnimationName;

        public float HPLimit = 0.3f;

        CharacterStats stats;
        const float OtherSaviorSearchRadius = 20f;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);
            stats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {

            // All four conditions must hold: a hit, a ratio of 0.3 or less (0.25 passes, 0.31
            // doesn't), a living target, and the flag still in state "not_used". The flag is then
            // set to "used", so later hits do nothing until something else changes it back.
            if (
                eventId == BuffEvent.WasHit 
                && stats.WillpowerRatio <= 0.3f 
                && !buffTarget.IsDead
                && DorvinoGame.CurrentGame.WorldFlags.FlagHasState("trinket_phone_used", "not_used")
                ) {

                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("trinket_phone_used", "used");
                SpawnSavior();
                
            }

            base.OnBuffEvent(eventId, buffTarget, other);
            
        }
        /// <summary>
        /// Tries a ring of probe points 1 unit from the target, then 2 units. Next it tries an area
        /// search through DorvinoPhysics, and finally falls back to the target's own position. The
        /// out value is a Vector2, so a probed or searched spot comes back with z = 0, while the
        /// last fallback keeps the target's z.
        /// </summary>
        private Vector3 GetAvailablePosition() {

            if (CompasPositionAvailable(1f, out Vector2 destination)) { return destination; }
            if (CompasPositionAvailable(2f, out destination)) { return destination; }

            if (DorvinoPhysics.GetValidTargetPointInArea(buffTargetEntity.transform.position, 1, 2, 0.5f, SpanwPositionCollisionLayer, out destination)) {
                return destination;
            }
            return buffTargetEntity.transform.position;
        }
        /// <summary>
        /// Probes eight points at DistanceFromSource around the target in a fixed order: up, down,
        /// left, right, then the four diagonals. It returns the first point whose 0.5-radius circle
        /// overlaps no collider on SpanwPositionCollisionLayer, so if the point above is free the
        /// savior always appears there.
        /// </summary>
        private bool CompasPositionAvailable(float DistanceFromSource, out Vector2 destination) {
            var U = Physics2D.OverlapCircleAll(buffTargetEntity.transform.position + Vector3.up * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (U.Length == 0) {
                destination = buffTargetEntity.transform.position + Vector3.up * DistanceFromSource;
                return true;
            }
            var D = Physics2D.OverlapCircleAll(buffTargetEntity.transform.position + Vector3.down * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (D.Length == 0) { 
                destination = buffTargetEntity.transform.position + Vector3.down * DistanceFromSource;
                return true;
            }
            var L = Physics2D.OverlapCircleAll(buffTargetEntity.transform.position + Vector3.left * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (L.Length == 0) {
                destination = buffTargetEntity.transform.position + Vector3.left * DistanceFromSource;
                return true;
            }
            var R = Physics2D.OverlapCircleAll(buffTargetEntity.transform.position + Vector3.right * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (R.Length == 0) {
                destination = buffTargetEntity.transform.position + Vector3.right * DistanceFromSource;
                return true;
            }

            // Diagonals are normalized so they sit at the same distance as the straight
            // directions. At distance 2 the offset is about (1.414, 1.414), not (2, 2).
            var UR = Physics2D.OverlapCircleAll(buffTargetEntity.transform.position + new Vector3(1, 1).normalized * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (UR.Length == 0) {
                destination = buffTargetEntity.transform.position + new Vector3(1, 1).normalized * DistanceFromSource;
                return true;
            }
            var DR = Physics2D.OverlapCircleAll(buffTargetEntity.transform.position + new Vector3(1, -1).normalized * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (DR.Length == 0) {
                destination = buffTargetEntity.transform.position + new Vector3(1, -1).normalized * DistanceFromSource;
                return true;
            }
            var UL = Physics2D.OverlapCircleAll(buffTargetEntity.transform.position + new Vector3(-1, 1).normalized * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (UL.Length == 0) {
                destination = buffTargetEntity.transform.position + new Vector3(-1, 1).normalized * DistanceFromSource;
                return true;
            }
            var DL = Physics2D.OverlapCircleAll(buffTargetEntity.transform.position + new Vector3(-1, -1).normalized * DistanceFromSource, 0.5f, SpanwPositionCollisionLayer);
            if (DL.Length == 0) {
                destination = buffTargetEntity.transform.position + new Vector3(-1, -1).normalized * DistanceFromSource;
                return true;
            }

            // All eight probes overlapped something, so the caller moves on to its next fallback.
            destination = Vector3.zero;
            return false;
        }

        private void SpawnSavior() {

            // Every object on the Player layer within OtherSaviorSearchRadius that has a
            // SaviorLifetime is ended first. This dismisses an earlier savior in range before the
            // new one appears.
            var foundPlayers = DorvinoPhysics.GetAllEnemies(buffTargetEntity.transform, OtherSaviorSearchRadius, 1 << LayerMask.NameToLayer("Player"), out int Found);
            for(int i = 0; i < Found; i++) {
                var lifetime = foundPlayers[i].GetComponent<SaviorLifetime>();
                if (lifetime) { lifetime.End(); }
            }

            DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.boss_helper");

            var spawnPos = GetAvailablePosition();
            

            // The combat move starts at once on the spawned object, aimed at the Enemy layer mask
            // and given this buff's transform.
            GameObject savior = Saviour.Spawn(spawnPos);
            CombatMoves cm = savior.GetComponent<CombatMoves>();
            cm.ExecuteCombatMove(CombatMoveName, CMAnimationName,
            1 << (LayerMask.NameToLayer("Enemy")),
            transform, true, false);
        }
    }
}
