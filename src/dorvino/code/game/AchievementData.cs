using UnityEngine;

namespace dorvino.code.game
{
    /// <summary>
    /// One entry of the achievements menu; AchievementName is the achievement's id.
    /// </summary>
    [System.Serializable]
    public class AchievementData
    {
        public string AchievementName;
        public bool Hidden;
        public Texture2D AchievementImage;
    }
}
