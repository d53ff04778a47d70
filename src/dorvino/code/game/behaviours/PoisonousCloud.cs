/*
 * Poison cloud built on BuffCloud. For each entity the base class applies its effect to, it adds
 * the configured buff and overwrites that buff's DamageOverTime damage and interval with this
 * cloud's values. It then posts a persistent "poisoned" status-effect event that lasts as long as
 * the buff. On its first update it also rescales its mesh so the drawn width equals the cloud's
 * diameter, keeping the current width-to-height ratio.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class PoisonousCloud : BuffCloud
    {
        [Header ("Following values are forwarded to DamageOverTime buff")]
        public float Damage = 2f;
        public float DamageInterval = 0.5f;

        protected override void ApplyEffectOnEntity (Entity entity)
        {
            BuffHolder buffHolder = entity.GetComponent<BuffHolder> ();

            // An entity without a BuffHolder gets neither the buff nor the status event.
            if (buffHolder == null)
                return;

            // The callback edits the newly added buff instance, so each cloud's Damage and
            // DamageInterval override whatever the buff prefab holds.
            buffHolder.AddAndCustomizeBuff (Buff, (buff) => {
                // Adjust Buff variables
                var dot = buff.GetComponent<buffs.passives.DamageOverTime> ();

                dot.DamageInterval = DamageInterval;
                dot.Damage = Damage;
            },
            BuffLifeTime);

            // Send poison event

            Globals.Instance.Events.PostPersistentEvent (DorvinoEvents.NewStatusEffect, new StatusEffectEventArgs () {
                Duration = BuffLifeTime,
                EffectName = "poisoned",
                Entity = entity
            });
        }

        #region Area VFX

        GameObject RadiusVFXInstance;
        bool radiusVFXSet = false;

        public override void OnUpdate ()
        {
            base.OnUpdate ();
            AdjustAreaVFXSize ();
        }

        void AdjustAreaVFXSize ()
        {
            // The flag makes the resize run once, on the first update.
            if (radiusVFXSet == false) {
                radiusVFXSet = true;

                MeshRenderer renderer = GetComponent <MeshRenderer> ();

                // Divides the diameter by the renderer's current world width. For example, radius
                // 3 and a bounds width of 2 give targetX = 3.
                float targetX = Radius * 2f / renderer.bounds.size.x;
                // Divides by the current x/y scale ratio to keep proportions. A scale of (2, 1)
                // and targetX 3 give targetY 1.5.
                float targetY = targetX / (renderer.transform.localScale.x / renderer.transform.localScale.y);

                renderer.transform.localScale = new Vector2 (targetX, targetY);
            }
        }
        #endregion
    }
}
