/*
 * Each hit toggles this switch between off and on, starting from off. It requests the looping "on"
 * or "off" animation and then posts SwitchToggled with the new state to its own entity.
 */
namespace dorvino.code.game.behaviours
{
    using engine;

    class SwitchBehaviour : DorvinoBehaviour
    {
        bool state;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if(eventId == DorvinoEvents.Hit)
            {
                OnHitHandler();
            }
        }

        private void OnHitHandler()
        {
            // The bool starts false, so the first hit turns the switch on.
            state = !state;
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs()
            {
                AnimationName = state ? "on" : "off",
                Loop = true
            });

            entity.PostSelfEvent(DorvinoEvents.SwitchToggled, new SwitchEventArgs()
            {
                On = state
            });
            }
    }
}
