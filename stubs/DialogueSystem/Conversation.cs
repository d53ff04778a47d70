// Stand-in for the Pixel Crushers Dialogue System (PixelCrushers.DialogueSystem): the runtime side of a
// conversation: model (states and responses from the database), controller (walks the states through
// the dialogue UI and the sequencer), subtitles, responses and character info.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class CharacterInfo
    {
        private static readonly Dictionary<string, Transform> registeredActors = new Dictionary<string, Transform>();

        public int id;
        public string nameInDatabase;
        public string Name;
        public Transform transform;
        public bool isPlayer;

        public CharacterInfo(int id, string nameInDatabase, Transform transform, bool isPlayer)
        {
            this.id = id;
            this.nameInDatabase = nameInDatabase;
            Name = nameInDatabase;
            this.transform = transform;
            this.isPlayer = isPlayer;
        }

        public static void RegisterActorTransform(string actorName, Transform actorTransform)
        {
            if (!string.IsNullOrEmpty(actorName) && actorTransform != null)
            {
                registeredActors[actorName] = actorTransform;
            }
        }

        public static void UnregisterActorTransform(string actorName, Transform actorTransform)
        {
            if (actorName != null && registeredActors.TryGetValue(actorName, out var registered) && registered == actorTransform)
            {
                registeredActors.Remove(actorName);
            }
        }

        public static Transform GetRegisteredActorTransform(string actorName)
        {
            if (actorName == null)
            {
                return null;
            }
            if (registeredActors.TryGetValue(actorName, out var actorTransform) && actorTransform != null)
            {
                return actorTransform;
            }
            registeredActors.Remove(actorName);
            // An actor named after its registration (actor field set after OnEnable) is still found.
            foreach (var dialogueActor in UnityEngine.Object.FindObjectsOfType<DialogueActor>())
            {
                if (dialogueActor.isActiveAndEnabled && dialogueActor.GetActorName() == actorName)
                {
                    RegisterActorTransform(actorName, dialogueActor.transform);
                    return dialogueActor.transform;
                }
            }
            return null;
        }
    }

    public class FormattedText
    {
        private static readonly Regex varCode = new Regex(@"\[var=([^\]]+)\]");
        private static readonly Regex luaCode = new Regex(@"\[lua\((.*?)\)\]");

        public string text;
        public bool forceAuto;

        public FormattedText(string text = "")
        {
            this.text = text ?? string.Empty;
        }

        // [var=x] and [lua(Variable["x"])] become the variable's value; [auto] marks an automatic response.
        public static FormattedText Parse(string rawText)
        {
            // Only [var=...], [lua(...)] and [auto] are handled here; the Dialogue System's other
            // markup codes, such as [em1] or [pic=1], are left in the text as they are.
            string parsed = ParseCode(rawText ?? string.Empty);
            bool auto = parsed.Contains("[auto]");
            var result = new FormattedText(parsed.Replace("[auto]", string.Empty));
            result.forceAuto = auto;
            return result;
        }

        public static string ParseCode(string rawText)
        {
            if (string.IsNullOrEmpty(rawText))
            {
                return rawText;
            }
            string s = varCode.Replace(rawText, m => DialogueLua.GetVariable(m.Groups[1].Value.Trim()).asString);
            // The Dialogue System runs any [lua(...)] code through its Lua interpreter, but this
            // stub resolves only the form Variable["x"] (or with single quotes). Any other code is
            // logged as a warning and replaced with an empty string, so a line such as "You have
            // [lua(2+3)] coins" becomes "You have  coins".
            return luaCode.Replace(s, m =>
            {
                var variable = Regex.Match(m.Groups[1].Value.Trim(), "^Variable\\[[\"'](.+)[\"']\\]$");
                if (variable.Success)
                {
                    return DialogueLua.GetVariable(variable.Groups[1].Value).asString;
                }
                Debug.LogWarning("Dialogue System stand-in has no Lua interpreter; left out: " + m.Value);
                return string.Empty;
            });
        }
    }

    public class Subtitle
    {
        public CharacterInfo speakerInfo;
        public CharacterInfo listenerInfo;
        public FormattedText formattedText;
        public string sequence;
        public string entrytag;
        public DialogueEntry dialogueEntry;

        public Subtitle(CharacterInfo speakerInfo, CharacterInfo listenerInfo, FormattedText formattedText, string sequence, DialogueEntry dialogueEntry)
        {
            this.speakerInfo = speakerInfo;
            this.listenerInfo = listenerInfo;
            this.formattedText = formattedText;
            this.sequence = sequence;
            this.dialogueEntry = dialogueEntry;
            string actorName = speakerInfo != null && speakerInfo.nameInDatabase != null ? speakerInfo.nameInDatabase : "Actor";
            // The entrytag always takes the form actor name, conversation id, entry id, for
            // example "Old Man" speaking entry 5 of conversation 3 gives "Old_Man_3_5". The
            // Dialogue System can be set to other entrytag formats, and this stub does not offer
            // them.
            entrytag = dialogueEntry != null ? $"{actorName}_{dialogueEntry.conversationID}_{dialogueEntry.id}".Replace(' ', '_') : string.Empty;
        }
    }

    public class Response
    {
        public FormattedText formattedText;
        public DialogueEntry destinationEntry;
        public bool enabled;

        public Response(FormattedText formattedText, DialogueEntry destinationEntry, bool enabled = true)
        {
            this.formattedText = formattedText;
            this.destinationEntry = destinationEntry;
            this.enabled = enabled;
        }
    }

    public class ConversationState
    {
        public Subtitle subtitle;
        public Response[] npcResponses;
        public Response[] pcResponses;
        public bool alwaysForceResponseMenu = true;

        public ConversationState(Subtitle subtitle, Response[] npcResponses, Response[] pcResponses)
        {
            this.subtitle = subtitle;
            this.npcResponses = npcResponses ?? new Response[0];
            this.pcResponses = pcResponses ?? new Response[0];
        }

        public bool HasNPCResponse => npcResponses.Length > 0;
        public Response FirstNPCResponse => HasNPCResponse ? npcResponses[0] : null;
        public bool HasPCResponses => pcResponses.Length > 0;
        public bool HasAnyResponses => HasNPCResponse || HasPCResponses;

        // One enabled player response is taken without a menu when it says [auto], has no text, or
        // the menu is not forced.
        public bool HasPCAutoResponse
        {
            get
            {
                if (pcResponses.Length != 1 || !pcResponses[0].enabled)
                {
                    return false;
                }
                var text = pcResponses[0].formattedText;
                return text.forceAuto || string.IsNullOrEmpty(text.text) || !alwaysForceResponseMenu;
            }
        }

        public Response PCAutoResponse => HasPCAutoResponse ? pcResponses[0] : null;
    }

    public class ConversationModel
    {
        private readonly DialogueDatabase _database;
        private readonly Transform _actor;
        private readonly Transform _conversant;
        private readonly bool _alwaysForceResponseMenu;

        public Conversation conversation { get; }
        public ConversationState firstState { get; }
        public CharacterInfo actorInfo { get; }
        public CharacterInfo conversantInfo { get; }

        public ConversationModel(DialogueDatabase database, string title, Transform actor, Transform conversant, bool alwaysForceResponseMenu = true, int initialDialogueEntryID = -1)
        {
            _database = database;
            _actor = actor;
            _conversant = conversant;
            _alwaysForceResponseMenu = alwaysForceResponseMenu;
            conversation = database != null ? database.GetConversation(title) : null;
            if (conversation == null)
            {
                return;
            }
            actorInfo = GetCharacterInfo(conversation.ActorID);
            conversantInfo = GetCharacterInfo(conversation.ConversantID);
            var start = initialDialogueEntryID >= 0 ? conversation.GetDialogueEntry(initialDialogueEntryID) : null;
            firstState = GetState(start ?? conversation.GetFirstDialogueEntry());
        }

        // Runs the entry's script, then gathers the entries its links lead to whose conditions hold
        // (player entries whose conditions fail are kept, disabled).
        public ConversationState GetState(DialogueEntry entry)
        {
            if (entry == null)
            {
                return null;
            }
            Lua.Run(entry.userScript);
            var speaker = GetCharacterInfo(entry.ActorID);
            var listener = GetCharacterInfo(entry.ConversantID);
            var subtitle = new Subtitle(speaker, listener, FormattedText.Parse(entry.currentDialogueText), entry.Sequence, entry);
            var state = new ConversationState(subtitle, null, null) { alwaysForceResponseMenu = _alwaysForceResponseMenu };
            UpdateResponses(state);
            return state;
        }

        public void UpdateResponses(ConversationState state)
        {
            var npc = new List<Response>();
            var pc = new List<Response>();
            AddResponses(state.subtitle.dialogueEntry, npc, pc, 0);
            state.npcResponses = npc.ToArray();
            state.pcResponses = pc.ToArray();
        }

        private void AddResponses(DialogueEntry entry, List<Response> npc, List<Response> pc, int depth)
        {
            foreach (var link in entry.outgoingLinks)
            {
                var destination = _database.GetDialogueEntry(link.destinationConversationID, link.destinationDialogueID);
                if (destination == null)
                {
                    continue;
                }
                bool valid = Lua.IsTrue(destination.conditionsString);
                if (destination.isGroup)
                {
                    if (valid && depth < 16)
                    {
                        AddResponses(destination, npc, pc, depth + 1);
                    }
                    continue;
                }
                if (IsPlayer(destination.ActorID))
                {
                    string menuText = destination.currentMenuText;
                    var text = FormattedText.Parse(string.IsNullOrEmpty(menuText) ? destination.currentDialogueText : menuText);
                    pc.Add(new Response(text, destination, valid));
                }
                else if (valid)
                {
                    npc.Add(new Response(FormattedText.Parse(destination.currentDialogueText), destination));
                }
            }
        }

        private bool IsPlayer(int actorID)
        {
            var actor = _database.GetActor(actorID);
            return actor != null && actor.IsPlayer;
        }

        public CharacterInfo GetCharacterInfo(int actorID)
        {
            var actor = _database.GetActor(actorID);
            string actorName = actor != null ? actor.Name : null;
            Transform t = null;
            if (conversation != null && actorID == conversation.ActorID)
            {
                t = _actor;
            }
            else if (conversation != null && actorID == conversation.ConversantID)
            {
                t = _conversant;
            }
            if (t == null && actorName != null)
            {
                t = CharacterInfo.GetRegisteredActorTransform(actorName);
                if (t == null)
                {
                    var go = GameObject.Find(actorName);
                    t = go != null ? go.transform : null;
                }
            }
            var info = new CharacterInfo(actorID, actorName, t, actor != null && actor.IsPlayer);
            string displayName = actor != null ? Field.LookupValue(actor.fields, "Display Name") : null;
            if (!string.IsNullOrEmpty(displayName))
            {
                info.Name = displayName;
            }
            return info;
        }
    }

    // Shows each state's subtitle and plays its sequence; a line with text waits for the continue
    // button (OnContinue) when the manager asks for it, other lines end with their sequence. Then the
    // first NPC response follows, or an automatic player response, or the response menu, or the end.
    public class ConversationController
    {
        private readonly DialogueSystemController _manager;
        private readonly IDialogueUI _ui;
        private Sequencer _sequencer;
        private bool _showingSubtitle;
        private bool _waitingForContinue;
        private bool _showingResponses;

        public ConversationModel conversationModel { get; }
        public ConversationState currentState { get; private set; }
        public bool isActive { get; private set; }
        public Transform actor { get; }
        public Transform conversant { get; }

        public ConversationController(ConversationModel model, IDialogueUI ui, DialogueSystemController manager, Transform actor, Transform conversant)
        {
            conversationModel = model;
            _ui = ui;
            _manager = manager;
            this.actor = actor;
            this.conversant = conversant;
        }

        public void Start()
        {
            isActive = true;
            _sequencer = _manager.GetComponent<Sequencer>();
            if (_sequencer == null)
            {
                _sequencer = _manager.gameObject.AddComponent<Sequencer>();
            }
            _sequencer.FinishedSequenceHandler += OnSequenceFinished;
            _ui?.Open();
            GotoState(conversationModel.firstState);
        }

        public void GotoState(ConversationState state)
        {
            if (!isActive)
            {
                return;
            }
            EndCurrentLine();
            currentState = state;
            if (state == null)
            {
                Close();
                return;
            }
            var subtitle = state.subtitle;
            string text = subtitle.formattedText.text;
            bool show = !string.IsNullOrEmpty(text) && (!subtitle.speakerInfo.isPlayer || _manager.showPCSubtitlesDuringLine);
            Message(subtitle.speakerInfo.transform, "OnConversationLine", subtitle);
            Message(subtitle.listenerInfo.transform, "OnConversationLine", subtitle);
            if (show && _ui != null)
            {
                _showingSubtitle = true;
                _waitingForContinue = _manager.waitForContinueButton;
                _ui.ShowSubtitle(subtitle);
                if (_waitingForContinue && _ui is AbstractDialogueUI abstractUI)
                {
                    abstractUI.ShowContinueButton(subtitle);
                }
            }
            string sequence = string.IsNullOrEmpty(subtitle.sequence) && show ? "Delay({{end}})" : subtitle.sequence;
            float endSeconds = Mathf.Max(_manager.minSubtitleSeconds, text.Length / Mathf.Max(1f, _manager.subtitleCharsPerSecond));
            sequence = Regex.Replace(sequence ?? string.Empty, @"\bentrytag\b", subtitle.entrytag)
                .Replace("{{end}}", endSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            _sequencer.PlaySequence(sequence, subtitle.speakerInfo.transform, subtitle.listenerInfo.transform);
        }

        // The continue button: ends the current line and moves on.
        public void OnContinue()
        {
            if (isActive && currentState != null && !_showingResponses)
            {
                FollowOn();
            }
        }

        public void OnSelectedResponse(Response response)
        {
            if (!isActive || !_showingResponses || response == null)
            {
                return;
            }
            GotoState(conversationModel.GetState(response.destinationEntry));
        }

        // Conditions may have changed: the current state's responses are gathered again and the
        // menu, if shown, is shown again.
        public void UpdateResponses()
        {
            if (!isActive || currentState == null)
            {
                return;
            }
            conversationModel.UpdateResponses(currentState);
            if (_showingResponses)
            {
                _ui?.ShowResponses(currentState.subtitle, currentState.pcResponses, 0f);
            }
        }

        public void Close()
        {
            if (!isActive)
            {
                return;
            }
            isActive = false;
            EndCurrentLine();
            if (_sequencer != null)
            {
                _sequencer.FinishedSequenceHandler -= OnSequenceFinished;
            }
            _ui?.Close();
            _manager.OnConversationClosed(this);
        }

        private void OnSequenceFinished()
        {
            if (isActive && !_waitingForContinue && !_showingResponses)
            {
                FollowOn();
            }
        }

        private void FollowOn()
        {
            var state = currentState;
            EndCurrentLine();
            if (state.HasNPCResponse)
            {
                GotoState(conversationModel.GetState(state.FirstNPCResponse.destinationEntry));
            }
            else if (state.HasPCAutoResponse)
            {
                GotoState(conversationModel.GetState(state.PCAutoResponse.destinationEntry));
            }
            else if (state.HasPCResponses && _ui != null)
            {
                _showingResponses = true;
                _ui.ShowResponses(state.subtitle, state.pcResponses, 0f);
            }
            else
            {
                Close();
            }
        }

        private void EndCurrentLine()
        {
            if (_sequencer != null)
            {
                _sequencer.Stop();
            }
            if (_showingSubtitle && currentState != null && _ui != null)
            {
                if (_waitingForContinue && _ui is AbstractDialogueUI abstractUI)
                {
                    abstractUI.HideContinueButton(currentState.subtitle);
                }
                _ui.HideSubtitle(currentState.subtitle);
            }
            if (_showingResponses && _ui != null)
            {
                _ui.HideResponses();
            }
            _showingSubtitle = false;
            _waitingForContinue = false;
            _showingResponses = false;
        }

        internal static void Message(Transform target, string message, object argument)
        {
            if (target != null)
            {
                target.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
