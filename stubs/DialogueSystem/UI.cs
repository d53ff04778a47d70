// Stand-in for the Pixel Crushers Dialogue System (PixelCrushers, PixelCrushers.DialogueSystem): the dialogue
// UI, subtitle panels, bark UI, typewriter and DialogueActor. Nothing is drawn: they keep what is shown
// (open flags, texts, the responses offered) and pass clicks and continues to the conversation.
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers
{
    [System.Serializable]
    public class UITextField
    {
        public string text { get; set; } = string.Empty;
    }
}

namespace PixelCrushers.DialogueSystem
{
    public interface IDialogueUI
    {
        void Open();
        void Close();
        void ShowSubtitle(Subtitle subtitle);
        void HideSubtitle(Subtitle subtitle);
        void ShowResponses(Subtitle subtitle, Response[] responses, float timeout);
        void HideResponses();
    }

    public abstract class AbstractDialogueUI : MonoBehaviour, IDialogueUI
    {
        public bool IsOpen { get; private set; }

        public Response[] currentResponses { get; private set; }

        public virtual void Awake()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void Open()
        {
            IsOpen = true;
        }

        public virtual void Close()
        {
            IsOpen = false;
            currentResponses = null;
        }

        public virtual void ShowSubtitle(Subtitle subtitle)
        {
        }

        public virtual void HideSubtitle(Subtitle subtitle)
        {
        }

        public virtual void ShowResponses(Subtitle subtitle, Response[] responses, float timeout)
        {
            currentResponses = responses;
        }

        public virtual void HideResponses()
        {
            currentResponses = null;
        }

        public virtual void ShowContinueButton(Subtitle subtitle)
        {
        }

        public virtual void HideContinueButton(Subtitle subtitle)
        {
        }

        // A response button was clicked (data is the Response).
        public virtual void OnClick(object data)
        {
            var controller = DialogueManager.hasInstance ? DialogueManager.instance.ConversationController : null;
            if (controller != null && data is Response response)
            {
                controller.OnSelectedResponse(response);
            }
        }

        // The continue button was clicked.
        public virtual void OnContinue()
        {
            OnContinueConversation();
        }

        public virtual void OnContinueConversation()
        {
            var controller = DialogueManager.hasInstance ? DialogueManager.instance.ConversationController : null;
            if (controller != null)
            {
                controller.OnContinue();
            }
        }
    }

    public class StandardDialogueUI : AbstractDialogueUI
    {
        public StandardUIDialogueControls conversationUIElements = new StandardUIDialogueControls();

        // The main panel, which holds the rest of the UI, opens with the conversation.
        public override void Open()
        {
            if (conversationUIElements.mainPanel != null)
            {
                conversationUIElements.mainPanel.Open();
            }
            base.Open();
        }

        public override void ShowSubtitle(Subtitle subtitle)
        {
            conversationUIElements.standardSubtitleControls.ShowSubtitle(subtitle);
        }

        public override void HideSubtitle(Subtitle subtitle)
        {
            conversationUIElements.standardSubtitleControls.HideSubtitle(subtitle);
        }

        public override void Close()
        {
            // Only the subtitle panels are closed here and mainPanel stays open after the
            // conversation, whereas the real StandardDialogueUI closes its main panel as well.
            conversationUIElements.standardSubtitleControls.Close();
            base.Close();
        }
    }

    [System.Serializable]
    public class StandardUIDialogueControls
    {
        public UIPanel mainPanel;
        public StandardUISubtitlePanel[] subtitlePanels = new StandardUISubtitlePanel[0];
        public int defaultNPCSubtitlePanel;
        public int defaultPCSubtitlePanel = 1;

        private StandardUISubtitleControls _subtitleControls;

        public StandardUISubtitleControls standardSubtitleControls => _subtitleControls ?? (_subtitleControls = new StandardUISubtitleControls(this));
    }

    // Picks the panel of a subtitle: a DialogueActor's panel number on the speaker, else the default
    // PC or NPC panel.
    public class StandardUISubtitleControls
    {
        private readonly StandardUIDialogueControls _controls;

        public StandardUISubtitleControls(StandardUIDialogueControls controls)
        {
            _controls = controls;
        }

        public StandardUISubtitlePanel GetPanel(Subtitle subtitle)
        {
            var panels = _controls.subtitlePanels;
            if (panels == null || panels.Length == 0)
            {
                return null;
            }
            int index = subtitle.speakerInfo != null && subtitle.speakerInfo.isPlayer ? _controls.defaultPCSubtitlePanel : _controls.defaultNPCSubtitlePanel;
            var speaker = subtitle.speakerInfo != null ? subtitle.speakerInfo.transform : null;
            var actor = speaker != null ? speaker.GetComponent<DialogueActor>() : null;
            if (actor != null && actor.subtitlePanelNumber >= 0)
            {
                index = actor.subtitlePanelNumber;
            }
            return panels[index >= 0 && index < panels.Length ? index : 0];
        }

        public void ShowSubtitle(Subtitle subtitle)
        {
            var panel = GetPanel(subtitle);
            if (panel != null)
            {
                panel.ShowSubtitle(subtitle);
            }
        }

        public void HideSubtitle(Subtitle subtitle)
        {
            foreach (var panel in _controls.subtitlePanels)
            {
                if (panel != null && panel.currentSubtitle == subtitle)
                {
                    panel.HideSubtitle(subtitle);
                }
            }
        }

        // Closes every open panel except newPanel.
        public void SupercedeOtherPanels(StandardUISubtitlePanel newPanel)
        {
            foreach (var panel in _controls.subtitlePanels)
            {
                if (panel != null && panel != newPanel && panel.isOpen)
                {
                    panel.Close();
                }
            }
        }

        public void Close()
        {
            SupercedeOtherPanels(null);
        }
    }

    public class UIPanel : MonoBehaviour
    {
        public bool isOpen { get; private set; }

        public virtual void Open()
        {
            isOpen = true;
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Close only clears isOpen and the GameObject stays active in this stub, while the real
        /// UIPanel by default deactivates its GameObject once it has closed.
        /// </summary>
        public virtual void Close()
        {
            isOpen = false;
        }
    }

    public class StandardUISubtitlePanel : UIPanel
    {
        public PixelCrushers.UITextField subtitleText = new PixelCrushers.UITextField();
        public PixelCrushers.UITextField portraitName = new PixelCrushers.UITextField();

        public Subtitle currentSubtitle { get; private set; }

        public virtual void ShowSubtitle(Subtitle subtitle)
        {
            currentSubtitle = subtitle;
            Open();
            portraitName.text = subtitle.speakerInfo != null ? subtitle.speakerInfo.Name : string.Empty;
            subtitleText.text = subtitle.formattedText != null ? subtitle.formattedText.text : string.Empty;
            var typewriter = GetComponentInChildren<AbstractTypewriterEffect>();
            if (typewriter != null && typewriter.enabled)
            {
                typewriter.StartTyping(subtitleText.text);
            }
        }

        public virtual void HideSubtitle(Subtitle subtitle)
        {
            currentSubtitle = null;
            Close();
        }
    }

    public abstract class AbstractTypewriterEffect : MonoBehaviour
    {
        public abstract bool isPlaying { get; }

        public abstract void StartTyping(string text, int fromIndex = 0);

        public abstract void Stop();
    }

    // Reveals charactersPerSecond characters a frame-second; Stop shows the rest at once.
    public class TextMeshProTypewriterEffect : AbstractTypewriterEffect
    {
        public float charactersPerSecond = 50f;

        private bool _isPlaying;
        private float _visible;

        public string text { get; private set; } = string.Empty;

        public override bool isPlaying => _isPlaying;

        public override void StartTyping(string text, int fromIndex = 0)
        {
            this.text = text ?? string.Empty;
            _visible = fromIndex;
            _isPlaying = this.text.Length > fromIndex;
        }

        public override void Stop()
        {
            _visible = text.Length;
            _isPlaying = false;
        }

        protected virtual void Update()
        {
            if (!_isPlaying)
            {
                return;
            }
            _visible += charactersPerSecond * Time.deltaTime;
            if (_visible >= text.Length)
            {
                Stop();
            }
        }
    }

    public abstract class AbstractBarkUI : MonoBehaviour
    {
        public abstract bool isPlaying { get; }

        public abstract void Bark(Subtitle subtitle);

        public abstract void Hide();
    }

    // Shows the bark's text for max(minDuration, length / charactersPerSecond) seconds of dialogue time.
    public class StandardBarkUI : AbstractBarkUI
    {
        public PixelCrushers.UITextField barkText = new PixelCrushers.UITextField();
        public float minDuration = 2f;
        public float charactersPerSecond = 30f;

        private bool _isPlaying;
        private float _hideTime;

        public override bool isPlaying => _isPlaying;

        public override void Bark(Subtitle subtitle)
        {
            barkText.text = subtitle.formattedText != null ? subtitle.formattedText.text : string.Empty;
            _isPlaying = true;
            _hideTime = DialogueTime.time + Mathf.Max(minDuration, barkText.text.Length / Mathf.Max(1f, charactersPerSecond));
        }

        public override void Hide()
        {
            _isPlaying = false;
        }

        protected virtual void Update()
        {
            if (_isPlaying && DialogueTime.time >= _hideTime)
            {
                Hide();
            }
        }
    }

    // Names the actor this GameObject plays (default: the GameObject's name) and registers its
    // transform under that name while enabled.
    public class DialogueActor : MonoBehaviour
    {
        public string actor = string.Empty;
        public int subtitlePanelNumber = -1;

        public string GetActorName()
        {
            return string.IsNullOrEmpty(actor) ? name : actor;
        }

        protected virtual void OnEnable()
        {
            CharacterInfo.RegisterActorTransform(GetActorName(), transform);
        }

        protected virtual void OnDisable()
        {
            CharacterInfo.UnregisterActorTransform(GetActorName(), transform);
        }
    }
}
