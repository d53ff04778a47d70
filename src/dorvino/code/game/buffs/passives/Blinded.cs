/*
 * Shrinks an AI target's perception while the buff lasts by rewriting values on its NodeCanvas
 * blackboard. On apply, bosses drop the buff at once. For others, the vision range, tracking range
 * and target layer mask are saved, both ranges are set to BlindedRange, the Enemy layer is added
 * to the target mask, the current target is cleared and StartBlinded is posted. On removal the
 * saved values are written back, the target is cleared again and EndBlinded is posted.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using NodeCanvas.Framework;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs.passives
{
    ///<summary>
    /// Applies a blindness effect on a target for a specified time.
    ///</summary>

    [AddComponentMenu("Dorvino/Buffs/Buff - Blinded")]
    class Blinded : BuffEffect
    {
        const string VISION_RANGE = "vision_range";
        const string TRACKING_RANGE = "target_tracking_range";
        const string TARGET_LAYER = "target_layer";
        const string TARGET = "target";

        Blackboard bb;
        float attackRange;

        float visionRange, trackingRange;
        LayerMask initialLayerMask, blindLayerMask;

        public float BlindedRange = 1.5f;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            // Bosses remove this buff through their own BuffHolder and return before bb is set.
            if (buffTarget.HasTag("boss"))
            {
                var buffholder = buffTarget.GetComponent<BuffHolder>();
                buffholder.RemoveBuff(Id);
                return;
            }

            bb = buffTarget.GetComponent<Blackboard>();

            visionRange = bb.GetValue<float>(VISION_RANGE);
            trackingRange = bb.GetValue<float>(TRACKING_RANGE);
            initialLayerMask = bb.GetValue<LayerMask>(TARGET_LAYER);
            // Shift binds tighter than the OR, so this is the saved mask with the Enemy layer's
            // bit added.
            blindLayerMask = initialLayerMask | 1 << LayerMask.NameToLayer("Enemy");

            bb.SetValue(VISION_RANGE, BlindedRange);
            bb.SetValue(TRACKING_RANGE, BlindedRange);
            bb.SetValue(TARGET_LAYER, blindLayerMask);
            // Clearing the target drops whatever the entity was tracking before its ranges shrank.
            bb.SetValue(TARGET, null);

            buffTarget.PostSelfEvent(DorvinoEvents.StartBlinded, null);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            // bb stays null when the boss branch returned early, so there is nothing to restore.
            if (!bb)
                return;

            bb.SetValue(VISION_RANGE, visionRange);
            bb.SetValue(TRACKING_RANGE, trackingRange);

            bb.SetValue(TARGET_LAYER, initialLayerMask);
            bb.SetValue(TARGET, null);

            buffTarget.PostSelfEvent(DorvinoEvents.EndBlinded, null);
        }
    }
}
