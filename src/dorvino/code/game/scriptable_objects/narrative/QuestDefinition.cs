/*
 * Describes one quest as an asset: its icon, its chapters, an optional world-flag rule for picking
 * summary variants, and authoring text kept in the WIP fields. Its localization keys are built
 * from the asset name. Two context menu commands move the authoring text into the I2 localization
 * sources and back, and both also run the same command on every chapter in Chapters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

using dorvino.code.game.utils;

namespace dorvino.code.game.scriptable_objects.narrative
{
    [CreateAssetMenu(menuName = "Dorvino/Story/Quest Definition")]
    public class QuestDefinition : ScriptableObject
    {
        [Header("Quest Screen Data")]    // only valid for quests serialized into Data.Story
        public Sprite Icon;

        [Header("Chapters Data - may be null")]
        public ChapterDefinition StartingChapter;
        public List<ChapterDefinition> Chapters;

        [Header("Flag Dependent Summaries")]
        public bool summaryCheckWorldFlag;
        public List<string> summaryAppliesTo;
        public string summaryWorldFlagId;
        public string summaryWorldFlagValue;
        public string summaryWorldFlagPostfix;


        [Header("WIP Data")]    // DO NOT USE THIS DATA IN GAME LOGIC!
        public string WipQuestName;

        [Serializable]
        public class QuestFlagDescription
        {
            public string FlagName;
            public List<string> PossibleValues;
            [Multiline(5)]
            public string UsageDescription;
        }
        public List<QuestFlagDescription> WipQuestFlags;

        [Serializable]
        public class QuestSummaryDescription
        {
            public string SummaryId;
            [Multiline(5)]
            public string SummaryText;
            [Multiline(5)]
            public string UsageDescription;
        }
        public List<QuestSummaryDescription> WipQuestSummaries;

        public List<string> WipStoryEvents;

        /// <summary>
        /// Lower-cased, while the localization keys below use the asset name unchanged.
        /// </summary>
        public string Id
        { get { return name.ToLowerInvariant(); } }

        public string QuestName
        { get { return LocalizedStrings.GetString("quest."+name+".name"); } }

        public string QuestNameKey
        { get { return "quest." + name + ".name";  } }

        /// <summary>
        /// Example: for an asset named Harvest with the rule on, "intro" in summaryAppliesTo, the
        /// flag in the wanted state and postfix "done", the result is
        /// "quests.Harvest.summary.intro.done"; otherwise it is "quests.Harvest.summary.intro".
        /// </summary>
        public string GetSummaryStringId(string summaryId)
        {
            if (summaryCheckWorldFlag && summaryAppliesTo != null && summaryAppliesTo.Contains(summaryId))
            {
                if (DorvinoGame.CurrentGame.WorldFlags.FlagHasState(summaryWorldFlagId, summaryWorldFlagValue))
                    summaryId = summaryId + "." + summaryWorldFlagPostfix;
            }
            // Runtime keys use the raw asset name, the same as the export keys in GetSummaryKey.
            return string.Format("quests.{0}.summary.{1}", name, summaryId);
        }
        private string GetSummaryKey(string summaryId)
        {
            return string.Format("quests.{0}.summary.{1}", name, summaryId);
        }

        [ContextMenu("Copy WIP Data To I2")]
        public void CopyToI2()
        {
            LocalizationUtils.TryExportTermToI2wip(QuestNameKey, WipQuestName);

            foreach (var summary in WipQuestSummaries)
            {
                LocalizationUtils.TryExportTermToI2wip(GetSummaryKey(summary.SummaryId), summary.SummaryText);
            }

            // export the chapter translations as well
            foreach (var chapter in Chapters)
            {
                chapter.CopyToI2();
            }

            // Sources are saved once, after the quest's own terms and every chapter's terms have
            // been exported.
            LocalizationUtils.SaveSources();
        }

        [ContextMenu("Import WIP Data From I2")]
        public void CopyFromI2()
        {
            LocalizationUtils.TryImportTermFromI2wip(QuestNameKey, ref WipQuestName);

            // Summaries are matched to I2 terms by id; a term with no existing entry gets a new
            // entry appended, and existing entries keep their place and only have their text
            // replaced.
            if (WipQuestSummaries == null) WipQuestSummaries = new List<QuestSummaryDescription>();

            // An empty id yields "quests.<name>.summary.", so the prefix match finds every summary
            // term of this quest.
            var termPrefix = GetSummaryKey(string.Empty);
            var terms = I2.Loc.LocalizationManager.GetTermsList();
            foreach (var term in terms)
            {
                if (term.StartsWith(termPrefix))
                {
                    var summaryId = term.Substring(term.LastIndexOf(".") + 1);
                    var summary = WipQuestSummaries.Find(x => x.SummaryId == summaryId);
                    if (summary == null) {
                        summary = new QuestSummaryDescription();
                        summary.SummaryId = summaryId;
                        WipQuestSummaries.Add(summary);
                    }
                    LocalizationUtils.TryImportTermFromI2wip(term, ref summary.SummaryText);
                }
            }


            // import the chapter translations as well
            foreach (var chapter in Chapters)
            {
                chapter.CopyFromI2();
            }
        }

        // Sweet Accessor Functions
        public string GetInitialChapterId()
        {
            return StartingChapter.Id;
        }

        public string GetIconId()
        {
            return StartingChapter.IconId;
        }
    }
}
