/*
 * Sets one quest flag for QuestId on equip and another on unequip. Each flag name is QuestId
 * followed by the ObjectiveFound or ObjectiveLost suffix from Strings.QuestState.
 */
using UnityEngine;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.items
{
    class EffectObjectiveItem : ItemEffect
    {
        public string QuestId;

        public override void OnEquip(Entity targetEntity)
        {
            base.OnEquip(targetEntity);

            Globals.Instance.GameActions.SetQuestFlag(targetEntity.transform, QuestId, QuestId + Strings.QuestState.ObjectiveFoundFlagSuffix);
        }

        public override void OnUnequip(Entity targetEntity)
        {
            base.OnUnequip(targetEntity);

            Globals.Instance.GameActions.SetQuestFlag(targetEntity.transform, QuestId, QuestId + Strings.QuestState.ObjectiveLostFlagSuffix);
        }
    }
}
