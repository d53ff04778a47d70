/*
 * Story map asset: environment and ambush tag settings, scene tag lists, an ordered list of
 * sections, metrics, and display toggles. Each MapSection names its main quest, its secondary
 * quest tags and weighted filler quest tags, a room cap, and critical-path lengths before and
 * after. ToString returns SectionId, so a section shows up by its id in logs and debug views.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.map_generation;

namespace dorvino.code.game.scriptableobjects
{
    [CreateAssetMenu(
      menuName = "Dorvino/Story/Map Data"
    )]
    public class MapData : ScriptableObject
    {
        [System.Serializable]
        public class MapSection
        {
            public string SectionId;
            public TagList MainQuest;
            public List<TagList> SecondaryQuests;
            public List<TagListWeighted> FillerQuests;
            public int MaxRoomsCount;
            public int CriticalPathLengthBefore;
            public int CriticalPathLengthAfter;
            public bool UseOven;
            public bool BranchFromMainQuest;

            public override string ToString()
            {
                return SectionId;
            }
        }

        public TagList EnvironmentTag;
        public bool IgnoreLikhoAmbush;
        public TagList ExtraLikhoTags;
        public bool IgnoreEnvironmentTag;

        public List<TagList> Scenes;

        public List<MapSection> Sections;

        public MapMetrics Metrics;
        public string OverridePresenceId;
        public bool DisableMinimap;
        public bool CoinsAndPartsDisplay = true;
    }
}
