/*
 * Keeps personality data that is looked up by Id without regard to case, and returns portraits
 * with a neutral fallback.
 */
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class PersonalityLibrary : ContentTypeLibrary<PersonalityData>
    {
        protected override bool HasId(PersonalityData personality, string id)
        {
            // A null or empty id never matches.
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            // Case-insensitive, so "Angry" matches an Id of "angry".
            return personality.Id.ToLowerInvariant() == id.ToLowerInvariant();
        }


        public Sprite GetSprite(string id)
        {
            // When the id is not found, the "neutral" entry is used; if that is missing too, the
            // result is null.
            PersonalityData personality = GetById(id);
            if (personality == null)
            {
                personality = GetById("neutral"); // a fallback for a case when the requested personality was not defined
            }
            if (personality != null)
            {
                return personality.Portrait;
            }
            return null;
        }
    }
}
