/*
 * At move start, spawns an optional area VFX on the source entity's transform. When the animation
 * AnimationName raises AnimationEvent, HealBuff is added to the source's own BuffHolder. The VFX
 * is scaled once so its width matches the HealEnemies radius on the buff.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;


namespace dorvino.code.game.combat.moves
{
    /// <remarks>
    /// Applies a buff over an area centered on the sourceEntity.
    /// </remarks>    
    public class CM_Heal : CombatMoveScript
    {
        public GameObject VFXEffectArea;

        public Buff HealBuff;                

        public string AnimationName;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;

        private BuffHolder buffHolder;

        GameObject RadiusVFXInstance;
        /// <summary>
        /// Makes the VFX resize happen only once per move instance.
        /// </summary>
        bool radiusVFXSet;
        
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            
            buffHolder = sourceEntity.GetComponent<BuffHolder>();            

            if (VFXEffectArea)
            {                
                RadiusVFXInstance = VFXEffectArea.Spawn(sourceEntity.transform);
            }
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (animationName == AnimationName && eventName == AnimationEvent)
            {
                buffHolder.AddBuff(HealBuff, null, 0);
            }
        }

        /// <summary>
        /// Runs the one-time VFX resize; nothing happens until an instance has been spawned.
        /// </summary>
        public void Update()
        {            
            AdjustAreaVFXSize();
        }

        void AdjustAreaVFXSize()
        {
            if (RadiusVFXInstance && !radiusVFXSet)
            {
                radiusVFXSet = true;
                MeshRenderer renderer;
                renderer = RadiusVFXInstance.GetComponent<MeshRenderer>();
                HealEnemies HealEnemies = HealBuff.GetComponent<HealEnemies>();
                // Scale factor that makes the rendered width twice the radius: a radius of 3 with
                // a 2-unit-wide mesh gives 6 / 2 = 3.
                float size = HealEnemies.EffectRadius * 2 / renderer.bounds.size.x;
                // Keeps the current x:y scale ratio: with localScale (1, 0.5) the ratio is 2, so y
                // becomes 3 / 2 = 1.5.
                float newScale = size / (renderer.transform.localScale.x / renderer.transform.localScale.y);
                renderer.transform.localScale = new Vector2(size, newScale);
            }
        }
    }
}
