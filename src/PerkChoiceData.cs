/*
 * Holds the personal charm definition picked as a perk choice.
 */
using dorvino.code.game.scriptableobjects;

public class PerkChoiceData
{
    public PersonalCharmDefinition Choice;
}
