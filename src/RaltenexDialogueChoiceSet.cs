/*
 * Groups a question id with dialogue choices, each pairing display text with an arbitrary data
 * payload; AddChoice creates the list when it is null, as in a default-constructed set.
 */
using System.Collections.Generic;

public struct RaltenexDialogueChoiceSet
{
    public string QuestionId;
    public List<RaltenexDialogueChoice> Choices;

    public RaltenexDialogueChoiceSet(string question)
    {
        QuestionId = question;
        Choices = new List<RaltenexDialogueChoice>();
    }

    public void AddChoice(string Text, object Data)
    {
        if (Choices == null)
        {
            Choices = new List<RaltenexDialogueChoice>();
        }
        Choices.Add(new RaltenexDialogueChoice()
        {
            Text = Text,
            Data = Data,
        });
    }   
}
