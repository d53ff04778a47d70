/*
 * Announces a named status effect through persistent global events. OnApply posts NewStatusEffect
 * with the duration, the target and this component's instance ID, and spawns each VFX prefab on
 * the target. ResetEffect posts NewStatusEffect again with the stored duration and target.
 * OnRemoved posts RemoveStatusEffect with the same name and ID.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs.passives
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Status Effect Persistent Event")]
    class StatusEffectPersistentEvent : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+VFXNames.Values")]
        public string EffectName;
        public List<GameObject> VFX;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            // - Send the event with Status Effect data
            StatusEffectEventArgs arg = new StatusEffectEventArgs { Duration = buffDuration, Entity = buffTarget, EffectName = EffectName, SourceID = this.GetInstanceID() };
            // Using the instance ID as SourceID lets listeners match this apply to the later
            // removal from the same component.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.NewStatusEffect, arg);

            // - Temporarily while status effects are not available, add a VFX
            foreach (var vfx in VFX)
            {
                vfx.Spawn(buffTarget.transform);
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            RemoveStatusEffectEventArgs arg = new RemoveStatusEffectEventArgs { Entity = buffTarget, EffectName = EffectName, SourceID = this.GetInstanceID()};
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RemoveStatusEffect, arg);
        }

        public override void ResetEffect()
        {
            // Takes buffDuration and buffTargetEntity from the base class, since no arguments are
            // passed; no VFX are spawned again.
            StatusEffectEventArgs arg = new StatusEffectEventArgs { Duration = buffDuration, Entity = buffTargetEntity, EffectName = EffectName, SourceID = this.GetInstanceID() };
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.NewStatusEffect, arg);
        }
    }
}
