/*
 * Turns confirm and cancel input into two parameterless events that other code subscribes to; the
 * input can come from controller-aware prompts or from UI button clicks. Start hooks both prompts
 * to the private handlers. ResetMenu gives both prompts the current player controller. The click
 * methods call the same handlers with a null sender, so both input paths raise identical events.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;

public class ConfirmationScreenManager : MonoBehaviour
{
    [Header("Action Prompts")]
    public ControllerAwarePrompt ConfirmActionPrompt;

    public ControllerAwarePrompt CancelActionPrompt;

    public delegate void UserAction();

    public event UserAction OnUserConfirmAction;
    public event UserAction OnUserCancelAction;

    // Start is called before the first frame update
    void Start()
    {
        ConfirmActionPrompt.OnUserAction += OnConfirm;
        CancelActionPrompt.OnUserAction += OnCancel;
    }

    private void Destroy()
    {
        ConfirmActionPrompt.OnUserAction -= OnConfirm;
        CancelActionPrompt.OnUserAction -= OnCancel;
    }

    public void ResetMenu(PlayerController playerController)
    {
        ConfirmActionPrompt.SetPlayerController(playerController, 0f);
        CancelActionPrompt.SetPlayerController(playerController, 0f);
    }

    public void OnConfirmClick()
    {
        OnConfirm(null);
    }

    public void OnCancelClick()
    {
        OnCancel(null);
    }

    private void OnConfirm(ControllerAwarePrompt sender)
    {
        // The null check skips raising the event when nobody has subscribed, so confirming with no
        // listener does nothing.
        if (OnUserConfirmAction != null)
            OnUserConfirmAction();
    }

    private void OnCancel(ControllerAwarePrompt sender)
    {
        if (OnUserCancelAction != null)
            OnUserCancelAction();
    }
}
