/*
 * Describes the options offered when a chapter starts. A choice set asset groups ChapterMod
 * options under one question id, and each option can bring extra world charms, a camera LUT,
 * weather, tags and override map data. ChapterTransitionData pairs a description with a linked
 * chapter.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.user_data.data;
using dorvino.code.game.scriptableobjects;

namespace dorvino.code.game.scriptable_objects.narrative
{
    [System.Serializable]
    public class ChapterTransitionData
    {
        public string Description;
        public ChapterDefinition ChapterLink;
    }

    [System.Serializable]
    public class ChapterMod
    {
        // Exiting Start choice
        public string OptionId;

        public Sprite IconThumbnail;

        // List overrides
        // Combine with the chapter ones
        public List<WorldCharmDefinition> WorldCharms;

        public Texture CameraLUT;
        
        public WeatherConditions Weather;
        
        public TagList AdditionalTags;
        
        public MapData OverrideMapData;
        
        public string GetPreviewText()
        {
            // The option's text keys are OptionId plus ".text" and ".text_more", joined the same
            // way as the chapter preview.
            string mod_state = LocalizedStrings.GetString(OptionId + ".text", true, 10);
            string mod_nextAction = LocalizedStrings.GetString(OptionId + ".text_more", true, 10);

            return $"{mod_state} ↕\n{mod_nextAction}";
        }
    }

    [CreateAssetMenu(menuName = "Dorvino/Story/Chapter Choice Set")]
    public class ChapterModChoiceSet : ScriptableObject
    {
        public string DorvinoQuestionId;

        public ChapterMod[] Mods;

        public string Id => name;
    }
}
