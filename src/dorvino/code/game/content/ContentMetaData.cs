/*
 * Component holding a content object's rarity and tags, with tag checks delegated to its TagList.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.content
{
    public class ContentMetaData : MonoBehaviour
    {
        public Rarity Rarity;
        public TagList Tags;

        public bool HasTag(string boss)
        {
            return Tags.HasTag(boss);
        }
    }
}
