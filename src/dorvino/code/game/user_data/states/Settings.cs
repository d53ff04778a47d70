/*
 * Exposes the fields of one SettingsData through properties that read and write it directly, plus
 * a GameDetails value derived from the numeric detail level. Nothing here writes to disk. Changes
 * persist only when that same SettingsData instance is stored, for example by
 * DorvinoData.SaveSettingsData, which saves the object held in its Settings field.
 */
using dorvino.code.game.user_data.data;

namespace dorvino.code.game.user_data.states
{
    public class Settings
    {
        private SettingsData data;

        public Settings(SettingsData data)
        {
            // The wrapper keeps this instance for its lifetime. If the owner later replaces its
            // SettingsData, as DorvinoData does after loading or resetting, this wrapper still
            // points at the old one.
            this.data = data;
        }

        #region Wrappers
        /// <summary>
        /// None of the setters checks ranges; volumes, vibration and modes are stored exactly as
        /// given.
        /// </summary>
        public int AutoAim
        {
            get { return this.data.AutoAimMode; }
            set { this.data.AutoAimMode = value; }
        }

        public bool IsUIHidden
        {
            get { return this.data.IsUIHidden; }
            set { this.data.IsUIHidden = value; }
        }

        public bool DialogueAvatarsHidden
        {
            get { return this.data.DialogueAvatarsHidden; }
            set { this.data.DialogueAvatarsHidden = value; }
        }

        public float Vibration
        {
            get { return this.data.Vibration; }
            set { this.data.Vibration = value; }
        }


        public bool Windowed
        {
            get { return this.data.Windowed; }
            set { this.data.Windowed = value; }
        }

        public int Details
        {
            get { return this.data.Details; }
            set { this.data.Details = value; }
        }

        public float AudioSfxVolume
        {
            get { return this.data.AudioSfxVolume; }
            set { this.data.AudioSfxVolume = value; }
        }

        public float AudioMusicVolume
        {
            get { return this.data.AudioMusicVolume; }
            set { this.data.AudioMusicVolume = value; }
        }

        public float AudioDialogueVolume
        {
            get { return this.data.AudioDialogueVolume; }
            set { this.data.AudioDialogueVolume = value; }
        }

        /// <summary>
        /// Reads and writes SettingsData.LanguageName.
        /// </summary>
        public string LanguageCode
        {
            get { return this.data.LanguageName; }
            set { this.data.LanguageName = value; }
        }

        public bool ShowLocHelpers
        {
            get { return this.data.ShowLocHelpers; }
            set { this.data.ShowLocHelpers = value; }
        }

        public bool UseCloseUpCamera
        {
            // Reads and writes SettingsData.CloseUpCameraMode.
            get { return this.data.CloseUpCameraMode; }
            set { this.data.CloseUpCameraMode = value; }
        }

        public bool HasBoughtDLCLeshy
        {
            get { return this.data.HasBoughtDLCLeshy; }
            set { this.data.HasBoughtDLCLeshy = value; }
        }

        public bool HasBoughtDLCOnionKingdom
        {
            get { return this.data.HasBoughtDLCOnionKingdom; }
            set { this.data.HasBoughtDLCOnionKingdom = value; }
        }

        public bool IsBloodEnabled
        {
            get { return this.data.BloodEnabled; }
            set { this.data.BloodEnabled = value; }
        }

        public bool SpidersEnabled
        {
            get { return this.data.SpidersEnabled; }
            set { this.data.SpidersEnabled = value; }
        }

        /// <summary>
        /// Sets the DemoMode flag that DorvinoData.SetCurrentGameData checks when choosing the
        /// active save data.
        /// </summary>
        public bool IsDemoMode
        {
            get { return this.data.DemoMode; }
            set { this.data.DemoMode = value;  }
        }

        /// <summary>
        /// Read-only here; no setter is provided.
        /// </summary>
        public float DemoModeIdleSecondsToVideo
        {
            get { return this.data.DemoModeIdleSecondsToVideo; }
        }

        public SettingsData.GameDetailsSettings GameDetails
        {
            get
            {
                // Details 1, 2 and 3 map to Detail1 through Detail3; any other value, such as 0,
                // -1 or 4, yields PlatformDefault.
                switch (this.data.Details)
                {
                    case 1:
                        return SettingsData.GameDetailsSettings.Detail1;
                    case 2:
                        return SettingsData.GameDetailsSettings.Detail2;
                    case 3:
                        return SettingsData.GameDetailsSettings.Detail3;
                    default:
                        return SettingsData.GameDetailsSettings.PlatformDefault;
                }
            }
        }
        #endregion
    }
}
