/*
 * Serializable description of an input prompt: display name, UI interaction action string,
 * controller type, usage, and normal and highlighted sprites.
 */
using System;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects.datatypes
{
    [Serializable]
    public class PromptAsset
    {
        public string DisplayName;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+UIInteractionsSet.Values")]
        public string Action;
        public SupportedController Type;
        public PromptUsage Usage;
        public Sprite Sprite;
        public Sprite SpriteHighlighted;
    }
}
