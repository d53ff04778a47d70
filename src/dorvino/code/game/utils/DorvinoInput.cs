using UnityEngine;
using Rewired;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects.datatypes;

namespace dorvino.code.game.utils
{
    /// <summary>
    /// Convenient input helper
    /// </summary>
    static class DorvinoInput
    {
        // Xbox specific
        private static System.Guid XboxOneGuid = new System.Guid("19002688-7406-4f4a-8340-8d25335406c8");
        // note that new xbox controller (with 4 buttons at top) has XBoxOneGuid as well..e.g online
        // apparently there is no way to differentitate them in any case, and it's the same on windows for new xbox controller, same guid
        // e.g. https://forum.unity.com/threads/how-to-identify-xbox-360-controller.312518/

        //as as such the identifications below only work when using old xbox controller for xbox360guid

        private static System.Guid Xbox360Guid = new System.Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");

        // Sony PS4 controller
        private static System.Guid Dualshock4Guid = new System.Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");

        /// <summary>
        /// DualShock 3 and DualShock 2 are both reported as ControllerPS4 by
        /// GetCurrentDorvinoController.
        /// </summary>
        private static System.Guid Dualshock3Guid = new System.Guid("71dfe6c8-9e81-428f-a58e-c7e664b7fbed");

        private static System.Guid Dualshock2Guid = new System.Guid("c3ad3cad-c7cf-4ca8-8c2e-e3df8d9960bb");

        // Nintendo Switch specific
        private static System.Guid SwitchProGuid = new System.Guid("7bf3154b-9db8-4d52-950f-cd0eed8a5819");

        // Apple siri remote
        private static System.Guid AppleRemoteGuid = new System.Guid("bc043dba-df07-4135-929c-5b4398d29579");

        /// <summary>
        /// Always check if anything happens for all controllers, used for catching if any buttop was pressed (e.g. keeping attract mode screen on)
        /// </summary>
        /// <returns></returns>
        public static bool HasInputForCreditsScroll()
        {
            // This checks held buttons (GetAnyButton), not presses, and it checks keyboard and
            // mouse explicitly. Holding any button keeps it true every frame.
            var anything = false;
            // Until Rewired is ready, every check here returns false.
            if (ReInput.isReady)
            {
                var controllers = ReInput.controllers;
                foreach (var controller in controllers.Controllers)
                {
                    if (controller.hardwareTypeGuid == AppleRemoteGuid)
                    {
                        continue;
                    }
                    if (controller.GetAnyButton())
                    {
                        anything = true;
                    }
                }

                if (ReInput.controllers.Keyboard.GetAnyButton())
                {
                    anything = true;
                }
                if (ReInput.controllers.Mouse.GetAnyButton())
                {
                    anything = true;
                }
            }

            return anything;
        }

        public static bool HasInputThisFrame()
        {
            // This counts only presses this frame, from joysticks, keyboard and mouse. Unlike the
            // loops below, it does not filter out the Siri remote GUID.
            bool result = ReInput.isReady && (
                ReInput.controllers.GetAnyButtonDown(ControllerType.Joystick) ||
                ReInput.controllers.Keyboard.GetAnyButtonDown() ||
                ReInput.controllers.Mouse.GetAnyButtonDown()
                );

            return result;
        }

        public static bool HasInputExcludingSiriRemote()
        {
            var anything = false;
            if (ReInput.isReady)
            {
                var controllers = ReInput.controllers;
                foreach (var controller in controllers.Controllers)
                {
                    if (controller.hardwareTypeGuid == AppleRemoteGuid)
                    {
                        continue;
                    }
                    if (controller.GetAnyButtonDown())
                    {
                        anything = true;
                    }
                }
            }

            return anything;
        }

        public static bool HasInputFromSiriRemote()
        {
            var anything = false;
            if (ReInput.isReady)
            {
                var controllers = ReInput.controllers;
                foreach (var controller in controllers.Controllers)
                {
                    if (controller.hardwareTypeGuid != AppleRemoteGuid)
                    {
                        continue;
                    }
                    if (controller.GetAnyButtonDown())
                    {
                        anything = true;
                    }
                }
            }

            return anything;
        }

        /// <summary>
        /// Returns true if the last active controller is the siri remote
        /// </summary>
        /// <returns></returns>
        public static bool LastControllerIsSiriRemote()
        {
            // This is null when nothing has been used yet, which gives false.
            var lastUsedController = ReInput.controllers.GetLastActiveController();
            if (lastUsedController != null && lastUsedController.hardwareTypeGuid == AppleRemoteGuid)
            {
                return true;
            }

            return false;
        }

        public static bool OnlyControllerIsSiriRemote()
        {
            var controllers = ReInput.controllers.GetJoysticks();

            // True only with exactly one joystick. No joysticks, or a remote plus a gamepad, gives
            // false.
            if (controllers.Length == 1 && controllers[0].hardwareTypeGuid == AppleRemoteGuid)
            {
                return true;
            }

            return false;
        }

        private static bool ControllerNameContains(string name, string toCheck)
        {
            // Case-insensitive substring match, so "xbox" matches both "Xbox" and "XBOX One".
            return name.IndexOf(toCheck, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Gets the SupportedController from platform and controller guid/name
        /// </summary>
        /// <returns></returns>
        public static SupportedController GetCurrentDorvinoController(PlayerController playerController)
        {
            var lastUsedController = playerController.GetLastActiveController();

            // share 360 guid for switch and ps. this needs further study (e.g. what happens with xbox one)
            if (lastUsedController == null)
            {
                // With no controller used yet, the choice is by platform alone. Desktop and any
                // other platform fall back to Keyboard.
                if (Application.platform == RuntimePlatform.XboxOne)
                {
                    return SupportedController.ControllerXBOX;
                }
                else if (Application.platform == RuntimePlatform.PS4)
                {
                    return SupportedController.ControllerPS4;
                }
                else if (Application.platform == RuntimePlatform.Switch)
                {
                    return SupportedController.ControllerSwitch;
                }
                else if (Application.platform == RuntimePlatform.tvOS)
                {
                    return SupportedController.ControllerApple;
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    return SupportedController.ControllerTouch;
                }

                return SupportedController.Keyboard;
            }

            // get the controller name/guid
            var name = lastUsedController.name;
            var hardwareGuid = lastUsedController.hardwareTypeGuid;

            // there is no way to tell if this is keyboard or mouse. so it's a keyboard. Device type is also not useful here, it's both keyboardmouse (for both)
            if (ControllerNameContains(name, "keyboard") || ControllerNameContains(name, "mouse"))
            {
                return SupportedController.Keyboard;
            }

            // according to my experiments, platform type is more selective than guid

            // this is  the most reliable, when using 360 controller, it falls in a switch state (ps2/ps3/switch)
            // so platform detection is better here
            if (Application.platform == RuntimePlatform.PS4)
            {
                return SupportedController.ControllerPS4;
            }
            else if (Application.platform == RuntimePlatform.Switch)
            {
                return SupportedController.ControllerSwitch;
            }
            else if (Application.platform == RuntimePlatform.XboxOne)
            {
                return SupportedController.ControllerXBOX;
            }

            //if none is is found, assume its xbox. 360 controllers can be 360/switch/ps2 at the same time :(
            var retVal = SupportedController.ControllerXBOX; // we will always assume a normal xbox controller (360 guid, non-one guid)


            // special cases, consider touch
            if (ControllerNameContains(name, "touch"))
            {
                // Touch and Apple are only defaults. The hardware checks below can still override
                // them.
                retVal = SupportedController.ControllerTouch;
            }

            // tv box default is basically gamepad
            else if (Application.platform == RuntimePlatform.tvOS || 
                     Application.platform == RuntimePlatform.IPhonePlayer ||
                     Application.platform == RuntimePlatform.OSXPlayer ||
                     Application.platform == RuntimePlatform.OSXEditor)
            {
                retVal = SupportedController.ControllerApple;
            }

            // hardware specific detections
            if (hardwareGuid == Dualshock4Guid || hardwareGuid == Dualshock3Guid || hardwareGuid == Dualshock2Guid ||
                ControllerNameContains(name, "sony") || ControllerNameContains(name, "dualshock"))
            {
                retVal = SupportedController.ControllerPS4;
            }
            // There is no else between these checks, so the last match wins. Xbox overrides Sony,
            // and Switch overrides both.
            if (hardwareGuid == XboxOneGuid || hardwareGuid == Xbox360Guid || ControllerNameContains(name, "xbox"))
            {
                retVal = SupportedController.ControllerXBOX;
            }
            if (hardwareGuid == SwitchProGuid || ControllerNameContains(name, "pro"))
            {
                retVal = SupportedController.ControllerSwitch;
            }

            return retVal;
        }
    }
}
