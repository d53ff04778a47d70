/*
 * When the object receives InteractedWith, it logs a personality event with the tracker and shows
 * a notification at its position. It can also raise player 0's bad luck and post a persistent XP
 * award. Afterwards it activates its InteractionPrompt with the component's own enabled flag.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.enums;
using dorvino.code.game.utils;


namespace dorvino.code.game.behaviours {
    [RequireComponent(typeof(InteractionPrompt))]
    public class PersonalityChangePillar : DorvinoBehaviour {
        public string PersonalityID;
        public string EventID;
        public int Score;
        public string Description;
        public float XPAward;
        public float BadLuckAwardAward;

        /// <summary>
        /// Event InteractedWith records the choice and pays out every time it is received; nothing in this
        /// class stops it from repeating.
        /// </summary>
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId) {
                case DorvinoEvents.InteractedWith:
                    DorvinoGame.CurrentGame.PersonalityTracker.AddEvent(PersonalityID, EventID, Score, Description);
                    // The text is the four fields joined with no separators: IDs "a" and "b",
                    // Score 3 and Description "d" give "ab3d".
                    Globals.Instance.GameActions.ShowNotification(transform.position, PersonalityID+EventID+Score.ToString()+Description);
                    // A zero award skips the lookup of player 0 entirely, and a zero XPAward
                    // likewise posts no event.
                    if (BadLuckAwardAward != 0) {
                        var playerStats = Globals.Instance.CurentGameState.GetPlayer(0).GetComponent<CharacterStats>();
                        playerStats.IncreaseBadLuck(BadLuckAwardAward, "Undefined");
                    }
                    if (XPAward != 0) {
                        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.AwardXP,
                            new QuantityEventArgs {
                                Amount = XPAward
                            }
                        );
                    }
                    // The prompt is expected to be present because RequireComponent adds it
                    // alongside this component.
                    InteractionPrompt prompt = GetComponent<InteractionPrompt>();
                    prompt.Activate(enabled);
                    break;
            }
        }
    }
}
