/*
 * Keeps one thought bubble's clickable area in step with the bubble and reacts to dialogue option
 * events from the bus. Each frame, Update drains three persistent events (option selected,
 * deselected, confirmed) under this instance's own subscriber name. It then shows the active area
 * only while the bubble is visible and has a positive x scale. ConversationEnded stops that
 * syncing and SetDialogBubbleDefaultState starts it again. A selection event takes the entered
 * path when its choice index equals ChoiceIndex and the left path otherwise.
 */
using System;
using UnityEngine;
using PixelCrushers.DialogueSystem;
using dorvino.code.game;
using dorvino.code.engine;
using dorvino.code.game.enums;
using FMODUnity;
using UnityEngine.EventSystems;
using dorvino.code.engine.systems;

public class RaltenexDialogueThought : MonoBehaviour
{
    /// <summary>
    /// Compared with the choice index carried by each selection event to pick the entered or left
    /// path.
    /// </summary>
    public int ChoiceIndex;
    public GameObject ThoughtBubble;
    public GameObject AssociatedRaltenex;
    public GameObject RaltenexActiveArea;
    public float AnimationDistanceForThoughtBox = 0.5f;

    /// <summary>
    /// Filled in Start from the instance ID and passed as the subscriber name to
    /// ProcessPersistentEvents.
    /// </summary>
    string UniqueName = String.Empty;

    Vector3 ThoughtBoxPosition;
    RectTransform bubleActiveAreaRectTransform;

    /// <summary>
    /// While true, Update leaves RaltenexActiveArea untouched.
    /// </summary>
    bool conversationEnded;

    DorvinoBusSystem.FrameEventCallback RaltenexDialogOptionDeselected_cb;
    DorvinoBusSystem.FrameEventCallback RaltenexDialogOptionSelected_cb;
    DorvinoBusSystem.FrameEventCallback RaltenexDialogueOptionConfirmed_cb;

    public void Start()
    {
        // The delegates are built once here, so Update passes the same instances every frame.
        RaltenexDialogOptionDeselected_cb = new DorvinoBusSystem.FrameEventCallback(RaltenexDialogOptionDeselected);
        RaltenexDialogOptionSelected_cb = new DorvinoBusSystem.FrameEventCallback(RaltenexDialogOptionSelected);
        RaltenexDialogueOptionConfirmed_cb = new DorvinoBusSystem.FrameEventCallback(RaltenexDialogueOptionConfirmed);

        // Instance IDs differ between live objects, so each thought polls the bus under its own
        // name.
        UniqueName = this.GetInstanceID().ToString();
    }

    public void Update()
    {
        dorvino.code.game.utils.Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.RaltenexDialogOptionsDeselected, UniqueName, RaltenexDialogOptionDeselected_cb);
        dorvino.code.game.utils.Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.RaltenexDialogOptionsSelected, UniqueName, RaltenexDialogOptionSelected_cb);
        dorvino.code.game.utils.Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.RaltenexDialogOptionsConfirmed, UniqueName, RaltenexDialogueOptionConfirmed_cb);

        // Unity's bool conversion on GameObject is false for unassigned or destroyed objects, so
        // missing references skip the sync.
        if (ThoughtBubble && RaltenexActiveArea && !conversationEnded)
        {
            // For example, a bubble that is active but has localScale.x of 0 hides the area.
            RaltenexActiveArea.SetActive(ThoughtBubble.activeInHierarchy && ThoughtBubble.transform.localScale.x > 0);
        }
    }

    public void MouseEnteredThoughtBox(int index)
    {
        if (conversationEnded)
        {
            return;
        }
    }

    public void MouseLeftThoughtBox(int index)
    {
        if (conversationEnded)
        {
            return;
        }
    }

    public void SetDialogBubbleDefaultState()
    {
        conversationEnded = false;
    }

    public void ConversationEnded()
    {
        // The flag is set first so that Update does not turn the area back on in the next frame.
        conversationEnded = true;

        if (RaltenexActiveArea)
        {
            RaltenexActiveArea.SetActive(false);
        }
    }

    private void RaltenexDialogOptionSelected(DorvinoEventArgs eventArgs)
    {
        // The as-cast yields null if the event carries a different argument type.
        RaltenexDialogOptionsSelectedEventArgs args = eventArgs as RaltenexDialogOptionsSelectedEventArgs;

        // A selection of any other choice is handled as the pointer leaving this bubble.
        if (args.ChoiseIndex == ChoiceIndex)
        {
            MouseEnteredThoughtBox(0);
        }
        else
        {
            MouseLeftThoughtBox(0);
        }
    }

    private void RaltenexDialogOptionDeselected(DorvinoEventArgs eventArgs)
    {
        MouseLeftThoughtBox(0);
    }

    private void RaltenexDialogueOptionConfirmed(DorvinoEventArgs eventArgs)
    {
        if (conversationEnded)
        {
            return;
        }
    }
}
