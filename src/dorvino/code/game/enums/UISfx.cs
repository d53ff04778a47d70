/*
 * User interface sound cues for menus, the radial wheel, prompts, speech bubbles and luck,
 * numbered in order from MenuMove (0).
 */
namespace dorvino.code.game.enums
{
    public enum UISfx
    {
        MenuMove,
        MenuConfirm,
        MenuCancel,
        MenuUnavailable,

        RadialWheelOpen,
        RadialWheelClose,

        InteractionPromptActivated,

        SpeechBubbleOpen, 
        SpeechBubbleClose,
        
        LuckUseable,
        LuckNotAvailable
    }
}
