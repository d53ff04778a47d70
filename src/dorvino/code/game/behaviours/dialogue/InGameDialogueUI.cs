/*
 * Derives from the Dialogue System's StandardDialogueUI without adding or overriding any members.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue
{
    public class InGameDialogueUI : StandardDialogueUI
    {
    }

}
