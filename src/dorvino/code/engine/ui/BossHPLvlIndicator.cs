using UnityEngine;

namespace dorvino.code.engine.ui
{
    /// <summary>
    /// A marker on a boss health bar at HPRatio of its width, drawn with its own sprite if set.
    /// </summary>
    [System.Serializable]
    public class BossHPLvlIndicator
    {
        public float HPRatio;
        public Sprite HealthLvlIndicatorSprite;
    }
}
