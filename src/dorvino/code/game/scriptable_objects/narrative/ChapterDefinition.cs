/*
 * Holds the editor-authored data for one story chapter: quest and world flag conditions,
 * localization keys, conversations, map and weather, start mods and follow-up chapters. The text
 * properties build their keys by appending suffixes such as ".state", ".nextaction" and
 * ".endquestion" to LocalizationKeyBase, so that base must be set before previews, the end
 * question check or the I2 menu commands produce meaningful keys. CopyToI2 generates the base from
 * the asset name when it is empty, but CopyFromI2 does not, so with an empty base it works with
 * keys like ".state".
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.user_data.data;
using dorvino.code.game.scriptableobjects;
using PixelCrushers.DialogueSystem;

namespace dorvino.code.game.scriptable_objects.narrative
{
    [CreateAssetMenu(menuName = "Dorvino/Story/ChapterDefinition")]
    public class ChapterDefinition : ScriptableObject
    {      
        public QuestDefinition ParentQuest;
        [Header("Quest Flags Requirements")]
        public List<QuestFlag> RequiredFlags;
        public List<QuestFlag> ForbiddenFlags;

        [Header("World Flags Requirements")]
        public List<QuestFlag> RequiredWorldFlags;
        public List<QuestFlag> ForbiddenWorldFlags;
        public bool OnlyShowIfLonely;
        
        [Header("Narrative Texts Keys")]
        public string LocalizationKeyBase;
        
        public string WipStateText;
        public string WipNextActionText;

        [Header("Narrative Data")]
        public Sprite IconThumbnail;
        public ChapterType ChapterType;

        [ConversationPopup(true), Tooltip("Conversation to start. Leave blank for no conversation.")]
        public string ChapterStartConversation = string.Empty;
        [ConversationPopup(true), Tooltip("Conversation to start. Leave blank for no conversation.")]
        public string ChapterEndConversation = string.Empty;
        [Header("Raltenex Conversation")]
        public bool SkipRaltenexConversations;

        [Header("Map Data")]
        [ Space(10)]public bool IsStaticScene;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+SpawnPoints.Values")]
        public string SpawnPoint = "LevelStart";
        [Strings.DorvinoProperty("dorvino.code.game.Strings+SpawnPoints.Values")]
        public string SpawnPointOnLoadGame = "LevelStart";
        public MapData MapData;

        [Header("Weather")]
        [ Space(10)] public Texture CameraLUT;
        public WeatherConditions Weather;

        // One shot start
        [Space(20)][Header("One Shot Data")]
        public bool IsRepeatable;
        public int MinChaptersDelay = 1;

        // Mods
        [Header("Chapter Start Mods"), Space(10)]
        public ChapterModChoiceSet[] Mods;
        public WorldCharmDefinition[] WorldCharms;

        // Scene Exit
        [Header("Chapter End"), Space(10)]
        public List<ChapterDefinition> NextChapters;
        public bool IgnoreSecondaries;
        public bool IgnoreChallenges;
        public ChapterDefinition ResetToIfInProgress;

        [ContextMenu("Generate LOC ID")]
        public void GenerateLocId()
        {
            // Overwrites any existing base with "quests." plus the asset name; for example, an
            // asset named "ch_wolves" gets "quests.ch_wolves", and the suffixes are appended to
            // that later.
            LocalizationKeyBase = "quests." + name;
        }

        [ContextMenu("Copy To I2")]
        public void CopyToI2()
        {
            if (string.IsNullOrEmpty(LocalizationKeyBase))
            {
                GenerateLocId();
            }

            // Exports the work-in-progress texts under the same keys that PreviewState and
            // PreviewNextAction read, so the previews show these texts once they are in the
            // localization data.
            LocalizationUtils.TryExportTermToI2wip(LocalizationKeyBase + ".state", WipStateText);
            LocalizationUtils.TryExportTermToI2wip(LocalizationKeyBase + ".nextaction", WipNextActionText);
        }

        [ContextMenu("Copy From I2")]
        public void CopyFromI2()
        {
            // The fields are passed by ref so the call can overwrite them with the imported text.
            LocalizationUtils.TryImportTermFromI2wip(LocalizationKeyBase + ".state", ref WipStateText);
            LocalizationUtils.TryImportTermFromI2wip(LocalizationKeyBase + ".nextaction", ref WipNextActionText);
        }

        /// <summary>
        /// The chapter's identity is its asset name, so renaming the asset changes its Id.
        /// </summary>
        public string Id => name;

        /// <summary>
        /// Null when no parent quest is assigned.
        /// </summary>
        public string QuestId => ParentQuest == null ? null : ParentQuest.Id;

        /// <summary>
        /// Falls back to "icon_none" when no thumbnail is set; otherwise it uses the sprite's asset
        /// name.
        /// </summary>
        public string IconId => IconThumbnail == null? "icon_none" : IconThumbnail.name;

        public string PreviewState => LocalizedStrings.GetString(LocalizationKeyBase + ".state", true, 10);
        public string PreviewNextAction => LocalizedStrings.GetString(LocalizationKeyBase + ".nextaction", true, 10);

        public string EndQuestionId => LocalizationKeyBase + ".endquestion";
        /// <summary>
        /// The end question counts as present only when a localized string exists under the base
        /// plus ".endquestion".
        /// </summary>
        public bool HasEndQuestion => LocalizedStrings.HasString(EndQuestionId);

        /// <summary>
        /// Both conversation flags are false when the conversation name is empty or when
        /// SkipRaltenexConversations is set.
        /// </summary>
        public bool HasRaltenexStartConversation => !string.IsNullOrEmpty(ChapterStartConversation) && !SkipRaltenexConversations;
        public bool HasRaltenexEndConversation => !string.IsNullOrEmpty(ChapterEndConversation) && !SkipRaltenexConversations;
        
        /// <summary>
        /// True only for a non-null, non-empty Mods array.
        /// </summary>
        public bool NeedsModsChoice() => Mods != null && Mods.Length > 0;

        public string GetPreviewText()
        {
            // Joins the state and the next action with " ↕" and a newline.
            return $"{PreviewState} ↕\n{PreviewNextAction}";
        }

        
    }
}
