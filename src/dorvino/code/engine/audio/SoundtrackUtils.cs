/*
 * Plays area music and ambience from FMOD event paths built from a tag, and cross-fades between
 * that music and a combat track. PlaySoundtrack rebuilds a regular and a boss combat instance,
 * held paused, then replaces the music and ambience. PlayCombatMusic and StopCombatMusic fade one
 * side out and the other in. Fades are coroutines that step the volume each frame and pause a
 * track once it reaches 0, which keeps its playback position. musicRoutine and combatRoutine hold
 * the running fade for each side so a new fade can stop the old one first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using dorvino.code.game.utils;

namespace dorvino.code.engine.audio
{
    public class SoundtrackUtils : MonoBehaviour
    {
        private AudioEventInstance currentCombatMusic;
        private AudioEventInstance currentBossCombatMusic;
        private AudioEventInstance activeCombatMusic;

        private AudioEventInstance currentMusic;
        private AudioEventInstance currentAmbience;

        private const string MusicEventFormat = "event:/music/{0}";
        private const string AmbienceEventFormat = "event:/ambience/{0}";
        private const string BossEventId = "event:/music/boss";
        private const string CombatEventId = "event:/music/combat";

        /// <summary>
        /// At 0.3 per unit of DorvinoTime.GetElapsedTime, a fade between 1 and 0 takes about 3.3
        /// units in total.
        /// </summary>
        private const float FadeOutSpeed = 0.3f;
        private const float FadeInSpeed = 0.3f;
                
        Coroutine combatRoutine;
        Coroutine musicRoutine;

        public void PlayCombatMusic(bool isBossFight)
        {
            if (activeCombatMusic.isValid())
            {
                // The previous combat track is paused at once, with no fade, before the choice
                // below.
                activeCombatMusic.setPaused(true);
            }
            activeCombatMusic = isBossFight ? currentBossCombatMusic : currentCombatMusic;
            // Stopping both routines keeps an earlier fade from writing the same instance's volume
            // alongside the new one.
            if (combatRoutine != null)
            {
                StopCoroutine(combatRoutine);
            }

            if (musicRoutine != null)
            {
                StopCoroutine(musicRoutine);
            }

            musicRoutine = StartCoroutine(FadeOut(currentMusic));
            combatRoutine = StartCoroutine(FadeIn(activeCombatMusic));
        }
        
        public void StopCombatMusic()
        {
            if (combatRoutine != null)
            {
                StopCoroutine(combatRoutine);
            }

            if (musicRoutine != null)
            {
                StopCoroutine(musicRoutine);
            }
            combatRoutine = StartCoroutine(FadeOut(activeCombatMusic));
            musicRoutine = StartCoroutine(FadeIn(currentMusic));
        }

        void InitCombatMusic()
        {
            if (currentCombatMusic.isValid())
            {
                currentCombatMusic.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                currentCombatMusic.release();
            }

			currentCombatMusic = DorvinoAudioHelper.TryPlaySoundWithID(CombatEventId);
			// The combat track is held paused so FadeIn can later unpause it.
			currentCombatMusic.setPaused(true);

            
            if (currentBossCombatMusic.isValid())
            {
                currentBossCombatMusic.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                currentBossCombatMusic.release();
            }

			currentBossCombatMusic = DorvinoAudioHelper.TryPlaySoundWithID(BossEventId);
			currentBossCombatMusic.setPaused(true);
        }

        public void PlaySoundtrack(string tag, bool playMusic, bool playAmbience)
        {
            // Both combat instances are rebuilt on every call, and the old ones stop immediately.
            InitCombatMusic();

            if (playMusic)
            {
                StopMusic();
                PlayMusic(tag);
            }

            if (playAmbience)
            {
                PlayAmbient(tag);
            }
        }

        private void PlayAmbient (string tag)
        {
            if (currentAmbience.isValid())
            {
                currentAmbience.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                currentAmbience.release();
            }

            // Example: the tag forest gives event:/ambience/forest.
            var ambientId = string.Format(AmbienceEventFormat, tag);

			currentAmbience = DorvinoAudioHelper.TryPlaySoundWithID(ambientId);
			// Ambience starts without a fade, at whatever volume the instance has.
			currentAmbience.start();
        }

        private void StopMusic()
        {
            if (currentMusic.isValid())
            {
                // ALLOWFADEOUT then release: the instance is freed once it has faded, and the old
                // handle is overwritten in PlayMusic right after.
                currentMusic.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                currentMusic.release();
            }
        }

        private void PlayMusic(string tag)
        {
            var musicId = string.Format(MusicEventFormat, tag);

			currentMusic = DorvinoAudioHelper.TryPlaySoundWithID(musicId);
			currentMusic.start();
            // FadeIn runs up to its first yield inside StartCoroutine and sets volume 0 there, so
            // the new music ramps up from silence.
            musicRoutine = StartCoroutine(FadeIn(currentMusic));
        }

        public void StopAmbient()
        {
            if (currentAmbience.isValid())
            {
                currentAmbience.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                currentAmbience.release();
            }

        }

        public void PauseMusic()
        {
            if (currentMusic.isValid())
            {
                if (musicRoutine != null)
                {
                    StopCoroutine(musicRoutine);
                }
                // PauseMusic and ResumeMusic share musicRoutine with the combat fades, so either
                // call cancels a music fade started by the combat methods.
                musicRoutine = StartCoroutine(FadeOut(currentMusic));
            }
        }

        public void ResumeMusic()
        {
            if (currentMusic.isValid())
            {
                if (musicRoutine != null)
                {
                    StopCoroutine(musicRoutine);
                }
                musicRoutine = StartCoroutine(FadeIn(currentMusic));
            }
        }

        private IEnumerator FadeOut(AudioEventInstance sound)
        {
            if (!sound.isValid())
            {
                yield break;
            }

            // The fade starts from the instance's current volume. If that is already 0, the loop
            // is skipped and the track is only paused.
            float volume = sound.getVolume();
            while (volume > 0f)
            {
                volume -= DorvinoTime.GetElapsedTime() * FadeOutSpeed;

                // Validity is checked each frame because the instance can be released during the
                // fade, for example by InitCombatMusic.
                if (sound.isValid())
                {
                    sound.setVolume(volume);
                }

                yield return null;
            }
            // Pausing rather than stopping keeps the playback position for a later FadeIn.
            sound.setPaused(true);
        }
        

        private IEnumerator FadeIn(AudioEventInstance sound)
        {
            if (!sound.isValid())
            {
                yield break;
            }

            // FadeIn always restarts from 0, so one that interrupts a half-finished FadeOut drops
            // to silence first. Its last step can set a value a little above 1, such as 0.99 +
            // 0.03 = 1.02.
            sound.setPaused(false);
            sound.setVolume(0f);
            float volume = 0f;
            while (volume < 1f)
            {
                volume += DorvinoTime.GetElapsedTime() * FadeOutSpeed;

                if (sound.isValid())
                {
                    sound.setVolume(volume);
                }

                yield return null;
            }
        }
    }
    
}
