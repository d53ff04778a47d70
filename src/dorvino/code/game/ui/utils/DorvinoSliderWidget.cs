/*
 * Binds a UI Slider to one of four stored settings chosen by SettingType: Start copies the stored
 * value into the slider, and SliderChanged writes a new value back and saves the settings.
 */
using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui.utils
{
    public class DorvinoSliderWidget : MonoBehaviour
    {
        public SettingsType SettingType;
        private UnityEngine.UI.Slider slider;
        // Start is called before the first frame update
        void Start()
        {
            slider = GetComponent<UnityEngine.UI.Slider>();

            // Any other SettingType leaves the slider at its scene value; the checks are separate
            // ifs, but at most one can match.
            if (SettingType == SettingsType.AudioEffects)
                slider.value = DorvinoGame.MetaData.Settings.AudioSfxVolume;
            if (SettingType == SettingsType.AudioMusic)
                slider.value = DorvinoGame.MetaData.Settings.AudioMusicVolume;
            if (SettingType == SettingsType.AudioVoices)
                slider.value = DorvinoGame.MetaData.Settings.AudioDialogueVolume;
            if (SettingType == SettingsType.Vibration)
                slider.value = DorvinoGame.MetaData.Settings.Vibration;
        }

        public void SliderChanged(float value)
        {
            if (SettingType == SettingsType.AudioEffects)
                DorvinoGame.MetaData.Settings.AudioSfxVolume = value;
            if (SettingType == SettingsType.AudioMusic)
                DorvinoGame.MetaData.Settings.AudioMusicVolume = value;
            if (SettingType == SettingsType.AudioVoices)
                DorvinoGame.MetaData.Settings.AudioDialogueVolume = value;
            if (SettingType == SettingsType.Vibration)
                DorvinoGame.MetaData.Settings.Vibration = value;
            // Runs on every call, even when SettingType matches none of the four cases, so each
            // call triggers a save.
            DorvinoGame.MetaData.SaveSettingsData(true);
        }
    }
}
