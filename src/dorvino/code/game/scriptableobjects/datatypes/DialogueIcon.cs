/*
 * Asset that links a dialogue tag string from the Strings.DialogueTags value set to a sprite.
 */
using UnityEngine;

namespace dorvino.code.game.scriptableobjects.datatypes
{
    public class DialogueIcon : ScriptableObject
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+DialogueTags.Values")]
        public string Tag;
        public Sprite Icon;
    }
}
