/*
 * Builds the quest log as a scrollable list of quest rows and keeps the selected row in view.
 * ResetMenu clears navigation, rebuilds the table from the narrative's active quests and leaves
 * auto-scroll off. Rows for unfinished quests are added before finished ones. Each row gets a
 * name, icon, summary, localized state text and select callbacks. Each frame the slider is hidden
 * when the content fits, the view moves toward the navigation controller's current row unless the
 * user has scrolled, the position is clamped and the slider follows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.user_data.data;
using dorvino.code.game.user_data.states;
using dorvino.code.game.utils;

namespace dorvino.code.game
{
    public class QuestMenuManager : TableViewManager
    {        
        [Header("Navigation Controllers")]
        public UINavigationController QuestsNavigationController;

        [Header("Table Cells")]
        public GameObject QuestCell;

        /// <summary>
        /// Multiplied by DorvinoTime.GetElapsedUITime each frame to give the step added to or taken
        /// from the normalized scroll position.
        /// </summary>
        public float AutoScrollSpeed = 0.5f;

        [Header("Deabugging")]
        public bool UsePlaceholderData = true;

        public void ResetMenu()
        {
            currentCell = null;
            QuestsNavigationController.UIElements.Clear();
            InitializeTable();
            PopulateQuestsPanel();
            SliderIsMoved = true;
        }
        private void Update()
        {
            UpdateTableView();            
            ScrollWheelUpdate();
        }

        protected override void UpdateTableView()
        {
            HideSliderIfNotEnoughContent();            
            BringCellInView();
            ContainScroolViewInTableView();
            UpdateSliderPositionDependingOnContentSize();       
        }

        private void AddEntryForQuest(QuestState questState)
        {
            // A quest the current story cannot resolve gets no row.
            var quest = DorvinoGame.Stories.CurrentStory.GetQuest(questState.QuestId);
            if(quest == null)
            {
                return;
            }
            
            var cell = Instantiate(QuestCell);
            var element = cell.GetComponent<UINavigationElementQuest>();
            element.SetTextKey(quest.QuestNameKey);
            element.QuestThumbnail.sprite = quest.Icon;
            // The summary text depends on the state's SummaryId, which the quest resolves to a
            // key.
            var summaryText = quest.GetSummaryStringId(questState.SummaryId);
            element.SetSecondaryTextKey(summaryText);
            // Finished has its own key; InProgress and every other state use the in-progress key.
            element.QuestState.text = LocalizedStrings.GetString(GetStateLocalizationKey(questState.CurrentQuestState));
            element.QuestMenuManager = this;
            element.NavController = QuestsNavigationController;
            element.OnCellSelected += CellSelected;
            element.OnCellDeselected += CellDeselected;
            element.UpdateForFinishedState(questState.CurrentQuestState);

            // worldPositionStays false keeps the row in the table's local layout space.
            element.transform.SetParent(TableRectTransform, false);
            QuestsNavigationController.UIElements.Add(element);
        }

        private void PopulateQuestsPanel()
        {
            foreach (Transform child in TableRectTransform)
            {
                Destroy(child.gameObject);
            }

            var allQuests = DorvinoGame.CurrentGame.Narrative.GetActiveQuests();
            // Without a current story no quest can be resolved, so the table stays empty after the
            // old rows are cleared.
            if (DorvinoGame.Stories.CurrentStory == null)
            {
                return;
            }

            // Show active in-progress quests first
            foreach (var questState in allQuests)
            {
                if (questState.CurrentQuestState == ProgressState.Finished)
                {
                    continue;
                }
                
                AddEntryForQuest(questState);
            }

            // Show finished quests last
            foreach (var questState in allQuests)
            {
                if (questState.CurrentQuestState == ProgressState.Finished)
                {
                    AddEntryForQuest(questState);
                }
            }
        }


        /// <summary>
        /// Treats the row's anchored y as its distance from the table top. Example: table height
        /// 800, row y -100, height 60 gives top 0.125 and bottom 0.2. With a zero top offset the
        /// upper bound is 0, so the upward test never fires.
        /// </summary>
        public void BringCellInView()
        {
            if (QuestsNavigationController.UIElements.Count == 0)
            {
                return;
            }

            if (QuestsNavigationController.GetCurrentElement() && !SliderIsMoved)
            {
                currentCellRectTransform = QuestsNavigationController.GetCurrentElement().GetComponent<RectTransform> ();

                var cellTopClamped = Mathf.Clamp(Mathf.Abs(currentCellRectTransform.anchoredPosition.y)/ TableRectTransform.rect.height, 0, 1);
                var cellBottomClamped = Mathf.Clamp((Mathf.Abs(currentCellRectTransform.anchoredPosition.y) + currentCellRectTransform.rect.height) / TableRectTransform.rect.height, 0, 1);
                var normalizedOffsetUpper = Mathf.Clamp(Mathf.Abs(TableRectTransform.offsetMax.y) / Mathf.Abs(TableRectTransform.rect.height), 0, 1);
                // The lower bound is 1 minus the bottom offset as a fraction. Example: offsetMin.y
                // -200 on height 800 gives 0.75, so a row whose bottom passes 0.75 makes the view
                // scroll down.
                var normalizedOffsetLower = Mathf.Clamp((TableRectTransform.rect.height - Mathf.Abs(TableRectTransform.offsetMin.y)) / Mathf.Abs(TableRectTransform.rect.height), 0, 1);

                if (cellTopClamped < normalizedOffsetUpper)
                {
                    TableScrollRect.verticalNormalizedPosition += AutoScrollSpeed * DorvinoTime.GetElapsedUITime();
                }
                else if (cellBottomClamped > normalizedOffsetLower)
                {
                    TableScrollRect.verticalNormalizedPosition -= AutoScrollSpeed * DorvinoTime.GetElapsedUITime();
                }
            }
        }

        #region Events

        /// <summary>
        /// Selecting a row turns auto-scroll back on after wheel or slider use and gives the wheel
        /// focus.
        /// </summary>
        private void CellSelected(UINavigationElementQuest cell)
        {
            SliderIsMoved = false;
            currentCellRectTransform = cell.GetComponent<RectTransform> ();
            MouseEnter();
        }

        private void CellDeselected (UINavigationElementQuest cell)
        {
            MouseExit();
        }

        #endregion

        private string GetStateLocalizationKey(ProgressState state)
        {
            switch (state)
            {
                case ProgressState.Finished:
                    return "QuestProgress.Finished";
                case ProgressState.InProgress:
                    return "QuestProgress.InProgress";
                default:
                    return "QuestProgress.InProgress";
            }
        }
    }
}
