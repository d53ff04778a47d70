/*
 * Plays a music track for as long as the buff lasts and marks it as a music override under the
 * buff's runtime id. OnApply starts the track and adds the override, and OnRemoved stops the track
 * with a fade-out and removes the override, so the two calls must stay paired under the same
 * RuntimeUniqueId.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;
using UnityEngine.Events;
using static dorvino.code.game.Strings;
using Rewired;
using dorvino.code.engine.audio;

namespace dorvino.code.game.buffs
{
    class PlayTrackWhileOn : BuffEffect
    {
        [FMODUnity.EventRef]
        public string PowerUpMusicID;
        private AudioEventInstance myTrackInstance;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            // The instance returned here is kept so that OnRemoved can stop this same playback.
            myTrackInstance = DorvinoAudioHelper.TryPlaySoundWithID(PowerUpMusicID);
            myTrackInstance.start();
            DorvinoAudioManager.MusicOverrideAdd(RuntimeUniqueId);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            // The handle is stopped only if it still refers to a live instance. The override is
            // removed either way.
            if (myTrackInstance.isValid())
            {
                myTrackInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
            DorvinoAudioManager.MusicOverrideRemove(RuntimeUniqueId);

            base.OnRemoved(buffTarget);
        }
    }
}
