// Stand-in for the Pixel Crushers Dialogue System (PixelCrushers.DialogueSystem): the Dialogue Manager
// component, its static facade, debug flags and dialogue time.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public delegate void TransformDelegate(Transform t);

    public static class DialogueDebug
    {
        public static bool logInfo;
    }

    public static class DialogueTime
    {
        // Dialogue time runs while the game is paused (timeScale 0), like the Dialogue System's default.
        public static float time => Time.unscaledTime;
    }

    // The scene's Dialogue Manager. Conversations walk its master database (initialDatabase plus the
    // added ones) through its dialogue UI (assigned, else the first AbstractDialogueUI below it).
    public class DialogueSystemController : MonoBehaviour
    {
        private static DialogueSystemController _instance;
        private DialogueDatabase _masterDatabase;
        private IDialogueUI _dialogueUI;

        public DialogueDatabase initialDatabase;
        public bool waitForContinueButton = true;
        public bool showPCSubtitlesDuringLine;
        public bool alwaysForceResponseMenu = true;
        public float subtitleCharsPerSecond = 30f;
        public float minSubtitleSeconds = 2f;

        public event TransformDelegate conversationStarted;
        public event TransformDelegate conversationEnded;

        public static DialogueSystemController current
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<DialogueSystemController>();
                }
                return _instance;
            }
        }

        public DialogueDatabase MasterDatabase
        {
            get
            {
                if (_masterDatabase == null)
                {
                    _masterDatabase = ScriptableObject.CreateInstance<DialogueDatabase>();
                    _masterDatabase.Add(initialDatabase);
                }
                return _masterDatabase;
            }
        }

        public IDialogueUI dialogueUI
        {
            get
            {
                if (_dialogueUI == null || (_dialogueUI is Object o && o == null))
                {
                    var found = GetComponentInChildren<AbstractDialogueUI>(true);
                    _dialogueUI = found != null ? found : null;
                }
                return _dialogueUI;
            }
            set { _dialogueUI = value; }
        }

        public ConversationController ConversationController { get; private set; }

        public ConversationModel ConversationModel => ConversationController != null ? ConversationController.conversationModel : null;

        public ConversationState CurrentConversationState => ConversationController != null ? ConversationController.currentState : null;

        public bool isConversationActive => ConversationController != null && ConversationController.isActive;

        protected virtual void Awake()
        {
            // A second controller keeps running and is only left out of the instance field here;
            // the Dialogue System's default, Allow Only One Instance, destroys it.
            if (_instance == null)
            {
                _instance = this;
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        public void StartConversation(string title, Transform actor, Transform conversant, int initialDialogueEntryID)
        {
            if (isConversationActive)
            {
                Debug.LogWarning("Dialogue System: another conversation is already active; not starting '" + title + "'");
                return;
            }
            var model = new ConversationModel(MasterDatabase, title, actor, conversant, alwaysForceResponseMenu, initialDialogueEntryID);
            if (model.firstState == null)
            {
                Debug.LogWarning("Dialogue System: conversation '" + title + "' not found in the database");
                return;
            }
            if (DialogueDebug.logInfo)
            {
                Debug.Log("Dialogue System: starting conversation '" + title + "'");
            }
            ConversationController = new ConversationController(model, dialogueUI, this, actor, conversant);
            ConversationController.Message(actor, "OnConversationStart", actor);
            ConversationController.Message(conversant, "OnConversationStart", actor);
            conversationStarted?.Invoke(actor);
            ConversationController.Start();
        }

        public void StopConversation()
        {
            if (ConversationController != null)
            {
                ConversationController.Close();
            }
        }

        public void UpdateResponses()
        {
            if (ConversationController != null)
            {
                ConversationController.UpdateResponses();
            }
        }

        // The message sequencer commands broadcast through the manager to press continue.
        public void OnConversationContinueAll()
        {
            if (ConversationController != null)
            {
                ConversationController.OnContinue();
            }
        }

        // The state stays readable by conversationEnded handlers; the controller goes after them.
        internal void OnConversationClosed(ConversationController controller)
        {
            ConversationController.Message(controller.actor, "OnConversationEnd", controller.actor);
            ConversationController.Message(controller.conversant, "OnConversationEnd", controller.actor);
            conversationEnded?.Invoke(controller.actor);
            if (ConversationController == controller)
            {
                ConversationController = null;
            }
        }
    }

    public static class DialogueManager
    {
        public static DialogueSystemController instance => DialogueSystemController.current;

        public static DialogueSystemController Instance => instance;

        public static bool hasInstance => instance != null;

        public static DialogueDatabase MasterDatabase => hasInstance ? instance.MasterDatabase : null;

        public static bool isConversationActive => hasInstance && instance.isConversationActive;

        // The language code whose fields ("fr", "Menu Text fr") give the entries' text.
        public static string language { get; internal set; } = string.Empty;

        public static void StartConversation(string title, Transform actor = null, Transform conversant = null, int initialDialogueEntryID = -1)
        {
            if (hasInstance)
            {
                instance.StartConversation(title, actor, conversant, initialDialogueEntryID);
            }
            else
            {
                Debug.LogError("Dialogue System: no Dialogue Manager in the scene; can't start '" + title + "'");
            }
        }

        public static void StopConversation()
        {
            if (hasInstance)
            {
                instance.StopConversation();
            }
        }

        public static void UpdateResponses()
        {
            if (hasInstance)
            {
                instance.UpdateResponses();
            }
        }

        public static void SetLanguage(string languageCode)
        {
            language = languageCode ?? string.Empty;
        }
    }
}
