/*
 * Input devices the game tells apart: keyboard, then five controller families.
 */
namespace dorvino.code.game.scriptableobjects.datatypes {
    public enum SupportedController {
        Keyboard,
        ControllerXBOX,
        ControllerPS4,
        ControllerSwitch,
        ControllerApple,
        ControllerTouch
    }
}
