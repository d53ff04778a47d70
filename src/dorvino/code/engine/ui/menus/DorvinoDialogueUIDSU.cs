/*
 * Extends the Dialogue System's standard dialogue UI with game-specific behaviour. Subtitles get a
 * voice-over command and per-language text fixes, and responses are filtered into a
 * DialogueChoices panel. The continue and back prompts are scaled in and out with DOTween. A
 * player's pick comes back through OnPlayerResponseHandler, which maps the shown slot index to
 * responsesArray and hands the response to OnClick. Update polls the bus for gift events every
 * frame and refreshes the back prompt while the UI is open. The static helpers find the live
 * instance through DialogueManager.instance.dialogueUI, so they have no effect, or return false,
 * when another UI class is active.
 */
using DG.Tweening;
using I2.Loc;
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.engine.systems;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.engine.UI.menus
{
    /// <summary>
    /// Dialogue UI that routes choices to a normal or raltenex choice panel, localizes subtitles per
    /// language and drives the continue and back prompts. PrepareForConversation must run before
    /// Open, since Open reads uiSettings and currentDialogueChoices.
    /// </summary>
    public class DorvinoDialogueUIDSU : StandardDialogueUI
    {
        /// <summary>
        /// Passed as the name to ProcessPersistentEvents for both gift events polled in Update.
        /// </summary>
        private const string UniqueName = "DorvinoDialogueUIDSU";

        [Header("Dorvino Ui Fields")]
        public DialogueChoices dialogueChoicesUi;  // The Dialogue Choice panel for Normal Dialogue
        public DialogueChoices raltenexChoicesUi;  // The Dialogue Choice panel for Raltenex Dialogue
        public ControllerAwarePrompt ContinuePrompt;  //the prompt button to skip or speed up the dialogue
        public ControllerAwarePrompt BackPrompt;  // Also a prompt to skip or speed up the dialogue
        public Localize BackPromptText;           // localized string from a  child of the 'BackPrompt'

        /// <summary>
        /// Set only by PrepareForConversation. Open, ShowResponses, UpdateBackPrompt, the
        /// back-prompt handler and ContinueOrSkipEnable read it without a null check.
        /// </summary>
        private ConversationUISettings uiSettings;
        /// <summary>
        /// Awake wires both panels to the same response handler, so only this reference decides
        /// which panel is filled, shown and hidden.
        /// </summary>
        private DialogueChoices currentDialogueChoices;  //reference to either dialogueChoicesUI or raltenexChoices

        private CanvasGroup backPromptCG;
        private PlayerController playerController;

        /// <summary>
        /// Pairs a shown response with its personality tag, so a pick can both advance the
        /// conversation and change reputation.
        /// </summary>
        private struct ResponseData
        {
            public Response Reponse;
            public string PersonalityId;

            public ResponseData(Response resp, string personality_id)
            {
                Reponse = resp;
                PersonalityId = personality_id;
            }
        };

        /// <summary>
        /// Holds one entry per choice slot actually shown, in slot order. OnPlayerResponseHandler
        /// indexes it with the slot number the panel reports, so it must be built in step with
        /// SetChoice.
        /// </summary>
        private List<ResponseData> responsesArray;

        /// <summary>
        /// Set by ContinueOrSkipEnable, cleared by ResetDialogueUI and read by IsContinueDisabled.
        /// </summary>
        private bool continueButtonDisabled;

        public GameObject subtitleIdContainer;
        public TextMeshProUGUI subtitleIdText;
        public TextMeshProUGUI conversationNameInfo;

        /// <summary>
        /// Delegates are created once in Awake, so the same instances are passed to
        /// ProcessPersistentEvents every frame instead of a new delegate per call.
        /// </summary>
        private DorvinoBusSystem.FrameEventCallback OnGiftProcessStarted_cb;
        private DorvinoBusSystem.FrameEventCallback OnGiftProcessCanceled_cb;

        /// <summary>
        /// Must run before Open. It stores the controller and settings and picks the choice panel;
        /// both prompts get the controller with the same 0.75 value.
        /// </summary>
        public void PrepareForConversation(PlayerController pc, ConversationUISettings settings)
        {
            playerController = pc;
            ContinuePrompt.SetPlayerController(pc, 0.75f);
            BackPrompt.SetPlayerController(pc, 0.75f);
            uiSettings = settings;
            // These are distinct cases since raltenex have different controls and different rules

            if (settings.IsRaltenexDialogue)
            {
                currentDialogueChoices = raltenexChoicesUi;
            }
            else
            {
                currentDialogueChoices = dialogueChoicesUi;
            }
        }

        /// <summary>
        /// Caches the gift callbacks, then subscribes to the prompt and panel events. Both choice
        /// panels start inactive; ShowDialogueUi later activates whichever one is current.
        /// </summary>
        public override void Awake()
        {
            OnGiftProcessStarted_cb = OnGiftProcessStarted;
            OnGiftProcessCanceled_cb = OnGiftProcessCanceled;

            base.Awake();
            //register
            ContinuePrompt.OnUserAction += ContinuePrompt_OnUserAction;
            BackPrompt.OnUserAction += BackPrompt_OnUserAction;

            dialogueChoicesUi.OnPlayerResponse += OnPlayerResponseHandler;
            dialogueChoicesUi.gameObject.SetActive(false);

            raltenexChoicesUi.OnPlayerResponse += OnPlayerResponseHandler;
            raltenexChoicesUi.gameObject.SetActive(false);

            // This CanvasGroup drives both the back prompt's alpha (UpdateBackPrompt) and, through
            // its GameObject, its active state (SetBackPromptEnabled), so BackPrompt must carry
            // one.
            backPromptCG = BackPrompt.GetComponent<CanvasGroup>();

            responsesArray = new List<ResponseData>();
            
        }

        public override void Update()
        {
            base.Update();
            //hide or show back prompt
            if (base.IsOpen)
            {
                // Runs every frame while open, so the back prompt's label and alpha follow the
                // choice panel's Hidden state.
                UpdateBackPrompt();
            }

            // Persistent events GiftProcessStarted and GiftProcessCanceled are polled every frame under this UI's unique name;
            // the guard skips polling while Globals has no instance.
            if (Globals.Instance)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GiftProcessStarted, UniqueName, OnGiftProcessStarted_cb);
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GiftProcessCanceled, UniqueName, OnGiftProcessCanceled_cb);
            }
        }

        /// <summary>
        /// Edits the subtitle before the base class shows it: the voice-over command is added and
        /// the text gets language fixes. The loc-helper labels are updated afterwards.
        /// </summary>
        public override void ShowSubtitle(Subtitle subtitle)
        {
            // Check if dialogue actor skips audition
            bool skipsAudition = Field.LookupBool(subtitle.dialogueEntry.fields, "SkipVO");
            if (!skipsAudition)
            {
                // Prepended, so DialogueLineVO runs ahead of any sequence the entry already has.
                // entrytag is a Dialogue System sequencer keyword that is resolved for each entry.
                subtitle.sequence = "DialogueLineVO(entrytag);" + subtitle.sequence;
            }

            if (LocalizedStrings.IsRTL())
            {
                // Applies to any right-to-left language, independently of the language-code checks
                // below.
                subtitle.formattedText.text = LocalizationManager.ApplyRTLfix(subtitle.formattedText.text, 15, true);
            }

            if (LocalizationManager.CurrentLanguageCode == "fr")
            {
                subtitle.formattedText.text = LocalizationManager.ApplyFRFix(subtitle.formattedText.text);
            }

            if (LocalizationManager.CurrentLanguageCode == "ja")
            {
                // workaround to avoid first character being modified when custom inserted blank folowed by japanese char
                string text = subtitle.formattedText.text;
                if (!text.Contains("\u200B"))
                {
                    subtitle.formattedText.text = LocalizationManager.ApplyJAFix(text);
                }
            }

            // Both Chinese codes reuse the Japanese fix, but without the zero-width-space check.
            if (LocalizationManager.CurrentLanguageCode == "zh-TW" || LocalizationManager.CurrentLanguageCode == "zh-CN")
            {
                string text = subtitle.formattedText.text;
                subtitle.formattedText.text = LocalizationManager.ApplyJAFix(text);
            }
            base.ShowSubtitle(subtitle);
            
            if (string.IsNullOrEmpty(subtitle.formattedText.text))
            {
                // Don't allow subtitle panel to animate in and out on empty subtitle:
                conversationUIElements.standardSubtitleControls.SupercedeOtherPanels(null);
            }

            // The ID container follows the ShowLocHelpers setting and is hidden when no metadata
            // is loaded.
            if (subtitleIdContainer != null)
            {
                if (DorvinoGame.MetaData == null)
                {
                    subtitleIdContainer.SetActive(false);
                }
                else
                {
                    subtitleIdContainer.SetActive(DorvinoGame.MetaData.Settings.ShowLocHelpers);

                    if (DorvinoGame.MetaData.Settings.ShowLocHelpers)
                    {
                        DialogueEntry entry = subtitle.dialogueEntry;
                        // Builds an ID such as Conversation/12/Entry/0007, where D4 zero-pads the
                        // entry id to four digits. ShowResponses uses the same format for each
                        // choice's guid.
                        string text = "Conversation/" + entry.conversationID + "/Entry/" + entry.id.ToString("D4");
                        if (subtitleIdText != null)
                        {
                            subtitleIdText.text = text;
                        }
                    }

                }
            }

            if (conversationNameInfo != null)
            {
                if (DorvinoGame.MetaData == null)
                {
                    subtitleIdContainer.SetActive(false);
                }
                else
                {
                    conversationNameInfo.enabled = DorvinoGame.MetaData.Settings.ShowLocHelpers;

                    // Looks up the title in the master database by the entry's conversation id.
                    // The text is set even when the label is disabled.
                    Conversation conv = DialogueManager.MasterDatabase.GetConversation(subtitle.dialogueEntry.conversationID);
                    conversationNameInfo.text = conv.Title;
                }
            }
        }

        /// <summary>
        /// Sets up the leave option, fills panel slots with the responses that pass the hide rules,
        /// shows the panel, and hides the continue prompt while the choices are up.
        /// </summary>
        public override void ShowResponses(Subtitle subtitle, Response[] responses, float timeout)
        {
            if (subtitle != null)
            {
                // Determine if leave option should show based on UI settings *and* field overrides
                currentDialogueChoices.SetLeaveChoiceEnabled(uiSettings.CanLeaveConversation);
                bool forceShow = Field.LookupBool(subtitle.dialogueEntry.fields, "ForceShowLeaveOption");
                if (forceShow)
                {
                    currentDialogueChoices.SetLeaveChoiceEnabled(true);
                }
                bool forceHide = Field.LookupBool(subtitle.dialogueEntry.fields, "ForceHideLeaveOption");
                if (forceHide)
                {
                    currentDialogueChoices.SetLeaveChoiceEnabled(false);
                }
            }

            // Both are cleared before the empty check. A null or empty array therefore leaves the
            // panel reset, but not shown, and the continue prompt is not hidden.
            responsesArray.Clear();
            currentDialogueChoices.ResetChoices();
            if (responses == null || responses.Length == 0)
            {
                return;
            }
            int choiceSlot = 0;
            for (int i = 0; i < responses.Length; i++)
            {
                Response response = responses[i];
                FormattedText formattedText = response.formattedText;
                string personalityName = "neutral";
                ResponseData resp = new ResponseData(response, null);

                string guid = "Conversation/" + response.destinationEntry.conversationID + "/Entry/" + response.destinationEntry.id.ToString("D4");
                // CostValue may hold markup codes, which ParseCode resolves before the value
                // reaches the panel.
                string cost = Field.LookupValue(response.destinationEntry.fields, "CostValue");
                cost = FormattedText.ParseCode(cost);

                string costIcon = Field.LookupValue(response.destinationEntry.fields, "CostIcon");
                // A field holding the literal text "null" is treated as having no value;
                // PersonalityTag below follows the same rule.
                if (costIcon == "null")
                {
                    costIcon = string.Empty;
                }

                string personalityTag = Field.LookupValue(response.destinationEntry.fields, "PersonalityTag");
                if (personalityTag == "null")
                {
                    personalityTag = string.Empty;
                }

                // Only tagged responses get a bad-luck cost: the reputation cost for that
                // personality, truncated to int. Untagged responses keep the "neutral" personality
                // name and a null PersonalityId.
                int badLuck = 0;
                if (!string.IsNullOrEmpty(personalityTag))
                {
                    personalityName = personalityTag;
                    resp.PersonalityId = personalityTag;
                    badLuck = (int)DorvinoGame.CurrentGame.Player.Reputation.ComputeCostOfChoice(personalityTag);
                }

                bool enabled = response.enabled;
                bool hideIfDisabled = Field.LookupBool(response.destinationEntry.fields, "HideIfDisabled");
                bool hideIfFlagTrue = false;
                // check if this dialogue line should be hidden if a flag exist and the state is true
                string flag = Field.LookupValue(response.destinationEntry.fields, "hideIfFlagTrue");
                if(!string.IsNullOrEmpty(flag))
                {
                    if(DorvinoGame.CurrentGame.WorldFlags.FlagHasState(flag, "true"))
                    {
                        hideIfFlagTrue = true;
                    }
                }
                
                
                // A response is hidden when it is disabled and HideIfDisabled is set, or when its
                // hideIfFlagTrue flag has state true. For example, enabled=false with
                // HideIfDisabled=false gives a visible but disabled choice, while
                // HideIfDisabled=true hides it.
                if ((!hideIfDisabled || enabled) && !hideIfFlagTrue)
                {
                    currentDialogueChoices.SetChoice(choiceSlot, formattedText.text, enabled, playerController, personalityName, cost, costIcon, badLuck, guid);
                    if (badLuck > 0)
                    {
                        // Called once for each shown costly choice, so several costly responses
                        // call it several times in one pass.
                        DorvinoEventsHelper.ShowBadLuckHint("tutorial.bad_luck.choices", true, 7);
                    }
                   
                    responsesArray.Add(resp);
                    // choiceSlot counts only the shown choices, so slot numbers stay contiguous when some
                    // responses are hidden.
                    choiceSlot++;
                }
            }

            currentDialogueChoices.Show(playerController);
            
            HideContinueButton();
        }

        /// <summary>
        /// Passes the optional callback through to the panel's Hide. HideDialogueUi relies on it to
        /// deactivate the panel only after the hide has run.
        /// </summary>
        private void HideDialogueChoices(TweenCallback callback = null, bool fast = false)
        {
            currentDialogueChoices.Hide(0, callback);
        }

        /// <summary>
        /// Index -1 is the leave choice and stops the conversation. Any other index is a shown
        /// slot: a non-interactable pick neither hides the panel nor advances. A tagged pick raises
        /// that personality's reputation by 1 before OnClick moves the conversation on.
        /// </summary>
        private void OnPlayerResponseHandler(int index, bool choiceInteractable )
        {
            // hide ui before triggering events because next screens might reuse the same ui
            if (index != -1)
            {
                if (choiceInteractable)
                {
                    currentDialogueChoices.Hide(0);
                }
            }
            

            if (index == -1)
            {
                DialogueManager.StopConversation();
            }
            else
            {
                // The Count check ignores indexes beyond the slots filled by the last
                // ShowResponses.
                if (choiceInteractable && responsesArray != null && responsesArray.Count > index)
                {
                    ResponseData resp = responsesArray[index];
                    if (!string.IsNullOrEmpty(resp.PersonalityId))
                    {
                        Entity player_ent = this.playerController.Entity;
                        Globals.Instance.GameActions.ChangeReputation(player_ent, resp.PersonalityId, 1);
                    }
                    OnClick(resp.Reponse);
                }
            }

        }

        /// <summary>
        /// Returns false when there is no dialogue UI of this class.
        /// </summary>
        public static bool IsContinueDisabled()
        {
            var instance = DialogueManager.instance.dialogueUI as DorvinoDialogueUIDSU;
            if (instance && instance.continueButtonDisabled)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Blocking and visibility are set separately, so the prompt can be shown but blocked. The
        /// back prompt is enabled only if enabled is true and the current settings allow cancel or
        /// skip.
        /// </summary>
        public static void ContinueOrSkipEnable(bool enabled, bool visible = true)
        {
            var instance = DialogueManager.instance.dialogueUI as DorvinoDialogueUIDSU;
            if (instance)
            {
                instance.ContinuePrompt.Blocked = !enabled;
                instance.ContinuePrompt.gameObject.SetActive(visible);
                instance.SetBackPromptEnabled(enabled && (instance.uiSettings.CanCancelConversation || instance.uiSettings.CanSkipConversation));
                instance.continueButtonDisabled = !enabled;
            }
        }

        /// <summary>
        /// DOKill stops any running scale tween first, so back-to-back show and hide calls don't
        /// overlap. Input is unblocked at once while the prompt scales up over 0.4 seconds.
        /// </summary>
        private void ShowContinueButton()
        {
            RectTransform rectTransform = ContinuePrompt.transform as RectTransform;
            rectTransform.DOKill();
            Tweener t = rectTransform.DOScale(1, 0.4f);
            t.SetEase(Ease.OutBack);
            ContinuePrompt.Blocked = false;
        }

        /// <summary>
        /// Input is blocked at once while the prompt shrinks over 0.4 seconds.
        /// </summary>
        private void HideContinueButton()
        {
            RectTransform rectTransform = ContinuePrompt.transform as RectTransform;
            rectTransform.DOKill();
            Tweener t = rectTransform.DOScale(0, 0.4f);
            t.SetEase(Ease.InBack);
            t.SetDelay(0.0f);
            ContinuePrompt.Blocked = true;
        }

        public override void ShowContinueButton(Subtitle subtitle)
        {
            ShowContinueButton();
            base.ShowContinueButton(subtitle);
        }

        public override void HideContinueButton(Subtitle subtitle)
        {
            HideContinueButton();
            base.HideContinueButton(subtitle);
        }

        public void OnPointerClick()
        {
            

        }

        /// <summary>
        /// A press first tries to finish the typing on every speech-bubble panel. Because the
        /// operator is |=, DoFastForward runs on each panel, not only until the first one returns
        /// true. The press moves to the next line only if no panel reported a fast-forward, so a
        /// line still typing needs two presses.
        /// </summary>
        private void ContinuePrompt_OnUserAction(ControllerAwarePrompt sender)
        {
            bool completed_fast_foward = false;
            for (int i = 0, capacity = conversationUIElements.subtitlePanels.Length; i < capacity; i++)
            {
                StandardUISubtitlePanel p = conversationUIElements.subtitlePanels[i];

                if (p is SpeechBubbleSubtitlePanel)
                {
                    SpeechBubbleSubtitlePanel s = p as SpeechBubbleSubtitlePanel;
                    completed_fast_foward |= s.DoFastForward();
                }
            }

            // if no typewriter subtitle was fast forwarded, request to next subtitle
            if (!completed_fast_foward)
            {
                OnContinue();
            }
        }

        private void HideBackPrompt()
        {
            RectTransform rectTransform = BackPrompt.transform as RectTransform;
            rectTransform.DOKill();
            Tweener t = rectTransform.DOScale(0, 0.4f);
            t.SetEase(Ease.InBack);
            t.SetDelay(0.0f);
            BackPrompt.Blocked = true;
        }

        private void ShowBackPrompt()
        {
            RectTransform rectTransform = BackPrompt.transform as RectTransform;
            rectTransform.DOKill();
            Tweener t = rectTransform.DOScale(1, 0.4f);
            t.SetEase(Ease.OutBack);
            BackPrompt.Blocked = false;
        }


        /// <summary>
        /// The label and alpha come from the panel state. With choices hidden and skipping allowed,
        /// the prompt reads Skip; with choices shown and cancelling allowed, it reads Cancel.
        /// Otherwise alpha is 0: the prompt is invisible and keeps the Cancel term.
        /// </summary>
        protected void UpdateBackPrompt()
        {
            string back_prompt_locid = "Ui.Action.Cancel";
            float alpha = 0.0f;

            if (currentDialogueChoices.Hidden && uiSettings.CanSkipConversation)
            {
                back_prompt_locid = "Ui.Action.Skip";
                alpha = 1.0f;
            }

            if (!currentDialogueChoices.Hidden && uiSettings.CanCancelConversation)
            {
                back_prompt_locid = "Ui.Action.Cancel";
                alpha = 1.0f;
            }


            if (BackPromptText != null)
            {
                // The term is written only when it differs, since this runs every frame.
                if (BackPromptText.Term != back_prompt_locid)
                {
                    BackPromptText.Term = back_prompt_locid;
                }
            }


            backPromptCG.alpha = alpha;
        }

        /// <summary>
        /// Toggles the GameObject that holds the CanvasGroup, whereas UpdateBackPrompt changes only
        /// the alpha.
        /// </summary>
        private void SetBackPromptEnabled(bool enabled)
        {
             backPromptCG.gameObject.SetActive(enabled);
        }

        /// <summary>
        /// Uses the same conditions as UpdateBackPrompt, so the action matches the visible label.
        /// When neither condition holds, the press does nothing.
        /// </summary>
        protected virtual void BackPrompt_OnUserAction(ControllerAwarePrompt sender)
        {
            if (currentDialogueChoices.Hidden && uiSettings.CanSkipConversation)
            {
                DoFastForward();
                return;
            }

            if (!currentDialogueChoices.Hidden && uiSettings.CanCancelConversation)
            {
                DialogueManager.StopConversation();
                return;
            }
        }

        /// <summary>
        /// Walks forward from the current state through automatic links. At each state it takes the
        /// PC auto response, or the first NPC response, which overrides it when both exist. The
        /// walk stops at a state that has responses but neither kind, which is a player-choice
        /// state, and jumps there. A state with no responses at all ends the conversation.
        /// </summary>
        private void DoFastForward()
        {
            ConversationState state = DialogueManager.Instance.CurrentConversationState;

            Response r = null;
            do
            {
                if (!state.HasAnyResponses)
                {
                    state = null;
                    DialogueManager.StopConversation();
                    return;
                }

                r = null;
                if (state.HasPCAutoResponse)
                {
                    r = state.PCAutoResponse;
                }

                if (state.HasNPCResponse)
                {
                    r = state.FirstNPCResponse;
                }

                if (r != null)
                {
                    state = DialogueManager.Instance.ConversationModel.GetState(r.destinationEntry);
                }
            }
            while (r != null);

            // When the current state is already a choice state, the loop exits at once and no jump
            // is made.
            if (state != DialogueManager.Instance.CurrentConversationState)
            {
                var controller = DialogueManager.Instance.ConversationController;
                controller.GotoState(state);
            }
        }

        /// <summary>
        /// Hides the choices and both prompts while gifting. No callback is passed, so the panel's
        /// GameObject stays active.
        /// </summary>
        private void OnGiftProcessStarted(DorvinoEventArgs eventArgs)
        {

            HideDialogueChoices(null, false);
            HideBackPrompt();
            HideContinueButton();
        }

        private void OnGiftProcessCanceled(DorvinoEventArgs eventArgs)
        {

        }

        /// <summary>
        /// Open and Close also set the static DorvinoAudioManager.IsDialogueOpen flag.
        /// </summary>
        public override void Open()
        {
            base.Open();
            ShowDialogueUi();
            DorvinoAudioManager.IsDialogueOpen = true;
        }

        public override void Close()
        {
            base.Close();
            HideDialogueUi();
            DorvinoAudioManager.IsDialogueOpen = false;
            
        }

        /// <summary>
        /// Switches input to dialogue. The panel is activated and then hidden with arguments 0 and
        /// true, so it stays hidden until ShowResponses calls Show.
        /// </summary>
        private void ShowDialogueUi()
        {
            DorvinoGame.Director.SetDialogueInput();

            // Set false in the end of the hide transition
            currentDialogueChoices.gameObject.SetActive(true);
            currentDialogueChoices.Hide(0, null, true);
            
            ShowBackPrompt();
            // The back prompt is enabled only when the settings allow skipping or cancelling.
            SetBackPromptEnabled(uiSettings.CanSkipConversation || uiSettings.CanCancelConversation);
            currentDialogueChoices.SetLeaveChoiceEnabled(this.uiSettings.CanLeaveConversation);

            // Explicit is set only when showing; the hide event in HideDialogueUi leaves it at its
            // default.
            if(uiSettings.CoinsAndBodyPartsUI)
            {
                CoinsAndBodyPartsUIEventArgs args = new CoinsAndBodyPartsUIEventArgs();
                args.Visible = true;
                args.Explicit = true;
                DorvinoEventsHelper.PostEventS(DorvinoEvents.CoinsAndBodyPartsUI, args);
            }

        }

        /// <summary>
        /// Counterpart of ShowDialogueUi: restores gameplay input, shrinks the back prompt,
        /// deactivates the panel and hides the coins and body-parts UI when it was requested.
        /// </summary>
        private void HideDialogueUi()
        {
            DorvinoGame.Director.SetGameplayInput();

            HideBackPrompt();


            // Event DialogueUIWasHidden is posted only after the choices panel is inactive. When the panel is
            // visible, this happens in the hide callback.
            if (currentDialogueChoices.Hidden)
            {
                currentDialogueChoices.gameObject.SetActive(false);
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.DialogueUIWasHidden, new StartConversastionEventArgs() { PlayerController = playerController  });
            }
            else
            {
                HideDialogueChoices(delegate ()
                {
                    // Disable holder gameObject
                    // warning: this will affect other closing logic that sets content to inactive
                    currentDialogueChoices.gameObject.SetActive(false);
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.DialogueUIWasHidden, new StartConversastionEventArgs() { PlayerController = playerController  });
                });
            }

            if(uiSettings.CoinsAndBodyPartsUI)
            {
                CoinsAndBodyPartsUIEventArgs args = new CoinsAndBodyPartsUIEventArgs();
                args.Visible = false;
                DorvinoEventsHelper.PostEventS(DorvinoEvents.CoinsAndBodyPartsUI, args);
            }
        }

        /// <summary>
        /// Reactivates what other code may have turned off: it clears the continue block and
        /// reactivates the ID container, every subtitle panel and both prompts.
        /// </summary>
        public static void ResetDialogueUI()
        {
            var instance = DialogueManager.instance.dialogueUI as DorvinoDialogueUIDSU;

            if (instance != null)
            {
                instance.continueButtonDisabled = false;
                instance.subtitleIdContainer.gameObject.SetActive(true);
                for (int i = 0; i < instance.conversationUIElements.subtitlePanels.Length; ++i)
                {
                    instance.conversationUIElements.subtitlePanels[i].gameObject.SetActive(true);
                }
                instance.ContinuePrompt.gameObject.SetActive(true);
                instance.BackPrompt.gameObject.SetActive(true);
            }
        }
    }
}
