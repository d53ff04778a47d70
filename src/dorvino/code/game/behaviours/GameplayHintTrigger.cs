/*
 * Shows the generic gameplay hint named by HintKey on each interaction; nothing is stored, so
 * repeated interactions show it again.
 */
using UnityEngine;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    public class GameplayHintTrigger : DorvinoBehaviour
    {
        public string HintKey;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.InteractedWith:
                    DorvinoEventsHelper.ShowGameplayHintText(HintKey, UITipDisplayManager.HintType.GenericHint);
                    break;

            }
        }
    }
}
