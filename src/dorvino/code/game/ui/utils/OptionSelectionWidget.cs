/*
 * Settings selector for one setting type. On Start it reads the saved setting into the active
 * value and colours each option's text enabled or disabled. Next and previous step, wrapping, to a
 * neighbouring option and invoke that option's button click, so they take effect only through the
 * listeners on those buttons. SetOptionValue stores the value, recolours, writes and applies the
 * setting, then saves the settings.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui.utils
{
    public class OptionSelectionWidget : MonoBehaviour
    {
        /// <summary>
        /// Chooses the branch taken in both SetOptionValue and LoadOptionValue.
        /// </summary>
        public SettingsType SettingType;
        public Color EnabledColor;
        public Color DisabledColor;
        /// <summary>
        /// Each entry carries one SettingsValue; options are matched by value, so duplicates
        /// resolve to the first.
        /// </summary>
        public List<OptionSelectionWidgetValue> ListOfOptions;
        private SettingsValue currentActiveValue;

        private void Start()
        {
            LoadOptionValue();
        }

        /// <summary>
        /// Entries without a TextMeshProUGUI component are skipped rather than recoloured.
        /// </summary>
        private void UpdateWidgetSelection()
        {
            for (int i = 0; i < ListOfOptions.Count; i++)
            {
                TextMeshProUGUI textMeshPro = ListOfOptions[i].GetComponent<TextMeshProUGUI>();
                if (textMeshPro != null)
                {
                    textMeshPro.color = ListOfOptions[i].SettingValue == currentActiveValue ? EnabledColor : DisabledColor;
                }
            }
        }


        /// <summary>
        /// Example: with three options and the active one at index 2, the next index wraps to 0.
        /// Each option needs a Button component for the click.
        /// </summary>
        public void NextOption()
        {
            int currOption = GetIndexOfCurrentOption();
            currOption++;
            if (currOption == ListOfOptions.Count)
            {
                currOption = 0;
            }

            ListOfOptions[currOption].gameObject.GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Index 0 wraps to the last option.
        /// </summary>
        public void PreviousOption()
        {
            int currOption = GetIndexOfCurrentOption();
            currOption--;
            if (currOption < 0)
            {
                currOption = ListOfOptions.Count - 1;
            }

            ListOfOptions[currOption].gameObject.GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Returns 0 both for the first option and when no option holds the active value, so with
        /// more than one option Next then moves to index 1.
        /// </summary>
        public int GetIndexOfCurrentOption()
        {
            for (int i = 0; i < ListOfOptions.Count; i++)
            {
                if (ListOfOptions[i].SettingValue == currentActiveValue)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads the value from an option object and applies it as SetOptionValue does.
        /// </summary>
        public void SetOptionValueObject(OptionSelectionWidgetValue newValue)
        {
            SetOptionValue(newValue.SettingValue);
        }
        
        /// <summary>
        /// The widget is recoloured before the setting is written, and settings are saved on every
        /// call, even for a type that changes no setting.
        /// </summary>
        public void SetOptionValue(SettingsValue newValue)
        {
            currentActiveValue = newValue;
            UpdateWidgetSelection();
            
            switch (SettingType)
            {
                case SettingsType.Windowed:
                    // On means windowed, so full screen is set to its opposite: On gives Windowed
                    // true and fullScreen false.
                    DorvinoGame.MetaData.Settings.Windowed = currentActiveValue == SettingsValue.On;
                    Screen.fullScreen = !DorvinoGame.MetaData.Settings.Windowed;
                    break;
                case SettingsType.Details:
                    SetDetailsLevel(currentActiveValue);
                    break;
                case SettingsType.GameBlood:
                    DorvinoGame.MetaData.Settings.IsBloodEnabled = currentActiveValue == SettingsValue.On;
                    break;
                // This type changes no setting field; only the save below runs.
                case SettingsType.GameReligion:
                    break;
                case SettingsType.HideUI:
                    DorvinoGame.MetaData.Settings.IsUIHidden = currentActiveValue == SettingsValue.On;
                    break;
                case SettingsType.HideDialogueAvatars:
                    DorvinoGame.MetaData.Settings.DialogueAvatarsHidden = currentActiveValue == SettingsValue.On;
                    break;
                case SettingsType.AutoAim:
                    SetAutoAimLevel(currentActiveValue);
                    break;
                case SettingsType.GameSpiders:
                    DorvinoGame.MetaData.Settings.SpidersEnabled = currentActiveValue == SettingsValue.On;
                    break;
            }

            DorvinoGame.MetaData.SaveSettingsData(true, false);
        }
        
        /// <summary>
        /// Types without a case here, such as GameReligion, leave the active value as it was, which
        /// is the enum default on first load.
        /// </summary>
        private void LoadOptionValue()
        {
            switch (SettingType)
            {
                case SettingsType.Windowed:
                    currentActiveValue = DorvinoGame.MetaData.Settings.Windowed ? SettingsValue.On : SettingsValue.Off;
                    break;
                case SettingsType.Details:
                    // Stored detail levels 1, 2 and 3 map to Low, Medium and High; any other
                    // number shows as Medium.
                    int value = DorvinoGame.MetaData.Settings.Details;
                    switch (value)
                    {
                        case 1:
                            currentActiveValue = SettingsValue.Low;
                            break;
                        case 2:
                            currentActiveValue = SettingsValue.Medium;
                            break;
                        case 3:
                            currentActiveValue = SettingsValue.High;
                            break;
                        default:
                            currentActiveValue = SettingsValue.Medium;
                            break;
                    }
                    break;
                case SettingsType.AutoAim:
                    // AutoAim is stored from 0, unlike Details: 0, 1 and 2 map to Low, Medium and
                    // High, anything else to Medium.
                    switch (DorvinoGame.MetaData.Settings.AutoAim)
                    {
                        case 0:
                            currentActiveValue = SettingsValue.Low;
                            break;
                        case 1:
                            currentActiveValue = SettingsValue.Medium;
                            break;
                        case 2:
                            currentActiveValue = SettingsValue.High;
                            break;
                        default:
                            currentActiveValue = SettingsValue.Medium;
                            break;
                    }
                    break;
                case SettingsType.GameBlood:
                    currentActiveValue = DorvinoGame.MetaData.Settings.IsBloodEnabled ? SettingsValue.On : SettingsValue.Off;
                    break;
                case SettingsType.HideUI:
                    currentActiveValue = DorvinoGame.MetaData.Settings.IsUIHidden ? SettingsValue.On : SettingsValue.Off;
                    break;
                case SettingsType.HideDialogueAvatars:
                    currentActiveValue = DorvinoGame.MetaData.Settings.DialogueAvatarsHidden ? SettingsValue.On : SettingsValue.Off;
                    break;
                case SettingsType.GameSpiders:
                    currentActiveValue = DorvinoGame.MetaData.Settings.SpidersEnabled ? SettingsValue.On : SettingsValue.Off;
                    break;
            }

            UpdateWidgetSelection();
        }

        /// <summary>
        /// Inverse of the AutoAim load: Low, Medium and High give 0, 1 and 2, and any other value
        /// gives 1.
        /// </summary>
        private void SetAutoAimLevel(SettingsValue value)
        {
            int level = 0;
            switch (value)
            {
                case SettingsValue.Low:
                    level= 0;
                    break;
                case SettingsValue.Medium:
                    level = 1;
                    break;
                case SettingsValue.High:
                    level = 2;
                    break;
                default:
                    level = 1;
                    break;
            }
            DorvinoGame.MetaData.Settings.AutoAim = level;
        }

        /// <summary>
        /// Low, Medium and High give 1, 2 and 3, and any other value keeps 1; the number is both
        /// the Unity quality level index applied now and the stored Details value.
        /// </summary>
        private void SetDetailsLevel(SettingsValue value)
        {
            int qualityLevel = 1;
            switch (value)
            {
                case SettingsValue.Low:
                    qualityLevel = 1;
                    break;
                case SettingsValue.Medium:
                    qualityLevel = 2;
                    break;
                case SettingsValue.High:
                    qualityLevel = 3;
                    break;
            }
            QualitySettings.SetQualityLevel(qualityLevel);
            DorvinoGame.MetaData.Settings.Details = qualityLevel;
        }
    }
}
