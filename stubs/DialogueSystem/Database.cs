// Stand-in for the Pixel Crushers Dialogue System (PixelCrushers.DialogueSystem): the database a host fills
// (actors, conversations, entries, links, fields).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    [Serializable]
    public class Field
    {
        public string title;
        public string value;

        public Field()
        {
        }

        public Field(string title, string value)
        {
            this.title = title;
            this.value = value;
        }

        public static Field Lookup(List<Field> fields, string title)
        {
            if (fields == null || title == null)
            {
                return null;
            }
            foreach (var field in fields)
            {
                if (field.title == title)
                {
                    return field;
                }
            }
            return null;
        }

        public static string LookupValue(List<Field> fields, string title)
        {
            var field = Lookup(fields, title);
            return field != null ? field.value : null;
        }

        public static bool LookupBool(List<Field> fields, string title)
        {
            bool.TryParse(LookupValue(fields, title), out bool result);
            return result;
        }

        public static int LookupInt(List<Field> fields, string title)
        {
            int.TryParse(LookupValue(fields, title), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result);
            return result;
        }

        public static void SetValue(List<Field> fields, string title, string value)
        {
            var field = Lookup(fields, title);
            if (field != null)
            {
                field.value = value;
            }
            else
            {
                fields.Add(new Field(title, value));
            }
        }
    }

    [Serializable]
    public class Asset
    {
        public int id;
        public List<Field> fields = new List<Field>();

        public string Name
        {
            get { return Field.LookupValue(fields, "Name"); }
            set { Field.SetValue(fields, "Name", value); }
        }
    }

    [Serializable]
    public class Actor : Asset
    {
        public bool IsPlayer
        {
            get { return Field.LookupBool(fields, "IsPlayer"); }
            set { Field.SetValue(fields, "IsPlayer", value ? "True" : "False"); }
        }
    }

    [Serializable]
    public class Link
    {
        public int originConversationID;
        public int originDialogueID;
        public int destinationConversationID;
        public int destinationDialogueID;

        public Link()
        {
        }

        public Link(int originConversationID, int originDialogueID, int destinationConversationID, int destinationDialogueID)
        {
            this.originConversationID = originConversationID;
            this.originDialogueID = originDialogueID;
            this.destinationConversationID = destinationConversationID;
            this.destinationDialogueID = destinationDialogueID;
        }
    }

    // Text, sequence and participants live in `fields` under the usual titles; a field named by a
    // language code ("fr") holds the entry's text in that language.
    [Serializable]
    public class DialogueEntry
    {
        public int id;
        public int conversationID;
        public bool isRoot;
        public bool isGroup;
        public List<Field> fields = new List<Field>();
        public List<Link> outgoingLinks = new List<Link>();
        public string conditionsString = string.Empty;
        public string userScript = string.Empty;

        public string Title
        {
            get { return Field.LookupValue(fields, "Title"); }
            set { Field.SetValue(fields, "Title", value); }
        }

        public string DialogueText
        {
            get { return Field.LookupValue(fields, "Dialogue Text") ?? string.Empty; }
            set { Field.SetValue(fields, "Dialogue Text", value); }
        }

        public string MenuText
        {
            get { return Field.LookupValue(fields, "Menu Text") ?? string.Empty; }
            set { Field.SetValue(fields, "Menu Text", value); }
        }

        public string Sequence
        {
            get { return Field.LookupValue(fields, "Sequence") ?? string.Empty; }
            set { Field.SetValue(fields, "Sequence", value); }
        }

        public int ActorID
        {
            get { return Field.LookupInt(fields, "Actor"); }
            set { Field.SetValue(fields, "Actor", value.ToString(CultureInfo.InvariantCulture)); }
        }

        public int ConversantID
        {
            get { return Field.LookupInt(fields, "Conversant"); }
            set { Field.SetValue(fields, "Conversant", value.ToString(CultureInfo.InvariantCulture)); }
        }

        public string currentDialogueText => LocalizedText(DialogueText, DialogueManager.language);

        public string currentMenuText => LocalizedText(MenuText, string.IsNullOrEmpty(DialogueManager.language) ? null : "Menu Text " + DialogueManager.language);

        private string LocalizedText(string fallback, string fieldTitle)
        {
            if (!string.IsNullOrEmpty(fieldTitle))
            {
                string localized = Field.LookupValue(fields, fieldTitle);
                if (!string.IsNullOrEmpty(localized))
                {
                    return localized;
                }
            }
            return fallback;
        }
    }

    [Serializable]
    public class Conversation : Asset
    {
        public List<DialogueEntry> dialogueEntries = new List<DialogueEntry>();

        public string Title
        {
            get { return Field.LookupValue(fields, "Title"); }
            set { Field.SetValue(fields, "Title", value); }
        }

        public int ActorID
        {
            get { return Field.LookupInt(fields, "Actor"); }
            set { Field.SetValue(fields, "Actor", value.ToString(CultureInfo.InvariantCulture)); }
        }

        public int ConversantID
        {
            get { return Field.LookupInt(fields, "Conversant"); }
            set { Field.SetValue(fields, "Conversant", value.ToString(CultureInfo.InvariantCulture)); }
        }

        public DialogueEntry GetDialogueEntry(int dialogueEntryID)
        {
            return dialogueEntries.Find(e => e.id == dialogueEntryID);
        }

        // The START entry: the one marked isRoot, else the one titled START, else entry 0.
        public DialogueEntry GetFirstDialogueEntry()
        {
            return dialogueEntries.Find(e => e.isRoot)
                ?? dialogueEntries.Find(e => e.Title == "START")
                ?? GetDialogueEntry(0);
        }
    }

    public class DialogueDatabase : ScriptableObject
    {
        public List<Actor> actors = new List<Actor>();
        public List<Conversation> conversations = new List<Conversation>();

        public Actor GetActor(int id)
        {
            return actors.Find(a => a.id == id);
        }

        public Conversation GetConversation(string conversationTitle)
        {
            return conversations.Find(c => c.Title == conversationTitle);
        }

        public Conversation GetConversation(int conversationID)
        {
            return conversations.Find(c => c.id == conversationID);
        }

        public DialogueEntry GetDialogueEntry(int conversationID, int dialogueEntryID)
        {
            var conversation = GetConversation(conversationID);
            return conversation != null ? conversation.GetDialogueEntry(dialogueEntryID) : null;
        }

        // Adds the other database's actors and conversations whose ids are not here yet.
        public void Add(DialogueDatabase database)
        {
            // In the Dialogue System, Add also merges items, locations and variables. This stub's
            // database has only actors and conversations, so only those two lists are merged. An
            // incoming asset whose id is already here is skipped, not merged into the existing
            // one.
            if (database == null)
            {
                return;
            }
            foreach (var actor in database.actors)
            {
                if (GetActor(actor.id) == null)
                {
                    actors.Add(actor);
                }
            }
            foreach (var conversation in database.conversations)
            {
                if (GetConversation(conversation.id) == null)
                {
                    conversations.Add(conversation);
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ConversationPopupAttribute : Attribute
    {
        public readonly bool showReferenceDatabase;
        public readonly bool showFilter;

        public ConversationPopupAttribute(bool showReferenceDatabase = false, bool showFilter = false)
        {
            this.showReferenceDatabase = showReferenceDatabase;
            this.showFilter = showFilter;
        }
    }
}
