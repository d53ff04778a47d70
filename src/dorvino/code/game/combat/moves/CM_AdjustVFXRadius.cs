/*
 * On a chosen animation event, spawns VFXEffectArea at the source entity, tilted 45 degrees about
 * x when ShouldDoIsometricLook is set. On the next Update it scales the instance so the mesh width
 * equals twice EffectRadius. radiusVFXSet limits that scaling to a single pass.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;


namespace dorvino.code.game.combat.moves
{
    public class CM_AdjustVFXRadius : CombatMoveScript
    {
        public GameObject VFXEffectArea;
        public float EffectRadius;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimantionEvent;

        GameObject RadiusVFXInstance;
        bool radiusVFXSet;
        public bool ShouldDoIsometricLook = true;
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (eventName == AnimantionEvent)
            {
                if (VFXEffectArea)
                {
                    // Each matching event spawns a new instance and replaces the stored reference.
                    RadiusVFXInstance = VFXEffectArea.Spawn(sourceEntity.transform.position);
                    if (ShouldDoIsometricLook)
                    {
                        RadiusVFXInstance.transform.eulerAngles = new Vector3(45, 0, 0);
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
                var meshRender = RadiusVFXInstance.GetComponent<MeshRenderer>();
                // The scale is chosen so the mesh spans 2*EffectRadius. If a radius of 3 gives
                // bounds 2 wide at an x scale of 1, the scale is 3.
                var sizeX = (EffectRadius * 2) / meshRender.bounds.size.x * meshRender.transform.localScale.x;
                // Keeps the original x to y ratio of the scale. Example: a scale of (2,1) and a
                // new sizeX of 6 give sizeY 6/(2/1) = 3.
                var sizeY = sizeX / (meshRender.transform.localScale.x / meshRender.transform.localScale.y);
                meshRender.transform.localScale = new Vector2(sizeX, sizeY);
            }
        }
    }
}
