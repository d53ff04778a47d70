/*
 * Pushes back colliders on CollisionLayer that the buff target runs into while dodging. OnApply
 * caches the target's CharacterState and creates a CollisionHitMemory. Each Update during a dodge
 * advances that memory by the elapsed game time, collects overlaps within 0.5 units and sends a
 * pushback event to each entity not already remembered. OnRemoved clears the memory.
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
    [AddComponentMenu("Dorvino/Buffs/Buff - Pushback while dodging")]
    class PushbackWhileDodging : BuffEffect
    {
        public float PushDistance = 3f;
        public LayerMask CollisionLayer;
        /// <summary>
        /// Keeps one dodge from pushing the same entity on every frame of contact. An entity is
        /// skipped while it is still remembered.
        /// </summary>
        private CollisionHitMemory collisionMemory;

        private CharacterState state;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch (eventId)
            {
                case BuffEvent.Update:
                    {
                        if (state.HasActiveState(LifecycleState.Dodging))
                        {
                            // Only advanced while dodging, so outside a dodge the remembered
                            // entries do not progress.
                            collisionMemory.Update(DorvinoTime.GetElapsedGameTime(buffTarget));

                            Collider2D[] colliders = Physics2D.OverlapCircleAll(buffTarget.transform.position, 0.5f, CollisionLayer);

                            if (colliders.Length > 0)
                            {
                                foreach (Collider2D collider in colliders)
                                {
                                    var enemyEntity = collider.GetComponent<Entity>();
                                    // The pusher weight comes from the MovementData component, not
                                    // from the Weight stat used by the other pushback buffs.
                                    var movementData = buffTarget.GetComponent<MovementData>();

                                    if (collisionMemory.IsRemembered(enemyEntity))
                                        continue;

                                    // Remember is called before the null check, so it also sees a
                                    // null for a collider that has no Entity component.
                                    collisionMemory.Remember(enemyEntity);

                                    if (enemyEntity)
                                    {
                                        enemyEntity.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs
                                        {
                                            Distance = PushDistance,
                                            PusherPosition = (Vector2)buffTarget.transform.position,
                                            PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve,
                                            PusherWeight = movementData.Weight,
                                        });
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
            base.OnBuffEvent(eventId, buffTarget,other);
        }

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            // state and collisionMemory are set up before base.OnApply, so both exist before any
            // Update reaches the handler.
            state = buffTarget.GetComponent<CharacterState>();
            collisionMemory = new CollisionHitMemory();
            collisionMemory.SetProperties(1f, 1f);
            base.OnApply(buffTarget, buffDuration);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            collisionMemory.Clear();
            state = null;
            base.OnRemoved(buffTarget);
        }
    }
}
