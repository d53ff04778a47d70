/*
 * Keeps dialogue icons that are looked up by their Tag rather than by object name.
 */
using dorvino.code.game.scriptableobjects.datatypes;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class DialogueIconsLibrary : ContentTypeLibrary<DialogueIcon>
    {
        /// <summary>
        /// A null entry is skipped rather than matched.
        /// </summary>
        protected override bool HasId(DialogueIcon dialogueIcon, string id)
        {
            if (dialogueIcon == null)
            {
                return false;
            }

            return dialogueIcon.Tag == id;
        }
    }
}
