/*
 * Mirrors the first subject horizontally by negating the x scale of its DialogueActor's transform,
 * then ends at once without touching the continue control, letting the conversation advance; an x
 * scale of 1 becomes -1, and a second run restores 1.
 */
using UnityEngine;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandTurnAround : SequencerCommandDorvinoBase
    {
        public SequencerCommandTurnAround()
        {
        }

        protected override void OnStart()
        {
            SetContinueBehaviour(false, true, false);

            Transform characterTransform = GetSubject(0);

            if (characterTransform == null)
            {
                EndCommand();
                return;
            }

            DialogueActor actor = characterTransform.GetComponent<DialogueActor>();

            if (actor)
            {
                actor.transform.localScale = new Vector3(-actor.transform.localScale.x, actor.transform.localScale.y, actor.transform.localScale.z);
            }

            EndCommand();
        }
    }

}
