/*
 * Wraps FMOD Studio event instances in a small struct so game code can create, start, pause, fade
 * and release sounds through one type. AudioRuntimeManager builds the wrapper from an event path
 * and attaches it to a transform. AudioEventInstance forwards each call to the handle it holds.
 */
using FMOD.Studio;
using UnityEngine;

namespace dorvino.code.engine.audio
{
    public class AudioRuntimeManager
    {
        public static AudioEventInstance CreateInstance(string name)
        {
            AudioEventInstance soundEvent = new AudioEventInstance();
            FMOD.Studio.EventInstance eventInstance = FMODUnity.RuntimeManager.CreateInstance(name);
            soundEvent.SetFmodInstance(eventInstance);
            return soundEvent;
        }

        public static void AttachInstanceToGameObject(AudioEventInstance soundEvent, Transform transform)
        {
            FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent.fmodInstance, transform, null);
        }
    }
    
    /// <summary>
    /// Copies of this struct hold the same FMOD handle, so stopping or releasing through one copy
    /// affects all of them. Empty holds no handle and reports isValid false.
    /// </summary>
    public struct AudioEventInstance
    {
        private FMOD.Studio.EventInstance eventInstance;
        
        public static AudioEventInstance Empty => new AudioEventInstance();

        public void SetFmodInstance(FMOD.Studio.EventInstance eventInstance)
        {
            this.eventInstance = eventInstance;
        }

        public FMOD.Studio.EventInstance fmodInstance => eventInstance;

        public bool isValid()
        {
            return eventInstance.isValid();
        }

        public void stop(STOP_MODE stop_mode)
        {
            eventInstance.stop(stop_mode);
        }

        public void release()
        {
            eventInstance.release();
        }

        public void clearHandle()
        {
            eventInstance.clearHandle();
        }

        public bool isStopped()
        {
            PLAYBACK_STATE state = new PLAYBACK_STATE();
            eventInstance.getPlaybackState(out state);
            return state == PLAYBACK_STATE.STOPPED;
        }

        public float getVolume()
        {
            if (!eventInstance.isValid())
            {
                return 0;
            }
            
            float v, finalV;
            // Returns the volume set on the instance rather than the final volume FMOD computes,
            // and 0 for an invalid handle.
            eventInstance.getVolume(out v, out finalV);
            return v;
        }

        public void setVolume(float value)
        {
            if (!eventInstance.isValid())
            {
                return;
            }

            // Only negatives are clamped, so a fade step that goes below 0 lands at 0 while values
            // above 1 pass through.
            if (value < 0f)
            {
                value = 0f;
            }

            eventInstance.setVolume(value);
        }

        public void setPaused(bool paused)
        {
            eventInstance.setPaused(paused);
        }

        public void start()
        {
            eventInstance.start();
        }
    }
}
