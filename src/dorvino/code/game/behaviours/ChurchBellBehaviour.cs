/*
 * Reacts to the Hit event posted to its own entity by playing the bell sound on this GameObject
 * and awarding the church bell achievement.
 */
using FMODUnity;
using dorvino.code.engine;
using dorvino.code.game.gameplay;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    public class ChurchBellBehaviour : DorvinoBehaviour {

        [EventRef]
        public string BellSoundSoundID;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);
            // Both actions repeat on every hit, since no flag limits them to the first one.
            if (eventId == DorvinoEvents.Hit) {
                // Play sound
                DorvinoAudioHelper.TryPlaySoundWithID(BellSoundSoundID, this.gameObject, true, true);
                // Award achievements
                DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.church_bell");
            }
        }
    }

}
