/*
 * On apply, sets flag flagId of quest questId to flagValue through the current game's narrative.
 * All three fields default to empty strings.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.narrative;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs.passives
{
    class BuffSetQuestFlag : BuffEffect
    {
        public string questId = string.Empty;
        public string flagId = string.Empty;
        public string flagValue = string.Empty;
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            DorvinoGame.CurrentGame.Narrative.SetQuestFlag(questId, flagId, flagValue);
        }
    }
}
