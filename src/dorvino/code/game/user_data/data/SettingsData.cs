using System;
using I2.Loc;
using UnityEngine.UI;
using dorvino.code.game.gameplay;
using dorvino.code.game.utils;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class SettingsData
    {
        public float Vibration;
        public bool Windowed;
        public int Details;

        // Toggable in game options
        public float AudioSfxVolume;
        public float AudioMusicVolume;
        public float AudioDialogueVolume;
        public string LanguageName;
        public bool BloodEnabled;
        public bool DialogueAvatarsHidden;
        public bool IsUIHidden;
        public int AutoAimMode;
        public bool SpidersEnabled;
        public bool DemoMode;
        public float DemoModeIdleSecondsToVideo;
        public bool ShowLocHelpers;
      
        //Leshy
        public bool CloseUpCameraMode;
        public bool HasBoughtDLCLeshy;
        
        //Onion
        public bool HasBoughtDLCOnionKingdom;

        public SettingsData()
        {
            SetDefaults();
        }

        public void SetDefaultLanguageName()
        {
            var dorvinoDeviceLang = LocalizationManager.GetCurrentDeviceLanguage(false);
            var ispLanguage = LocalizationManager.GetSupportedLanguage(dorvinoDeviceLang, true);

            if (!string.IsNullOrEmpty(ispLanguage))
            {
                LanguageName = LocalizationManager.GetLanguageCode(ispLanguage);
            }
            else
            {
                LanguageName = "en";
            }            
        }

        private void SetDefaults()
        {
            AudioSfxVolume = 0.3f;
            AudioMusicVolume = 0.5f;
            AudioDialogueVolume = 0.8f;
            Details = 3;
            Vibration = 1;
            Windowed = false;
            LanguageName = "en";
            BloodEnabled = true;
            DemoMode = false;
            DemoModeIdleSecondsToVideo = 60f;
            ShowLocHelpers = false;
            DialogueAvatarsHidden = false;
            IsUIHidden = false;
            AutoAimMode = 1;
            CloseUpCameraMode = false;
            HasBoughtDLCLeshy = false;
            SpidersEnabled = true;
        }

        [Serializable]
        public struct GameDetailsSettings
        {
            public float GroundDecorationsTrimRate;
            public float FoliageDecorationsTrimRate;
            public float DecorationAnimationsTrimRate;

            public static GameDetailsSettings PlatformDefault
            {
                get
                {
                    #if PLATFORM_IOS
        				return PlatformIOS;
        #elif PLATFORM_SWITCH
                        return PlatformSwitch;        
                        #else
        				return Detail3;
                    #endif
                }
            }

            public static GameDetailsSettings Detail3
            {
                get => new GameDetailsSettings
                {
                    GroundDecorationsTrimRate = 0.0f,
                    FoliageDecorationsTrimRate = 0.00f,
                    DecorationAnimationsTrimRate = 0.0f
                };
            }

            public static GameDetailsSettings Detail2
            {
                get => new GameDetailsSettings
                {
                    GroundDecorationsTrimRate = 0.4f,
                    FoliageDecorationsTrimRate = 0.25f,
                    DecorationAnimationsTrimRate = 0.3f
                };
            }

            public static GameDetailsSettings Detail1
            {
                get => new GameDetailsSettings
                {
                    GroundDecorationsTrimRate = 0.7f,
                    FoliageDecorationsTrimRate = 0.5f,
                    DecorationAnimationsTrimRate = 0.75f
                };
            }

            public static GameDetailsSettings PlatformIOS
            {
                get => new GameDetailsSettings
                {
                    GroundDecorationsTrimRate = 0.7f,
                    FoliageDecorationsTrimRate = 0.6f,
                    DecorationAnimationsTrimRate = 0.75f
                };
            }

            public static GameDetailsSettings PlatformSwitch
            {
                get => new GameDetailsSettings
                {
                    GroundDecorationsTrimRate = 0.7f,
                    FoliageDecorationsTrimRate = 0.55f,
                    DecorationAnimationsTrimRate = 0.5f
                };
            }
        }
    }
}
