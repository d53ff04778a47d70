/*
 * Wraps I2 Localization lookups for game text. Both lookups take a key, can cap line length for
 * right-to-left languages, then apply per-language post-processing in a fixed order: the Japanese
 * fix, the same fix for Traditional and Simplified Chinese, then the French fix. TryGetString
 * reports a miss with false and hands back the key, while GetString returns the key directly.
 * ChangeLanguage switches I2 and the Dialogue System to the same language code.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using I2.Loc;


namespace dorvino.code.game
{
    public class LocalizedStrings
    {
        /// <summary>
        /// Character limit for right-to-left text when a capped translation is requested and the
        /// caller gives no limit of its own.
        /// </summary>
        public const int RTLSpeechBubbleTextLimit = 15;
        public static bool IsRTL()
        {
            return LocalizationManager.IsRight2Left;
        }

        public static bool HasString(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;

            string localizedTranslation = LocalizationManager.GetTranslation(key);

            return !string.IsNullOrEmpty(localizedTranslation);
        }

        public static bool TryGetString(string key, out string value, bool forceMaxCharLegth = false)
        {
            value = null;

            if (string.IsNullOrEmpty(key))
            {
                DorvinoDebug.LogWarning("String key is null.");
                return false;
            }

            // Stays 0 outside right-to-left languages, and it only reaches I2 when
            // forceMaxCharLegth is true.
            int maxChars = 0;

            if (IsRTL())
                maxChars = RTLSpeechBubbleTextLimit;

            string localTranslation;

            if (forceMaxCharLegth)
                localTranslation = LocalizationManager.GetTranslation(key, true, maxChars);
            else
                localTranslation = LocalizationManager.GetTranslation(key);

            if (LocalizationManager.CurrentLanguageCode == "ja" && localTranslation != null)
            {
                if (!localTranslation.Contains("\u200B"))
                {
                    localTranslation = LocalizationManager.ApplyJAFix(localTranslation);
                }
            }

            // Chinese text gets the same fix as Japanese, but without the zero-width-space check.
            if(localTranslation != null && (LocalizationManager.CurrentLanguageCode == "zh-TW" || LocalizationManager.CurrentLanguageCode == "zh-CN"))
            {
                localTranslation = LocalizationManager.ApplyJAFix(localTranslation);
            }

            if (LocalizationManager.CurrentLanguageCode == "fr")
            {
                localTranslation = LocalizationManager.ApplyFRFix(localTranslation);
            }

            // Null and empty both count as a miss here: the warning is logged, value falls back to
            // the key and false is returned, so callers still have text to show.
            if (string.IsNullOrEmpty(localTranslation))
            {
                DorvinoDebug.LogWarning($"{key} was not found in the language file.");
                value = key;
                return false;
            }

            value = localTranslation;
            return true;
        }

        /// <summary>
        /// Unlike TryGetString, an empty key returns the literal text "null", and a caller-supplied
        /// maxChars overrides the right-to-left default.
        /// </summary>
        public static string GetString(string key, bool forceMaxCharLegth = false, int maxChars = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                DorvinoDebug.LogWarning("String key is null.");
                return "null";
            }

            if (IsRTL() && maxChars == 0)
                maxChars = RTLSpeechBubbleTextLimit;

            string localTranslation;

            if (forceMaxCharLegth)
                localTranslation = LocalizationManager.GetTranslation(key, true, maxChars);
            else
                localTranslation = LocalizationManager.GetTranslation(key);

            if (LocalizationManager.CurrentLanguageCode == "ja" && localTranslation != null)
            {
                if (!localTranslation.Contains("\u200B"))
                {
                    localTranslation = LocalizationManager.ApplyJAFix(localTranslation);
                }
            }

            if (localTranslation != null && (LocalizationManager.CurrentLanguageCode == "zh-TW" || LocalizationManager.CurrentLanguageCode == "zh-CN"))
            {
                localTranslation = LocalizationManager.ApplyJAFix(localTranslation);
            }

            if (LocalizationManager.CurrentLanguageCode == "fr")
            {
                localTranslation = LocalizationManager.ApplyFRFix(localTranslation);
            }

            // Only null counts as a miss here; an empty translation is returned as is, where
            // TryGetString would return the key.
            if (localTranslation == null)
            {
                DorvinoDebug.LogWarning($"{key} was not found in the language file.");
                return key;
            }

            return localTranslation;
        }

        public static void ChangeLanguage(string languageCode)
        {
            // Null or empty codes fall back to English ("en").
            if (string.IsNullOrEmpty(languageCode)){
                languageCode = "en";
            }
                
            string language = LocalizationManager.GetLanguageFromCode(languageCode);

            LocalizationManager.EnableChangingCultureInfo(true);

            LocalizationManager.SetLanguageAndCode(language, languageCode);

            // The Dialogue System gets the same code as I2, keeping conversation text in the
            // language just set.
            PixelCrushers.DialogueSystem.DialogueManager.SetLanguage(languageCode);
        }
    }
}
