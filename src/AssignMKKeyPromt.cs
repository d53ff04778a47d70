/*
 * Shows which keyboard or mouse input is bound to one Rewired action for player 0, either as a
 * sprite from the Images list or as shortened text. RefreshText searches the keyboard maps of four
 * categories in turn and then the mouse map, stopping at the first element map whose axis
 * contribution matches. It then marks the background, the not-found indicator and the linked
 * navigation element. It runs once at Start and again each time the key remapping event is
 * delivered, which Update polls every frame under a name built from this component's hash code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Rewired;


using dorvino.code.game.utils;

using dorvino.code.engine;
using dorvino.code.engine.systems;

/// <summary>
/// Pairs an element identifier name, as Rewired reports it, with the sprites to show for that key.
/// </summary>
[Serializable]
public class ImageKey
{
    public string Key;
    public Sprite ImageSprite;
    public Sprite PressedImageSprite;
}


public class AssignMKKeyPromt : MonoBehaviour
{
    public UINavigationElementLayoutMap AssignedNavElement;
    public TMPro.TextMeshProUGUI Text;
    
    public string ActionName;
    public Pole AxisContribution;

    public bool UseImage;
    public Image ImageTarget;
    public Sprite KeyFoundBackground;
    public Sprite KeyNotFoundBackground;
    public GameObject KeyNotFoundIndicator;

    [SerializeField]
    public List<ImageKey> Images;
    
    ControllerType controllerTypeKeyboard = ControllerType.Keyboard;
    ControllerType controllerTypeMouse = ControllerType.Mouse;

    Image Background;
    string UniqueName;

    /// <summary>
    /// Read on each use rather than cached, so every refresh asks Rewired for the current player
    /// and controllers.
    /// </summary>
    Player player { get { return ReInput.players.GetPlayer(0); } }

    // Get controllers from Rewired Player objects
    Controller controllerKeyboard { get { return player.controllers.GetController(controllerTypeKeyboard, selectedControllerId); } }
    Controller controllerMouse { get { return player.controllers.GetController(controllerTypeMouse,selectedControllerId); } }

    
// Get controller indices from the Joystick dropdown
int selectedControllerId = 0; // Ignore joystick #s

ControllerMap basicKeyboardControllerMap;
ControllerMap movementKeyboardControllerMap;
ControllerMap mouseControllerMap;
ControllerMap UIControllerMap;

const string categoryZaldezoMap = "Zaldezo Map";
const string keyboardBasicLayout = "ZaldezoKeyboardLayout";
const string mouseBasicLayout = "ZaldezoMouseLayout";
const string categoryZaldezoMovement = "Zaldezo Movement Map";
const string categoryQuickMenu = "Quick Menu Map";
const string categoryZaldezoPause = "UI Map";
const string CustomControllsXML = "rewired_custom_controlls";

    void Start()
    {
        // Background and UniqueName are assigned only after this call, so the first refresh leaves
        // the background sprite as it is.
        RefreshText();
        UniqueName = this.GetHashCode().ToString();
        Background = GetComponent<Image>();
    }

    /// <summary>
    /// This is polled every frame for event KeyRemappingEvent; the hash code is used as the listener name.
    /// </summary>
    void Update()
    {
        // Register to some events
        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.KeyRemappingEvent, UniqueName, OnKeyRemappingEvent);
    }

    void OnKeyRemappingEvent(DorvinoEventArgs args)
    {
        RefreshText();
    }

    public void RefreshText()
    {
        // Order matters: a binding found in an earlier category hides any in later ones, and the
        // mouse is tried only when no keyboard map holds the action.
        bool isKeyFound = AssignAction(ActionName, controllerKeyboard, categoryZaldezoMap, keyboardBasicLayout);
        if (!isKeyFound)
        {
            isKeyFound = AssignAction(ActionName, controllerKeyboard, categoryZaldezoMovement, keyboardBasicLayout);
        }
        if (!isKeyFound)
        {
            isKeyFound = AssignAction(ActionName, controllerKeyboard, categoryQuickMenu, keyboardBasicLayout);
        }
        if (!isKeyFound)
        {
            isKeyFound = AssignAction(ActionName, controllerKeyboard, categoryZaldezoPause, keyboardBasicLayout);
        }
        if (!isKeyFound)
        {
            isKeyFound = AssignAction(ActionName, controllerMouse, categoryZaldezoMap, mouseBasicLayout);
        }

        if (Background)
        {
            Background.sprite = isKeyFound ? KeyFoundBackground : KeyNotFoundBackground;
        }
        if (KeyNotFoundIndicator)
        {
            KeyNotFoundIndicator.SetActive(!isKeyFound);
        }
        if (AssignedNavElement)
        {
            AssignedNavElement.KeyFound(isKeyFound);
        }
    }

    bool AssignAction(string ActionName, Controller controller, string category, string layout)
    {
        // Clearing first means a failed search leaves an empty prompt; each later attempt clears
        // again before searching.
        Text.text = string.Empty;
        ImageTarget.gameObject.SetActive(false);

        ControllerMap controllerMap = player.controllers.maps.GetMap(controller.type, controller.id, category, layout);
        // Only the first element map with the wanted axis contribution is shown, even if the
        // action has several bindings.
        foreach (var map in controllerMap.ElementMapsWithAction(ActionName))
        {
            // Test for required axis contribution (or if contributions ignored by settings)
            if (map.axisContribution == AxisContribution)
            {
                if (UseImage && AssignImageIfNedeed(map))
                {                    
                    Text.text = string.Empty;
                }
                else
                {
                    ImageTarget.gameObject.SetActive(false);
                    Text.text = ApplyKeyFilter(map);
                }
                return true;               
            }
        }
        return false;
    }

    bool AssignImageIfNedeed(ActionElementMap actionElement)
    {
        foreach (var imageKey in Images)
        {
            // The comparison is exact and case-sensitive, and the first matching entry in Images
            // wins.
            if (actionElement.elementIdentifierName == imageKey.Key)
            {
                ImageTarget.gameObject.SetActive(true);
                ImageTarget.sprite = imageKey.ImageSprite;
                return true;
            }
        }
        return false;
    }

    string ApplyKeyFilter(ActionElementMap actionElement)
    {
        if (string.IsNullOrEmpty(actionElement.elementIdentifierName))
        {
            return string.Empty;
        }
        // Every occurrence is shortened, for example "Left Shift" becomes "L Shift" and "Right
        // Arrow" becomes "R Arrow".
        return actionElement.elementIdentifierName.Replace("Left", "L").Replace("Right", "R");
    }
}
