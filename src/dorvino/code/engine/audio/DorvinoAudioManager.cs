/*
 * Keeps the FMOD music, SFX and voice bus volumes in line with the player's settings. OnStart
 * looks the buses up once, and each OnUpdate reads DorvinoGame.MetaData.Settings and writes
 * changed values to each bus that was found. Music is lowered while a dialogue or thought is open
 * and can be lowered further by named overrides in a static list. Music glides toward its target,
 * while SFX and voices are set directly.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using dorvino.code.game.user_data.states;
using dorvino.code.game.utils;

namespace dorvino.code.engine.audio
{
    public class DorvinoAudioManager : DorvinoSystem
    {
        private Bus musicBus;
        private Bus sfxBus;
        private Bus voicesBus;
        public static bool IsDialogueOpen { get; set; }
        public static bool IsThoughtOpen { get; set; }
        private float targetMusicVolume;

        private float lastMusicVolume = 0;
        private float lastSfxVolume = 0;
        private float lastVoiceVolume = 0;

        /// <summary>
        /// Callers share this list through the static methods, and the lowest Multiplier among its
        /// entries scales the music.
        /// </summary>
        public static List<BusVolumeOverride> MusicVolumeOverrides;


        public class BusVolumeOverride
        {
            public string Id;
            public float Multiplier;
        }


        /// <summary>
        /// An existing id has its multiplier replaced instead of being added twice, and the default
        /// 0 mutes music while the entry exists.
        /// </summary>
        public static void MusicOverrideAdd(string id, float multiplier = 0f)
        {
            if (MusicVolumeOverrides == null)
            {
                MusicVolumeOverrides = new List<BusVolumeOverride>();
            }

            foreach (var o in MusicVolumeOverrides)
            {
                if (o.Id == id)
                {
                    o.Multiplier = multiplier;
                    return;
                }
            }

            BusVolumeOverride newOverride = new BusVolumeOverride()
            {
                Id = id,
                Multiplier = multiplier
            };

            MusicVolumeOverrides.Add(newOverride);
        }

        public static void MusicOverrideRemove(string id)
        {
            if (MusicVolumeOverrides == null)
            {
                MusicVolumeOverrides = new List<BusVolumeOverride>();
            }

            MusicVolumeOverrides.RemoveAll(x => x.Id == id);
        }


        private void GetBuses()
        {
            
            
            // Each bus has its own try so one missing bus does not stop the others. clearHandle
            // leaves the field invalid, and UpdateVolumes skips it through isValid.
            try
            {
                musicBus = FMODUnity.RuntimeManager.GetBus("bus:/Music");
            }
            catch (FMODUnity.BusNotFoundException e)
            {
                DorvinoDebug.LogError("Audio Bus Not Found! " + e.Path);
                musicBus.clearHandle();
            }
            
            try
            {
                sfxBus = FMODUnity.RuntimeManager.GetBus("bus:/SFX");
            }
            catch (FMODUnity.BusNotFoundException e)
            {
                DorvinoDebug.LogError("Audio Bus Not Found! " + e.Path);
                sfxBus.clearHandle();
            }

            try
            {
                voicesBus = FMODUnity.RuntimeManager.GetBus("bus:/Voices");
            }
            catch (FMODUnity.BusNotFoundException e)
            {
                DorvinoDebug.LogError("Voices Bus Not Found! " + e.Path);
                voicesBus.clearHandle();
            }

            // -1 differs from any non-negative setting, so the next UpdateVolumes writes every bus
            // once.
            lastMusicVolume = -1;
            lastSfxVolume = -1;
            lastVoiceVolume = -1;
        }

        private void UpdateVolumes()
        {
            if (DorvinoGame.CurrentGame == null)
            {
                return;
            }

            Settings settings = DorvinoGame.MetaData.Settings;

            if (musicBus.isValid())
            {
                targetMusicVolume = settings.AudioMusicVolume;

                if (IsDialogueOpen || IsThoughtOpen)
                {
                    // Example: music 1.0 and dialogue 0.8 give min(0.08, 0.2) = 0.08.
                    targetMusicVolume = Mathf.Min(settings.AudioDialogueVolume * 0.1f, settings.AudioMusicVolume * 0.2f);
                }

                float mult = 1f;
                if (MusicVolumeOverrides != null)
                {
                    foreach (var o in MusicVolumeOverrides)
                    {
                        // mult starts at 1, so an override above 1 never raises the volume, and
                        // overrides of 0.5 and 0.2 give 0.2.
                        mult = Mathf.Min(mult, o.Multiplier);
                    }
                }

                targetMusicVolume *= mult;

                if (lastMusicVolume != targetMusicVolume)
                {
                    // Each frame this closes the fraction Time.deltaTime of the remaining gap.
                    // From 0.5 toward 0.08 with deltaTime 0.02 it gives 0.4916. Once within 0.05
                    // it snaps to the target, which ends the writes.
                    lastMusicVolume = Mathf.Lerp(lastMusicVolume, targetMusicVolume, Time.deltaTime);


                    if (Mathf.Abs(lastMusicVolume - targetMusicVolume) < 0.05f)
                    {
                        lastMusicVolume = targetMusicVolume;
                    }

                    musicBus.setVolume(lastMusicVolume);
                }
            }

            if (sfxBus.isValid() && lastSfxVolume != settings.AudioSfxVolume)
            {
                // SFX and voices follow the settings at once and are written only when the value
                // changes.
                sfxBus.setVolume(settings.AudioSfxVolume);
                lastSfxVolume = settings.AudioSfxVolume;
            }

            if (voicesBus.isValid() && lastVoiceVolume != settings.AudioDialogueVolume)
            {
                voicesBus.setVolume(settings.AudioDialogueVolume);
                lastVoiceVolume = settings.AudioDialogueVolume;
            }
        }

        protected override void OnStart()
        {

            GetBuses();
            UpdateVolumes();
            // The reset comes after the first volume pass, so that pass uses whatever the static
            // flag held, and IsThoughtOpen keeps its value.
            IsDialogueOpen = false;
            
        }

        protected override void OnUpdate()
        {
            UpdateVolumes();
        }
        
    }
}
