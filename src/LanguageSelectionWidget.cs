/*
 * Arrow selector for the game language. On its first Update it fills the options from the
 * localization library's language list and selects the saved language, falling back to English
 * when the saved one is not listed. Picking an entry stores the matching code in settings,
 * switches the localized strings and saves the settings. For right-to-left languages the shown
 * label is reshaped after each change.
 */
using dorvino.code.engine;
using dorvino.code.game;
using dorvino.code.game.utils;

using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelectionWidget : SelectionWithArrowsWidget
{
    private List<string> languageNames;

    private void Update() {
        // languageNames is null only before the first build, so the options are filled once rather
        // than every frame.
        if (languageNames == null) {
            languageNames = LocalizationManager.GetAllLanguages(true);
            OptionsStrings.Clear();
            foreach (var language in languageNames){
                OptionsStrings.Add(language);
            }
            
            //current language in system
            var currentLanguage = LocalizationManager.GetLanguageFromCode(DorvinoGame.MetaData.Settings.LanguageCode);
            var curentIndex = OptionsStrings.IndexOf(currentLanguage);

            // A saved code with no match in the list (IndexOf gives -1) switches the setting and
            // the active language to English and shows the first option; nothing is saved to disk
            // here.
            if (curentIndex == -1) {
                curentIndex = 0;
                DorvinoGame.MetaData.Settings.LanguageCode = "en";

                LocalizedStrings.ChangeLanguage("en");
            }

            CurrentSelectionText.text = OptionsStrings[curentIndex];
            CurrentIndex = curentIndex;

            FixForArabic();
        }
    }

    public override void HandleSelection()
    {
        string languageShowedPlayer = CurrentSelectionText.text;
        // The code is looked up from the displayed name; a name with no code falls back to
        // English.
        string languageCode = I2.Loc.LocalizationManager.GetLanguageCode(languageShowedPlayer);

        if (string.IsNullOrEmpty(languageCode)) {
            languageCode = "en";
        }

        DorvinoGame.MetaData.Settings.LanguageCode = languageCode;

        LocalizedStrings.ChangeLanguage(languageCode);

        DorvinoGame.MetaData.SaveSettingsData(true);

        FixForArabic();
    }

    /// <summary>
    /// Reshapes the shown label in place when the active language is right-to-left, so it renders
    /// in reading order.
    /// </summary>
    private void FixForArabic() {
        if (LocalizedStrings.IsRTL()){
            CurrentSelectionText.text = LocalizationManager.ApplyRTLfix(CurrentSelectionText.text);
        }
    }
}
