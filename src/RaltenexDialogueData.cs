using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

/// <summary>
/// What a Raltenex dialogue runs: a plain conversation, or the shared choice conversation on a
/// choice set whose Data payloads tell the callback what each choice leads to.
/// </summary>
public class RaltenexDialogueData
{
    public const string DefaultQuestionId = dorvino.code.game.Strings.DialogueLines.DorvinoDefaultEndQuestion;
    public const string PersonalitySummaryConversation = "Raltenex/PersonalitySummary";

    public RaltenexDialogType DialogueType;
    public string ConversationId;
    public RaltenexDialogueChoiceSet RaltenexChoiceSet;
    public bool canCancel;

    public static RaltenexDialogueData FromConversation(string conversationId)
    {
        return new RaltenexDialogueData
        {
            DialogueType = RaltenexDialogType.Dialogue,
            ConversationId = conversationId,
            RaltenexChoiceSet = new RaltenexDialogueChoiceSet(DefaultQuestionId),
            canCancel = false
        };
    }

    /// <summary>
    /// The conversation that lists the top personality events before a perk is offered.
    /// </summary>
    public static RaltenexDialogueData DoPersonalitySummary()
    {
        return FromConversation(PersonalitySummaryConversation);
    }

    /// <summary>
    /// One choice per chapter; closing without a choice is allowed and picks nothing.
    /// </summary>
    public static RaltenexDialogueData ChapterSelect(string questionId, List<ChapterDefinition> chapters)
    {
        RaltenexDialogueData data = Choice(questionId, true);
        foreach (ChapterDefinition chapter in chapters)
        {
            data.RaltenexChoiceSet.AddChoice(chapter.GetPreviewText(), new ChapterSelectData { GoToChapter = chapter });
        }
        return data;
    }

    /// <summary>
    /// One choice per mod of one of the chapter's mod sets, picked at random among those that
    /// have mods. A chapter without any gives an empty choice set.
    /// </summary>
    public static RaltenexDialogueData ModsSelect(ChapterDefinition chapter)
    {
        List<ChapterModChoiceSet> sets = new List<ChapterModChoiceSet>();
        if (chapter.Mods != null)
        {
            foreach (ChapterModChoiceSet set in chapter.Mods)
            {
                if (set != null && set.Mods != null && set.Mods.Length > 0)
                {
                    sets.Add(set);
                }
            }
        }

        if (sets.Count == 0)
        {
            return Choice(DefaultQuestionId, true);
        }

        ChapterModChoiceSet chosenSet = sets.RandomElement(UnityEngine.Random.Range);
        RaltenexDialogueData data = Choice(chosenSet.DorvinoQuestionId, true);
        foreach (ChapterMod mod in chosenSet.Mods)
        {
            if (mod == null)
            {
                continue;
            }
            data.RaltenexChoiceSet.AddChoice(mod.GetPreviewText(), new ChapterModsChoiceData { SelectedMod = mod, GoToChapter = chapter });
        }
        return data;
    }

    /// <summary>
    /// One choice per death option, in the given order; the player has to pick one.
    /// </summary>
    public static RaltenexDialogueData Death(List<DeathOptionSubtypeData> options, Entity playerEntity)
    {
        RaltenexDialogueData data = Choice(DefaultQuestionId, false);
        foreach (DeathOptionSubtypeData option in options)
        {
            data.RaltenexChoiceSet.AddChoice(option.GetPreviewText(), new DeathChoiceData { Choice = option, PlayerEntity = playerEntity });
        }
        return data;
    }

    /// <summary>
    /// The perks the personality tracker offers now, shown as cards by the charm selection.
    /// </summary>
    public static RaltenexDialogueData PersonalityPerkSelect()
    {
        RaltenexDialogueData data = Choice(DefaultQuestionId, false);
        foreach (PersonalCharmDefinition perk in DorvinoGame.CurrentGame.PersonalityTracker.GetPersonalityPerksList())
        {
            data.RaltenexChoiceSet.AddChoice(perk.GetDisplayName(), new PerkChoiceData { Choice = perk });
        }
        return data;
    }

    private static RaltenexDialogueData Choice(string questionId, bool canCancel)
    {
        return new RaltenexDialogueData
        {
            DialogueType = RaltenexDialogType.Choice,
            ConversationId = null,
            RaltenexChoiceSet = new RaltenexDialogueChoiceSet(string.IsNullOrEmpty(questionId) ? DefaultQuestionId : questionId),
            canCancel = canCancel
        };
    }
}
