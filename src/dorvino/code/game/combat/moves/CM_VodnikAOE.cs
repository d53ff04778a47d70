/*
 * Makes an area attack land where the target stood when the move began. The target's position is
 * recorded at move start and an area VFX is spawned there. The animation event then requests a
 * damager, which is moved onto the recorded spot.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_VodnikAOE : CombatMoveScript
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        public GameObject VFXEffectArea;
        private GameObject RadiusVFXInstance;

        private bool radiusVFXSet = false;
        private Vector3 initialTargetPosition;
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            // Requires a CombatMove with a current target on this object. The position is copied
            // once, so later target movement does not shift the attack.
            initialTargetPosition = GetComponent<CombatMove>().State.CurrentTarget.transform.position;
            if(VFXEffectArea)
            {
                this.RadiusVFXInstance = VFXEffectArea.Spawn(transform, initialTargetPosition);
            }
        }
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == AnimationEvent)
            {
                entity.PostSelfEvent(DorvinoEvents.SpawnDamager, null);
            }
        }
        public override void OnDamagerPostConfig(DamagerAttackScript damager)
        {
            //move damager to target position
            damager.transform.position = initialTargetPosition;;
        }

        /// <summary>
        /// Scales the area VFX once. Its X scale becomes the damager circle's diameter divided by
        /// the mesh's current bounds width, and Y keeps the old X:Y ratio. For example, radius 2
        /// over width 1 gives X 4, and a current scale of (2, 1) then gives Y 2.
        /// </summary>
        private void AdjustAreaVFXSize()
        {
            if (RadiusVFXInstance && !radiusVFXSet)
            {
                radiusVFXSet = true;
                MeshRenderer vfx = RadiusVFXInstance.GetComponent<MeshRenderer>();
                Damager damager = GetComponent<Damager>();
                float vfxMeshLocalScaleX = damager.DamagerData.CircleRadius * 2 / vfx.bounds.size.x;
                float vfxMeshLocalScaleY = vfxMeshLocalScaleX / (vfx.transform.localScale.x / vfx.transform.localScale.y);
                vfx.transform.localScale = new Vector2(vfxMeshLocalScaleX, vfxMeshLocalScaleY);

            }
        }
    }
}
