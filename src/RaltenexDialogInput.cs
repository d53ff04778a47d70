/*
 * Extends the dialogue input so the choice menu can span several pages. Each update first reads
 * left and right menu input, turning to the adjacent page when the selection cannot move further.
 * It then redraws the page dots and the previous and next prompts from the conversation's current
 * page and page count. Show wires the prompts' user actions to page turns and Hide unhooks them,
 * so the two calls must alternate; each Show without a Hide adds the handlers again, and one
 * prompt press would then turn more than one page.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.UI.menus;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

public class RaltenexDialogInput : DialogueInput
{
    // pagination
    [Header("Pagination")]
    public RaltenexConversation raltenexConversation;
    public GameObject paginationRoot;
    public ControllerAwarePrompt paginationNextPrompt;
    public ControllerAwarePrompt paginationPrevPrompt;
    public Image[] paginationDots;
    public Sprite paginationDotSprite;
    public Sprite paginationDotSpriteSelected;

    private void HandleSelection()
    {
        // sanity check
        if (playerController == null) return;

        // don't handle while disconnect is happening
        if (UIControllerDisconnect.disconnectInProgress) return;

        // handle selection via move action
        if (playerController.PlayerInput.GetButtonDown("MenuLeft"))
        {
            int previousChoiceIndex = GetCurrentIndex();
            int choiceIndex = ChangeSelection(-1);

            // An unchanged index means the selection sits at its left edge, so the page turns back
            // if one exists and the selection then shifts by 2.
            if (previousChoiceIndex == choiceIndex)
            {
                if (raltenexConversation.CurrentPage > 0)
                {
                    raltenexConversation.PreviousPage();
                    ChangeSelection(2);
                }
            }
        }

        if (playerController.PlayerInput.GetButtonDown("MenuRight"))
        {
            int previousChoiceIndex = GetCurrentIndex();
            int choiceIndex = ChangeSelection(1);

            // Mirror of the left case: at the right edge the next page opens if CurrentPage is
            // below MaxPages - 1, and the selection then shifts by -2.
            if (previousChoiceIndex == choiceIndex)
            {
                if (raltenexConversation.CurrentPage < raltenexConversation.MaxPages - 1)
                {
                    raltenexConversation.NextPage();
                    ChangeSelection(-2);
                }
            }
        }
    }

    public override void Show(PlayerController playerController)
    {
        base.Show(playerController);

        // pagination
        if (Globals.Instance)
        {
            paginationPrevPrompt.SetPlayerController(playerController, Globals.Instance.GameFeelTweakables.PromptInputDelay);
            paginationPrevPrompt!.OnUserAction += this.PaginationPrevAction;

            paginationNextPrompt.SetPlayerController(playerController, Globals.Instance.GameFeelTweakables.PromptInputDelay);
            paginationNextPrompt!.OnUserAction += this.PaginationNextAction;
        }
    }

    public override void Hide(float delay, bool fast = false)
    {
        base.Hide(delay, fast);
        this.paginationRoot.SetActive(false);
        paginationPrevPrompt.OnUserAction -= this.PaginationPrevAction;
        paginationNextPrompt.OnUserAction -= this.PaginationNextAction;
    }

    private void PaginationPrevAction(ControllerAwarePrompt sender) { this.PaginationPrevPage(); }
    private void PaginationNextAction(ControllerAwarePrompt sender) { this.PaginationNextPage(); }

    public override void OnUpdate()
    {
        this.HandleSelection();
        this.PaginationUpdateUI();

        base.OnUpdate();
    }

    /// <summary>
    /// Empty override, so the base wheel handling does nothing for this input.
    /// </summary>
    protected override void HandleWheelRotation()
    {
    }

    public void PaginationNextPage()
    {
        this.raltenexConversation.NextPage();
    }

    public void PaginationPrevPage()
    {
        this.raltenexConversation.PreviousPage();
    }

    public void PaginationUpdateUI()
    {
        if (raltenexConversation == null)
        {
            this.paginationRoot.SetActive(false);
            return;
        }

        var choiceSet = this.raltenexConversation.GetChoiceSet();
        if (choiceSet.Choices == null || choiceSet.Choices.Count == 0 || DorvinoGame.Director.IsVideoPlaying)
        {
            this.paginationRoot.SetActive(false);
            return;
        }

        // A single page hides the whole root. With MaxPages 3, CurrentPage 1 and five dots, the
        // root shows and both prompts are enabled. Dots 0 to 2 appear with dot 1 selected, and
        // dots 3 and 4 are hidden.
        this.paginationRoot.SetActive(this.raltenexConversation.MaxPages > 1);
        this.paginationPrevPrompt.EnablePrompt(this.raltenexConversation.CurrentPage > 0);
        this.paginationNextPrompt.EnablePrompt(this.raltenexConversation.CurrentPage < this.raltenexConversation.MaxPages - 1);

        for (int i = 0; i < this.paginationDots.Length; i++)
        {
            this.paginationDots[i].gameObject.SetActive(i < this.raltenexConversation.MaxPages);
            this.paginationDots[i].sprite = i == this.raltenexConversation.CurrentPage ? this.paginationDotSpriteSelected : this.paginationDotSprite;
        }
    }
}
