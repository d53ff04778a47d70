/*
 * Builds the profile screen: a scrollable list of charm rows, the player's Body, Mind and Fate
 * values, personality reputation cards, and a title taken from the dominant personality. ResetMenu
 * clears navigation, creates a new cell list, rebuilds the charm rows, refreshes the personalities
 * and title, and leaves auto-scroll off. Stats are filled only when a player controller is passed
 * in. Each frame the slider is hidden when the content fits, the view moves toward the navigation
 * controller's current row unless the user has scrolled, the position is clamped and the slider
 * follows. Selecting a charm row turns auto-scroll back on and gives the wheel focus.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.ui;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game
{
    public class ProfileMenuManager : TableViewManager
    {
        public TextMeshProUGUI TitleText;
        
        [Header("Navigation Controllers")]
        public UINavigationController CharmsNavigationController;

        [Header("Table Cells")]
        public GameObject CharmTableCell;

        [Header("Attributes")]
        public CharacterScreenAttributeCard MindAttributeCard;
        public CharacterScreenAttributeCard BodyAttributeCard;
        public CharacterScreenAttributeCard FateAttributeCard;

        [Header("Personalities")]
        public CharacterScreenAttributeCard MainPersonalityCard;
        public CharacterScreenAttributeCard[] PersonalityCards;

        private const string UniqueName = "character_manager";
        
        public float AutoScrollSpeed = 3; 
        public float ScrollSpeed = 1;
        public bool UsePlaceholderData = true;
        
        /// <summary>
        /// UIElements must be cleared before PopulateCharmsTable, because AddCharmToTable appends
        /// to it. Without the clear, references to the destroyed rows would stay in navigation.
        /// </summary>
        public void ResetMenu(PlayerController playerController = null)
        {
            CharmsNavigationController.UIElements.Clear();
            currentCell = null;
            InitializeTable();
            PopulateCharmsTable();
            UpdateZaldezoPersonalities();
            UpdateZaldezoTitle();
            // Auto-scroll stays off until a row is selected, so opening the menu does not move the
            // list.
            SliderIsMoved = true;

            if (playerController)
            {
                SetupPlayerStats(playerController);
            }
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

        public void SetupPlayerStats(PlayerController playerController)
        {
            var stats = playerController.GetComponent<CharacterStats>();
            // The "0.#" format shows at most one decimal: 12.46 shows as 12.5 and 7.0 as 7.
            BodyAttributeCard.AttributeValue.text = stats[Stat.Body].ToString("0.#");
            MindAttributeCard.AttributeValue.text = stats[Stat.Mind].ToString("0.#");
            FateAttributeCard.AttributeValue.text = stats[Stat.Fate].ToString("0.#");
        }
        
        private void PopulateCharmsTable()
        {
            // Unity defers Destroy to the end of the frame, so the old children still exist while
            // the new rows are added.
            foreach (Transform child in TableRectTransform)
            {
                Destroy(child.gameObject);
            }

            cellList.Clear();
            // Owned personal charms come first, in the order GetPersonalCharmIds returns them. The
            // map transition queue's entries follow and are passed straight to AddCharmToTable
            // without a library lookup.
            foreach(var charmId in DorvinoGame.CurrentGame.Player.Charms.GetPersonalCharmIds())
            {
                var charm = Globals.Content.PersonalCharms.GetById(charmId);
                AddCharmToTable(charm);
            }

            foreach (var charmId in DorvinoGame.CurrentGame.MapTransition.CharmsQueue)
            {
                AddCharmToTable(charmId);
            }

            // Ensure that the layouts are updated at this point or we will have glitches further down in the code
            LayoutRebuilder.MarkLayoutForRebuild(TableRectTransform);
        }
        
        /// <summary>
        /// Adds a row for a charm to the table view
        /// </summary>
        /// <param name="charm"></param>
        private void AddCharmToTable(CharmDefinition charm)
        {
            // Null covers ids the library could not resolve. Hidden charms are skipped as well, so
            // neither gets a row or a navigation entry.
            if (charm == null)
            {
                return;
            }

            if (charm.HideInUI)
            {
                return;
            }

            // Created without a parent, then attached to the table with worldPositionStays false
            // so it takes the table's local layout.
            var cell = Instantiate(CharmTableCell);
            var element = cell.GetComponent<UINavigationElementCharm>();
            element.CharmThumbnail.sprite = charm.Icon;
            element.SetTextKey(charm.GetDisplayNameTerm());
            element.SetSecondaryTextKey(charm.GetDescriptionTerm());

            element.OnCellSelected += CellSelected;
            element.OnCellDeselected += CellDeselected;
            element.NavController = CharmsNavigationController;
            
            element.transform.SetParent(TableRectTransform, false);
            element.LayoutGroupRect = TableRectTransform;
            // Appended in the same order as the rows are parented to the table.
            CharmsNavigationController.UIElements.Add(element);
        }

        /// <summary>
        /// Null data leaves the card unchanged, including whether it is active.
        /// </summary>
        private void SetupRepCard(CharacterScreenAttributeCard card, PersonalityData reputation, int value)
        {
            if (reputation == null)
            {
                return;
            }
            
            card.gameObject.SetActive(true);
            card.Avatar.sprite = reputation.Portrait;
            card.TextValue.text = reputation.GetDisplayName();
            card.AttributeValue.text = value.ToString();
        }

        /// <summary>
        /// The list of cards is dynamically sorted depending on the value of the reputation (the order of the cards is fixed but the reputation card display order can change)
        /// </summary>
        private void UpdateZaldezoPersonalities()
        {
            // Setup main personality card (right column)
            var mainReputation = DorvinoGame.CurrentGame.Player.Reputation.GetDominantPersonalityData();

            // Setup the other 4 personalities
            var sortedReputations = DorvinoGame.CurrentGame.Player.Reputation.GetSortedReputations(true).ToList();
            // The main card starts hidden and is shown only when the top sorted reputation is the
            // dominant personality.
            MainPersonalityCard.gameObject.SetActive(false);
            for (var i = 0; i < sortedReputations.Count; i++)
            {
                // Reputations beyond the number of cards are skipped, so extra entries get no
                // card. Cards beyond the number of reputations are not touched.
                if (i >= PersonalityCards.Length)
                {
                    continue;
                }

                var reputation = sortedReputations[i];
                var card = PersonalityCards[i];
                var reputationData = Globals.Content.PersonalityLibrary.GetById(reputation.Id);

                SetupRepCard(card, reputationData, reputation.Value);

                // If the first sorted entry is the dominant one, it moves from the first small
                // card to the main card. Example: sorted [A:5, B:3] with A dominant hides card 0,
                // the main card shows A with 5, and card 1 shows B with 3.
                if (i == 0 && mainReputation != null)
                {
                    if (mainReputation.id == reputation.Id)
                    {
                        card.gameObject.SetActive(false);
                        SetupRepCard(MainPersonalityCard, reputationData, reputation.Value);
                    }
                }
            }
        }

        private void UpdateZaldezoTitle()
        {
            var playerReputation = DorvinoGame.CurrentGame.Player.Reputation;
            var dominantPersonality = playerReputation.GetDominantPersonalityData();
            // With no dominant personality, the neutral title key is used.
            if (dominantPersonality != null)
            {
                TitleText.text = dominantPersonality.GetTitle();
            }
            else
            {
                TitleText.text = LocalizedStrings.GetString("personality_neutral.title");
            }
        } 
        
        #region Events

        /// <summary>
        /// Turns auto-scroll back on and sets focus. BringCellInView still reads the current
        /// element from the navigation controller each frame.
        /// </summary>
        private void CellSelected(UINavigationElementCharm cell)
        {
            SliderIsMoved = false;
            currentCellRectTransform = cell.GetComponent<RectTransform> ();
            MouseEnter();
        }

        private void CellDeselected(UINavigationElementCharm cell)
        {
            MouseExit();
        }

        #endregion
        
        /// <summary>
        /// Treats the row's anchored y as its distance from the table top: top = |y| and bottom =
        /// |y| + row height, both as fractions of the table height. Example: table height 1000, row
        /// y -900, height 80 gives top 0.9 and bottom 0.98.
        /// </summary>
        public void BringCellInView()
        {
            if (CharmsNavigationController.UIElements.Count == 0)
            {
                return;
            }

            if (CharmsNavigationController.GetCurrentElement() && !SliderIsMoved)
            {
                currentCellRectTransform = CharmsNavigationController.GetCurrentElement().GetComponent<RectTransform> ();

                var cellTopClamped = Mathf.Clamp(Mathf.Abs(currentCellRectTransform.anchoredPosition.y)/ TableRectTransform.rect.height, 0, 1);
                var cellBottomClamped = Mathf.Clamp((Mathf.Abs(currentCellRectTransform.anchoredPosition.y) + currentCellRectTransform.rect.height) / TableRectTransform.rect.height, 0, 1);
                var normalizedOffsetUpper = Mathf.Clamp(Mathf.Abs(TableRectTransform.offsetMax.y) / Mathf.Abs(TableRectTransform.rect.height), 0, 1);
                var normalizedOffsetLower = Mathf.Clamp((TableRectTransform.rect.height - Mathf.Abs(TableRectTransform.offsetMin.y)) / Mathf.Abs(TableRectTransform.rect.height), 0, 1);

                // One step per frame of AutoScrollSpeed times the UI elapsed time: up when the top
                // is above the upper bound, otherwise down when the bottom is below the lower
                // bound.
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

        /// <summary>
        /// Turns auto-scroll off, the same effect as moving the wheel or slider.
        /// </summary>
        public void DisableAutoScolling()
        {
            SliderIsMoved = true;
        }
    }
}
