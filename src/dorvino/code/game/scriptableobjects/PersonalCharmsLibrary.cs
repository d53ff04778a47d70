/*
 * Lists personal charm definitions and filters them by tag.
 */
using System.Collections.Generic;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class PersonalCharmsLibrary : ContentTypeLibrary<PersonalCharmDefinition>
    {
        public IEnumerable<PersonalCharmDefinition> GetCharmsWithTag(string tag)
        {
            // FindAll builds a new list right away, so later changes to Items do not affect the
            // result; null entries are skipped.
            return Items.FindAll(x => x != null && x.Tags.HasTag(tag));
        }
    }
}
