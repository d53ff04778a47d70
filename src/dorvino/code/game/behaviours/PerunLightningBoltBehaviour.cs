/*
 * Spawns the bolt's damage. On the animation's "Peak" event it spawns the "Circular" damager at
 * the bolt's position. It hands that damager the Damager data on this object and attack values
 * computed from the source entity.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.enums;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    class PerunLightningBoltBehaviour : DorvinoBehaviour {
        public LayerMask TargetLayer;

        /// <summary>
        /// Hidden from the inspector. When left null, the bolt's own entity supplies the stats and
        /// is the entity passed to Configure.
        /// </summary>
        [HideInInspector]
        public Entity SourceEntity = null;
        private void Start() {
        }
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId) { 
                // Damage is spawned at the animation's "Peak" frame so the hit lines up with the
                // bolt visually. Event AnimationEvent must carry AnimationEventArgs.
                case DorvinoEvents.AnimationEvent:
                    AnimationEventArgs animationArgs = eventArgs as AnimationEventArgs;
                    if (animationArgs.AnimationEvent == "Peak") { 
                        SpawnDamager();
                    }
                    break;
            }
        }

        void SpawnDamager() {
            DamagerID circularDamager = Globals.Content.Damagers.GetById("Circular");
            // Spawn is given this transform, and the position is then set explicitly to the bolt's
            // own.
            DamagerID damager = circularDamager.Spawn(transform);
            damager.transform.position = transform.position;
            DamagerAttackScript da = damager.GetComponent<DamagerAttackScript>();

            Damager dataHolder = GetComponent<Damager>();

            Entity entityToApplyStatsTo = SourceEntity != null ? SourceEntity : entity;
            // Stats come from whichever entity was chosen above, so a bolt cast on behalf of
            // another entity hits with that entity's values.
            AttackValues values = CombatRules.ComputeAttackValues(entityToApplyStatsTo, dataHolder, null);
            da.SetProperties(dataHolder.DamagerData, values, new CombatMoveInstanceData(), 1.0f);
            // TargetLayer, set on this component, is handed to the damager as its layer mask.
            da.Configure(entityToApplyStatsTo, new CombatMoveData(), default(Vector2), TargetLayer);
        }
    }
}
