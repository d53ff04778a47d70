/*
 * Lets dialogue switch off the InteractionPrompt found among this object's children, inactive ones
 * included. "disable" does so and, when disableSpeechBubbleHint is set, also deactivates the child
 * GreetingMessage object. "disableIfNearPlayer" does so only when a collider on the Player layer
 * lies within 5 units of this object. Other strings do nothing.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours.dialogue.triggers
{
    public class InteractionPromptTrigger : MonoBehaviour, ITrigger
    {

        public bool disableSpeechBubbleHint = false;

        public InteractionPromptTrigger()
        {
        }

        public void Trigger(params string[] parameters)
        {
            var interactionPrompt = GetComponentInChildren<InteractionPrompt>(true);

            if (parameters.Length == 0)
            {
                DorvinoDebug.LogError("InteractionPromptTrigger: expecting parameter");
            }

            string function = parameters[0];

            switch (function)
            {
                case "disable":
                    interactionPrompt.enabled = false;

                    if (disableSpeechBubbleHint)
                    {
                        var hint = GetComponentInChildren<GreetingMessage>(true);
                        if (hint)
                        {
                            hint.gameObject.SetActive(false);
                        }
                    }

                    break;
                case "disableIfNearPlayer":
                    // note: this is currently too limiting for when player approaches NPC from different direction from where encounter is defined

                    Collider2D c = Physics2D.OverlapCircle(transform.position, 5f, (1 << LayerMask.NameToLayer("Player")));
                    // This branch never hides the speech bubble hint, whatever
                    // disableSpeechBubbleHint says.
                    if (c)
                    {
                        interactionPrompt.enabled = false;
                    }

                    break;
            }
        }
    }
}
