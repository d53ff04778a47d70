/*
 * Shows this object's child elements only while a joystick is Rewired's last active controller and
 * hides them otherwise, touching them only when the controller type changes.
 */
using UnityEngine;
using Rewired;

public class ButtonActionsWidget : MonoBehaviour
{
    private ControllerType lastControllerType;

    private void Update()
    {
        Controller activeController = ReInput.controllers.GetLastActiveController();

        if (activeController == null)
            return;

        if (lastControllerType != activeController.type)
        {
            EnableUIElements(activeController.type == ControllerType.Joystick);

            lastControllerType = activeController.type;
        }
    }

    private void EnableUIElements(bool enabled)
    {
        foreach (Transform element in transform)
        {
            element.gameObject.SetActive(enabled);
        }
    }

}
