/*
 * When a dialogue trigger's first parameter contains "travel_to_sawmill", stops the running
 * conversation and ends chapter babas_trial toward babas_trial.sawmill. Other parameters do
 * nothing.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.game.components;
using dorvino.code.game.narrative;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    class CrowPlatformBehaviour : MonoBehaviour, ITriggeredActor
    {
        public void Trigger(params string[] parameters)
        {
            var player = Globals.Instance.CurentGameState.GetPlayer(0).Entity;

            if (parameters[0].Contains("travel_to_sawmill"))
            {
                DialogueManager.StopConversation();
                DorvinoGame.Stories.HandleChapterEnd("babas_trial", "babas_trial.sawmill");
            }
        }
    }
}
