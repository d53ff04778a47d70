/*
 * Bundles the dialogue UI options (skip, leave, cancel, coin display and a Raltenex flag) into a
 * serializable value. It offers two factory methods: one for ordinary conversations and one for
 * Raltenex conversations, which sets the flag and always turns the coin display off.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using dorvino.code.engine;using dorvino.code.game;using dorvino.code.game.user_data.data;using dorvino.code.game.utils;

[Serializable]
public struct ConversationUISettings
{
    public bool CanSkipConversation;
    public bool CanLeaveConversation;
    public bool CanCancelConversation;
    public bool CoinsAndBodyPartsUI;
    public bool IsRaltenexDialogue;

    /// <summary>
    /// showBodyParts is unused, and IsRaltenexDialogue is always false.
    /// </summary>
    public static ConversationUISettings GetSettings(bool canSkip, bool canLeave, bool canCancel, bool showCoins, bool showBodyParts)
    {
        return new ConversationUISettings
        {
            CanSkipConversation = canSkip,
            CanLeaveConversation = canLeave,
            CanCancelConversation = canCancel,
            CoinsAndBodyPartsUI = showCoins,
            IsRaltenexDialogue = false
        };
    }

    //Helper function to load the raltenex conversation settings
    public static ConversationUISettings GetRaltenexSettings(bool canSkip, bool canCancel)
    {
        // Here canCancel drives both CanLeaveConversation and CanCancelConversation, so a Raltenex
        // dialogue can either be both left and cancelled, or neither; for example
        // GetRaltenexSettings(true, false) gives skip true, leave false, cancel false.
        return new ConversationUISettings
        {
            CanSkipConversation = canSkip,
            CanLeaveConversation = canCancel,
            CanCancelConversation = canCancel,
            CoinsAndBodyPartsUI = false,
            IsRaltenexDialogue = true
        };
    }
}
