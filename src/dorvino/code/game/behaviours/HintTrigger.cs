/*
 * Shows a control prompt hint to whoever interacts with this object. An InteractedWith event goes
 * to PlayerTrigger, which takes the PlayerController from the interacting entity. It passes that
 * player, with the configured action, usage, axis pole, prefix and hint keys and show limit, to
 * DorvinoEventsHelper.ShowPromptHint. The Nintendo Switch fields are not read here.
 */
using UnityEngine;

namespace dorvino.code.game.behaviours
{
    using engine;
    using utils;
    using Rewired;
    using scriptableobjects.datatypes;

    public class HintTrigger : DorvinoBehaviour
    {
        [Strings.DorvinoProperty( "dorvino.code.game.Strings+UIInteractionsSet.Values" )]
		public string UIAction;
        public string ActionName;
        public PromptUsage Usage;
        public Pole AxisContribution;
        [Strings.DorvinoProperty( "dorvino.code.game.Strings+UIInteractionsSet.Values" )]
        public string NintendoSwitchUIAction;
        public PromptUsage NintendoSwitchUsage;
        public string PrefixKey;
        public string HintKey;
        public int limitTimesShown;

        protected override void OnSelfEvent( uint eventId, DorvinoEventArgs eventArgs )
        {
            base.OnSelfEvent( eventId, eventArgs );

            //VANILLA BEHAVIOURS
            if (eventId == DorvinoEvents.InteractedWith)
            {
                this.PlayerTrigger( eventArgs );
            }
        }

        void PlayerTrigger( DorvinoEventArgs eventArgs )
        {
            // Event InteractedWith here must carry InteractedWithEventArgs; any other args make ieea null and
            // the next line throws.
            var ieea = eventArgs as InteractedWithEventArgs;
            // The source entity must carry a PlayerController; the hint is shown to that player.
            var player = ieea.SourceEntity.GetComponent<PlayerController>();
            DorvinoEventsHelper.ShowPromptHint( player, this.UIAction, this.ActionName, this.Usage, this.PrefixKey, this.HintKey, this.AxisContribution, this.limitTimesShown );
        }

    }
}
