/*
 * Swaps skins on the entity's Spine skeleton. At the "Start" event of "L3_produce_goo", it sets
 * the "default" skin and adds "goo" on top of it. When the move ends, it goes back to "default"
 * only if HideGooSkin is set.
 */
using dorvino.libs.yagaspineextensions;
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshyRanged_L3 : CombatMoveScript
    {
        public bool HideGooSkin=false;
        private SkeletonAnimation skeleton;
        public CM_LeshyRanged_L3()
        {           
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "L3_produce_goo" && eventName == "Start")
            {
                skeleton = this.sourceEntity.GetComponent<SkeletonAnimation>();
                
                skeleton.skeleton.SetSkinAbsolute("default");
                skeleton.skeleton.SetSkinAdditive("goo");
            }
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            if (HideGooSkin)
            {
                // The skeleton is fetched again here, so this does not depend on the Start event
                // having fired first.
                skeleton = this.sourceEntity.GetComponent<SkeletonAnimation>();
                skeleton.skeleton.SetSkinAbsolute("default");
            }
        }
    }
}
