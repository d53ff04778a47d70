/*
 * Moves term values between game code and the I2 Localization tables; only the import method has a
 * body, and it reads a term's English translation from I2.
 */
using UnityEngine;
using dorvino.code.engine;
using I2.Loc;
using PixelCrushers.DialogueSystem;

namespace dorvino.code.game
{
    public class LocalizationUtils
    {
        public static void SaveSources()
        {
        }

        public static void TryExportTermToI2wip(string termId, string termValue)
        {
        }

        public static void TryImportTermFromI2wip(string termId, ref string termValue)
        {
            string newTranslation = LocalizationManager.GetTranslation(termId, true, 0, true, false, null, "English");//import from I2 directly
            // An empty or null result leaves termValue as the caller passed it, so existing text
            // survives a missing term.
            if (!string.IsNullOrEmpty(newTranslation))
            {
                termValue = newTranslation;
                return;
            }
        }
    }
}
