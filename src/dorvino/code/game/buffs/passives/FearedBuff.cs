/*
 * Puts the buffed character into fear when its CharacterState offers the Afraid state. Apply posts
 * a FearedEvent to the entity itself, announces a NewStatusEffect carrying EffectName and this
 * component's instance id, and spawns every VFX object at the target; removal repeats the Afraid
 * check and posts the matching disable and RemoveStatusEffect events.
 */
using UnityEngine;
using System.Collections.Generic;
using dorvino.code.game.combat;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.buffs.passives
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Afraid")]
    class FearedBuff : BuffEffect
    {
        [DorvinoProperty("dorvino.code.game.Strings+VFXNames.Values")]
        public string EffectName;

        public List<GameObject> VFX;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            var state = buffTarget.GetComponent<CharacterState>();
            if (state && state.HasAvailableState(LifecycleState.Afraid))
            {
                buffTarget.PostSelfEvent(DorvinoEvents.FearedEvent, new FearedEventArgs { Enabled = true, Duration = buffDuration, Entity = buffTarget });
                // SourceID is GetInstanceID, unique per live object, so the later
                // RemoveStatusEffect can be matched to this exact source.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.NewStatusEffect, new StatusEffectEventArgs { Duration = buffDuration, Entity = buffTarget, EffectName = EffectName, SourceID = this.GetInstanceID() });


                foreach (var vfx in VFX)
                {
                    vfx.Spawn(buffTarget.transform);
                }
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);

            var state = buffTarget.GetComponent<CharacterState>();
            // Characters without the Afraid state get neither the enable nor the disable events.
            if (state && state.HasAvailableState(LifecycleState.Afraid))
            {
                buffTarget.PostSelfEvent(DorvinoEvents.FearedEvent, new FearedEventArgs { Enabled = false });
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RemoveStatusEffect, new RemoveStatusEffectEventArgs { Entity = buffTarget, EffectName = EffectName, SourceID = this.GetInstanceID() });

            }
        }
    }
}
