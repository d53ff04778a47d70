/*
 * Gives nearby colliders a buff whenever the buffed entity starts a combat move flagged as a magic
 * item. On each Update buff event it asks the global event bus to deliver pending
 * CombatMoveStarted events to a callback under a fixed key. Once OnApply has stored the target,
 * that callback scans a circle around it and hands BuffToApply to each BuffHolder found, rolling
 * BuffProbability separately for each collider.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class AddBuffOnMagicUse : BuffEffect
    {
        public LayerMask CollisionLayer;
        public float EffectRadius = 5f;
        public Buff BuffToApply;
        [Range(0, 1)]
        public float BuffProbability = 1f;
        public List<GameObject> VFX;

        /// <summary>
        /// Key passed to ProcessPersistentEvents together with the callback; every instance of this
        /// effect uses the same value.
        /// </summary>
        private const string UniqueId = "AddBuffOnMagicUse";
        
        private Entity buffTarget;
        private DorvinoBusSystem.FrameEventCallback OnCombatMoveStarted_cb;
        
        /// <summary>
        /// Turns the method group into a delegate once, so the same delegate object is passed on
        /// every Update instead of a new one each frame.
        /// </summary>
        void Start() {
            OnCombatMoveStarted_cb = OnCombatMoveStarted;
        }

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
                    Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CombatMoveStarted, UniqueId, OnCombatMoveStarted_cb);
                    break;
            }
            
            base.OnBuffEvent(eventId, buffTarget, other);
        }
        
        
        private void OnCombatMoveStarted(DorvinoEventArgs eventArgs)
        {
            // Events that arrive before OnApply has stored a target are ignored.
            if (buffTarget == null)
                return;
            
            var args = eventArgs as CombatMoveEventArgs;

            if (args.Settings.IsMagicItem)
            {
                ApplyBuff(buffTarget);
            }
        }
        
        private void ApplyBuff(Entity buffTarget)
        {
            // Radius and layer mask come from the inspector fields; the circle is centred on where
            // the target stands at the moment the magic move starts.
            var hitColliders = Physics2D.OverlapCircleAll(buffTarget.transform.position, EffectRadius, CollisionLayer);
            if (hitColliders.Length > 0)
            {
                foreach (var col in hitColliders)
                {
                    var bh = col.GetComponent<BuffHolder>();
                    if (bh && Random.Range(0f, 1f) < BuffProbability)
                    {
                        bh.AddBuff(BuffToApply);

                        foreach (var fx in VFX)
                        {
                            fx.Spawn(bh.transform);
                        }
                    }
                }
            }
        } 
    }
}
