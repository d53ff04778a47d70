/*
 * Personality asset holding a portrait and notification visuals. Id returns the serialized id
 * field, while the display name and title are looked up from the asset name plus ".name" and
 * ".title", so the two identifiers can differ.
 */
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    public class PersonalityData : ScriptableObject
    {
        public string id;

        public Sprite Portrait;
        public Sprite NotificationIcon;
        public Color NotificationColor;

        public bool IsHidden;
        public string Id
        {
            get { return id;  }
        }

        public string GetDisplayName()
        {
            return LocalizedStrings.GetString(name + ".name");
        }

        public string GetTitle()
        {
            return LocalizedStrings.GetString(name + ".title");
        }
    }
}
