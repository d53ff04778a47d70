/*
 * Holds the current Raltenex choice set and shows it three choices at a time. It writes the
 * question and each slot's text and enabled flag as Dialogue System Lua variables, then asks the
 * Dialogue Manager to refresh its responses. SetChoiceSet and ClearChoices return to the first
 * page, and NextPage and PreviousPage shift by three and redraw. MakeChoice maps a visible slot to
 * a choice and raises OnPlayerSelected. Thumbnails for chapter and mod choices go to the
 * DialogueChoices component in slot order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using PixelCrushers.DialogueSystem;
using dorvino.code.game;

namespace dorvino.code.engine.UI.menus
{
    public class RaltenexConversation : MonoBehaviour
    {
        public dorvino.code.game.behaviours.dialogue.DialogueChoices RaltenexDialogueChoices;

        RaltenexDialogueChoiceSet currentChoiceSet;
        /// <summary>
        /// Index of the first visible choice. It starts at 0 and only moves by three, so it is
        /// always a multiple of three.
        /// </summary>
        int currentChoiceStartIndex;

        public event RaltenexDialogueCallback OnPlayerSelected;

        /// <summary>
        /// Zero-based page number; for example, a start index of 6 gives page 2.
        /// </summary>
        public int CurrentPage { get { return currentChoiceStartIndex / 3; } }
        public int MaxPages
        {
            get
            {
                // A null or empty choice list still counts as one page.
                if (currentChoiceSet.Choices == null)
                {
                    return 1;
                }

                var choiceCount = currentChoiceSet.Choices.Count;
                if (choiceCount == 0)
                {
                    return 1;
                }

                // Rounds the page count up; 7 choices give 1 + 6 / 3 = 3 pages, and 3 choices give
                // 1 + 2 / 3 = 1.
                return 1 + (choiceCount - 1) / 3;
            }
        }

        public RaltenexDialogueChoiceSet GetChoiceSet()
        {
            return currentChoiceSet;
        }

        public void UpdateVisibleChoices()
        {
            var question = LocalizedStrings.GetString(currentChoiceSet.QuestionId);
            // A missing or empty localized question falls back to the default end-question text.
            if (string.IsNullOrEmpty(question))
            {
                question = LocalizedStrings.GetString("quests.main.defaults.endquestion");
            }

            DialogueLua.SetVariable("raltenex_choice_question", question);

            List<Sprite> thumbnails = new List<Sprite>();

            // All three slots are disabled first, so slots past the end of the list stay off; with
            // 7 choices, page 3 enables only slot 0.
            for (int i = 0; i < 3; i++)
            {
                DialogueLua.SetVariable(string.Format("raltenex_choice_{0}_enabled", i), false);
            }

            for (int i = 0; i < 3; i++)
            {
                int choiceIndex = currentChoiceStartIndex + i;
                if (choiceIndex < currentChoiceSet.Choices.Count)
                {
                    var choice = currentChoiceSet.Choices[choiceIndex];

                    DialogueLua.SetVariable(string.Format("raltenex_choice_{0}_text", i), choice.Text);
                    DialogueLua.SetVariable(string.Format("raltenex_choice_{0}_enabled", i), true);

                    Sprite thumbnailSprite = null;

                    // The thumbnail comes from chapter-select data or mod-choice data when the
                    // icon is set, otherwise it stays null.
                    var selectMenu = choice.Data as ChapterSelectData;
                    if (selectMenu != null && selectMenu.GoToChapter.IconThumbnail != null)
                    {
                        thumbnailSprite = selectMenu.GoToChapter.IconThumbnail;
                    }

                    var modMenu = choice.Data as ChapterModsChoiceData;
                    if (modMenu != null && modMenu.SelectedMod.IconThumbnail != null)
                    {
                        thumbnailSprite = modMenu.SelectedMod.IconThumbnail;
                    }

                    // Null thumbnails are still added so list positions match slots, but only
                    // existing choices add entries, so the list can be shorter than three.
                    thumbnails.Add(thumbnailSprite);
                }
            }

            if (RaltenexDialogueChoices)
                RaltenexDialogueChoices.SetThumbnails(thumbnails);

            // Makes the running conversation re-read the variables set above.
            DialogueManager.UpdateResponses();
        }

        public void SetChoiceSet(RaltenexDialogueChoiceSet choiceSet)
        {
            currentChoiceSet = choiceSet;
            currentChoiceStartIndex = 0;
        }

        public void ClearChoices()
        {
            currentChoiceSet = new RaltenexDialogueChoiceSet();
            currentChoiceStartIndex = 0;
        }

        public void NextPage()
        {
            if (currentChoiceSet.Choices == null)
            {
                return;
            }

            // Moves only when another page exists; with 6 choices and start 3, 6 < 6 fails, so the
            // page stays and is just redrawn.
            if (currentChoiceStartIndex + 3 < currentChoiceSet.Choices.Count)
            {
                currentChoiceStartIndex += 3;
            }
            UpdateVisibleChoices();
        }

        public void PreviousPage()
        {
            if (currentChoiceStartIndex - 3 >= 0)
            {
                currentChoiceStartIndex -= 3;
            }
            UpdateVisibleChoices();
        }

        public void MakeChoice(int index)
        {
            // The index is a slot on the current page, offset by the page's start.
            int choiceIndex = currentChoiceStartIndex + index;
            RaltenexDialogueChoice selection;

            // Index 0 and any index at or past the end both fall to the first choice; for example,
            // start 3 and slot 5 give 8, which with 7 choices selects Choices[0].
            if (choiceIndex < currentChoiceSet.Choices.Count && choiceIndex > 0)
            {
                selection = currentChoiceSet.Choices[choiceIndex];
            }
            else
            {
                selection = currentChoiceSet.Choices[0];
            }

            // Thumbnails are cleared before listeners hear the selection.
            if (RaltenexDialogueChoices)
                RaltenexDialogueChoices.SetThumbnails(null);

            if (this.OnPlayerSelected != null)
                this.OnPlayerSelected(new RaltenexDialogueResults() { PlayerSelection = selection }, null);
        }
    }
}
