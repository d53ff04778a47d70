/*
 * When a speech bubble shows: always, never, or on player approach.
 */
namespace dorvino.code.game.enums {
    public enum SpeechBubbleVisibility {
        AlwaysOn,
        AlwaysOff,
        OnPlayerApproach,
    }
}
