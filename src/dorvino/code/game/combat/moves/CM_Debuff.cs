/*
 * Area debuff cast through a chant animation. When the move starts it spawns a radius indicator on
 * the caster, which is sized to EffectRadius on the first Update. At the chant's Peak event, every
 * collider on CollisionLayer within the radius that has a BuffHolder receives the debuff and a hit
 * effect, and the indicator is then destroyed.
 */
using DG.Tweening;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves {
    public class CM_Debuff : CombatMoveScript {
        public Buff DebuffToBeApplied;

        public GameObject VFXEffectArea;
        public float EffectRadius;
        public LayerMask CollisionLayer;
        public GameObject VFX;

        GameObject RadiusVFXInstance;
        /// <summary>
        /// Set once the indicator has been sized, so the scale is applied only a single time.
        /// </summary>
        bool radiusVFXSet;

        public override void OnCombatMoveStart() {
            base.OnCombatMoveStart();

            if (VFXEffectArea) {
                RadiusVFXInstance = VFXEffectArea.Spawn(sourceEntity.transform);
                RadiusVFXInstance.transform.eulerAngles = new Vector3(45, 0, 0);
            }
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam) {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == "chant" && eventName == "Peak") {
                var colliders = Physics2D.OverlapCircleAll(sourceEntity.transform.position, EffectRadius, CollisionLayer);
                if (colliders.Length > 0) {
                    foreach (var c in colliders) {
                        var buffHolder = c.GetComponent<BuffHolder>();
                        if (buffHolder) {
                            buffHolder.AddBuff(DebuffToBeApplied);
                            VFX.Spawn(c.transform.position);
                        }
                    }
                }

                Destroy(RadiusVFXInstance);
            }
        }

        public override void OnCombatMoveEnd() {
            base.OnCombatMoveEnd();
            // A move that ends before the chant peak removes the indicator here.
            Destroy(RadiusVFXInstance);
        }

        public void Update() {
            AdjustAreaVFXSize();
        }

        void AdjustAreaVFXSize() {
            if (RadiusVFXInstance && !radiusVFXSet) {
                radiusVFXSet = true;
                var circleArea = RadiusVFXInstance.GetComponent<MeshRenderer>();
                // Divides the diameter by the mesh's current width and keeps the existing x to y
                // ratio: EffectRadius 3 with a bounds width of 2 gives an x scale of 3, and a
                // local scale of (1, 0.5) then gives a y scale of 1.5.
                var newXScale = EffectRadius * 2 / circleArea.bounds.size.x;
                var newYScale = newXScale / (circleArea.transform.localScale.x / circleArea.transform.localScale.y);
                circleArea.transform.localScale = new Vector2(newXScale, newYScale);
            }
        }
    }
}
