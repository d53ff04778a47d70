/*
 * Buffs everything around the caster. At move start it attaches an optional radius VFX to the
 * caster, and on the next Update it scales that VFX once to match EffectRadius. At the Peak event
 * of the scream animation it adds Buff to each BuffHolder found within EffectRadius on
 * CollisionLayer. The animation and event names for that check are fixed in code, not set through
 * a field.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_ApplyBuff : CombatMoveScript
    {
        public GameObject VFXEffectArea;
        public Buff Buff;
        public float EffectRadius;
        public LayerMask CollisionLayer;

        private GameObject RadiusVFXInstance;
        /// <summary>
        /// Set once the VFX has been scaled, so Update does not rescale it on every frame.
        /// </summary>
        private bool radiusVFXSet;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            if (VFXEffectArea)
            {
                RadiusVFXInstance = VFXEffectArea.Spawn(sourceEntity.transform);
                RadiusVFXInstance.transform.eulerAngles = new Vector3(45, 0, 0);
            }
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (animationName == "scream" && eventName == "Peak")
            {
                Collider2D[] targets = Physics2D.OverlapCircleAll(sourceEntity.transform.position, EffectRadius, CollisionLayer);
                if (targets.Length > 0)
                {
                    foreach (Collider2D target in targets)
                    {
                        BuffHolder buffHolder = target.GetComponent<BuffHolder>();
                        if (buffHolder)
                        {
                            buffHolder.AddBuff(Buff);
                        }
                    }
                }


            }
        }

        public void Update()
        {
            AdjustAreaVFXSize();
        }


        void AdjustAreaVFXSize()
        {
            if (RadiusVFXInstance != null && !radiusVFXSet)
            {
                radiusVFXSet = true;
                MeshRenderer meshRender = RadiusVFXInstance.GetComponent<MeshRenderer>();
                // The x scale is the diameter over the mesh's current world width: radius 3 over
                // width 2 gives 3. The y scale keeps the existing x:y scale ratio, so a current
                // scale of (1, 0.5) makes y 3 / 2 = 1.5.
                float scale1Radius = EffectRadius * 2 / meshRender.bounds.size.x;
                float scale2Radius = scale1Radius / ((meshRender.transform.localScale.x)/(meshRender.transform.localScale.y));
                meshRender.transform.localScale = new Vector2(scale1Radius , scale2Radius );
            }
        }
    }
}
