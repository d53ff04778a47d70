/*
 * Subtitle asset for a cutscene, holding timed lines plus a localization key and a fallback key.
 * TryGetLocalisedText builds a key from the format below, tries the main key first and then the
 * fallback. ImportFromLocStrings, run from the inspector context menu, fills every existing line
 * whose text is found and spaces those lines evenly in time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    [CreateAssetMenu(
        menuName = "Dorvino/Cutscenes/SubtitleData"
    )]
    public class SubtitleData : ScriptableObject
    {
        /// <summary>
        /// A new instance starts with one empty line running from 0 to 1 second; serialized values
        /// loaded afterwards replace these defaults.
        /// </summary>
        public SubtitleData()
        {
            SetDefault();
        }

        private void SetDefault()
        {
            LocalizationKey = string.Empty;
            LocalizationFallbackKey = string.Empty;
            SubtitleLines = new List<SubtitleLine>
            {
                new SubtitleLine()
                {
                    Index = 0,
                    StartTimeSeconds = 0,
                    FinishTimeSeconds = 1,
                    SubtitleText = string.Empty,
                    Displayed = false
                }
            };
        }

        /// <summary>
        /// For key "intro" and index 7 this gives "subtitles.intro.007"; D3 pads to at least three
        /// digits, while 1234 stays "1234".
        /// </summary>
        public const string LOCALIZED_RESOURCE_NAME = "subtitles.{0}.{1:D3}";

        public string LocalizationKey;
        public string LocalizationFallbackKey;
        public List<SubtitleLine> SubtitleLines;

        public bool TryGetLocalisedText(int currentIndex, out string text)
        {
            string keyToUse = string.Format(LOCALIZED_RESOURCE_NAME, LocalizationKey, currentIndex);
            string localisedText = null;
            if (LocalizedStrings.TryGetString(keyToUse, out localisedText))
            {
                text = localisedText;
                return true;
            }

            // Just in case, set the fallback
            keyToUse = string.Format(LOCALIZED_RESOURCE_NAME, LocalizationFallbackKey, currentIndex);
            if (LocalizedStrings.TryGetString(keyToUse, out localisedText))
            {
                text = localisedText;
                return true;
            }

            // When neither key resolves, the out text is empty and the method returns false.
            text = string.Empty;
            return false;
        }

        [ContextMenu("ImportFromLocStrings")]
        private void ImportFromLocStrings()
        {
            for (int i = 0;i < SubtitleLines.Count; i++ )
            {
                if (TryGetLocalisedText(i, out string text))
                {
                    SubtitleLines[i].SubtitleText = text;
                    SubtitleLines[i].StartTimeSeconds = 1.0f + i * 2.4f;
                    SubtitleLines[i].FinishTimeSeconds = SubtitleLines[i].StartTimeSeconds + 2.2f;
                    SubtitleLines[i].Index = i;
                }
            }
        }
    }

    [Serializable]
    public class SubtitleLine
    {
        public int Index;
        public double StartTimeSeconds;
        public double FinishTimeSeconds;
        [Multiline]
        public string SubtitleText;
        public bool Displayed;
    }
}
