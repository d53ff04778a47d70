/*
 * Pulls nearby colliders on CollisionLayer toward the buff target whenever a magic-item combat
 * move starts. OnApply keeps the target. Each Update drains queued combat-move-started events, and
 * for each one whose move settings are flagged as a magic item, every Entity within EffectRadius
 * gets a pushback event aimed back at the target, which drags it inward by PullDistance.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class PullEnemiesOnMagicUse : BuffEffect
    {
        public float EffectRadius = 5f;
        public float PullDistance = 1f;
        public LayerMask CollisionLayer;

        private const string UniqueId = "PullEnemiesOnMagicUse";

        /// <summary>
        /// Kept from OnApply because the event callback receives only event arguments, not the
        /// target.
        /// </summary>
        private Entity buffTarget;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;
        }
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch (eventId)
            {
                case BuffEvent.Update:
                    // Drains pending events of id CombatMoveStarted under this effect's id once per Update. It
                    // is handled as a combat move start, and the callback casts its args to
                    // CombatMoveEventArgs.
                    Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CombatMoveStarted, UniqueId, OnCombatMoveStarted);
                    break;
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
        private void OnCombatMoveStarted(DorvinoEventArgs eventArgs)
        {
            // Events can be drained before OnApply has stored a target. Without a target there is
            // no centre for the pull.
            if (buffTarget == null)
            {
                return;
            }

            var args = (eventArgs as CombatMoveEventArgs);
            if (args.Settings.IsMagicItem)
            {
                // Collects every collider on CollisionLayer that overlaps a circle of EffectRadius
                // around the target, not only enemies. Colliders without an Entity component are
                // skipped below.
                Collider2D[] colliders = Physics2D.OverlapCircleAll(buffTarget.transform.position, EffectRadius, CollisionLayer);

                if (colliders.Length > 0)
                {
                    foreach (Collider2D collider in colliders)
                    {
                        Entity entity = collider.GetComponent<Entity>();
                        if (entity)
                        {
                            // PushDirection runs from the hit entity to the buff target, so the
                            // pushback moves the entity toward the target. For example, target at
                            // (0,0) and entity at (3,4) give the direction (-0.6,-0.8).
                            // PusherWeight comes from the target's Weight stat.
                            entity.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs
                            {
                                Distance = PullDistance,
                                PusherPosition = (Vector2)buffTarget.transform.position,
                                PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve,
                                PusherWeight = buffTarget.GetComponent<CharacterStats>()[Stat.Weight],
                                PushbackType = PushbackType.Normal,
                                PushDirection = (buffTarget.transform.position - entity.transform.position).normalized
                            });
                        }
                    }
                }
            }
        }
    }
}
