/*
 * Drives a hen. At start its skeleton animation is advanced by a random 0 to 1.5 seconds, which
 * offsets its phase. When the player enters its trigger while the hen is alive and has the
 * enchanted corn or golden egg talisman equipped, a sound plays and replaces any sound still
 * playing. On Destroyed the hen is marked dead and its sound stopped. chickenFlag is then set to
 * killed in the world flags, and the chicken-killer achievement is counted when
 * PartOfChickenKillerAchievement is set.
 */
using UnityEngine.Events;

namespace dorvino.code.game.behaviours
{
    using engine;
    using engine.audio;
    using Spine.Unity;
    using UnityEngine;
    using utils;

    [RequireComponent(typeof(AnimationPlayback))]
    public class Hen : DorvinoBehaviour
    {
        [FMODUnity.EventRef] public string CornTalismanActivatedSound;

        private AudioEventInstance currentActiveSound;
        public string chickenFlag;

        /// <summary>
        /// Set by Destroyed; after that the talisman sound no longer plays on trigger entry.
        /// </summary>
        bool isDead = false;
        public bool PartOfChickenKillerAchievement = true;

        public override void GetReferences()
        {
            base.GetReferences();
        
            var anim = GetComponent<SkeletonAnimation>();
            anim.Update( Random.Range( 0.0f, 1.5f ) );
        }


        private void OnTriggerEnter2D( Collider2D collision )
        {
            // when the player gets close to the hen
            if (this.isDead || collision.gameObject.tag != "Player")
                return;

            foreach( var talismanID in DorvinoGame.CurrentGame.Player.Inventory.EquippedTalismans )
            {
                if (talismanID == "talisman_enchanted_corn" || talismanID == "objective_golden_egg" )
                {
                    // play the special sound
                    StopSound(currentActiveSound);
                    currentActiveSound = DorvinoAudioHelper.TryPlaySoundWithID(CornTalismanActivatedSound, gameObject, false, false);
                    // The break plays one sound per entry even when both talismans are equipped.
                    break;
                }
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.Destroyed)
            {
                isDead = true;
                // stop chicken sound
                StopSound(currentActiveSound);
                // set the flag
                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag( chickenFlag, "killed" );

                // award achievement
                if( PartOfChickenKillerAchievement ) 
                    DorvinoGame.CurrentGame.Achievements.KillChicken();
            }
        }

        public override void OnDestroy()
        {
            StopSound(currentActiveSound);
            base.OnDestroy();
        }

        /// <summary>
        /// Stops immediately, releases and clears the handle only when the instance is valid, so
        /// calling this with no sound started, or twice, does nothing.
        /// </summary>
        private void StopSound(AudioEventInstance savedEvent)
        {
            if (savedEvent.isValid())
            {
                savedEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                savedEvent.release();
                savedEvent.clearHandle();
            }
        }
    }
}
