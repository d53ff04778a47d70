// Stand-in for the Pixel Crushers Dialogue System (PixelCrushers.DialogueSystem): the sequencer, which
// plays sequences like `Command(a, b)@1.5; Other()` by adding the component named SequencerCommand<Command>
// (from any loaded assembly) to its GameObject, and the SequencerCommand base class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class Sequencer : MonoBehaviour
    {
        private static readonly Dictionary<string, Type> commandTypes = new Dictionary<string, Type>();

        private readonly List<QueuedCommand> _pending = new List<QueuedCommand>();
        private readonly List<SequencerCommand> _active = new List<SequencerCommand>();
        private float _startTime;

        private struct QueuedCommand
        {
            public string name;
            public string[] parameters;
            public float time;
        }

        public event System.Action FinishedSequenceHandler;

        public Transform speaker { get; private set; }
        public Transform listener { get; private set; }
        public bool isPlaying { get; private set; }

        public void PlaySequence(string sequence, Transform speaker, Transform listener)
        {
            Stop();
            this.speaker = speaker;
            this.listener = listener;
            _startTime = DialogueTime.time;
            isPlaying = true;
            foreach (var text in SplitTopLevel(sequence ?? string.Empty, ';'))
            {
                if (TryParseCommand(text, out var command))
                {
                    _pending.Add(command);
                }
            }
            ActivateDueCommands();
        }

        // Ends the sequence at once: queued commands are dropped and running ones destroyed.
        public void Stop()
        {
            _pending.Clear();
            foreach (var command in _active)
            {
                if (command != null)
                {
                    command.Cancel();
                    Destroy(command);
                }
            }
            _active.Clear();
            isPlaying = false;
        }

        protected virtual void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            ActivateDueCommands();
            for (int i = _active.Count - 1; i >= 0; i--)
            {
                var command = _active[i];
                if (command == null || !command.IsPlaying)
                {
                    _active.RemoveAt(i);
                    if (command != null)
                    {
                        Destroy(command);
                    }
                }
            }
            if (_pending.Count == 0 && _active.Count == 0)
            {
                isPlaying = false;
                FinishedSequenceHandler?.Invoke();
            }
        }

        private void ActivateDueCommands()
        {
            float elapsed = DialogueTime.time - _startTime;
            for (int i = 0; i < _pending.Count;)
            {
                if (_pending[i].time > elapsed)
                {
                    i++;
                    continue;
                }
                var queued = _pending[i];
                _pending.RemoveAt(i);
                var type = FindCommandType(queued.name);
                if (type == null)
                {
                    Debug.LogWarning("Dialogue System: can't find sequencer command " + queued.name + "()");
                    continue;
                }
                var command = (SequencerCommand)gameObject.AddComponent(type);
                command.Initialize(this, speaker, listener, queued.parameters);
                _active.Add(command);
            }
        }

        private static Type FindCommandType(string commandName)
        {
            string typeName = "SequencerCommand" + commandName;
            if (commandTypes.TryGetValue(typeName, out var cached))
            {
                return cached;
            }
            Type found = null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (var type in types)
                {
                    if (type != null && type.Name == typeName && !type.IsAbstract && typeof(SequencerCommand).IsAssignableFrom(type))
                    {
                        found = type;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            commandTypes[typeName] = found;
            return found;
        }

        // `[required] Name(p1, p2)[@seconds]`; a `@Message(...)` start is not waited for.
        private static bool TryParseCommand(string text, out QueuedCommand command)
        {
            command = default;
            text = text.Trim();
            // The `required` keyword is stripped here and not remembered, so Stop drops or cancels
            // these commands like any other. In the Dialogue System, a command marked required
            // still runs when the sequence is stopped or skipped early.
            if (text.StartsWith("required "))
            {
                text = text.Substring("required ".Length).Trim();
            }
            int open = text.IndexOf('(');
            int close = text.LastIndexOf(')');
            if (open <= 0 || close < open)
            {
                if (text.Length > 0)
                {
                    Debug.LogWarning("Dialogue System: can't parse sequencer command '" + text + "'");
                }
                return false;
            }
            command.name = text.Substring(0, open).Trim();
            string args = text.Substring(open + 1, close - open - 1);
            var parameters = new List<string>();
            if (args.Trim().Length > 0)
            {
                foreach (var arg in SplitTopLevel(args, ','))
                {
                    string p = arg.Trim();
                    if (p.Length >= 2 && p[0] == '"' && p[p.Length - 1] == '"')
                    {
                        p = p.Substring(1, p.Length - 2);
                    }
                    parameters.Add(p);
                }
            }
            command.parameters = parameters.ToArray();
            string rest = text.Substring(close + 1).Trim();
            if (rest.StartsWith("@") && float.TryParse(rest.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out float time))
            {
                command.time = time;
            }
            else if (rest.Length > 0)
            {
                // In this stub, any suffix other than `@seconds`, such as `@Message(Name)` or
                // `->Message(Name)`, only logs a warning and the command starts at once. In the
                // Dialogue System, `@Message(Name)` holds the command until that sequencer message
                // arrives, and `->Message(Name)` sends that message when the command finishes.
                Debug.LogWarning("Dialogue System stand-in: starting '" + text + "' at once (only @seconds is supported)");
            }
            return true;
        }

        private static List<string> SplitTopLevel(string text, char separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            foreach (char c in text)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '(')
                {
                    depth++;
                }
                else if (!quoted && c == ')')
                {
                    depth--;
                }
                if (c == separator && depth == 0 && !quoted)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }
            parts.Add(current.ToString());
            return parts;
        }
    }

    // A command is a component added by the sequencer; it reads its parameters from Start on and
    // calls Stop() when done.
    public abstract class SequencerCommand : MonoBehaviour
    {
        protected string[] parameters = new string[0];

        public Sequencer Sequencer { get; private set; }
        protected Transform speaker { get; private set; }
        protected Transform listener { get; private set; }
        public bool IsPlaying { get; private set; }

        public void Initialize(Sequencer sequencer, Transform speaker, Transform listener, string[] parameters)
        {
            Sequencer = sequencer;
            this.speaker = speaker;
            this.listener = listener;
            this.parameters = parameters ?? new string[0];
            IsPlaying = true;
        }

        protected void Stop()
        {
            IsPlaying = false;
        }

        internal void Cancel()
        {
            IsPlaying = false;
        }

        protected string GetParameter(int i, string defaultValue = null)
        {
            return parameters != null && i >= 0 && i < parameters.Length ? parameters[i] : defaultValue;
        }

        protected string GetParameters()
        {
            return string.Join(",", parameters);
        }

        protected int GetParameterAsInt(int i, int defaultValue = 0)
        {
            return int.TryParse(GetParameter(i), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        protected float GetParameterAsFloat(int i, float defaultValue = 0f)
        {
            return float.TryParse(GetParameter(i), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
        }

        protected bool GetParameterAsBool(int i, bool defaultValue = false)
        {
            return bool.TryParse(GetParameter(i), out bool value) ? value : defaultValue;
        }

        protected Transform GetSubject(int i, Transform defaultSubject = null)
        {
            return GetSubject(GetParameter(i), defaultSubject);
        }

        // "speaker", "listener", "tag=Tag", a registered actor name or a GameObject name.
        protected Transform GetSubject(string specifier, Transform defaultSubject = null)
        {
            if (string.IsNullOrEmpty(specifier))
            {
                return defaultSubject;
            }
            if (specifier == "speaker")
            {
                return speaker != null ? speaker : defaultSubject;
            }
            if (specifier == "listener")
            {
                return listener != null ? listener : defaultSubject;
            }
            if (specifier.StartsWith("tag="))
            {
                var tagged = GameObject.FindWithTag(specifier.Substring(4));
                return tagged != null ? tagged.transform : defaultSubject;
            }
            var registered = CharacterInfo.GetRegisteredActorTransform(specifier);
            if (registered != null)
            {
                return registered;
            }
            var go = GameObject.Find(specifier);
            return go != null ? go.transform : defaultSubject;
        }
    }
}

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    // Built-in commands: Delay(seconds), Continue(), None().
    public class SequencerCommandDelay : SequencerCommand
    {
        private float _stopTime;

        public void Start()
        {
            _stopTime = DialogueTime.time + GetParameterAsFloat(0);
        }

        public void Update()
        {
            if (DialogueTime.time >= _stopTime)
            {
                Stop();
            }
        }
    }

    public class SequencerCommandContinue : SequencerCommand
    {
        public void Start()
        {
            Stop();
            if (DialogueManager.hasInstance)
            {
                DialogueManager.instance.OnConversationContinueAll();
            }
        }
    }

    public class SequencerCommandNone : SequencerCommand
    {
        public void Start()
        {
            Stop();
        }
    }
}
