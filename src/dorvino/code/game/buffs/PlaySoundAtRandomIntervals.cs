/*
 * Plays a sound on the buff target at randomly spaced times while the buff is active. Each Update
 * adds the elapsed game time for the target to a counter, and once the counter reaches the current
 * gap, the sound plays, the counter resets and a new gap is rolled between MinTimeInterval and
 * MaxTimeInterval.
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

namespace dorvino.code.game.buffs
{
    class PlaySoundAtRandomIntervals : BuffEffect
    {
        [FMODUnity.EventRef]
        public string Sound;
        public float MinTimeInterval = 2.0f;
        public float MaxTimeInterval = 7.0f;

        private float timelapse;
        /// <summary>
        /// Starts at 0, so the first Update after the buff is applied already meets the threshold
        /// and plays the sound at once.
        /// </summary>
        private float timeBetweenSounds; 

        private string UniqueId = "PlaySoundAtRandomIntervals";

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            UniqueId = RuntimeUniqueId;
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch (eventId)
            {
                case BuffEvent.Update:
                    {
                        timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);

                        // For example, with a gap of 3.5 seconds and frames of about 0.5 seconds,
                        // the seventh Update plays the sound. The leftover past the threshold is
                        // dropped when the counter resets to zero.
                        if (timelapse >= timeBetweenSounds)
                        {
                            DorvinoAudioHelper.TryPlaySoundWithID(Sound, buffTarget.transform);
                            timelapse = 0f;
                            // The float overload of Random.Range can return either bound.
                            timeBetweenSounds = Random.Range(MinTimeInterval, MaxTimeInterval);
                        }
                        break;
                    }
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
