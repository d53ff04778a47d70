using UnityEngine;

namespace dorvino.code.engine.ui.menus
{
    /// <summary>
    /// What a story selection card shows; the texts are already localized.
    /// </summary>
    public class StoryCardData
    {
        public string StoryId;
        public bool StoryIsAvailable;
        public Sprite StoryThumbnail;
        public string StoryTitle;
        public string StoryDescription;
    }
}
