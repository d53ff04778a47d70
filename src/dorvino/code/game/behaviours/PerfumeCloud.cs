using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    class PerfumeCloud : BuffCloud {

        #region Variable Declaration

        [Header("Forwarded to Stats Modifier Buff")]
        public float SpeedMultiplier = 0.5f;

        public float SpeedBonus;

        #endregion Variable declaration

        #region Buff Cloud Implementation

        /// <summary>
        /// Entities without a BuffHolder are not affected.
        /// </summary>
        protected override void ApplyEffectOnEntity(Entity entity) {
            BuffHolder buffHolder = entity.GetComponent<BuffHolder>();
            if (buffHolder == null)
                return;
            buffHolder.AddAndCustomizeBuff(Buff, delegate (Buff buff) {
                // The values are written to the StatModifierBuff on the buff instance passed in,
                // so each entity gets the values of the cloud that applied it.
                StatModifierBuff statModifierBuff = buff.GetComponent<StatModifierBuff>();
                statModifierBuff.Multiplier = SpeedMultiplier;
                statModifierBuff.Bonus = SpeedBonus;
            },
            BuffLifeTime);
        }
        #endregion Buff Cloud Implementation
    }
}
