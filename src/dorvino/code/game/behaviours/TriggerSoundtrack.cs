/*
 * Starts soundtrack playback when the required spawn point is activated, or from the editor
 * context menu. An explicit Tag is played as given. Otherwise, if UseRegionTag is set, the first
 * region name found in the current map's environment tags is played, and nothing plays when no
 * region matches. ChangeMusic and ChangeAmbience are passed through to the soundtrack system
 * unchanged.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    [RequireComponent(typeof(SpawnPoint))]
    public class TriggerSoundtrack : DorvinoBehaviour
    {
        #region CONFIG_FIELDS
        [Header("Content")]
        public string Tag;
        public bool UseRegionTag = true;
        public bool ChangeMusic = true;
        public bool ChangeAmbience = true;
#endregion

        private static string[] tagsArray = new string[6];
        /// <summary>
        /// Checked in this order, so a map tagged both swamp and winter plays swamp.
        /// </summary>
        private static string[] regionTags = new string[] 
        { 
            "forest",
            "creepy_forest",
            "swamp",
            "winter",
            "farms",
            "corrupted_forest"
        };

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.SpawnPointActivated:
                    OnSpawnPointActivated(eventArgs);
                    break;
            }
        }

        /// <summary>
        /// Lets the track be played in the editor without activating the spawn point.
        /// </summary>
        [ContextMenu("Trigger Music")]
        public void TestTrigger()
        {
            this.TriggerMusicTrack();
        }

        private void OnSpawnPointActivated(DorvinoEventArgs eventArgs)
        {
            this.TriggerMusicTrack();
        }

        private string CheckRegionTag()
        {
            // Any missing link from game to map data yields null, which skips playback.
            if (DorvinoGame.CurrentGame == null) return null;
            if (DorvinoGame.CurrentGame.MapTransition == null) return null;
            if (DorvinoGame.CurrentGame.MapTransition.CurrentMapData == null) return null;
            
           var mapTags = DorvinoGame.CurrentGame.MapTransition.CurrentMapData.EnvironmentTag; 
            
            for (int i = 0; i < regionTags.Length; i++)
            {
                string tag = regionTags[i];
                if (mapTags.HasTag(tag))
                {
                    return tag;
                }
            }
            return null;
        }

        private void TriggerMusicTrack()
        {
            // Nothing plays without the global instance.
            if (Globals.Instance == null) return;

            // An explicit tag wins even when UseRegionTag is set.
            if (!string.IsNullOrEmpty(this.Tag))
            {
                Globals.Instance.Soundtrack.PlaySoundtrack(this.Tag, this.ChangeMusic, this.ChangeAmbience);
                return;
            }

            if (UseRegionTag)
            {
                var regionTag = CheckRegionTag();
                if (!string.IsNullOrEmpty(regionTag))
                {
                    Globals.Instance.Soundtrack.PlaySoundtrack(regionTag, this.ChangeMusic, this.ChangeAmbience);
                }
            }
        }
    }

}
