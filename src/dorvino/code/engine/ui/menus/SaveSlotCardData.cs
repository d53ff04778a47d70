using UnityEngine;

namespace dorvino.code.engine.ui.menus
{
    /// <summary>
    /// What a save slot card shows; the texts are already localized.
    /// </summary>
    public class SaveSlotCardData
    {
        public int Index;
        public bool UsedSaveSlot;
        public bool IsActiveGame;
        public Sprite StoryThumbnail;
        public Sprite AvatarThumbnail;
        public string SaveGameSlotText;
        public string StoryText;
        public string TimePlayedText;
        public string LastPlayedText;
    }
}
